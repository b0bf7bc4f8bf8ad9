/*
 * Maps a device's brand and DeviceId to an image embedded in the executing assembly and returns it
 * as a stream. GetBrandDependentResourceStream chooses a manifest resource name through a nested
 * switch, first on brand and then on deviceId, and hands that name to GetResourceStream. Any pair
 * without a listed name throws ArgumentException that names the unknown device or brand.
 */
using System;
using System.IO;
using System.Reflection;
using System.Globalization;

namespace ConfigurationTool
{
    /// <summary>
    /// Both members are static, so the class is used without creating an instance.
    /// </summary>
    public class DeviceInfoResource
    {
        /// <summary>
        /// The accepted pairs match the ones Device.GetDeviceType names, with one exception:
        /// Nortadex DSub6 gets the name "VGC 556" there but has no image here, so it throws.
        /// </summary>
        public static Stream GetBrandDependentResourceStream(Brand brand, DeviceId deviceId)
        {
            switch(brand)
            {
                // Prototype and production Pfeiffer units share one set of images.
                case Brand.PfeifferVacuum_Prototyp:
                case Brand.PfeifferVacuum:
                    {
                        switch (deviceId)
                        {
                            case DeviceId.Amphenol1:
                                return GetResourceStream("ConfigurationTool.Resources.Device.TPG361-001.PNG");
                            case DeviceId.Amphenol2:
                                return GetResourceStream("ConfigurationTool.Resources.Device.TPG362-001.PNG");
                            case DeviceId.Amphenol6:
                                return GetResourceStream("ConfigurationTool.Resources.Device.TPG366-001.PNG");
                            case DeviceId.DSub1:
                                return GetResourceStream("ConfigurationTool.Resources.Device.Pfeiffer-CenterOne.PNG");
                            case DeviceId.DSub2:
                                return GetResourceStream("ConfigurationTool.Resources.Device.Pfeiffer-CenterTwo.PNG");
                            case DeviceId.DSub3:
                                return GetResourceStream("ConfigurationTool.Resources.Device.Pfeiffer-CenterThree.PNG");
                            case DeviceId.TPG500:
                                return GetResourceStream("ConfigurationTool.Resources.Device.TPG500-Pfeiffer.PNG");
                            // Any other DeviceId, such as DSub6 or VGC094, throws here, whereas
                            // GetDeviceType returns "Unknown device" for the same pair.
                            default:
                                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The Device: {0} is unknown !", deviceId));
                        }
                    }
                case Brand.Nortadex:
                    {
                        switch (deviceId)
                        {
                            case DeviceId.Amphenol1:
                                return GetResourceStream("ConfigurationTool.Resources.Device.TPG361-INFC.PNG");
                            case DeviceId.Amphenol2:
                                return GetResourceStream("ConfigurationTool.Resources.Device.TPG362-INFC.PNG");
                            case DeviceId.Amphenol6:
                                return GetResourceStream("ConfigurationTool.Resources.Device.TPG366-INFC.PNG");
                            case DeviceId.DSub1:
                                return GetResourceStream("ConfigurationTool.Resources.Device.Nortadex-VGC501.PNG");
                            case DeviceId.DSub2:
                                return GetResourceStream("ConfigurationTool.Resources.Device.Nortadex-VGC502.PNG");
                            case DeviceId.DSub3:
                                return GetResourceStream("ConfigurationTool.Resources.Device.Nortadex-VGC503.PNG");
                            case DeviceId.TPG500:
                                return GetResourceStream("ConfigurationTool.Resources.Device.TPG500-Nortadex.PNG");
                            case DeviceId.VGC094:
                                // This is the only name ending in lowercase .png. Manifest
                                // resource names are matched case-sensitively, so the suffix must
                                // match the embedded file exactly.
                                return GetResourceStream("ConfigurationTool.Resources.Device.VGC094-Nortadex.png");
                            default:
                                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The Device: {0} is unknown !", deviceId));
                        }
                    }
                case Brand.Agilent:
                    {
                        switch (deviceId)
                        {
                            case DeviceId.DSub1:
                                return GetResourceStream("ConfigurationTool.Resources.Device.Agilent-AGC-100.PNG");
                               // Agilent has an image only for DSub1.
                               default:
                                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The Device: {0} is unknown !", deviceId));
                        }
                    }
                case Brand.Ebara:
                    {
                        switch (deviceId)
                        {
                            case DeviceId.DSub1:
                                return GetResourceStream("ConfigurationTool.Resources.Device.Ebara-One.PNG");
                            // Ebara has images only for DSub1 and DSub3; DSub2 falls to the
                            // default and throws.
                            case DeviceId.DSub3:
                                return GetResourceStream("ConfigurationTool.Resources.Device.Ebara-Three.PNG");
                            default:
                                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The Device: {0} is unknown !", deviceId));
                        }
                    }
                 case Brand.OerlikonLeyboldVacuum:
                    {
                        switch (deviceId)
                        {
                            case DeviceId.DSub1:
                                return GetResourceStream("ConfigurationTool.Resources.Device.Oerlikon-CenterOne.PNG");
                            case DeviceId.DSub2:
                                return GetResourceStream("ConfigurationTool.Resources.Device.Oerlikon-CenterTwo.PNG");
                            case DeviceId.DSub3:
                                return GetResourceStream("ConfigurationTool.Resources.Device.Oerlikon-CenterThree.PNG");
                               default:
                                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The Device: {0} is unknown !", deviceId));
                        }
                    }
                case Brand.AMAT:
                    {
                        switch (deviceId)
                        {
                            // AMAT has an image only for DSub2.
                            case DeviceId.DSub2:
                                return GetResourceStream("ConfigurationTool.Resources.Device.AMAT-GHC102.PNG");
                            default:
                                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The Device: {0} is unknown !", deviceId));
                        }
                    }
                // A Brand value not listed here, including a number cast to Brand, throws with the
                // brand in the message. InvariantCulture keeps the message format the same in
                // every locale.
                default:
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The brand: {0} is unknown !", brand));
            }
        }

        /// <summary>
        /// GetManifestResourceStream returns null, rather than throwing, when no resource has the
        /// given name, so a mistyped name above reaches the caller as null.
        /// </summary>
        static private Stream GetResourceStream(string deviceImage)
        {
            return Assembly.GetExecutingAssembly().GetManifestResourceStream(deviceImage);
        }
    }
}
