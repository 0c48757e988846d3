/*
 * Checks a device-type name against the DeviceTypes enum and, for ten listed members, returns the
 * name of the matching IONE_DeviceTypes member. It returns true with that name on a match, and
 * false with an empty string for unknown names or DeviceTypes members that are not listed.
 */
using ValreNex.Tactical.Common.DataUtilities;
using ValreNex.Tactical.Common.IONEnterpriseUtilities;
using System;

namespace JaldeMex.ETL.IONEnterprise.Common.NameMappers
{
    public class GenericIonEnterpriseDeviceTypeMapper
    {
        /// <summary>
        /// Enum.IsDefined with a string matches member names exactly and is case-sensitive, so
        /// "Meter_Basic" maps but "meter_basic" returns false; a null name makes Enum.IsDefined
        /// throw ArgumentNullException. Enum.Parse cannot fail here because the name has already
        /// been checked.
        /// </summary>
        public static bool MapDeviceType(string startDeviceType, out string endDeviceType)
        {
            bool mappedDeviceType = false;
            // Set before the checks so callers get an empty string whenever the result is false.
            endDeviceType = "";
            if (Enum.IsDefined(typeof(DeviceTypes), startDeviceType))
            {
                switch ((DeviceTypes) Enum.Parse(typeof(DeviceTypes), startDeviceType))
                {
                    case DeviceTypes.FOP:
                        // Enum ToString yields the member name, and each case uses the same name
                        // on both sides, so a mapped value returns unchanged, e.g. "FOP" becomes
                        // "FOP".
                        endDeviceType = IONE_DeviceTypes.FOP.ToString();
                        mappedDeviceType = true;
                        break;
                    case DeviceTypes.Capacitor:
                        endDeviceType = IONE_DeviceTypes.Capacitor.ToString();
                        mappedDeviceType = true;
                        break;
                    case DeviceTypes.Load:
                        endDeviceType = IONE_DeviceTypes.Load.ToString();
                        mappedDeviceType = true;
                        break;
                    case DeviceTypes.Instrument_Transformer:
                        endDeviceType = IONE_DeviceTypes.Instrument_Transformer.ToString();
                        mappedDeviceType = true;
                        break;
                    case DeviceTypes.Switch:
                        endDeviceType = IONE_DeviceTypes.Switch.ToString();
                        mappedDeviceType = true;
                        break;
                    case DeviceTypes.Other_Device:
                        endDeviceType = IONE_DeviceTypes.Other_Device.ToString();
                        mappedDeviceType = true;
                        break;
                    case DeviceTypes.IED:
                        endDeviceType = IONE_DeviceTypes.IED.ToString();
                        mappedDeviceType = true;
                        break;
                    case DeviceTypes.Meter_Other:
                        endDeviceType = IONE_DeviceTypes.Meter_Other.ToString();
                        mappedDeviceType = true;
                        break;
                    case DeviceTypes.Meter_Basic:
                        endDeviceType = IONE_DeviceTypes.Meter_Basic.ToString();
                        mappedDeviceType = true;
                        break;
                    case DeviceTypes.Meter_Power_Quality:
                        endDeviceType = IONE_DeviceTypes.Meter_Power_Quality.ToString();
                        mappedDeviceType = true;
                        break;
                    // Reached by DeviceTypes members not listed above; endDeviceType stays empty.
                    default:
                        mappedDeviceType = false;
                        break;
                }
            }

            return mappedDeviceType;
        }
    }
}
