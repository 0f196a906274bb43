/*
 * Keeps the main and third-party database settings in static fields, filled once from the
 * executable's config file when Helper is first used, and offers static helpers around them. Most
 * data helpers build a fresh DBHelper from the current settings, read or write one entity kind,
 * log the outcome, and turn any failure into null, false, an empty list or an error text instead
 * of throwing. SaveConnectionstring replaces the static settings, so every later data call goes to
 * the newly saved database. Licence checking verifies a signed XML file against a certificate
 * file, printing sends text over TCP to the address held in system parameters, and the image
 * helpers convert between bytes and frozen BitmapImages.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Serialization;
using log4net;
using TorlaVelDAL;
using TorlaVelDAL.Entities;
using ZKLicense;

namespace TorlaVel
{
    /// <summary>
    /// The shared state of Helper (the main and third-party connection, read from the config file
    /// beside the executable) and its connection, licence and version, data (visits, hosts, visit
    /// reasons, document types, door events) and printer and image members.
    /// </summary>
    public static partial class Helper
    {
        // Declared first: the connection members below log while they are read.
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // Names of the entries in App.config; values there are encrypted with Rijndael.
        private const string MainConnectionName = "TorlaVel", MainEngineName = "SqlEngine";
        /// <summary>
        /// The third-party pair has its own entries, so saving third-party settings never
        /// overwrites the main connection or engine entries.
        /// </summary>
        private const string ThirdPartyConnectionName = "ThirdParty", ThirdPartyEngineName = "SqlEngineThirdParty";

        /// <summary>
        /// Static initializers run in textual order, which is why log is declared above these; each
        /// entry is read and decrypted once, and SaveConnectionstring reassigns the fields after a
        /// successful save.
        /// </summary>
        public static string ConnectionString = GetConnectionStringByName(MainConnectionName);
        /// <summary>
        /// A missing or unreadable engine entry leaves MSSQLServer here, because GetEngineByName
        /// falls back to it.
        /// </summary>
        public static DBHelper.SQLEngine SqlEngine = GetEngineByName(MainEngineName);
        public static string ConnectionStringThirdParty = GetConnectionStringByName(ThirdPartyConnectionName);
        public static DBHelper.SQLEngine sqlEngineThirdParty = GetEngineByName(ThirdPartyEngineName);

        /// <summary>
        /// Screens of this build: each switch shows its screen (the user's role privileges still
        /// apply on top of it).
        /// </summary>
        public static bool settings = true, reports = true, thirdPartyIntegration = true, databaseSetting = true,
            abmEntrances = true, abmVisitReason = true, abmDocumentType = true, abmART = true, abmCustomFields = true,
            abmUsers = true, abmRole = true, abmUserRole = true;

        /// <summary>
        /// The folder of the running assembly, so files found through it do not depend on the
        /// current working directory.
        /// </summary>
        public static readonly string applicationPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        // The background image is kept beside the executable under this one name.
        public static readonly string BackImageStored = Path.Combine(applicationPath, "bkg.jpg");
        /// <summary>
        /// Same full path as BackImageStored, so both names point at the one background file.
        /// </summary>
        public static readonly string DefaultImageName = BackImageStored;

        #region Connection

        /// <summary>
        /// Gives the engine stored, encrypted, under name, or MSSQLServer when the entry is
        /// missing, cannot be decrypted or names no enum member; such a failure is only logged, so
        /// startup goes on with the default engine.
        /// </summary>
        private static DBHelper.SQLEngine GetEngineByName(string name)
        {
            // Set before the try so that any failure inside it returns this default.
            DBHelper.SQLEngine engine = DBHelper.SQLEngine.MSSQLServer;

            try
            {
                // Opening the configuration of the assembly's own path reads the .config file that
                // sits beside the executable.
                System.Configuration.Configuration configuration = ConfigurationManager.OpenExeConfiguration(Assembly.GetExecutingAssembly().Location);
                // Enum.Parse is case-sensitive here: a decrypted "MySQL" gives MySQL, while
                // "mysql" throws and falls back to the default.
                engine = (DBHelper.SQLEngine)Enum.Parse(typeof(DBHelper.SQLEngine), Rijndael.Instance.Decrypt(configuration.AppSettings.Settings[name].Value));
                log.Info("Get Engine Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Get Engine Error", ex);
            }

            return engine;
        }

        /// <summary>
        /// Reads the current static fields, so it reflects any engine saved since startup.
        /// </summary>
        public static DBHelper.SQLEngine getEngine(bool isThirdParty)
        {
            return isThirdParty ? sqlEngineThirdParty : SqlEngine;
        }

        /// <summary>
        /// Builds the connection string of the engine in the form GetServer, GetDatabase,
        /// GetUserName and GetPassword read back.
        /// </summary>
        public static string setConnectionString(string engine, string server, string database, string userName, string password)
        {
            // An engine name that is not an enum member makes Enum.Parse throw, and nothing here
            // catches it. Example: "MySQL", server "db1", database "Visits" gives
            // "Server=db1;Database=Visits;User ID=…;Password=…".
            switch ((DBHelper.SQLEngine)Enum.Parse(typeof(DBHelper.SQLEngine), engine))
            {
                case DBHelper.SQLEngine.MSAccess:
                    // For Access, server is used as the data source and database and userName are
                    // ignored.
                    return "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + server + ";Jet OLEDB:Database Password=" + password;
                case DBHelper.SQLEngine.Oracle:
                    // Oracle takes no database part; the data source alone selects it.
                    return "Data Source=" + server + ";User ID=" + userName + ";Password=" + password;
                case DBHelper.SQLEngine.MySQL:
                    return "Server=" + server + ";Database=" + database + ";User ID=" + userName + ";Password=" + password;
                default:
                    // MSSQLServer and any engine without its own case get this form.
                    return "Data Source=" + server + ";Initial Catalog=" + database + ";User ID=" + userName + ";Password=" + password;
            }
        }

        /// <summary>
        /// An empty string when the database answers, else the error. The main database must hold
        /// the program's tables; a third-party one need only answer.
        /// </summary>
        public static string testConnection(string connectionString, string engine, bool isThirdParty)
        {
            string result;

            try
            {
                // Parsing inside the try turns an unknown engine name into the returned message
                // rather than an exception.
                DBHelper.SQLEngine sqlEngine = (DBHelper.SQLEngine)Enum.Parse(typeof(DBHelper.SQLEngine), engine);
                DBHelper dbHelper = new DBHelper(connectionString, sqlEngine);
                // A third-party test calls the overload that takes the engine, while the main test
                // uses the parameterless one.
                result = isThirdParty ? dbHelper.testConnection(sqlEngine) : dbHelper.testConnection();
                log.Info("Test Connection: " + (string.IsNullOrEmpty(result) ? "Success" : result));
            }
            catch (Exception ex)
            {
                log.Fatal("Test Connection Error: ", ex);
                // The exception message becomes the result, so any non-empty string means the test
                // failed.
                result = ex.Message;
            }

            return result;
        }

        /// <summary>
        /// Stores the connection string and engine (encrypted) and uses them from now on. An empty
        /// string means saved.
        /// </summary>
        public static string SaveConnectionstring(string connectionString, string engine, bool isThirdParty)
        {
            try
            {
                // Parsing first means an unknown engine name fails before anything is written to
                // the configuration.
                DBHelper.SQLEngine sqlEngine = (DBHelper.SQLEngine)Enum.Parse(typeof(DBHelper.SQLEngine), engine);
                // When the store reports failure, this fixed message comes back and the in-memory
                // settings stay as they were.
                if (!SetConnectionStringByName(isThirdParty ? ThirdPartyConnectionName : MainConnectionName, connectionString,
                    isThirdParty ? ThirdPartyEngineName : MainEngineName, engine))
                    return "Set ConnectionString Error";

                // The static fields change only after the store succeeded, so the running program
                // never switches to settings that were not saved.
                if (isThirdParty)
                {
                    ConnectionStringThirdParty = connectionString;
                    sqlEngineThirdParty = sqlEngine;
                }
                else
                {
                    ConnectionString = connectionString;
                    SqlEngine = sqlEngine;
                }
            }
            catch (Exception ex)
            {
                log.Fatal("Save ConnectionString Error", ex);
                return ex.Message;
            }

            // Empty means saved; callers test with string.IsNullOrEmpty like the other
            // string-returning helpers.
            return string.Empty;
        }

        #endregion

        #region Licence and version

        /// <summary>
        /// True only for a licence file (license.lic in licensePath) whose XML signature the
        /// certificate (LicenseVerify.cer in certificatePath) verifies and whose DoExtraValidation
        /// says OK. No file, no certificate or any error gives false.
        /// </summary>
        public static bool checkLicense(string licensePath, string certificatePath)
        {
            // Starts false so that a missing file, a wrong signature count or a failed check all
            // return false without further steps.
            bool result = false;

            try
            {
                string licenseFile = Path.Combine(licensePath, "license.lic");
                string certificateFile = Path.Combine(certificatePath, "LicenseVerify.cer");

                if (File.Exists(licenseFile) && File.Exists(certificateFile))
                {
                    // The signature digest covers the exact text, whitespace included; loading
                    // without preserving it would change the content and fail verification.
                    XmlDocument document = new XmlDocument { PreserveWhitespace = true };
                    document.Load(licenseFile);
                    // Only Signature elements in the XML-DSig namespace are found; a Signature
                    // element in another namespace does not count.
                    XmlNodeList signatures = document.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
                    SignedXml signedXml = new SignedXml(document);

                    // Exactly one signature is accepted; a file with none or with several is
                    // rejected.
                    if (signatures.Count == 1)
                    {
                        signedXml.LoadXml((XmlElement)signatures[0]);
                        // Passing true verifies the signature with the certificate's public key
                        // only and does not validate the certificate's chain.
                        if (signedXml.CheckSignature(new X509Certificate2(certificateFile), true))
                        {
                            // The signature is removed so that only the signed licence content is
                            // deserialized into TorlaVelLicense.
                            document.DocumentElement.RemoveChild(signatures[0]);
                            TorlaVelLicense license = (TorlaVelLicense)new XmlSerializer(typeof(TorlaVelLicense)).Deserialize(new XmlNodeReader(document));
                            // Even a correctly signed licence is refused unless DoExtraValidation
                            // returns OK; its message is logged, not returned.
                            result = license.DoExtraValidation(out string validationMsg) == LicenseStatus.OK;
                            if (!result) log.Error("License: " + validationMsg);
                        }
                    }
                }

                log.Info("Check License: " + result);
            }
            catch (Exception ex)
            {
                log.Fatal("Check License Error: ", ex);
                // Any exception, whether from loading, verification or deserialization, ends in
                // false.
                result = false;
            }

            return result;
        }

        public static TorlaVelLicenseType getConfigLicenseType()
        {
            // The number from INIHelper is cast directly, so a value with no named member still
            // becomes a TorlaVelLicenseType.
            return (TorlaVelLicenseType)INIHelper.getConfigLicenseType();
        }

        /// <summary>
        /// The program's major version when the database was made for this version (its
        /// APPLICATION / VERSION parameter equals the assembly version), else -1.
        /// </summary>
        public static int getApplicationVersion()
        {
            int result = -1;

            try
            {
                Version version = Assembly.GetExecutingAssembly().GetName().Version;
                SystemParameter dbVersion = GetSystemParameter("APPLICATION", "VERSION");
                if (dbVersion != null && Version.TryParse(dbVersion.ParameterValue, out Version stored) && stored == version)
                    result = version.Major;
                log.Info("Get Application Version: " + result);
            }
            catch (Exception ex)
            {
                log.Fatal("Get Application Version Error: ", ex);
            }

            return result;
        }

        #endregion

        #region Data

        /// <summary>
        /// Reads every Attendance row; null signals a failed read, which callers can tell apart
        /// from an empty list.
        /// </summary>
        public static List<Attendance> getAttendanceList()
        {
            DBHelper dbHelper = new DBHelper(ConnectionString, SqlEngine);
            List<Attendance> result;

            try
            {
                result = dbHelper.getMultipleRecord(new Attendance());
                log.Info("Get Attendance List Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Get Attendance List Error: ", ex);
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Every host is loaded each call; the getHost overloads filter this list in memory.
        /// </summary>
        public static List<Host> getHostList()
        {
            DBHelper dbHelper = new DBHelper(ConnectionString, SqlEngine);
            List<Host> result;

            try
            {
                result = dbHelper.getMultipleRecord(new Host());
                log.Info("Get Host List Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Get Host List Error: ", ex);
                result = null;
            }

            return result;
        }

        /// <summary>
        /// The first host matching every criterion (case-insensitive parts of name, phone, company
        /// and floor); null when none matches or the read fails.
        /// </summary>
        public static Host getHost(string FullName, string PhoneNumber, string SelectedCompany, string Floor = "")
        {
            Host host;

            try
            {
                // Each criterion is a substring test, and a null or empty criterion matches every
                // host. Example: FullName "ana" matches "Mariana Lopez", because "mariana lopez"
                // contains "ana". If the list read fails, the null list throws here and the catch
                // returns null.
                host = getHostList().FirstOrDefault(t => (t.FirstName + " " + t.LastName).ToLower().Contains((FullName ?? string.Empty).ToLower()) &&
                    (t.PhoneNumber ?? string.Empty).ToLower().Contains((PhoneNumber ?? string.Empty).ToLower()) &&
                    (t.Company ?? string.Empty).ToLower().Contains((SelectedCompany ?? string.Empty).ToLower()) &&
                    (t.Floor ?? string.Empty).ToLower().Contains((Floor ?? string.Empty).ToLower()));
                log.Info("Get Host: " + FullName + " Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Get Host: " + FullName + " Error: ", ex);
                host = null;
            }

            return host;
        }

        public static Host getHost(Attendance attendance)
        {
            Host host;

            try
            {
                // Matches on HostId alone; no match or a failed list read gives null.
                host = getHostList().FirstOrDefault(t => t.HostId == attendance.HostId);
                log.Info("Get Host (HostId = " + attendance.HostId + ") Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Get Host (HostId = " + attendance.HostId + ") Error: ", ex);
                host = null;
            }

            return host;
        }

        /// <summary>
        /// Because host goes to insertRecord by ref, the caller sees whatever the insert writes
        /// back, such as the HostId logged next.
        /// </summary>
        public static bool InsertHost(ref Host host)
        {
            string ErrorMessage = string.Empty;

            try
            {
                ErrorMessage = new DBHelper(ConnectionString, SqlEngine).insertRecord(ref host);
                log.Info("Insert Host with HostId = " + host.HostId + " Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Insert Host Error: ", ex);
                ErrorMessage = ex.Message;
            }

            // True only when insertRecord returned no error text and nothing threw.
            return string.IsNullOrEmpty(ErrorMessage);
        }

        public static bool UpdateHost(Host host)
        {
            string ErrorMessage = string.Empty;

            try
            {
                // The error text from updateRecord decides the result; an empty text means the
                // update succeeded.
                ErrorMessage = new DBHelper(ConnectionString, SqlEngine).updateRecord(host);
                log.Info("Update Host with HostId = " + host.HostId + " Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Update Host with HostId = " + host.HostId + ". Error: ", ex);
                ErrorMessage = ex.Message;
            }

            return string.IsNullOrEmpty(ErrorMessage);
        }

        public static VisitReason getVisitReason(Attendance attendance)
        {
            VisitReason visitReason;

            try
            {
                // Loads every visit reason and picks one in memory; unlike document types, no
                // language filter applies.
                visitReason = new DBHelper(ConnectionString, SqlEngine).getMultipleRecord(new VisitReason()).FirstOrDefault(t => t.VisitReasonId == attendance.VisitReasonId);
                log.Info("Get Visit Reason (VisitReasonId = " + attendance.VisitReasonId + ") Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Get Visit Reason (VisitReasonId = " + attendance.VisitReasonId + ") Error: ", ex);
                visitReason = null;
            }

            return visitReason;
        }

        /// <summary>
        /// The document types of the current language, as the other language-bearing lookups.
        /// </summary>
        public static List<DocType> getDocTypeList()
        {
            List<DocType> result;

            try
            {
                // Types of other languages are hidden, so the same table can hold one set of types
                // per language.
                result = new DBHelper(ConnectionString, SqlEngine).getMultipleRecord(new DocType()).Where(t => t.Language == Language.GetLanguage()).ToList();
                log.Info("Get DocType List Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Get DocType List Error: ", ex);
                result = null;
            }

            return result;
        }

        public static bool InsertDocType(ref DocType docType)
        {
            string ErrorMessage = string.Empty;

            try
            {
                // Stamping the current language before the insert makes the new type show up in
                // getDocTypeList for this language.
                docType.Language = Language.GetLanguage();
                ErrorMessage = new DBHelper(ConnectionString, SqlEngine).insertRecord(ref docType);
                log.Info("Insert DocType with DocTypeId = " + docType.DocTypeId + " Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Insert DocType Error: ", ex);
                ErrorMessage = ex.Message;
            }

            return string.IsNullOrEmpty(ErrorMessage);
        }

        public static bool UpdateDocType(DocType docType)
        {
            string ErrorMessage = string.Empty;

            try
            {
                // An update also re-stamps the language, so editing a type moves it to the
                // language currently in use.
                docType.Language = Language.GetLanguage();
                ErrorMessage = new DBHelper(ConnectionString, SqlEngine).updateRecord(docType);
                log.Info("Update DocType with DocTypeId = " + docType.DocTypeId + " Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Update DocType with DocTypeId = " + docType.DocTypeId + ". Error: ", ex);
                ErrorMessage = ex.Message;
            }

            return string.IsNullOrEmpty(ErrorMessage);
        }

        public static bool DeleteDocType(DocType docType)
        {
            string ErrorMessage = string.Empty;

            try
            {
                // Deletion does not check the language; the type is removed whichever language it
                // belongs to.
                ErrorMessage = new DBHelper(ConnectionString, SqlEngine).deleteRecord(docType);
                log.Info("Delete DocType with DocTypeId = " + docType.DocTypeId + " Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Delete DocType with DocTypeId = " + docType.DocTypeId + ". Error: ", ex);
                ErrorMessage = ex.Message;
            }

            return string.IsNullOrEmpty(ErrorMessage);
        }

        /// <summary>
        /// ref carries the generated DocumentId back to the caller.
        /// </summary>
        public static bool InsertDocument(ref Document document)
        {
            string ErrorMessage = string.Empty;

            try
            {
                ErrorMessage = new DBHelper(ConnectionString, SqlEngine).insertRecord(ref document);
                log.Info("Insert Document with DocumentId = " + document.DocumentId + " Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Insert Document Error: ", ex);
                ErrorMessage = ex.Message;
            }

            return string.IsNullOrEmpty(ErrorMessage);
        }

        /// <summary>
        /// The statuses a pre-registration can take, in the current language.
        /// </summary>
        public static List<string> getPreRegistrationStatus()
        {
            // A new list is built on each call, so the texts follow the language in force at that
            // moment; the order is pending, arrived, cancelled.
            return new List<string> { Language.getString("preRegistrationStatusPending"), Language.getString("preRegistrationStatusArrived"), Language.getString("preRegistrationStatusCancelled") };
        }

        /// <summary>
        /// Door events of the third-party database from startDateTime on, with the badge number of
        /// their user, at the doors of the given machines only. An empty list on failure.
        /// </summary>
        public static List<CheckinOutDoor> getCheckinOutDoorInOutList(DateTime startDateTime, List<EntranceMachineDoor> machines)
        {
            // This DBHelper is given both connections, so the query below runs against the
            // third-party database.
            DBHelper dbHelper = new DBHelper(ConnectionString, SqlEngine, ConnectionStringThirdParty, sqlEngineThirdParty);
            List<CheckinOutDoor> checkinOutDoorList = new List<CheckinOutDoor>();
            // The start time is bound as a parameter rather than pasted into the SQL text.
            List<Parameter> parameterList = new List<Parameter> { new Parameter { parameterName = "@StartDateTime", parameterType = typeof(DateTime), parameterValue = startDateTime } };

            // Inner joins keep only events whose user, monitor log row and machine all exist; the
            // monitor log supplies the device and door (event point) names.
            string sqlStatement = "SELECT c.USERID AS UserId, u.BadgeNumber, c.CHECKTYPE AS CheckType, c.CHECKTIME, m.MachineAlias, u.CardNo, aml.device_id, aml.event_point_name\r\n" +
                " FROM CHECKINOUT c INNER JOIN USERINFO u ON u.USERID = c.USERID INNER JOIN acc_monitor_log aml ON c.LOGID = aml.id INNER JOIN Machines m ON m.MachineAlias = aml.device_name\r\n" +
                " WHERE c.CHECKTIME >= @StartDateTime";

            try
            {
                // Doors are filtered in memory: an event is kept only when one machine entry
                // matches both its machine alias and its door name. An empty machine list
                // therefore gives an empty result.
                checkinOutDoorList = dbHelper.getMultipleRecord(new CheckinOutDoor(), false, parameterList, sqlStatement, true)
                    .Where(t => machines.Any(m => m.MachineAlias == t.MachineAlias && m.door_name == t.event_point_name)).ToList();
            }
            catch (Exception ex)
            {
                // The list stays empty on failure, so callers cannot tell a failed read from a
                // period with no events.
                log.Fatal("Get Query List Error: ", ex);
            }

            return checkinOutDoorList;
        }

        #endregion

        #region Printer and images

        public static SystemParameter GetPrinterIP()
        {
            SystemParameter printerIP;

            try
            {
                // Null when the read throws; the printer then cannot be reached by sendToPrinter.
                printerIP = GetSystemParameter("PRINTER", "IP");
                log.Info("Get Printer IP Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Get Printer IP Error: ", ex);
                printerIP = null;
            }

            return printerIP;
        }

        public static SystemParameter GetPrinterPort()
        {
            SystemParameter printerPort;

            try
            {
                // The port is kept as text; sendToPrinter parses it as an integer.
                printerPort = GetSystemParameter("PRINTER", "PORT");
                log.Info("Get Printer Port Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Get Printer Port Error: ", ex);
                printerPort = null;
            }

            return printerPort;
        }

        /// <summary>
        /// Sends the text to the ticket printer at the stored printer IP and port.
        /// </summary>
        public static void sendToPrinter(string text)
        {
            try
            {
                // A null parameter or a non-numeric port throws here and is only logged; the
                // caller is never told that nothing was printed.
                using (TcpClient client = new TcpClient(GetPrinterIP().ParameterValue, int.Parse(GetPrinterPort().ParameterValue)))
                using (NetworkStream stream = client.GetStream())
                {
                    // Encoding.Default uses the system's default code page, and the bytes go out
                    // as they are with no terminator added.
                    byte[] data = Encoding.Default.GetBytes(text);
                    stream.Write(data, 0, data.Length);
                }
                log.Info("Send To Printer Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Send To Printer Error: ", ex);
            }
        }

        /// <summary>
        /// The image held in the bytes (a photo or the background); null for no bytes.
        /// </summary>
        public static BitmapImage LoadImage(byte[] imageData)
        {
            // Empty input returns null rather than letting BitmapImage fail on an empty stream.
            if (imageData == null || imageData.Length == 0) return null;

            BitmapImage image = new BitmapImage();
            using (MemoryStream stream = new MemoryStream(imageData))
            {
                image.BeginInit();
                // OnLoad decodes the whole image during EndInit, so the stream can be disposed at
                // the end of the using block without losing the image.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
            }
            // A frozen image is read-only and can be used from any thread, including the one that
            // built it off the UI thread.
            image.Freeze();

            return image;
        }

        /// <summary>
        /// The image as JPEG bytes, as photos are stored.
        /// </summary>
        public static byte[] convertBitmapImageToBytestream(BitmapImage bitmapImage)
        {
            // Re-encodes with the encoder's default quality, so each round through this method
            // loses a little detail.
            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmapImage));
            using (MemoryStream stream = new MemoryStream())
            {
                encoder.Save(stream);
                return stream.ToArray();
            }
        }

        #endregion
    }
}
