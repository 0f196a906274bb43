/*
 * Extends the serialized license with an expiry-date string and checks it against a license type
 * read from configuration, this machine's hardware UID and the current time. Trial licenses are
 * judged only on their 15-day window from CreateDateTime. A ZK6 license under a ZK6 configuration
 * passes without further checks. Every other license must pass, in order, the UID match, date
 * parsing, the expiry test and a type match with configuration, and the first failing check sets
 * both the message and the status.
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
    public class TorlaVelLicense : LicenseEntity
    {
        /// <summary>
        /// Kept as text and only interpreted in DoExtraValidation, where it must match dd/MM/yyyy
        /// exactly, e.g. "05/03/2030".
        /// </summary>
        [System.ComponentModel.DisplayName("Expiracy Date")]
        [System.ComponentModel.Category("License Options")]
        [XmlElement("ExpiracyDate")]
        [ShowInLicenseInfo(true, "Expiracy Date", ShowInLicenseInfoAttribute.FormatType.Date)]
        public string ExpiracyDate { get; set; }
        /// <summary>
        /// This method extends the basic validation with a trial period / hardware UID / expiracy date / edition validation
        /// </summary>
        /// <param name="validationMsg"></param>
        /// <returns></returns>
        public override LicenseStatus DoExtraValidation(out string validationMsg)
        {
            validationMsg = String.Empty;
            DateTime dt;
            LicenseStatus status = LicenseStatus.OK;
            // Configuration codes 0 to 3 map to the four non-trial types. Any other code becomes
            // Invalid, so a non-trial license then fails the type check unless its own Type is
            // Invalid.
            int type = INIHelper.getConfigLicenseType();
            LicenseTypes logType;
            switch (type)
            {
                case 0:
                    logType = LicenseTypes.ZK6;
                    break;
                case 1:
                    logType = LicenseTypes.ZK8;
                    break;
                case 2:
                    logType = LicenseTypes.ZK12;
                    break;
                case 3:
                    logType = LicenseTypes.ZK12ForEight;
                    break;
                default:
                    logType = LicenseTypes.Invalid;
                    break;
            }

            // The window closes at exactly CreateDateTime plus 15 days: at that instant CompareTo
            // returns 0 and the trial already fails.
            if (this.Type == LicenseTypes.Trial && DateTime.Now.CompareTo(this.CreateDateTime.AddDays(15)) >= 0)
            {
                validationMsg = string.Format("Su Licencia de prueba expiró");
                return LicenseStatus.Failed;
            } 
            
            // This test is the complement of the previous one, so every trial license returns here
            // and never reaches the UID or expiry checks.
            if (this.Type == LicenseTypes.Trial && DateTime.Now.CompareTo(this.CreateDateTime.AddDays(15)) < 0)
            {
                validationMsg = String.Empty;
                return LicenseStatus.OK;
            }

            // A ZK6 license where configuration also says ZK6 skips the hardware UID, expiry date
            // and type checks entirely.
            if (this.Type == LicenseTypes.ZK6 && this.Type == logType)
            {
                validationMsg = String.Empty;
                status = LicenseStatus.OK;
                return status;
            }

            // The stored UID must equal what HardwareInfo.GenerateUID returns for "TorlaVel" on
            // this machine.
            if (this.UID != HardwareInfo.GenerateUID("TorlaVel"))
            {
                status = LicenseStatus.Failed;
                validationMsg = "Su copia de la aplicación no ha sido activada";
            }
            else if (DateTime.TryParseExact(ExpiracyDate, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt) == false)
            {
                // A null, empty or differently formatted ExpiracyDate yields Invalid rather than
                // Failed.
                validationMsg = "Fecha de la Licencia Incorrecta";
                status = LicenseStatus.Invalid;
            }
            else if (dt < DateTime.Now)
            {
                // dt carries a midnight time, so "10/06/2030" counts as expired from just after
                // the start of 10 June 2030.
                validationMsg = "La Licencia Expiró";
                status = LicenseStatus.Failed;
            }
            else if (this.Type != logType)
            {
                // Reached only after UID and date pass, so a type mismatch is reported only for an
                // otherwise valid license.
                validationMsg = "La Licencia registrada no corresponde con la versión del SW instalado.";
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
