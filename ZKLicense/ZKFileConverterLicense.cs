/*
 * Validates a license that has a 15-day trial window or, for other types, needs a hardware UID
 * match and a dd/MM/yyyy expiry date still in the future. It returns a status together with the
 * message for the first failed check. No configured license type is consulted, so any non-trial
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
    public class ZKFileConverterLicense : LicenseEntity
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

            // Because the test is <=, the trial is still accepted at exactly CreateDateTime plus
            // 15 days and fails only after that instant.
            if (this.Type == LicenseTypes.Trial && DateTime.Now <= this.CreateDateTime.AddDays(15))
            {
                validationMsg = String.Empty;
                return LicenseStatus.OK;
            }
            // Together with the previous test this covers every trial license, so trials never
            // reach the UID check.
            if (this.Type == LicenseTypes.Trial && DateTime.Now > this.CreateDateTime.AddDays(15))
            {
                validationMsg = string.Format("Su Licencia de prueba expiró");
                return LicenseStatus.Failed;
            }

            // Compares the stored UID with the value HardwareInfo.GenerateUID gives for
            // "ZKFileConverter". The checks in this chain stop at the first failure.
            if (this.UID != HardwareInfo.GenerateUID("ZKFileConverter"))
            {
                status = LicenseStatus.Failed;
                validationMsg = "Su copia de la aplicación no ha sido activada";
            }
            else if (DateTime.TryParseExact(ExpiracyDate, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt) == false)
            {
                // A null, empty or wrongly formatted ExpiracyDate gives Invalid instead of Failed.
                validationMsg = "Fecha de la Licencia Incorrecta";
                status = LicenseStatus.Invalid;
            }
            else if (dt < DateTime.Now)
            {
                // The parsed date has midnight as its time, so a license dated "10/06/2030" is
                // expired from just after the start of that day.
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
