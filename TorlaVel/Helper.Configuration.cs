/*
 * Reads and writes the program's configuration tables through DBHelper: ZK users, entrances, SQL
 * engine names, system parameters (custom fields, company, third-party, printer and camera
 * settings), visit reasons, roles, pre-registrations and visitors. Every database method builds a
 * fresh DBHelper from ConnectionString and SqlEngine, logs the outcome, and turns an exception
 * into null for reads or false for writes. System parameters are keyed by group and name, and each
 * lookup loads the whole table and filters it in memory. The setters go through
 * InsertOrUpdateSystemParam, which can add a new row instead of editing the old one, and readers
 * then take the row with the highest id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorlaVelDAL.Entities;
using TorlaVelDAL;

namespace TorlaVel
{
    public static partial class Helper
    {
        /// <summary>
        /// Returns every ZKUser row without filtering. It returns null rather than an empty list
        /// when the read throws, so callers must tell failure (null) apart from "no users" (empty
        /// list).
        /// </summary>
        public static List<ZKUser> getZKUserList()
        {
            DBHelper helper = new DBHelper(ConnectionString, SqlEngine);
            ZKUser zkUser = new ZKUser();
            List<ZKUser> result = new List<ZKUser>();

            try
            {
                result = helper.getMultipleRecord(zkUser);
                log.Info("Get ZKUser List Success");
            }
            catch(Exception ex)
            {
                log.Fatal("Get ZKUser List Error: ", ex);
                result = null;
            }

            return result;
        }

        public static List<TorlaVelDAL.Entities.Entrance> getEntranceList()
        {
            DBHelper helper = new DBHelper(ConnectionString, SqlEngine);
            TorlaVelDAL.Entities.Entrance Entrance = new TorlaVelDAL.Entities.Entrance();
            List<TorlaVelDAL.Entities.Entrance> result = new List<TorlaVelDAL.Entities.Entrance>();

            try
            {
                // Keeps rows whose language matches the current one or whose language is null or
                // empty, and drops rows marked removed. For example, with current language "en",
                // rows tagged "en" and "" stay and a row tagged "fr" is dropped.
                result = helper.getMultipleRecord(Entrance).Where(t => (t.Language == Language.GetLanguage() || string.IsNullOrEmpty(t.Language)) && t.IsRemoved == false).ToList();
                log.Info("Get Entrance List Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Get Entrance List Error: ", ex);
                result = null;
            }

            return result;
        }

        /// <summary>
        /// The value returned comes from the DBHelper.SQLEngine enum, not from the hand-built list
        /// above it.
        /// </summary>
        public static List<string> getEngineList()
        {
            var result = new List<string>();
            result.Add("SQL Server");
            result.Add("MS Access");
            result.Add("Oracle");
            result.Add("MySQL");

            // Takes every name in the SQLEngine enum and removes "Other", "MySQL" and "Oracle".
            // List.Remove does nothing for a name that is absent, so the enum can drop any of
            // these without an exception.
            var sqlEngines = Enum.GetNames(typeof(DBHelper.SQLEngine)).ToList();
            sqlEngines.Remove("Other");
            sqlEngines.Remove("MySQL");
            sqlEngines.Remove("Oracle");
            return sqlEngines;
        }

        /// <summary>
        /// Returns the stored value of a custom field, or an empty string when no row exists or the
        /// lookup fails, so it never returns null.
        /// </summary>
        public static string GetCustomFieldValue(string personType, int number)
        {
            var result = string.Empty;
            // The key is built as personType, an underscore, then the number, so ("Host", 1) gives
            // "Host_1", the same key that GetCurrentCustomFieldHost reads.
            var parameterName = personType + "_" + number;

            // If the settings list fails to load, no custom field is found.
            var customField = GetSystemParameter("CF", parameterName);
            if (customField == null)
            {
                result = string.Empty;
            }
            else
            {
                result = customField.ParameterValue;
            }

            return result;
        }

        /// <summary>
        /// Returns the newest "CF" row for the personType_number key, or null. GetSystemParameter
        /// already catches its own failures and gives null, so the catch here is a second guard
        /// around it.
        /// </summary>
        public static SystemParameter GetCustomField(string personType, int number)
        {
            var result = string.Empty;
            var parameterName = personType + "_" + number;

            var customField = new SystemParameter();
            try
            {
                customField = GetSystemParameter("CF", parameterName);
                log.Info("Get Custom Field Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Get Custom Field Error: ", ex);
                customField = null;
            }

            return customField;
        }

        /// <summary>
        /// Reads the COMPANY/IMAGE parameter. It returns null when the row is absent or the read
        /// fails, so callers must check for null before reading ParameterValue.
        /// </summary>
        public static SystemParameter GetImageName()
        {
            var result = string.Empty;
            var parameterGroup = "COMPANY";
            var parameterName = "IMAGE";

            var imageName = new SystemParameter();
            try
            {
                imageName = GetSystemParameter(parameterGroup, parameterName);
                log.Info("Get Image Name Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Get Image Name Error: ", ex);
                imageName = null;
            }

            return imageName;
        }

        /// <summary>
        /// Stores the image name in COMPANY/IMAGE together with its display flag. A null name
        /// becomes an empty string, and InsertOrUpdateSystemParam then writes nothing and reports
        /// true.
        /// </summary>
        public static bool SetImageName(string ImageName, bool isVisible)
        {
            var result = string.Empty;
            var parameterGroup = "COMPANY";
            var parameterName = "IMAGE";

            SystemParameter sysParam = new SystemParameter();
            sysParam.ParameterValue = ImageName != null ? ImageName : string.Empty;
            sysParam.ParameterGroup = parameterGroup;
            sysParam.ParameterName = parameterName;
            sysParam.IsDisplayed = isVisible;

            return InsertOrUpdateSystemParam(sysParam, "Set Image Name Success", "Set Image Name Failed", "Set Image Name Error: ");
        }

        /// <summary>
        /// Reads COMPANY/NAME the same way as GetImageName: newest row, or null.
        /// </summary>
        public static SystemParameter GetCompanyName()
        {
            var result = string.Empty;
            var parameterGroup = "COMPANY";
            var parameterName = "NAME";

            var compName = new SystemParameter();
            try
            {
                compName = GetSystemParameter(parameterGroup, parameterName);
                log.Info("Get Company Name Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Get Company Name Error: ", ex);
                compName = null;
            }

            return compName;
        }

        /// <summary>
        /// Stores COMPANY/NAME. A null or empty name leaves the stored row untouched and still
        /// returns true.
        /// </summary>
        public static bool SetCompanyName(string CompanyName, bool isVisible)
        {
            var result = string.Empty;
            var parameterGroup = "COMPANY";
            var parameterName = "NAME";

            SystemParameter sysParam = new SystemParameter();
            sysParam.ParameterValue = CompanyName != null ? CompanyName : string.Empty;
            sysParam.ParameterGroup = parameterGroup;
            sysParam.ParameterName = parameterName;
            sysParam.IsDisplayed = isVisible;

            return InsertOrUpdateSystemParam(sysParam, "Set Company Name Success", "Set Company Name Failed", "Set Company Name Error: ");
        }

        /// <summary>
        /// Reads THIRDPARTY/SOFTWARE, giving the newest row or null.
        /// </summary>
        public static SystemParameter GetThirdPartySW()
        {
            var result = string.Empty;
            var parameterGroup = "THIRDPARTY";
            var parameterName = "SOFTWARE";

            var thirdPartySW = new SystemParameter();
            try
            {
                thirdPartySW = GetSystemParameter(parameterGroup, parameterName);
                log.Info("Get Third Party SW Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Get Third Party SW Error: ", ex);
                thirdPartySW = null;
            }

            return thirdPartySW;
        }

        /// <summary>
        /// Stores THIRDPARTY/SOFTWARE. A null name is treated like an empty one, so nothing is
        /// written.
        /// </summary>
        public static bool SetThirdPartySW(string ThirdPartySWName, bool isVisible)
        {
            var result = string.Empty;
            var parameterGroup = "THIRDPARTY";
            var parameterName = "SOFTWARE";

            SystemParameter sysParam = new SystemParameter();
            sysParam.ParameterValue = ThirdPartySWName != null ? ThirdPartySWName : string.Empty;
            sysParam.ParameterGroup = parameterGroup;
            sysParam.ParameterName = parameterName;
            sysParam.IsDisplayed = isVisible;

            return InsertOrUpdateSystemParam(sysParam, "Set Third Party SW Success", "Set Third Party SW Failed", "Set Third Party SW Error: ");
        }

        /// <summary>
        /// Stores PRINTER/IP as given, with no format check. A null or empty address is skipped and
        /// reported as success.
        /// </summary>
        public static bool SetPrinterIP(string printerIP, bool isVisible)
        {
            var parameterGroup = "PRINTER";
            var parameterName = "IP";

            SystemParameter sysParam = new SystemParameter();
            sysParam.ParameterValue = printerIP != null ? printerIP : string.Empty;
            sysParam.ParameterGroup = parameterGroup;
            sysParam.ParameterName = parameterName;
            sysParam.IsDisplayed = isVisible;

            return InsertOrUpdateSystemParam(sysParam, "Set Printer IP Success", "Set Printer IP Failed", "Set Printer IP Error: ");
        }

        /// <summary>
        /// The port is stored as text. For example, 9100 becomes "9100". Because int.ToString is
        /// never empty, this setter always reaches the database, even for 0 or negative ports.
        /// </summary>
        public static bool SetPrinterPort(int printerPort, bool isVisible)
        {
            var parameterGroup = "PRINTER";
            var parameterName = "PORT";

            SystemParameter sysParam = new SystemParameter();
            sysParam.ParameterValue = printerPort.ToString();
            sysParam.ParameterGroup = parameterGroup;
            sysParam.ParameterName = parameterName;
            sysParam.IsDisplayed = isVisible;

            return InsertOrUpdateSystemParam(sysParam, "Set Printer PORT Success", "Set Printer PORT Failed", "Set Printer PORT Error: ");
        }

        /// <summary>
        /// Stores CAMERA/IP. As with the other string setters, null or empty writes nothing and
        /// returns true.
        /// </summary>
        public static bool SetCameraIP(string cameraIP, bool isVisible)
        {
            var parameterGroup = "CAMERA";
            var parameterName = "IP";

            SystemParameter sysParam = new SystemParameter();
            sysParam.ParameterValue = cameraIP != null ? cameraIP : string.Empty; 
            sysParam.ParameterGroup = parameterGroup;
            sysParam.ParameterName = parameterName;
            sysParam.IsDisplayed = isVisible;

            return InsertOrUpdateSystemParam(sysParam, "Set Camera IP Success", "Set Camera IP Failed", "Set Camera IP Error: ");
        }

        /// <summary>
        /// Stores CAMERA/PORT as the decimal text of the int, so the value is never empty and is
        /// always compared with the current row.
        /// </summary>
        public static bool SetCameraPort(int cameraPort, bool isVisible)
        {
            var parameterGroup = "CAMERA";
            var parameterName = "PORT";

            SystemParameter sysParam = new SystemParameter();
            sysParam.ParameterValue = cameraPort.ToString();
            sysParam.ParameterGroup = parameterGroup;
            sysParam.ParameterName = parameterName;
            sysParam.IsDisplayed = isVisible;

            return InsertOrUpdateSystemParam(sysParam, "Set Camera PORT Success", "Set Camera PORT Failed", "Set Camera PORT Error: ");
        }

        /// <summary>
        /// Stores CAMERA/USER. An empty user name cannot be saved through this method, because
        /// empty values are skipped.
        /// </summary>
        public static bool SetCameraUser(string cameraUser, bool isVisible)
        {
            var parameterGroup = "CAMERA";
            var parameterName = "USER";

            SystemParameter sysParam = new SystemParameter();
            sysParam.ParameterValue = cameraUser != null ? cameraUser : string.Empty;
            sysParam.ParameterGroup = parameterGroup;
            sysParam.ParameterName = parameterName;
            sysParam.IsDisplayed = isVisible;

            return InsertOrUpdateSystemParam(sysParam, "Set Camera USER Success", "Set Camera IP Failed", "Set Camera USER Error: ");
        }

        /// <summary>
        /// Stores CAMERA/PASSWORD as plain ParameterValue text. An empty password is skipped in the
        /// same way as any other empty value.
        /// </summary>
        public static bool SetCameraPassword(string cameraPassword, bool isVisible)
        {
            var parameterGroup = "CAMERA";
            var parameterName = "PASSWORD";

            SystemParameter sysParam = new SystemParameter();
            sysParam.ParameterValue = cameraPassword != null ? cameraPassword : string.Empty;
            sysParam.ParameterGroup = parameterGroup;
            sysParam.ParameterName = parameterName;
            sysParam.IsDisplayed = isVisible;

            return InsertOrUpdateSystemParam(sysParam, "Set Camera PASSWORD Success", "Set Camera IP Failed", "Set Camera PASSWORD Error: ");
        }

        /// <summary>
        /// Shared write path for the setters above. It compares the new value with the newest row
        /// for the same group and name, then does nothing, updates only the display flag, or
        /// inserts a new row. It returns true on success or when nothing needed writing, and false
        /// when a write fails or throws.
        /// </summary>
        private static bool InsertOrUpdateSystemParam(SystemParameter sysParam, string successMsg, string failMsg, string errorMsg)
        {
            var result = false;
            // An empty value is never written and is reported as success. This means a setting
            // cannot be cleared through this path, and the existing row stays as it was.
            if (!String.IsNullOrEmpty(sysParam.ParameterValue))
            {
                // Fetched outside the try. GetCurrentCustomField gives null both when no row
                // exists and when the lookup fails, and in either case the code below inserts a
                // new row.
                var currCustomField = GetCurrentCustomField(sysParam.ParameterGroup, sysParam.ParameterName);
                try
                {
                    // With no current row, the new parameter is inserted as the first row for this
                    // group and name.
                    if (currCustomField == null)
                    {
                        //call insert
                        if (InsertSystemParameter(ref sysParam))
                        {
                            log.Info(successMsg);
                            result = true;
                        }
                        else
                            log.Info(failMsg);
                    }
                    else
                    {
                        // Three cases follow. If both the value and IsDisplayed match the current
                        // row, nothing is written and the result is true. If only IsDisplayed
                        // differs, the current row is updated in place. If the value differs, a
                        // new row is inserted and the old row stays in the table.
                        if (!Object.Equals(sysParam.ParameterValue, currCustomField.ParameterValue)
                            || !Object.Equals(sysParam.IsDisplayed, currCustomField.IsDisplayed))
                        {
                            //update only isdisplayed
                            if (Object.Equals(sysParam.ParameterValue, currCustomField.ParameterValue))
                            {
                                // Only the flag is copied onto the current row, so its id and
                                // value stay the same. For example, row 7 holding "A" and shown,
                                // set to "A" and hidden, stays row 7 and becomes hidden.
                                currCustomField.IsDisplayed = sysParam.IsDisplayed;
                                if (UpdateSystemParameter(currCustomField))
                                {
                                    log.Info(successMsg);
                                    result = true;
                                }
                                else
                                    log.Info(failMsg);
                            }
                            else
                            {
                                //call insert
                                if (InsertSystemParameter(ref sysParam))
                                {
                                    // Reached when the value changed. The new row gets a higher id
                                    // than the old one, so GetSystemParameter returns it from then
                                    // on. For example, with row 7 holding "A", setting "B" adds a
                                    // row, and later reads return "B".
                                    log.Info(successMsg);
                                    result = true;
                                }
                                else
                                    log.Info(failMsg);
                            }

                        }
                        else
                            result = true;
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged at Error level and result stays false.
                    log.Error(errorMsg, ex);
                }
            }
            else
                result = true;

            return result;
        }

        /// <summary>
        /// Resolves a host's two stored custom-field ids into their parameter rows by id. This
        /// method has no try/catch, so database errors reach the caller, unlike the attendance
        /// overload.
        /// </summary>
        public static void GetCustomField(TorlaVelDAL.Entities.Host SelectedHost, out TorlaVelDAL.Entities.SystemParameter cf1, out TorlaVelDAL.Entities.SystemParameter cf2)
        {
            // Get Custom Field for Host
            TorlaVelDAL.Entities.SystemParameter customField1 = new TorlaVelDAL.Entities.SystemParameter { SystemParameterId = SelectedHost.CustomFieldId1 };
            TorlaVelDAL.Entities.SystemParameter customField2 = new TorlaVelDAL.Entities.SystemParameter { SystemParameterId = SelectedHost.CustomFieldId2 };
            // One helper serves both lookups. Each getRecord call receives a SystemParameter with
            // only SystemParameterId set, and that id is the key for the read.
            DBHelper helper = new DBHelper(ConnectionString, SqlEngine);
            TorlaVelDAL.Entities.SystemParameter sysParamCF1 = helper.getRecord(customField1);
            TorlaVelDAL.Entities.SystemParameter sysParamCF2 = helper.getRecord(customField2);

            cf1 = sysParamCF1;
            cf2 = sysParamCF2;
        }

        /// <summary>
        /// Gives the current definitions for host custom fields 1 and 2. Each GetSystemParameter
        /// call loads the whole parameter table again, so this method reads the table twice.
        /// </summary>
        public static void GetCurrentCustomFieldHost(out TorlaVelDAL.Entities.SystemParameter cf1, out TorlaVelDAL.Entities.SystemParameter cf2)
        {
            cf1 = GetSystemParameter("CF", "Host_1");
            cf2 = GetSystemParameter("CF", "Host_2");
        }

        /// <summary>
        /// Resolves the three custom-field ids stored on an attendance record into their parameter
        /// rows.
        /// </summary>
        public static void GetCustomField(TorlaVelDAL.Entities.AttendanceData SelectedAttendanceData, out TorlaVelDAL.Entities.SystemParameter cf1, out TorlaVelDAL.Entities.SystemParameter cf2, out TorlaVelDAL.Entities.SystemParameter cf3)
        {
            // Get Custom Field for Visitor in Attendance Data
            TorlaVelDAL.Entities.SystemParameter cfa1 = new TorlaVelDAL.Entities.SystemParameter { SystemParameterId = SelectedAttendanceData.CustomFieldId1 };
            TorlaVelDAL.Entities.SystemParameter cfa2 = new TorlaVelDAL.Entities.SystemParameter { SystemParameterId = SelectedAttendanceData.CustomFieldId2 };
            TorlaVelDAL.Entities.SystemParameter cfa3 = new TorlaVelDAL.Entities.SystemParameter { SystemParameterId = SelectedAttendanceData.CustomFieldId3 };

            TorlaVelDAL.Entities.SystemParameter sysParamCFa1 = new TorlaVelDAL.Entities.SystemParameter();
            TorlaVelDAL.Entities.SystemParameter sysParamCFa2 = new TorlaVelDAL.Entities.SystemParameter();
            TorlaVelDAL.Entities.SystemParameter sysParamCFa3 = new TorlaVelDAL.Entities.SystemParameter();

            // All three reads share one try. If any of them throws, all three outputs become null,
            // including ones that had already been read.
            DBHelper helper = new DBHelper(ConnectionString, SqlEngine);
            try
            {
                sysParamCFa1 = helper.getRecord(cfa1);
                sysParamCFa2 = helper.getRecord(cfa2);
                sysParamCFa3 = helper.getRecord(cfa3);
            }
            catch (Exception ex)
            {
                log.Fatal("Get Custom Field Visitor Error: ", ex);
                sysParamCFa1 = null;
                sysParamCFa2 = null;
                sysParamCFa3 = null;
            }

            cf1 = sysParamCFa1;
            cf2 = sysParamCFa2;
            cf3 = sysParamCFa3;
        }

        /// <summary>
        /// Gives the current definitions for the three visitor custom fields. It loads the whole
        /// parameter table three times, once per field.
        /// </summary>
        public static void GetCurrentCustomFieldAttendance(out TorlaVelDAL.Entities.SystemParameter cf1, out TorlaVelDAL.Entities.SystemParameter cf2, out TorlaVelDAL.Entities.SystemParameter cf3)
        {
            cf1 = GetSystemParameter("CF", "Visitor_1");
            cf2 = GetSystemParameter("CF", "Visitor_2");
            cf3 = GetSystemParameter("CF", "Visitor_3");
        }

        /// <summary>
        /// Straight pass-through to GetSystemParameter. InsertOrUpdateSystemParam uses it to find
        /// the row it compares against.
        /// </summary>
        public static TorlaVelDAL.Entities.SystemParameter GetCurrentCustomField(string systemParameterGroup, string systemParameterName)
        {
            return GetSystemParameter(systemParameterGroup, systemParameterName);
        }

        /// <summary>
        /// Catches any failure from the filtered lookup and turns it into a null result. This is
        /// why callers such as GetCustomFieldValue can rely on a null check.
        /// </summary>
        public static TorlaVelDAL.Entities.SystemParameter GetSystemParameter(string parameterGroup, string parameterName)
        {
            List<TorlaVelDAL.Entities.SystemParameter> parameters = new List<TorlaVelDAL.Entities.SystemParameter>();
            try
            {
                parameters = GetSystemParameterList(parameterGroup, parameterName);
                log.Info("Get Current Custom Field Attendance Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Get Current Custom Field Attendance Error: ", ex);
                parameters = null;
            }
            // The newest row wins: with rows for CF/Host_1 at ids 4 and 9, id 9 is returned. No
            // match, or a failed list lookup, gives null.
            TorlaVelDAL.Entities.SystemParameter result = parameters?.OrderByDescending(i => i.SystemParameterId).FirstOrDefault();

            return result;

        }

        /// <summary>
        /// Matches group and name with exact, case-sensitive string equality, so "cf" does not
        /// match "CF".
        /// </summary>
        public static List<TorlaVelDAL.Entities.SystemParameter> GetSystemParameterList(string parameterGroup, string parameterName)
        {

            // When the full list comes back null after a failed read, Where throws an
            // ArgumentNullException. GetSystemParameter then catches it and returns null.
            List<TorlaVelDAL.Entities.SystemParameter> result = GetSystemParameterList().Where(x => x.ParameterGroup == parameterGroup && x.ParameterName == parameterName).ToList();

            return result;
        }

        /// <summary>
        /// Loads every system parameter row, with no filter, on each call. It returns null when the
        /// read throws.
        /// </summary>
        public static List<TorlaVelDAL.Entities.SystemParameter> GetSystemParameterList()
        {
            DBHelper helper = new DBHelper(ConnectionString, SqlEngine);
            TorlaVelDAL.Entities.SystemParameter systemParameter = new TorlaVelDAL.Entities.SystemParameter();
            List<TorlaVelDAL.Entities.SystemParameter> result = new List<TorlaVelDAL.Entities.SystemParameter>();

            try
            {
                // ToList makes a separate list, so the caller's filtering and sorting do not touch
                // the helper's returned collection.
                result = helper.getMultipleRecord(systemParameter).ToList();
                log.Info("Get System Parameter List Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Get System Parameter List Error: ", ex);
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Writes the given entity's current fields back to its row. InsertOrUpdateSystemParam
        /// relies on the boolean result to choose its log message and return value.
        /// </summary>
        public static bool UpdateSystemParameter(TorlaVelDAL.Entities.SystemParameter systemParameter)
        {
            var action = string.Empty;
            DBHelper helper = new DBHelper(ConnectionString, SqlEngine);

            try
            {
                action = helper.updateRecord(systemParameter);
                log.Info("Update SystemParameter with SystemParameterId = " + systemParameter.SystemParameterId + " Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Update SystemParameter with SystemParameterId = " + systemParameter.SystemParameterId + ". Error: ", ex);
                action = ex.Message;
            }

            // The helper returns an empty string on success, so an empty action means true. If the
            // call throws, action holds the exception's message, so this returns false.
            return string.IsNullOrEmpty(action) == true ? true : false;
        }

        /// <summary>
        /// The entity is passed by ref so that any change insertRecord makes to it reaches the
        /// caller's variable. The success log reads SystemParameterId after the call.
        /// </summary>
        public static bool InsertSystemParameter(ref TorlaVelDAL.Entities.SystemParameter systemParameter)
        {
            var action = string.Empty;
            DBHelper helper = new DBHelper(ConnectionString, SqlEngine);
            
            try
            {
                action = helper.insertRecord(ref systemParameter);
                log.Info("Insert SystemParameter with SystemParameterId = " + systemParameter.SystemParameterId + " Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Insert SystemParameter with SystemParameterId = " + systemParameter.SystemParameterId + ". Error: ", ex);
                action = ex.Message;
            }

            // As with updates, empty means success, and an exception's message means failure.
            return string.IsNullOrEmpty(action) == true ? true : false;
        }

        /// <summary>
        /// Keeps only visit reasons whose language exactly equals the current one, so rows with an
        /// empty language are excluded, unlike entrances. It has no try/catch, so database errors
        /// reach the caller.
        /// </summary>
        public static List<VisitReason> getVisitReasonList()
        {
            DBHelper helper = new DBHelper(ConnectionString, SqlEngine);
            VisitReason visitReason = new VisitReason();
            List<VisitReason> result = helper.getMultipleRecord(visitReason).Where(t => t.Language == Language.GetLanguage()).ToList();

            return result;
        }

        /// <summary>
        /// Sets the reason's language to the current one before inserting, so the new reason shows
        /// up in getVisitReasonList under the same language.
        /// </summary>
        public static bool InsertVisitReason(ref VisitReason visitReason)
        {
            var action = string.Empty;
            DBHelper helper = new DBHelper(ConnectionString, SqlEngine);
            
            try
            {
                // The language is assigned inside the try, before the insert, so a failed insert
                // still leaves the caller's object carrying the current language.
                visitReason.Language = Language.GetLanguage();
                action = helper.insertRecord(ref visitReason);
                log.Info("Insert Visit Reason with VisitReasonId = " + visitReason.VisitReasonId + " Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Update VisitReason with VisitReasonId = " + visitReason.VisitReasonId + ". Error: ", ex);
                action = ex.Message;
            }

            // Empty means success, and an exception's message means failure.
            return string.IsNullOrEmpty(action) == true ? true : false;
        }

        /// <summary>
        /// Deletes the row matching the given entity and returns true when the helper reports no
        /// error.
        /// </summary>
        public static bool DeleteVisitReason(VisitReason visitReason)
        {
            var action = string.Empty;
            DBHelper helper = new DBHelper(ConnectionString, SqlEngine);

            try
            {
                action = helper.deleteRecord(visitReason);
                log.Info("Delete Visit Reason with VisitReasonId = " + visitReason.VisitReasonId + " Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Delete VisitReason with VisitReasonId = " + visitReason.VisitReasonId + ". Error: ", ex);
                action = ex.Message;
            }
            


            // Empty means success, and an exception's message means failure.
            return string.IsNullOrEmpty(action) == true ? true : false;
        }

        /// <summary>
        /// Writes the visitor's fields to its row and gives no language handling. It returns false
        /// when the update throws.
        /// </summary>
        public static bool UpdateVisitor(Visitor visitor)
        {
            var action = string.Empty;
            DBHelper helper = new DBHelper(ConnectionString, SqlEngine);

            try
            {
                action = helper.updateRecord(visitor);
                log.Info("Update Visitor with VisitorId = " + visitor.VisitorId + " Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Update Visitor with VisitorId = " + visitor.VisitorId + ". Error: ", ex);
                action = ex.Message;
            }
            


            // Empty means success, and an exception's message means failure.
            return string.IsNullOrEmpty(action) == true ? true : false;
        }

        /// <summary>
        /// Returns roles for the current language only, with exact matching, or null when the read
        /// throws.
        /// </summary>
        public static List<Role> getRoleList()
        {
            DBHelper helper = new DBHelper(ConnectionString, SqlEngine);
            Role role = new Role();
            List<Role> result = new List<Role>();

            try
            {
                result = helper.getMultipleRecord(role).Where(t => t.Language == Language.GetLanguage()).ToList();
                log.Info("Get Role List Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Get Role List Error: ", ex);
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Loads one role by id. The lookup key is a Role with only RoleId set. It returns null
        /// when the read throws.
        /// </summary>
        public static Role getRole(int roleId)
        {
            DBHelper helper = new DBHelper(ConnectionString, SqlEngine);
            Role role = new Role();
            role.RoleId = roleId;
            Role result = new Role();

            try
            {
                result = helper.getRecord(role);
                log.Info("Get Role Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Get Role Error: ", ex);
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Sets the role's language to the current one before inserting, so the role is listed by
        /// getRoleList in that language.
        /// </summary>
        public static bool InsertRole(ref Role role)
        {
            var action = string.Empty;
            DBHelper helper = new DBHelper(ConnectionString, SqlEngine);
            
            try
            {
                role.Language = Language.GetLanguage();
                action = helper.insertRecord(ref role);
                log.Info("Insert Role with RoleId = " + role.RoleId + " Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Insert Role with RoleId = " + role.RoleId + ". Error: ", ex);
                action = ex.Message;
            }

            // Empty means success, and an exception's message means failure.
            return string.IsNullOrEmpty(action) == true ? true : false;
        }

        /// <summary>
        /// The update also overwrites the role's language with the current one, so a role edited
        /// while another language is active moves to that language's list.
        /// </summary>
        public static bool UpdateRole(Role role)
        {
            var action = string.Empty;
            DBHelper helper = new DBHelper(ConnectionString, SqlEngine);

            try
            {
                role.Language = Language.GetLanguage();
                action = helper.updateRecord(role);
                log.Info("Update Role with RoleId = " + role.RoleId + " Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Update Role with RoleId = " + role.RoleId + ". Error: ", ex);
                action = ex.Message;
            }

            // Empty means success, and an exception's message means failure.
            return string.IsNullOrEmpty(action) == true ? true : false;
        }

        /// <summary>
        /// Deletes the role's row and returns true when the helper reports no error. Nothing here
        /// checks whether other records still refer to the role.
        /// </summary>
        public static bool DeleteRole(Role role)
        {
            var action = string.Empty;
            DBHelper helper = new DBHelper(ConnectionString, SqlEngine);
            
            try
            {
                action = helper.deleteRecord(role);
                log.Info("Delete Role with RoleId = " + role.RoleId + " Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Delete Role with RoleId = " + role.RoleId + ". Error: ", ex);
                action = ex.Message;
            }

            // Empty means success, and an exception's message means failure.
            return string.IsNullOrEmpty(action) == true ? true : false;
        }

        /// <summary>
        /// Inserts a pre-registration by ref, so any change the helper makes to the object is
        /// visible to the caller. Unlike roles and visit reasons, no language is set.
        /// </summary>
        public static bool InsertPreRegistration(ref PreRegistration preregistration)
        {
            var action = string.Empty;
            DBHelper helper = new DBHelper(ConnectionString, SqlEngine);

            try
            {
                action = helper.insertRecord(ref preregistration);
                log.Info("Insert PreRegistration with PreRegistrationId = " + preregistration.PreRegistrationId + " Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Insert PreRegistration with PreRegistrationId = " + preregistration.PreRegistrationId + ". Error: ", ex);
                action = ex.Message;
            }

            

            // Empty means success, and an exception's message means failure.
            return string.IsNullOrEmpty(action) == true ? true : false;
        }

        /// <summary>
        /// Writes the pre-registration's fields to its row and returns false if the update throws.
        /// </summary>
        public static bool UpdatePreRegistration(PreRegistration preregistration)
        {
            var action = string.Empty;
            DBHelper helper = new DBHelper(ConnectionString, SqlEngine);

            try
            {
                action = helper.updateRecord(preregistration);
                log.Info("Update PreRegistration with PreRegistrationId = " + preregistration.PreRegistrationId + " Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Update PreRegistration with PreRegistrationId = " + preregistration.PreRegistrationId + ". Error: ", ex);
                action = ex.Message;
            }

            

            // Empty means success, and an exception's message means failure.
            return string.IsNullOrEmpty(action) == true ? true : false;
        }

        /// <summary>
        /// Returns every visitor row, active or not, with no language filter. It returns null when
        /// the read throws.
        /// </summary>
        public static List<Visitor> getVisitorList()
        {
            DBHelper helper = new DBHelper(ConnectionString, SqlEngine);
            Visitor visitor = new Visitor();
            List<Visitor> result = new List<Visitor>();

            try
            {
                result = helper.getMultipleRecord(visitor);
                log.Info("Get Visitor List Success");
            }
            catch (Exception ex)
            {                
                log.Fatal("Get Visitor List Error: ", ex);
                result = null;
            }

            return result;
        }

        public static List<Visitor> getActiveVisitorListByName()
        {
            // Removes duplicates by Visitor's equality, then sorts on first name and last name
            // joined with no separator. For example, Ann Lee sorts on "AnnLee", and a null part
            // counts as empty text when joined.
            var result = getActiveVisitorList().Distinct().OrderBy(t => t.FirstName + t.LastName).ToList();
            return result;
        }

        public static List<Visitor> getActiveVisitorListByDocNumber()
        {
            // Same distinct step as the name-sorted list, but ordered by document number instead.
            var result = getActiveVisitorList().Distinct().OrderBy(t => t.DocNumber).ToList();
            return result;
        }
    }
}
