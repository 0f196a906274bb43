using System;
using System.Xml.Serialization;

namespace ZKLicense
{
    /// <summary>
    /// Base of every product licence: who it is for (the hardware UID), what kind it is and when it
    /// was made. Each product adds its own checks in DoExtraValidation.
    /// </summary>
    public abstract class LicenseEntity
    {
        [XmlElement("UID")]
        public string UID { get; set; }

        [XmlElement("Type")]
        public LicenseTypes Type { get; set; }

        [XmlElement("CreateDateTime")]
        public DateTime CreateDateTime { get; set; }

        public abstract LicenseStatus DoExtraValidation(out string validationMsg);
    }

    public enum LicenseStatus
    {
        OK,
        Failed,
        Invalid
    }

    public enum LicenseTypes
    {
        Invalid,
        Trial,
        ZK6,
        ZK8,
        ZK12,
        ZK12ForEight
    }
}
