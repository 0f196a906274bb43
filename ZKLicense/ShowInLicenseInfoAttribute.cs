using System;

namespace ZKLicense
{
    /// <summary>
    /// Marks a licence property to be shown in the licence information, with its caption and how
    /// its value is formatted.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ShowInLicenseInfoAttribute : Attribute
    {
        public enum FormatType
        {
            String,
            Date
        }

        public bool ShowInLicenseInfo { get; private set; }
        public string DisplayAs { get; private set; }
        public FormatType Format { get; private set; }

        public ShowInLicenseInfoAttribute(bool showInLicenseInfo, string displayAs, FormatType format)
        {
            ShowInLicenseInfo = showInLicenseInfo;
            DisplayAs = displayAs;
            Format = format;
        }
    }
}
