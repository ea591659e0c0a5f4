/*
 * A target is named either by a plain string id or, through UserDeviceTargetReference, by a user
 * and a device. ToaDeviceInfo describes the device by protocol, manufacturer, device type and id.
 */
namespace Velledex.Dragon.TOA.Interface
{
    public class TargetReference
    {
        /// <summary>
        /// This is a public mutable field, and the constructor stores whatever it is given,
        /// including null.
        /// </summary>
        public string TargetId;

        public TargetReference(string targetId)
        {
            TargetId = targetId;
        }
    }

    public class UserDeviceTargetReference : TargetReference
    {
        public ToaUserInfo UserInfo { get; set; }
        public ToaDeviceInfo DeviceInfo { get; set; }

        /// <summary>
        /// The base TargetId is left empty, so readers of this subtype must identify the target
        /// through UserInfo and DeviceInfo.
        /// </summary>
        public UserDeviceTargetReference(ToaUserInfo userInfo, ToaDeviceInfo deviceInfo) : base("")
        {
            UserInfo = userInfo;
            DeviceInfo = deviceInfo;
        }
    }

    public class ToaUserInfo
    {
        public string UserId { get; set; }

        public ToaUserInfo(string userId)
        {
            UserId = userId;
        }
    }

    public class ToaDeviceInfo
    {
        public ToaDeviceInfoProtocol Protocol { get; set; }
        /// <summary>
        /// These properties are unsigned, so ManufacturerId and DeviceType cannot hold negative
        /// values.
        /// </summary>
        public uint ManufacturerId { get; set; }
        public uint DeviceType { get; set; }
        public string DeviceId { get; set; }

        public ToaDeviceInfo(ToaDeviceInfoProtocol protocol,uint manufacturerId,uint deviceType, string deviceId)
        {
            Protocol = protocol;
            ManufacturerId = manufacturerId;
            DeviceType = deviceType;
            DeviceId = deviceId;
        }
    }

    // Version 1.0.0
    public enum ToaDeviceInfoProtocol
    {
        Hart = 1,
        /// <summary>
        /// No member equals 0, so an unset protocol value matches neither Hart nor Fieldbus.
        /// </summary>
        Fieldbus = 2
    };
}
