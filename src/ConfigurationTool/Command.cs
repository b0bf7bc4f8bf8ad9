using System;

namespace ConfigurationTool
{
    /// <summary>
    /// This class contains the serialized commands that are used for the device communication.
    /// </summary>
	public class Command
	{
		#region Fields

        /// <summary>
        /// The constructor of the Command class.
        /// </summary>
        /// <param name="cmd">1 byte command</param>
        /// <param name="length">2 byte length of the whole command telegram</param>
        /// <param name="data_address"></param>
		public Command(byte cmd, UInt16 length, byte[] data_address)
		{
			Cmd = cmd;
			Length = length;
			Data_Address = data_address;
		}
		/// <summary>
		/// one byte command
		/// </summary>
		public byte Cmd { get; private set; }
		/// <summary>
		/// this two bytes word is used to define the length of the command telegram.
		/// </summary>
		public UInt16 Length { get; private set; }
		/// <summary>
		/// optional data information variable in length
		/// </summary>
		public byte[] Data_Address { get; private set; }
		/// <summary>
		/// check sum of all sended bytes before the check sum without overflow
		/// </summary>
		public byte Checksum { get; private set; }

		#endregion
		
		#region Commands

            /// <summary>
            /// This method returns the serialized command as a byte array.
            /// It also calculates the checksum.
            /// </summary>
            /// <returns>The serialized command byte array.</returns>
		public byte[] Serialize()
		{
            // Calc checksum.
			Checksum = CalcChecksum();

            // Build the command
            byte[] cmd = new byte[3 + Data_Address.Length + 1];
            // Frame layout is command byte, two length bytes, data, then checksum. A 2-byte
            // address gives 1 + 2 + 2 + 1 = 6 bytes, matching the 0x06 lengths in Commands.
            // Data_Address must not be null.
            cmd[0] = Cmd;
            // Length goes out high byte first, e.g. 0x000A is written as 0x00, 0x0A.
            Array.Copy(new byte[] { (byte)(Length >> 8), (byte)Length }, 0, cmd, 1, 2);
            Array.Copy(Data_Address, 0, cmd, 3, Data_Address.Length);
            cmd[cmd.Length - 1] = Checksum;

            return cmd;
		}

		private byte CalcChecksum()
		{
			// The byte sum wraps modulo 256, so the byte order of the length does not change it.
			// For 0x01, 0x00, 0x04 the sum is 0x05.
			byte checksum = 0;
		    checksum += Cmd;
			byte[] length = BitConverter.GetBytes(Length); 
		    checksum += length[0];
		    checksum += length[1];

            for (int i = 0; i < Data_Address.Length; i++)
            {
                checksum += Data_Address[i];
            }

			return checksum;
			
		}
		
		#endregion
	}
}
