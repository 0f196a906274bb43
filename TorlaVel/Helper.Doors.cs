/*
 * Reads and writes the data behind entrances, access-control doors, card codes and card statuses,
 * and also manages the program's stored connection strings. Most methods build a new DBHelper from
 * the class's ConnectionString and SqlEngine members for each call. The methods that query the
 * third-party door tables also pass ConnectionStringThirdParty and sqlEngineThirdParty. Every
 * database call is wrapped in try/catch, and the error goes to log. Failure results differ by
 * method: some return null, some an empty list, some false, and the connection-string methods an
 * empty string. Connection strings are kept in the executable's config file, encrypted with
 * Rijndael.Instance, and split into their parts by plain text matching.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using TorlaVelDAL;
using TorlaVelDAL.Entities;
using System.Collections.ObjectModel;
using System.Reflection;
using System.IO.Ports;
using System.Configuration;
using System.Data;
using System.Drawing.Printing;
using Microsoft.Reporting.WinForms;
using Microsoft.Practices.Prism.Mvvm;
using AForge.Video.DirectShow;
using System.Drawing.Imaging;
using System.Windows.Ink;

using log4net;

namespace TorlaVel
{
    public static partial class Helper
    {
        /// <summary>
        /// Returns null, not an empty list, when the query fails; getEntranceMachineDoor then
        /// returns null.
        /// </summary>
        public static List<EntranceMachineDoor> getEntranceMachineList()
        {
            // Each call gets its own DBHelper, and none is kept between calls, so nothing is
            // cached: every lookup in this class reads the database again.
            DBHelper dbHelper = new DBHelper(ConnectionString, SqlEngine);
            EntranceMachineDoor entranceMachineDoor = new EntranceMachineDoor();
            List<EntranceMachineDoor> entranceMachineDoorList = new List<EntranceMachineDoor>();

            try
            {
                // The whole table is loaded; callers such as getEntranceMachineDoor do their
                // filtering in memory.
                entranceMachineDoorList = dbHelper.getMultipleRecord<EntranceMachineDoor>(entranceMachineDoor);

                log.Info("Get entrance Machine Door List Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Get entrance Machine Door List Error: ", ex);
                entranceMachineDoorList = null;
            }

            return entranceMachineDoorList;
        }

        public static EntranceMachineDoor getEntranceMachineDoor(Entrance entrance)
        {
            // With several mappings for the same entrance, the first in the returned list order
            // wins; with none, FirstOrDefault gives null.
            return (getEntranceMachineList()?.FirstOrDefault(t => t.EntranceId == entrance.EntranceId));
        }

        public static bool DeleteEntranceMachineDoor(EntranceMachineDoor entranceMachineDoor)
        {
            DBHelper dbHelper = new DBHelper(ConnectionString, SqlEngine);
            EntranceMachineDoor entranceMachine = new EntranceMachineDoor();
            string status = string.Empty;

            try
            {
                // deleteRecord reports its outcome as a string, and an empty string is what the
                // return below treats as success.
                status = dbHelper.deleteRecord<EntranceMachineDoor>(entranceMachineDoor);

                log.Info("Delete entrance Machine Door Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Delete entrance Machine Door Error: ", ex);
                // Storing the exception message here makes the method return false, because the
                // message is not empty.
                status = ex.Message;
            }


            return string.IsNullOrEmpty(status);

        }

        public static List<MachineDoor> getMachineList()
        {
            // The four-argument DBHelper also gets the third-party connection, which the query
            // below needs for the acc_door and Machines tables.
            DBHelper dbHelper = new DBHelper(ConnectionString, SqlEngine, ConnectionStringThirdParty, sqlEngineThirdParty);
            List<MachineDoor> machineDoorList = new List<MachineDoor>();

            MachineDoor machineDoor = new MachineDoor();
            Parameter parameter = new Parameter();
            List<Parameter> parameterList = new List<Parameter>();

            string sqlStatement1 = "SELECT	m.MachineAlias, ad.door_name";
            string sqlStatement2 = "FROM acc_door ad INNER JOIN Machines m ON m.ID = ad.device_id";
            string sqlStatement3 = string.Empty;
            string sqlStatement4 = string.Empty;

            // The parts are joined with line breaks. The third and fourth parts are empty here, so
            // the statement has no WHERE clause and returns every door with its machine alias.
            string sqlStatement = string.Format("{0}\r\n {1}\r\n {2}\r\n {3}", sqlStatement1, sqlStatement2, sqlStatement3, sqlStatement4);

            try
            {
                machineDoorList = dbHelper.getMultipleRecord<MachineDoor>(machineDoor, false, parameterList, sqlStatement, true);
            }
            catch (Exception ex)
            {
                // On error the list built at the top is returned unchanged, so a failed query
                // looks the same as a query with no rows.
                log.Fatal("Get Query List Error: ", ex);
            }

            return machineDoorList;
        }

        /// <summary>
        /// Reads check-in events from the third-party database from startDateTime on, of one user
        /// and at one door when they are given. Each event carries its user's badge number, the
        /// machine alias and the event point name. If the query throws, the error is logged and the
        /// list stays empty, so callers never get null from this method.
        /// </summary>
        public static List<CheckinOutDoor> getCheckinOutDoorList(DateTime startDateTime, int userId = 0, string doorName = "")
        {
            DBHelper dbHelper = new DBHelper(ConnectionString, SqlEngine, ConnectionStringThirdParty, sqlEngineThirdParty);
            List<CheckinOutDoor> checkinOutDoorList = new List<CheckinOutDoor>();

            CheckinOutDoor checkinOutDoor = new CheckinOutDoor();
            Parameter parameter = new Parameter();
            List<Parameter> parameterList = new List<Parameter>();

            string sqlStatementFilter = String.Empty;
            string doorNameFilter = string.Empty;

            // A userId of zero or below leaves the user filter off, so events of all users are
            // read.
            if (userId > 0)
            {
                parameter = new Parameter();
                parameter.parameterName = "@USERID";
                parameter.parameterType = typeof(int);
                parameter.parameterValue = userId;
                parameterList.Add(parameter);
                sqlStatementFilter += " AND c.USERID = @USERID";
            }

            // The door filter goes into its own string. It is appended after the user and time
            // filters when the WHERE clause is built.
            if (!string.IsNullOrEmpty(doorName))
            {
                parameter = new Parameter();
                parameter.parameterName = "@DoorName";
                parameter.parameterType = typeof(string);
                parameter.parameterValue = doorName;
                parameterList.Add(parameter);
                doorNameFilter = " AND aml.[event_point_name] = @DoorName";
            }

            // DateTime.MinValue acts as no lower bound: the CHECKTIME filter and its parameter are
            // then left out entirely.
            if (startDateTime != DateTime.MinValue)
            {
                parameter = new Parameter();
                parameter.parameterName = "@StartDateTime";
                parameter.parameterType = typeof(DateTime);
                parameter.parameterValue = startDateTime;
                parameterList.Add(parameter);
                sqlStatementFilter += " AND c.CHECKTIME >= @StartDateTime";
            }

            string sqlStatement1 = "SELECT	c.USERID, u.BadgeNumber, c.CHECKTYPE, c.CHECKTIME, m.MachineAlias, u.CardNo, aml.device_id, aml.[event_point_name]";
            // The join between Machines and acc_monitor_log compares alias and device name under
            // the case-insensitive Latin1_General_CI_AS collation. A name that differs only in
            // letter case still matches.
            string sqlStatement2 = "FROM CHECKINOUT c INNER JOIN USERINFO u ON u.USERID = c.USERID INNER JOIN acc_monitor_log aml ON c.LOGID = aml.id INNER JOIN Machines m ON m.MachineAlias COLLATE Latin1_General_CI_AS = aml.device_name COLLATE Latin1_General_CI_AS";
            // Each filter of this WHERE clause is added above with its parameter, only when its
            // argument is set: a userId above zero, a non-empty doorName, or a startDateTime other
            // than DateTime.MinValue.
            string sqlStatement3 = string.Format("WHERE 1 = 1{0}{1}", sqlStatementFilter, doorNameFilter);
            string sqlStatement4 = string.Empty;

            // Example: userId 7, doorName "Gate A" and a real start time give "WHERE 1 = 1 AND
            // c.USERID = @USERID AND c.CHECKTIME >= @StartDateTime AND aml.[event_point_name] =
            // @DoorName", with three parameters in the list.
            string sqlStatement = string.Format("{0}\r\n {1}\r\n {2}\r\n {3}", sqlStatement1, sqlStatement2, sqlStatement3, sqlStatement4);

            try
            {
                checkinOutDoorList = dbHelper.getMultipleRecord<CheckinOutDoor>(checkinOutDoor, false, parameterList, sqlStatement, true);
            }
            catch (Exception ex)
            {
                log.Fatal("Get Query List Error: ", ex);
            }

            return checkinOutDoorList;
        }

        /// <summary>
        /// Reads every row of the third-party USERINFO table and turns each one into a ThirdParty
        /// object. That object carries both the local property names and the external column names,
        /// plus the row's values. The result is an empty list, not null, when the query fails.
        /// </summary>
        public static List<ThirdParty> getThirdPartyUsers()
        {
            DBHelper dbHelper = new DBHelper(ConnectionString, SqlEngine, ConnectionStringThirdParty, sqlEngineThirdParty);

            string tableName = "USERINFO";
            List<string> columns = new List<string>() {
                                                                "USERID",
                                                                "badgeNumber",
                                                                "Name",
                                                                "lastname",
                                                                "CardNo"
                                                      };
            // No conditions are added to this list, so customQuery is given an empty filter.
            List<WhereObject> whereObjectList = new List<WhereObject>();
            DataTable dataTable = new DataTable(tableName);

            ThirdParty thirdParty;
            List<ThirdParty> thirdPartie = new List<ThirdParty>();

            // Each pair links a local property name to a USERINFO column. extUserId goes with
            // USERID, FirstName with Name, LastName with lastname, and CardNumber with CardNo.
            string filterPropertyName = "extUserId";
            string filterColumnName = "USERID";

            string dataPropertyName1 = "FirstName";
            string dataColumnName1 = "Name";

            string dataPropertyName2 = "LastName";
            string dataColumnName2 = "lastname";

            string dataPropertyName3 = "CardNumber";
            string dataColumnName3 = "CardNo";

            try
            {
                dataTable = dbHelper.customQuery(tableName, columns, whereObjectList);
            }
            catch (Exception ex)
            {
                log.Fatal("Get External Card User  Error", ex);
                dataTable = null;
            }

            // A failed query sets dataTable to null, and the empty list is returned instead of
            // reading rows.
            if (dataTable == null)
                return thirdPartie;

            foreach (DataRow dataRow in dataTable.Rows)
            {
                thirdParty = new ThirdParty();
                thirdParty.fieldName1 = filterPropertyName;
                thirdParty.fieldName1Ext = filterColumnName;
                thirdParty.fieldName2 = dataPropertyName1;
                thirdParty.fieldName2Ext = dataColumnName1;
                thirdParty.fieldName3 = dataPropertyName2;
                thirdParty.fieldName3Ext = dataColumnName2;
                thirdParty.fieldName4 = dataPropertyName3;
                thirdParty.fieldName4Ext = dataColumnName3;

                // USERID is read with Field<int>, which throws on a DBNull value; the string
                // columns below come back as null for DBNull instead.
                thirdParty.fieldName1ExtValue = dataRow.Field<int>(thirdParty.fieldName1Ext).ToString();
                thirdParty.fieldName2ExtValue = dataRow.Field<string>(dataColumnName1);
                thirdParty.fieldName3ExtValue = dataRow.Field<string>(dataColumnName2);
                thirdParty.fieldName4ExtValue = dataRow.Field<string>(dataColumnName3);

                thirdPartie.Add(thirdParty);
            }

            return thirdPartie;
        }

        public static CardCode getCardCode(Attendance attendance)
        {
            DBHelper dbHelper = new DBHelper(ConnectionString, SqlEngine);
            CardCode cardCode = new CardCode();

            CardCode storedCardCode = new CardCode();

            int cardCodeId = attendance.CardCodeId;

            try
            {
                // All card codes are loaded and filtered in memory by the attendance's CardCodeId.
                // The result is null when none matches or when the query throws.
                storedCardCode = dbHelper.getMultipleRecord<CardCode>(cardCode).Where(t => t.CardCodeId == cardCodeId).FirstOrDefault();

                log.Info("Get Card Code Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Get Card Code  Error", ex);
                storedCardCode = null;
            }

            return storedCardCode;
        }

        public static Entrance getEntrance(Attendance attendance)
        {
            DBHelper dbHelper = new DBHelper(ConnectionString, SqlEngine);
            CardCode cardCode = new CardCode();

            Entrance entrance = new Entrance();

            try
            {
                // Uses getEntranceList and takes the first entrance with the attendance's
                // EntranceId. The result is null when none matches or when anything throws.
                entrance = getEntranceList().Where(t => t.EntranceId == attendance.EntranceId).FirstOrDefault();

                log.Info("Get Entrance Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Get Card Code  Error", ex);
                entrance = null;
            }

            return entrance;
        }

        /// <summary>
        /// Saves the entrance-to-door mapping so that this path keeps a single stored row per
        /// EntranceId. An existing row for that entrance is updated in place; otherwise a new row
        /// is inserted. The object is passed by ref so that insertRecord can hand back changes to
        /// it.
        /// </summary>
        public static bool InsertOrUpdateEntranceMachine(ref EntranceMachineDoor entranceMachineDoor)
        {
            string status = string.Empty;
            DBHelper dbHelper = new DBHelper(ConnectionString, SqlEngine);
            List<EntranceMachineDoor> entranceMachineDoorList;

            int entranceMachineDoorId;

            try
            {
                entranceMachineDoorList = dbHelper.getMultipleRecord<EntranceMachineDoor>(entranceMachineDoor);
                int entranceId = entranceMachineDoor.EntranceId;
                // When no stored row has this EntranceId, the id comes from a fresh
                // EntranceMachineDoor instead. That id is not above zero unless its constructor
                // sets one, so the insert branch runs.
                entranceMachineDoorId = (entranceMachineDoorList.FirstOrDefault(t => t.EntranceId == entranceId) ?? new EntranceMachineDoor()).EntranceMachineDoorId;

                if (entranceMachineDoorId > 0)
                {
                    // The stored id is copied onto the caller's object before updating, so the
                    // update targets the existing row even if the caller sent no id.
                    entranceMachineDoor.EntranceMachineDoorId = entranceMachineDoorId;
                    status = dbHelper.updateRecord<EntranceMachineDoor>(entranceMachineDoor);
                    log.Info("Update Entrance Machine Door Success");
                }
                else
                {
                    // The by-ref call lets insertRecord change entranceMachineDoor. The ref
                    // parameter of this method then passes those changes back to the caller.
                    status = dbHelper.insertRecord<EntranceMachineDoor>(ref entranceMachineDoor);
                    log.Info("Insert Entrance Machine Door Success");
                }

            }
            catch (Exception ex)
            {
                log.Fatal("Insert ZKUser Error", ex);
                status = ex.Message;
            }

            // Success means the data layer returned an empty status. An exception, such as a
            // failed read of the stored mappings, leaves its message in status, so this returns
            // false. The same holds in DeleteEntranceMachineDoor.
            return string.IsNullOrEmpty(status);


        }

        /// <summary>
        /// Looks up a card status by its text for the current language. The result is null when
        /// none matches or when the query fails.
        /// </summary>
        public static CardStatus getCardStatus(string status)
        {
            DBHelper dbHelper = new DBHelper(ConnectionString, SqlEngine);
            CardStatus cardStatus = new CardStatus();
            CardStatus cardStatusStore = new CardStatus();

            try
            {
                // Both filters run in memory on the full table. The text test lowercases both
                // sides, so "ACTIVE" matches a stored "Active", but only within rows of
                // Language.GetLanguage().
                cardStatusStore = dbHelper.getMultipleRecord<CardStatus>(cardStatus).Where(t => t.Language == Language.GetLanguage()).Where(t => t.Status.ToLower() == status.ToLower()).FirstOrDefault();

                log.Info("Get Card Status Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Get Card Status  Error", ex);
                cardStatusStore = null;
            }

            return cardStatusStore;
        }

        /// <summary>
        /// Finds the status of a card code in the current language. A null card code is treated as
        /// the localized "cardStatusUnavailable" status.
        /// </summary>
        public static CardStatus getCardStatus(CardCode cardCode)
        {
            DBHelper dbHelper = new DBHelper(ConnectionString, SqlEngine);
            CardStatus cardStatus = new CardStatus();
            CardStatus cardStatusStore = new CardStatus();

            try
            {
                if (cardCode != null)
                    cardStatusStore = dbHelper.getMultipleRecord<CardStatus>(cardStatus).Where(t => t.Language == Language.GetLanguage()).Where(t => t.CardStatusId == cardCode.CardStatusId).FirstOrDefault();
                else
                    cardStatusStore = getCardStatus(Language.getString("cardStatusUnavailable"));

                // The CardCodeId is written as "null" when there is no card code, so the log line
                // is built without dereferencing null.
                log.Info("Get Card Code Status (CardCodeId = " + (cardCode != null ? cardCode.CardCodeId.ToString() : "null") + ") Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Get Card Code Status (CardCodeId = " + (cardCode != null ? cardCode.CardCodeId.ToString() : "null") + ") Error", ex);
                cardStatusStore = null;
            }

            return cardStatusStore;
        }

        /// <summary>
        /// Turns the stored mapping of an entrance into a MachineDoor that carries only
        /// MachineAlias and door_name.
        /// </summary>
        public static MachineDoor getMachineDoor(Entrance entrance)
        {
            DBHelper dbHelper = new DBHelper(ConnectionString, SqlEngine);
            MachineDoor machineDoor = new MachineDoor();
            EntranceMachineDoor entranceMachineDoor = new EntranceMachineDoor();

            try
            {
                // With a null entrance no query runs and the empty MachineDoor made above is
                // returned, not null. With no stored mapping the result is null from
                // FirstOrDefault.
                if (entrance != null)
                    machineDoor = dbHelper.getMultipleRecord<EntranceMachineDoor>(entranceMachineDoor).Where(t => t.EntranceId == entrance.EntranceId)
                        .Select(t => new MachineDoor()
                        {
                            MachineAlias = t.MachineAlias,
                            door_name = t.door_name
                        })
                        .FirstOrDefault();

                log.Info("Get Machine Door (EntranceIr = " + (entrance != null ? entrance.EntranceId.ToString() : "null") + ") Success");
            }
            catch (Exception ex)
            {
                // Any exception is logged with the EntranceId, or "null", and makes the result
                // null.
                log.Fatal("Get Machine Door (EntranceIr = " + (entrance != null ? entrance.EntranceId.ToString() : "null") + ") Error", ex);
                machineDoor = null;
            }

            return machineDoor;
        }


        /// <summary>
        /// Same lookup as the other getCardStatus overloads, filtered by CardStatusId within the
        /// current language; null when none matches or on error.
        /// </summary>
        public static CardStatus getCardStatus(int cardStatusId)
        {
            DBHelper dbHelper = new DBHelper(ConnectionString, SqlEngine);
            CardStatus cardStatus = new CardStatus();

            CardStatus cardStatusStore = new CardStatus();

            try
            {
                cardStatusStore = dbHelper.getMultipleRecord<CardStatus>(cardStatus).Where(t => t.Language == Language.GetLanguage()).Where(t => t.CardStatusId == cardStatusId).FirstOrDefault();

                log.Info("Get Card Status Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Get Card Status  Error", ex);
                cardStatusStore = null;
            }

            return cardStatusStore;
        }

        /// <summary>
        /// Wraps each ZKUser row in a ZKUserRole with only zKUser set.
        /// </summary>
        public static List<ZKUserRole> getZKUserDetailList()
        {
            DBHelper dbHelper = new DBHelper(ConnectionString, SqlEngine);
            ZKUser zkUser = new ZKUser();
            List<ZKUser> zkUsers = new List<ZKUser>();

            try
            {
                zkUsers = dbHelper.getMultipleRecord<ZKUser>(zkUser);

                log.Info("Get ZKUser Details Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Get ZKUser Details Error: ", ex);
            }

            // If the query threw, zkUsers is still the empty list created above, so the result is
            // an empty list and not null.
            List<ZKUserRole> zkUserRoles = zkUsers.Select(item =>
                new ZKUserRole
                {
                    zKUser = item
                }
            ).ToList();

            return zkUserRoles;
        }

        /// <summary>
        /// Wraps each CardCode row in a CardDetail. On a failed query the empty starting list gives
        /// an empty result.
        /// </summary>
        public static List<CardDetail> getCardDetailList()
        {
            DBHelper dbHelper = new DBHelper(ConnectionString, SqlEngine);
            CardCode cardCode = new CardCode();
            List<CardCode> cardCodes = new List<CardCode>();

            try
            {
                cardCodes = dbHelper.getMultipleRecord<CardCode>(cardCode);

                log.Info("Get CardCode Details Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Get CardCode Details Error: ", ex);
            }

            // One CardDetail per card code, in the order getMultipleRecord returned them.
            List<CardDetail> cardDetailList = cardCodes.Select(item =>
                new CardDetail
                {
                    cardCode = item
                }
            ).ToList();

            return cardDetailList;
        }

        /// <summary>
        /// Wraps each entrance from getEntranceList in an EntranceDoorDetail. An exception from
        /// getEntranceList leaves the starting empty list, so the result is empty.
        /// </summary>
        public static List<EntranceDoorDetail> getEntranceDoorDetailList()
        {
            DBHelper dbHelper = new DBHelper(ConnectionString, SqlEngine);
            Entrance entrance = new Entrance();
            List<Entrance> entrances = new List<Entrance>();

            try
            {
                entrances = getEntranceList();

                log.Info("Get Entrance Machine Door Details Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Get Entrance Machine Door Details Error: ", ex);
            }

            List<EntranceDoorDetail> entranceDoorDetailList = entrances.Select(item =>
                new EntranceDoorDetail
                {
                    entrance = item
                }
            ).ToList();

            return entranceDoorDetailList;
        }

        /// <summary>
        /// Returns all pre-registrations, or null on error.
        /// </summary>
        public static List<PreRegistration> getPreRegistrationList()
        {
            DBHelper dbHelper = new DBHelper(ConnectionString, SqlEngine);
            PreRegistration preRegistration = new PreRegistration();
            List<PreRegistration> preRegistrations = new List<PreRegistration>();
            ObservableCollection<TorlaVelDAL.Entities.Host> hosts = new ObservableCollection<TorlaVelDAL.Entities.Host>();

            try
            {
                // getHostList runs first inside the same try, so an exception from it also makes
                // the method return null, even before pre-registrations are read.
                getHostList().ForEach(hosts.Add);
                preRegistrations = dbHelper.getMultipleRecord<PreRegistration>(preRegistration);

                log.Info("Get PreRegistration List Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Get PreRegistration List Error: ", ex);
                preRegistrations = null;
            }

            return preRegistrations;
        }

        /// <summary>
        /// Tells whether the role of zkUser has the flag that matches the requested view. It reads
        /// the Role row by the user's RoleId each time it is called.
        /// </summary>
        public static bool userWithAccess(ZKUser zkUser, Privilege view)
        {
            bool result = false;
            DBHelper dbHelper = new DBHelper(ConnectionString, SqlEngine);
            Role role = new Role();
            role.RoleId = zkUser.RoleId;

            try
            {
                // getRecord is given a Role whose only set key is RoleId. Any exception here or in
                // the switch is logged, and the result stays false.
                role = dbHelper.getRecord<Role>(role);

                switch (view)
                {
                    case Privilege.Host:
                        {
                            // Each case grants access only when the role's flag equals true, and
                            // every other value denies it. The later cases follow the same pattern
                            // with their own flags.
                            if (role.hostEnabled == true)
                                result = true;
                            else
                                result = false;

                            break;
                        }
                    case Privilege.Entrance:
                        {
                            if (role.entranceEnabled == true)
                                result = true;
                            else
                                result = false;

                            break;
                        }
                    case Privilege.VisitReason:
                        {
                            if (role.visitReasonEnabled == true)
                                result = true;
                            else
                                result = false;

                            break;
                        }
                    case Privilege.Document:
                        {
                            if (role.documentEnabled == true)
                                result = true;
                            else
                                result = false;

                            break;
                        }
                    case Privilege.Art:
                        {
                            if (role.artEnabled == true)
                                result = true;
                            else
                                result = false;

                            break;
                        }
                    case Privilege.CustomFields:
                        {
                            if (role.customFieldEnabled == true)
                                result = true;
                            else
                                result = false;

                            break;
                        }
                    case Privilege.Report:
                        {
                            if (role.reportEnabled == true)
                                result = true;
                            else
                                result = false;

                            break;
                        }
                    case Privilege.ZkUser:
                        {
                            if (role.zkUserEnabled == true)
                                result = true;
                            else
                                result = false;

                            break;
                        }
                    case Privilege.Database:
                        {
                            if (role.databaseEnabled == true)
                                result = true;
                            else
                                result = false;

                            break;
                        }
                    case Privilege.UserRole:
                        {
                            if (role.userRoleEnabled == true)
                                result = true;
                            else
                                result = false;

                            break;
                        }
                    case Privilege.User:
                        {
                            if (role.userEnabled == true)
                                result = true;
                            else
                                result = false;

                            break;
                        }
                    case Privilege.Role:
                        {
                            if (role.roleEnabled == true)
                                result = true;
                            else
                                result = false;

                            break;
                        }
                    case Privilege.Configuration:
                        {
                            if (role.configurationEnabled == true)
                                result = true;
                            else
                                result = false;

                            break;
                        }
                    case Privilege.ThirdPartySync:
                        {
                            if (role.thirdPartySyncEnabled == true)
                                result = true;
                            else
                                result = false;

                            break;
                        }
                    // A Privilege value without its own case is denied.
                    default:
                        result = false;
                        break;
                }

                log.Info("Check User Access Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Check User Access Error: ", ex);
            }

            return result;
        }

        /// <summary>
        /// Reads the named entry from the connectionStrings section of the executable's config file
        /// and decrypts it with Rijndael.Instance.
        /// </summary>
        public static string GetConnectionStringByName(string name)
        {
            // Assume failure.
            string returnValue = string.Empty;

            try
            {
                // Look for the name in the connectionStrings section.
                System.Configuration.Configuration configuration = ConfigurationManager.OpenExeConfiguration(System.Reflection.Assembly.GetExecutingAssembly().Location);

                // When name is not in the section, the indexer gives null. The dereference then
                // throws, the catch logs it, and the empty string is returned.
                if (configuration != null)
                    returnValue = Rijndael.Instance.Decrypt(configuration.ConnectionStrings.ConnectionStrings[name].ConnectionString);

                log.Info("Get ConnectionString Succes");
            }
            catch (Exception ex)
            {
                log.Fatal("Get ConnectionString Error", ex);
            }

            return returnValue;
        }

        /// <summary>
        /// Encrypts connectionString into the named connectionStrings entry and value into the
        /// engineName appSettings key, then saves the file. The result is true only when both
        /// updates and the save succeed.
        /// </summary>
        private static bool SetConnectionStringByName(string name, string connectionString, string engineName, string value)
        {
            // Assume failure.
            bool result = false;

            // Look for the name in the connectionStrings section.
            try
            {
                System.Configuration.Configuration configuration = ConfigurationManager.OpenExeConfiguration(System.Reflection.Assembly.GetExecutingAssembly().Location);
                // Both the named connection string and the engineName setting must already exist
                // in the file. A missing entry throws before Save, so the file is left unchanged
                // and the result is false.
                configuration.ConnectionStrings.ConnectionStrings[name].ConnectionString = Rijndael.Instance.Encrypt(connectionString);
                configuration.AppSettings.Settings[engineName].Value = Rijndael.Instance.Encrypt(value);
                // Minimal mode writes only changed properties, and the second argument forces the
                // save even if the configuration reports no change.
                configuration.Save(ConfigurationSaveMode.Minimal, true);
                // Refreshing connectionStrings makes later reads through ConfigurationManager see
                // the saved value and not the copy loaded earlier.
                ConfigurationManager.RefreshSection("connectionStrings");
                result = true;

                log.Info("Get ConnectionString Succes");
            }
            catch (Exception ex)
            {
                result = false;
                log.Fatal("Set ConnectionString Error", ex);
            }

            return result;
        }

        /// <summary>
        /// Returns the value of the first semicolon-separated segment whose text contains "Data
        /// Source" or "Server", or an empty string when no segment does.
        /// </summary>
        public static string GetServer(string connectionString)
        {
            string returnValue = string.Empty;
            string[] connectionParameters = connectionString.Split(';');
            if (connectionParameters.Where(t => t.Contains("Data Source") || t.Contains("Server")).Any())
            {
                // Example: "Server=db01;Database=Sales;User ID=app;Password=pw" splits into four
                // segments. "Server=db01" then splits on '=' into ["Server", "db01"], and "db01"
                // is returned. The matching is case-sensitive and does not trim spaces.
                string[] server = connectionParameters.Where(t => t.Contains("Data Source") || t.Contains("Server")).FirstOrDefault().Split('=');
                if (server != null && server.Length > 0)
                    returnValue = server[1];

            }

            return returnValue;
        }

        /// <summary>
        /// Returns the value of the first segment that contains "Database" or "Initial Catalog" but
        /// not "Database Password".
        /// </summary>
        public static string GetDatabase(string connectionString)
        {
            string returnValue = string.Empty;
            string[] connectionParameters = connectionString.Split(';');
            // The exclusion keeps a "Database Password=..." segment from being read as the
            // database name. For the example string above, "Database=Sales" gives "Sales".
            if (connectionParameters.Where(t => !t.Contains("Database Password") && (t.Contains("Database") || t.Contains("Initial Catalog"))).Any())
            {
                string[] database = connectionParameters.Where(t => !t.Contains("Database Password") && (t.Contains("Database") || t.Contains("Initial Catalog"))).FirstOrDefault().Split('=');
                if (database != null && database.Length > 0)
                    returnValue = database[1];

            }

            return returnValue;
        }

        /// <summary>
        /// Only a segment containing "User ID", in exactly that case and spacing, is found; "User
        /// ID=app" gives "app".
        /// </summary>
        public static string GetUserName(string connectionString)
        {
            string returnValue = string.Empty;
            string[] connectionParameters = connectionString.Split(';');
            if (connectionParameters.Where(t => t.Contains("User ID")).Any())
            {
                string[] userName = connectionParameters.Where(t => t.Contains("User ID")).FirstOrDefault().Split('=');
                if (userName != null && userName.Length > 0)
                    returnValue = userName[1];
            }

            return returnValue;
        }

        /// <summary>
        /// Returns the value of the first segment containing "Password" or "Pwd".
        /// </summary>
        public static string GetPassword(string connectionString)
        {
            string returnValue = string.Empty;
            string[] connectionParameters = connectionString.Split(';');

            // Because Contains is used, any key with "Password" in its name matches, and the
            // earliest such segment in the string wins.
            if (connectionParameters.Where(t => t.Contains("Password") || t.Contains("Pwd")).Any())
            {
                string[] password = connectionParameters.Where(t => t.Contains("Password") || t.Contains("Pwd")).FirstOrDefault().Split('=');
                if (password != null && password.Length > 0)
                    returnValue = password[1];
            }

            return returnValue;
        }
    }
}
