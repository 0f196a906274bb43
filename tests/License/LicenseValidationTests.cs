/*
 * Runs DoExtraValidation on the three licence classes and checks the status and message it
 * returns. The checks cover the machine UID, the expiry date, the fifteen-day trial window and,
 * for TorlaVelLicense, the edition read from cfg.ini. Tests that depend on the edition call
 * SetEdition before Check. Every such test writes the same file in the output folder, so a result
 * depends on the edition written just before the call, not on anything left from another test.
 */
using System;
using System.IO;
using Xunit;
using ZKLicense;

namespace TorlaVel.Tests.License
{
    /// <summary>
    /// The three products' extra validation. Each test writes the edition to cfg.ini beside the test
    /// assembly, where INIHelper.getConfigLicenseType reads it.
    /// </summary>
    public class LicenseValidationTests
    {
        /// <summary>
        /// Both dates are day/month/year strings taken from the clock once, when the class loads.
        /// Future is a year ahead and Past is one day back, so each stays on its side of today for
        /// any test run.
        /// </summary>
        private static readonly string Future = DateTime.Now.AddYears(1).ToString("dd/MM/yyyy");
        private static readonly string Past = DateTime.Now.AddDays(-1).ToString("dd/MM/yyyy");

        /// <summary>
        /// Replaces cfg.ini beside the test assembly with a Startup Options section holding
        /// Language=en and the given LicenseType. The file is not removed afterwards, so it keeps
        /// the last edition written.
        /// </summary>
        private static void SetEdition(int edition)
        {
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cfg.ini"),
                "[Startup Options]\nLanguage=en\nLicenseType=" + edition + "\n");
        }

        /// <summary>
        /// Returns the status and hands back the out message, so one assertion can check both.
        /// </summary>
        private static LicenseStatus Check(LicenseEntity licence, out string msg) => licence.DoExtraValidation(out msg);

        [Fact]
        public void TorlaVelLicenseForThisMachineAndEditionIsAccepted()
        {
            // Edition 2 is the one a ZK12 licence is expected to match. The edition test further
            // down shows edition 1 refusing the same licence.
            SetEdition(2);
            // The UID is generated on this machine from the matching product name, which the check
            // is expected to accept.
            var licence = new TorlaVelLicense { Type = LicenseTypes.ZK12, UID = HardwareInfo.GenerateUID("TorlaVel"), ExpiracyDate = Future };
            Assert.Equal(LicenseStatus.OK, Check(licence, out string msg));
            // A passing check leaves the message empty rather than null.
            Assert.Equal(string.Empty, msg);
        }

        [Fact]
        public void ZKLoggerLicenseForThisMachineIsAccepted()
        {
            var licence = new ZKLoggerLicense { Type = LicenseTypes.ZK8, UID = HardwareInfo.GenerateUID("ZKLogger"), ExpiracyDate = Future };
            Assert.Equal(LicenseStatus.OK, Check(licence, out _));
        }

        [Fact]
        public void ZKFileConverterLicenseForThisMachineIsAccepted()
        {
            var licence = new ZKFileConverterLicense { Type = LicenseTypes.ZK8, UID = HardwareInfo.GenerateUID("ZKFileConverter"), ExpiracyDate = Future };
            Assert.Equal(LicenseStatus.OK, Check(licence, out _));
        }

        [Fact]
        public void TrialLicencesPassInsideTheirFifteenDaysAndFailAfter()
        {
            SetEdition(2);
            // The same trial steps run on each licence kind. No UID or expiry date is set, so the
            // trial check decides on CreateDateTime alone.
            LicenseEntity[] inside = { new TorlaVelLicense(), new ZKLoggerLicense(), new ZKFileConverterLicense() };
            foreach (var licence in inside)
            {
                licence.Type = LicenseTypes.Trial;
                // Fourteen days after creation is inside the fifteen-day window and gives OK.
                // Sixteen days is past it and gives Failed with the trial-expired message.
                licence.CreateDateTime = DateTime.Now.AddDays(-14);
                Assert.Equal(LicenseStatus.OK, Check(licence, out _));
                licence.CreateDateTime = DateTime.Now.AddDays(-16);
                Assert.Equal(LicenseStatus.Failed, Check(licence, out string msg));
                Assert.Equal("Su Licencia de prueba expiró", msg);
            }
        }

