/*
 * Static helpers that write and read user, card-code, entrance and ART records, each call building
 * its own DBHelper from the shared ConnectionString and SqlEngine. Write methods (insert, update,
 * delete, log) turn the message DBHelper returns into a bool, and a thrown exception is logged as
 * fatal and counts as failure. Read methods filter the full record set in memory and return null
 * on failure, and the third-party readers use ConnectionStringThirdParty and sqlEngineThirdParty
 * instead. Entrance writes and ART lookups depend on Language.GetLanguage(), so they follow
 * whatever language is current at call time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TorlaVelDAL;
using TorlaVelDAL.Entities;

namespace TorlaVel
{
    public static partial class Helper
    {

        /// <summary>
        /// Stores one login event row linking the user, its role and the entrance; the ZKUserLogin
        /// is local, so anything insertRecord writes back into it through ref is not returned to
        /// the caller.
        /// </summary>
        public static bool logUser(ZKUser zkUser, Entrance entrance)
        {
            // Starts empty so that a call returning an empty or null message counts as success.
            string errorMessage = string.Empty;
            var dbHelperZkUser = new DBHelper(ConnectionString, SqlEngine);

            var zkUserLogin = new ZKUserLogin()
            {
                EntranceId = entrance.EntranceId,
                EventTypeId = (int)EventType.Login,
                RoleId = zkUser.RoleId,
                ZKUserId = zkUser.ZKUserId
            };

            try
            {
                errorMessage = dbHelperZkUser.insertRecord<ZKUserLogin>(ref zkUserLogin);
                log.Info("Login ZKUser Success");
            }
            catch (Exception e)
            {
                log.Fatal("Login ZKUser Error: ",e);
                errorMessage = e.Message;
            }

            // The result is true exactly when no message came back from the insert; an exception
            // leaves its message in errorMessage.
            return string.IsNullOrEmpty(errorMessage);
        }

        /// <summary>
        /// Writes the given ZKUser with updateRecord; true only when the returned message is null
        /// or empty, and any exception is logged and gives false.
        /// </summary>
        public static bool UpdateUser(ZKUser zkuser)
        {
            string errorMessage = string.Empty;
            var dbHelperZkUser = new DBHelper(ConnectionString, SqlEngine);
            
            try
            {
                errorMessage = dbHelperZkUser.updateRecord<ZKUser>(zkuser);
                log.Info("Update ZKUser Success");
            }
            catch (Exception e)
            {
                log.Fatal("Update ZKUser Error: ", e);
                errorMessage = e.Message;
            }

            return string.IsNullOrEmpty(errorMessage);
        }

        /// <summary>
        /// The caller's variable goes to insertRecord by ref, so whatever insertRecord assigns to
        /// it reaches the caller even when the method returns false.
        /// </summary>
        public static bool InsertCardCode(ref CardCode cardCode)
        {
            string errorMessage = string.Empty;
            var dbHelperCardCode = new DBHelper(ConnectionString, SqlEngine);
         
            try
            {
                errorMessage = dbHelperCardCode.insertRecord<CardCode>(ref cardCode);
                log.Info("Insert Card Code Success");
            }
            catch (Exception e)
            {
                log.Fatal("Insert Card Code Error: ", e);
                errorMessage = e.Message;
            }

            return string.IsNullOrEmpty(errorMessage);
        }


        /// <summary>
        /// Single-record update; the list overload below calls this once per card.
        /// </summary>
        public static bool UpdateCardCode(CardCode cardCode)
        {
            string errorMessage = string.Empty;
            var dbHelperCardCode = new DBHelper(ConnectionString, SqlEngine);

            try
            {
                errorMessage = dbHelperCardCode.updateRecord<CardCode>(cardCode);
                log.Info("Update Card Code Success");
            }
            catch (Exception e)
            {
                log.Fatal("Update Card Code Error: ", e);
                errorMessage = e.Message;
            }

            return string.IsNullOrEmpty(errorMessage);
        }



        /// <summary>
        /// Because of the &amp;&amp; short-circuit, the first failure stops all later updates. For
        /// [a, b, c] with b failing, c is never attempted and the result is false. An empty list
        /// gives true, and a null list throws from foreach outside any try.
        /// </summary>
        public static bool UpdateCardCode(List<CardCode> cardCodeList)
        {
            bool result = true;
          
            foreach (var cardCode in cardCodeList)
            {
              result =  result && UpdateCardCode(cardCode);
            }

            return result;
        }
       
    
        /// <summary>
        /// Returns the ART with the same ARTId in the current language, or null when none matches
        /// or the read throws.
        /// </summary>
        public static ART getCurrentART(ART Art)
        {
            var dbHelperArt = new DBHelper(ConnectionString, SqlEngine);
            var artEntity = new ART();
            ART currArt = new ART();
            try
            {
                // All ART rows are fetched and then filtered in memory; both the language and the
                // ARTId must match, and FirstOrDefault yields null when nothing does.
                currArt = dbHelperArt.getMultipleRecord<ART>(artEntity).Where(t=>t.Language== Language.GetLanguage()).Where(t => t.ARTId == Art.ARTId).FirstOrDefault();
                log.Info("Get Current ART Succes");
            }
            catch (Exception e)
            {
                log.Fatal("Get Current ART Error: ", e);
                currArt = null;
            }

            return currArt;
        }


        /// <summary>
        /// The language is set on the caller's entrance before the insert, so it stays set even
        /// when the insert fails.
        /// </summary>
        public static bool InsertEntrance(ref Entrance entrance)
        {
            string errorMessage = string.Empty;
            var dbHelperEntrance = new DBHelper(ConnectionString, SqlEngine);

            try
            {
                entrance.Language = Language.GetLanguage();
                errorMessage = dbHelperEntrance.insertRecord<Entrance>(ref entrance);
                log.Info("Insert Entrance Success");
            }
            catch (Exception e)
            {
                log.Fatal("Insert Entrance Error", e);
                errorMessage = e.Message;
            }

            return string.IsNullOrEmpty(errorMessage);
        }


        /// <summary>
        /// Success means deleteRecord returned a null or empty message; exceptions are logged and
        /// give false.
        /// </summary>
        public static bool DeleteEntrance(Entrance entrance)
        {
            string errorMessage = string.Empty;
            var dbHelperEntrance = new DBHelper(ConnectionString, SqlEngine);
          
            try
            {
                errorMessage = dbHelperEntrance.deleteRecord<Entrance>(entrance);
                log.Info("Delete Card Success");
            }
            catch (Exception e)
            {
                log.Fatal("Delete Card Error", e);
                errorMessage = e.Message;
            }

            return string.IsNullOrEmpty(errorMessage);
        }

        public static bool UpdateEntrance(Entrance entrance)
        {
            string errorMessage = string.Empty;
            var dbHelperEntrance = new DBHelper(ConnectionString, SqlEngine);
            
            try
            {
                // Overwrites any language the entrance already had with the current one, on the
                // caller's object, before the update is tried.
                entrance.Language = Language.GetLanguage();
                errorMessage = dbHelperEntrance.updateRecord<Entrance>(entrance);
                log.Info("Insert Entrance Success");
            }
            catch (Exception e)
            {
                log.Fatal("Insert Entrance Error: ", e);
                errorMessage = e.Message;
            }

            return string.IsNullOrEmpty(errorMessage);
        }

        /// <summary>
        /// Inserts the user by ref, so anything insertRecord assigns back to the variable is
        /// visible to the caller.
        /// </summary>
        public static bool InsertZkUser(ref ZKUser zkUser)
        {
            string errorMessage = string.Empty;
            var dbHelperZkUser = new DBHelper(ConnectionString, SqlEngine);

            try
            {
                errorMessage = dbHelperZkUser.insertRecord<ZKUser>(ref zkUser);
                log.Info("Insert ZKUser Success");
            }
            catch (Exception e)
            {
                log.Fatal("Insert ZKUser Error", e);
                errorMessage = e.Message;
            }

            return string.IsNullOrEmpty(errorMessage);
        }

        public static bool UpdateZkUser(ZKUser zkUser)
        {
            string errorMessage = string.Empty;
            var dbHelperZkUser = new DBHelper(ConnectionString, SqlEngine);

            try
            {
                errorMessage = dbHelperZkUser.updateRecord<ZKUser>(zkUser);
                log.Info("Update ZKUser Success");
            }
            catch (Exception e)
            {
                log.Fatal("Update ZKUser Error", e);
                errorMessage = e.Message;
            }

            return string.IsNullOrEmpty(errorMessage);
        }

        /// <summary>
        /// Unlike the card-code list overload, every user is attempted even after a failure. For
        /// [a, b, c] with b failing, a, b and c are all updated and the result is false. An empty
        /// list gives true.
        /// </summary>
        public static bool UpdateUserRole(List<ZKUser> zkUserList)
        {
            bool result = true;
            foreach (var zkUser in zkUserList)
            {
                if (!UpdateZkUser(zkUser)) result = false;
            }

            return result;
        }

        /// <summary>
        /// Success means deleteRecord returned a null or empty message; exceptions are logged and
        /// give false.
        /// </summary>
        public static bool DeleteZkUser(ZKUser zkUser)
        {
            string errorMessage = string.Empty;
            var dbHelperZkUser = new DBHelper(ConnectionString, SqlEngine);

            try
            {
                errorMessage = dbHelperZkUser.deleteRecord<ZKUser>(zkUser);
                log.Info("Delete ZKUser Success");
            }
            catch (Exception e)
            {
                log.Fatal("Delete ZKUser Error", e);
                errorMessage = e.Message;
            }

            return string.IsNullOrEmpty(errorMessage);
        }

        /// <summary>
        /// Returns the first card code whose CardCodeValue equals the argument, or null when none
        /// matches or the read fails.
        /// </summary>
        public static CardCode getCardCode(string cardCodeValue)
        { 
            var dbHelperCardCode = new DBHelper(ConnectionString, SqlEngine);

            var cardCodeEntity = new CardCode();
            CardCode cardCode = new CardCode();
            try
            {
                // Loads every card code and compares in memory with string ==, which is ordinal
                // and case-sensitive.
                cardCode = dbHelperCardCode.getMultipleRecord<CardCode>(cardCodeEntity).Where(t =>t.CardCodeValue== cardCodeValue).FirstOrDefault();
                log.Info("Get Card Code Success");
            }
            catch (Exception e)
            {
                log.Fatal("Get Card Code  Error", e);
                cardCode = null;
            }
          

            return cardCode;
        }

        /// <summary>
        /// Looks up one person in the linked time-attendance USERINFO table by its numeric USERID
        /// and maps the name fields onto a new, unsaved CardCode; null when the read fails or no
        /// person has that USERID.
        /// </summary>
        public static CardCode getThirdPartyUser(int externalId)
        {
            // This helper receives both the main and the third-party connection settings, and
            // customQuery below reads through it.
            var dbHelperThirdParty =
                            new DBHelper(ConnectionString, SqlEngine, ConnectionStringThirdParty, 
                            sqlEngineThirdParty);

  
            var tableExt = "USERINFO";
            var columns = new List<string> { "USERID", "badgeNumber", "Name", "lastname", "CardNo" };
            var wh = new List<WhereObject>();
            var table = new System.Data.DataTable(tableExt);

            // A single equality filter on USERID with the int type of the argument.
            var whUser = new WhereObject("USERID", "=", externalId, externalId.GetType(), "");
            wh.Add(whUser);
         

            CardCode cardCode = new CardCode();

            try
            {
                // Reads only the listed columns of USERINFO that pass the filter.
                table = dbHelperThirdParty.customQuery(tableExt, columns, wh);
            }
            catch (Exception e)
            {
                log.Fatal("Get External Card User  Error", e);
                table = null;
            }

            // A failed query has already been logged and set table to null, so both failure and
            // "no such person" return null.
            if (table == null || table.Rows.Count == 0)
                return null;

            // Only the first returned row is used. The id is stored as its decimal string, so 42
            // becomes "42", and Field<string> yields null for a DBNull name.
            cardCode.extUserId = externalId.ToString();
            cardCode.FirstName = table.Rows[0].Field<string>("Name");
            cardCode.LastName = table.Rows[0].Field<string>("lastname");
            var cardNo = table.Rows[0].Field<string>("CardNo");
            var userId =table.Rows[0].Field<int>("USERID");          

            return cardCode;

        }

        /// <summary>
        /// Reads all USERINFO rows from the third-party database. An empty third-party connection
        /// string skips the read and returns an empty list, while an exception returns null.
        /// </summary>
        public static List<UserInfo> getUserInfoList()
        { 
            var dbHelperUserInfoThirdParty = new DBHelper(ConnectionStringThirdParty, sqlEngineThirdParty);
            var infoEntity = new UserInfo();
            List<UserInfo> uiList = new List<UserInfo>();
            try
            {
                if (!string.IsNullOrEmpty(ConnectionStringThirdParty))
                {
                    uiList = dbHelperUserInfoThirdParty.getMultipleRecord<UserInfo>(infoEntity).ToList();
                    log.Info("Get User Info List Success");
                }             

            }
            catch (Exception e)
            {
                log.Fatal("Get User Info  Error", e);
                uiList = null;
            }


            return uiList;
        }


        /// <summary>
        /// Returns the root department (SUPDEPTID 0) followed by its direct children only, so
        /// deeper levels are left out. With root DEPTID 1, rows with SUPDEPTID 1 follow it, but a
        /// row under one of those children does not.
        /// </summary>
        public static List<Departments> getDepartmentList()
        {
            var dbHelperDepartmentThirdParty = new DBHelper(ConnectionStringThirdParty, sqlEngineThirdParty);
            var departmentEntity = new Departments();
            Departments departmentMain = new Departments();
            List<Departments> deptList = new List<Departments>();
            try
            {
                if (!string.IsNullOrEmpty(ConnectionStringThirdParty))
                {
                    // The first row with SUPDEPTID 0 is taken as the root, even if several rows
                    // have SUPDEPTID 0.
                    departmentMain = dbHelperDepartmentThirdParty.getMultipleRecord<Departments>(departmentEntity).FirstOrDefault(t => t.SUPDEPTID == 0);
                    
                    if (departmentMain != null)
                    {
                        deptList.Add(departmentMain);
                        // A second full fetch supplies the children, which are appended after the
                        // root in the order returned.
                        dbHelperDepartmentThirdParty.getMultipleRecord<Departments>(departmentEntity).Where(t => t.SUPDEPTID == departmentMain.DEPTID).ToList().ForEach(deptList.Add);
                    }
                    else deptList = null;

               
                    log.Info("Get Departments Info List Success");
                }
                  
            }
            catch (Exception e)
            {
                log.Fatal("Get Departments Info  Error", e);
                deptList = null;
            }
          
            return deptList;
        }

    }   
}
