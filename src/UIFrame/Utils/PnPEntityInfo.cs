/*
 * Carries the properties of one Plug and Play device as public fields, from identifiers and names
 * to status and error codes. The class sets none of them, so after the empty constructor each is
 * null, 0, false or DateTime.MinValue until a caller fills it.
 */
using System.Runtime.CompilerServices;

namespace Common.UIFrame.Utils
{
    public class PnPEntityInfo
    {
        public string PNPDeviceID;
        public string Name;
        public string Description;
        public string Service;

        public string Status;
        /// <summary>
        /// VendorID and ProductID hold numbers, while VID and PID further down are separate string
        /// fields; nothing here keeps the two in step.
        /// </summary>
        public ushort VendorID;
        public ushort ProductID;
        public string ClassGuid;
        public ushort Availability;
        public string Caption;
        public uint ConfigManagerErrorCode;
        public bool ConfigManagerUserConfig;
        public string CreationClassName;
        public string DeviceID;
        public bool ErrorCleared;
        public string ErrorDescription;
        public System.DateTime InstallDate;
        public uint LastErrorCode;
        public string Manufacturer;
        public bool PowerManagementSupported;
        public bool Present;
        public ushort StatusInfo;
        public string SystemCreationClassName;
        public string SystemName;
  

        public string PID;
        public string VID;
        [MethodImpl(MethodImplOptions.NoInlining)]
public PnPEntityInfo()
        {
        }
    }
}