        [Fact]
        public void LicencesOfAnotherMachineOrProductAreNotActivated()
        {
            SetEdition(2);
            // Each UID is the wrong one for its licence: two are generated from the other
            // product's name and one is a literal string. All three are expected to fail with the
            // not-activated message.
            var licences = new LicenseEntity[]
            {
                new TorlaVelLicense { Type = LicenseTypes.ZK12, UID = HardwareInfo.GenerateUID("ZKLogger"), ExpiracyDate = Future },
                new ZKLoggerLicense { Type = LicenseTypes.ZK8, UID = HardwareInfo.GenerateUID("TorlaVel"), ExpiracyDate = Future },
                new ZKFileConverterLicense { Type = LicenseTypes.ZK8, UID = "other-machine", ExpiracyDate = Future },
            };
            foreach (var licence in licences)
            {
                Assert.Equal(LicenseStatus.Failed, Check(licence, out string msg));
                Assert.Equal("Su copia de la aplicación no ha sido activada", msg);
            }
        }

        [Fact]
        public void BadOrPastExpiryDatesAreRefused()
        {
            SetEdition(2);
            // A year-first string doesn't fit the day/month/year form and gives Invalid with the
            // wrong-date message. A null date gives Invalid as well.
            var bad = new TorlaVelLicense { Type = LicenseTypes.ZK12, UID = HardwareInfo.GenerateUID("TorlaVel"), ExpiracyDate = "2030-12-31" };
            Assert.Equal(LicenseStatus.Invalid, Check(bad, out string msg));
            Assert.Equal("Fecha de la Licencia Incorrecta", msg);
            var badLogger = new ZKLoggerLicense { Type = LicenseTypes.ZK8, UID = HardwareInfo.GenerateUID("ZKLogger"), ExpiracyDate = null };
            Assert.Equal(LicenseStatus.Invalid, Check(badLogger, out _));

            // A well-formed date already past gives Failed, not Invalid, with the expired message.
            // The file-converter and logger licences behave the same way.
            var past = new ZKFileConverterLicense { Type = LicenseTypes.ZK8, UID = HardwareInfo.GenerateUID("ZKFileConverter"), ExpiracyDate = Past };
            Assert.Equal(LicenseStatus.Failed, Check(past, out msg));
            Assert.Equal("La Licencia Expiró", msg);
            var pastLogger = new ZKLoggerLicense { Type = LicenseTypes.ZK8, UID = HardwareInfo.GenerateUID("ZKLogger"), ExpiracyDate = Past };
            Assert.Equal(LicenseStatus.Failed, Check(pastLogger, out _));
        }

        [Fact]
        public void TorlaVelLicenseMustMatchTheInstalledEdition()
        {
            // Under edition 1, an otherwise valid ZK12 licence fails with the version-mismatch
            // message.
            SetEdition(1);
            var licence = new TorlaVelLicense { Type = LicenseTypes.ZK12, UID = HardwareInfo.GenerateUID("TorlaVel"), ExpiracyDate = Future };
            Assert.Equal(LicenseStatus.Failed, Check(licence, out string msg));
            Assert.Equal("La Licencia registrada no corresponde con la versión del SW instalado.", msg);

            // An unknown edition number matches no licence type.
            SetEdition(9);
            // The same licence object is checked again after only the file changed, so the edition
            // is read afresh on each call.
            Assert.Equal(LicenseStatus.Failed, Check(licence, out _));
        }

        [Fact]
        public void ZK6LicenceOnZK6EditionSkipsTheMachineAndDateChecks()
        {
            // Edition 0 with a ZK6 licence passes even with a foreign UID and a null date, so
            // these two checks are expected to be skipped for that pair. The same licence fails
            // under edition 1.
            SetEdition(0);
            var licence = new TorlaVelLicense { Type = LicenseTypes.ZK6, UID = "other-machine", ExpiracyDate = null };
            Assert.Equal(LicenseStatus.OK, Check(licence, out _));

            SetEdition(1);
            Assert.Equal(LicenseStatus.Failed, Check(licence, out _));
        }
    }
}
