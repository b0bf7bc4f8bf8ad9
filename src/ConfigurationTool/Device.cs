using System.Linq;
using System.Net;

namespace ConfigurationTool
{
    /// <summary>
    /// A device that can be found by the discovery.
    /// </summary>
    public class Device
    {
        /// <summary>
        /// Populate the device partialy.
        /// </summary>
        /// <param name="address">The IPAddress of the endpoint.</param>
        /// <param name="bindingEndPoint"></param>
        public Device(IPAddress address, IPAddress bindingEndPoint)
        {
            // Only the address and binding endpoint are set here. SerialNr stays null, and Brand
            // and DeviceId keep their default values until assigned.
            Address = address;
            BindingEndPoint = bindingEndPoint;
        } 

        /// <summary>
        /// Fully populate the device.
        /// </summary>
        /// <param name="address"></param>
        /// <param name="bindingEndPoint"></param>
        /// <param name="serialNr"></param>
        /// <param name="brand"></param>
        /// <param name="deviceId"></param>
        public Device(IPAddress address, IPAddress bindingEndPoint, string serialNr, Brand brand, DeviceId deviceId)
        {
            Address = address;
            BindingEndPoint = bindingEndPoint;
            SerialNr = serialNr;
            Brand = brand;
            DeviceId = deviceId;
        } 

        #region Public Properties

        /// <summary>
        /// Address of the endpoint.
        /// </summary>
        public IPAddress Address { get; private set; }
        /// <summary>
        /// SerialNr of the device.
        /// </summary>
        public string SerialNr { get; set; }
        /// <summary>
        /// Mac address of the device.
        /// </summary>
        public string MacAddress { get; set; }
        /// <summary>
        /// Netmask of the device.
        /// </summary>
        public IPAddress Netmask { get; set; }
        /// <summary>
        /// Gateway of the device.
        /// </summary>
        public IPAddress Gateway { get; set; }
        /// <summary>
        /// Brand of the device.
        /// </summary>
        public Brand Brand { get; set; }
        /// <summary>
        /// Channels available on the device.
        /// </summary>
        public ConnectorType ConnectorType { get; set; }
        /// <summary>
        /// The DeviceId contains information that is combined from the available channels.
        /// </summary>
        public DeviceId DeviceId { get; set; }
        /// <summary>
        /// IPAddress of the local IP endpoint abserving for devices.
        /// </summary>
        public IPAddress BindingEndPoint { get; private set; }

        #endregion

        #region Method

        /// <summary>
        /// Returns the device string that is shown in the list of devices.
        /// </summary>
        /// <returns>The device string that is shown in the list of devices.</returns>
        public string GetListBoxString()
        {
            // Null parts are concatenated as empty text, so a partly populated device still gives
            // a string.
            return Address + " - " + GetDeviceType() + " - " + SerialNr;
        }

        /// <summary>
        /// Returns the device type string.
        /// </summary>
        /// <returns>The device type string.</returns>
        public string GetDeviceType()
        {
           // The same DeviceId maps to a different name per brand. For example, DSub1 is
           // "CenterOne", "VGC 501", "AGC 100", "EGC 1001" or "Center One". A pair added here
           // should also get an image in DeviceInfoResource, because that lookup throws for pairs
           // it does not list.
           switch(Brand)
           {
                case Brand.PfeifferVacuum:
                // The prototype brand shares the Pfeiffer names.
                case Brand.PfeifferVacuum_Prototyp:
                    {
                        // This switch has no default. An unmatched DeviceId falls out to the break
                        // and ends at the final return.
                        switch (DeviceId)
                        {
                                case DeviceId.Amphenol1:
                                    return "TPG 361";
                                case DeviceId.Amphenol2:
                                    return "TPG 362";
                                case DeviceId.Amphenol6:
                                    return "TPG 366";
                                case DeviceId.DSub1:
                                    return "CenterOne";
                                case DeviceId.DSub2:
                                    return "CenterTwo";
                                case DeviceId.DSub3:
                                    return "CenterThree";
                                case DeviceId.TPG500:
                                    return "TPG 500";
                        }
                    }
                    break;
                case Brand.Nortadex:
                    {
                        switch (DeviceId)
                        {
                            case DeviceId.Amphenol1:
                                return "TPG 361";
                            case DeviceId.Amphenol2:
                                return "TPG 362";
                            case DeviceId.Amphenol6:
                                return "TPG 366";
                            case DeviceId.DSub1:
                                return "VGC 501";
                            case DeviceId.DSub2:
                                return "VGC 502";
                            case DeviceId.DSub3:
                                return "VGC 503";
                            // DSub6 and VGC094 are named only for Nortadex; the other brands give
                            // "Unknown device" for them.
                            case DeviceId.DSub6:
                                return "VGC 556";
                            case DeviceId.TPG500:
                                return "TPG 500";
                            case DeviceId.VGC094:
                                return "VGC 094";
                            default:
                                return "Unknown device";
                        }
                    }
                case Brand.Agilent:
                    {
                        switch (DeviceId)
                        {
                            case DeviceId.DSub1:
                                return "AGC 100";
                            default:
                                return "Unknown device";
                        }
                    }
                case Brand.Ebara:
                {
                    switch (DeviceId)
                    {
                        case DeviceId.DSub1:
                            return "EGC 1001";
                        case DeviceId.DSub3:
                            return "EGC 3001";
                        default:
                            return "Unknown device";
                    }
                }
                case Brand.OerlikonLeyboldVacuum:
                {
                    switch (DeviceId)
                    {
                        case DeviceId.DSub1:
                            // These names contain spaces, unlike "CenterOne" for the Pfeiffer
                            // brands, so the same model reads differently per brand.
                            return "Center One";
                        case DeviceId.DSub2:
                            return "Center Two";
                        case DeviceId.DSub3:
                            return "Center Three";
                        default:
                            return "Unknown device";
                    }
                }
                case Brand.AMAT:
                {
                    switch (DeviceId)
                    {
                        case DeviceId.DSub2:
                            return "GHC102";
                        default:
                            return "Unknown device";
                    }
                }
               // Any brand not listed, including undefined numeric Brand values, gives "Unknown
               // device" rather than an error.
               default:
                   return "Unknown device";
           }

            // Reached only from the Pfeiffer branches when their DeviceId is unmatched; every
            // other branch returns.
            return "Unknown device";
        }

        #endregion
    }
}
