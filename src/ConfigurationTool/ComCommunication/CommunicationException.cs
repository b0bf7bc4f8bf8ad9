using System;

namespace ConfigurationTool.ComCommunication
{
    /// <summary>
    /// A failure talking to a device or to the virtual serial port driver.
    /// </summary>
    public class CommunicationException : Exception
    {
        public CommunicationException(string message)
            : base(message)
        {
        }
    }
}
