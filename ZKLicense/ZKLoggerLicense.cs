/*
 * Validates a license that has a 15-day trial window or, for other types, needs a hardware UID
 * match and a dd/MM/yyyy expiry date not yet passed. It reports the first failed check through its
 * status and message. The license type is not compared with any configuration, so any non-trial
 * type passes once UID and date are valid.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Globalization;

namespace ZKLicense
{
    /// <summary>
    /// This class extends LicenseEntity to incorporate custom license validation
    /// </summary>
    public class ZKLoggerLicense : LicenseEntity
    {
        [System.ComponentModel.DisplayName("Expiracy Date")]
        [System.ComponentModel.Category("License Options")]
        [XmlElement("ExpiracyDate")]
        [ShowInLicenseInfo(true, "Expiracy Date", ShowInLicenseInfoAttribute.FormatType.Date)]
        public string ExpiracyDate { get; set; }
        /// <summary>
        /// This method extends the basic validation with a trial period / hardware UID / expiracy date validation
        /// </summary>
        /// <param name="validationMsg"></param>
        /// <returns></returns>
        public override LicenseStatus DoExtraValidation(out string validationMsg)
        {
            validationMsg = String.Empty;
            DateTime dt;
            LicenseStatus status = LicenseStatus.OK;

            // The window end is now or later while CompareTo returns 0 or more, so the trial is
            // accepted up to and including CreateDateTime plus 15 days.
            if (this.Type == LicenseTypes.Trial && this.CreateDateTime.AddDays(15).CompareTo(DateTime.Now) >= 0)
            {
                validationMsg = String.Empty;
                return LicenseStatus.OK;
            }
            // This is the exact complement of the previous test, so every trial returns before the
            // UID check.
            if (this.Type == LicenseTypes.Trial && this.CreateDateTime.AddDays(15).CompareTo(DateTime.Now) < 0)
            {
                validationMsg = string.Format("Su Licencia de prueba expiró");
                return LicenseStatus.Failed;
            }

            // The stored UID must equal HardwareInfo.GenerateUID("ZKLogger") on this machine, and
            // later checks run only if it does.
            if (this.UID != HardwareInfo.GenerateUID("ZKLogger"))
            {
                status = LicenseStatus.Failed;
                validationMsg = "Su copia de la aplicación no ha sido activada";
            }
            else if (DateTime.TryParseExact(ExpiracyDate, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt) == false)
            {
                // Parsing fails for null, empty or differently formatted text, which yields
                // Invalid rather than Failed.
                validationMsg = "Fecha de la Licencia Incorrecta";
                status = LicenseStatus.Invalid;
            }
            else if (dt < DateTime.Now)
            {
                // dt is midnight of the stated day, so "10/06/2030" counts as expired from just
                // after midnight on that day.
                validationMsg = "La Licencia Expiró";
                status = LicenseStatus.Failed;
            }
            else
            {
                validationMsg = String.Empty;
                status = LicenseStatus.OK;
            }
            return status;
        }
    }
}
