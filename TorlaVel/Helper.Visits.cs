/*
 * Data-access helpers for the visit workflow: visitors, their attendances, entry cards, card
 * statuses, ART records and insurance coverages. Each method builds its own DBHelper from the
 * shared ConnectionString and SqlEngine, reads or writes entities, and logs the outcome through
 * the shared log. Most lookups load every record of a type and filter in memory with LINQ, and
 * card lookups first turn a localized status name into a status id through getCardStatus. Insert,
 * update and delete wrappers report success as a bool built from the error message DBHelper
 * returns. CloseVisit combines these steps: it releases a card and stamps check-out data on the
 * matching attendances.
 */
using Microsoft.Reporting.WinForms;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO.Ports;
using System.Linq;
using System.Security.Principal;
using TorlaVelDAL;
using TorlaVelDAL.Entities;

namespace TorlaVel
{
    public static partial class Helper
    {
        /// <summary>
        /// Returns visitors that have at least one attendance without a check-out time. Both tables
        /// are read in full and joined on VisitorId, so a visitor with two open attendances appears
        /// twice in the result. The visitor read runs before the try block, so a failure there
        /// reaches the caller; a failure while reading attendances or joining returns null instead.
        /// </summary>
        public static List<Visitor> getActiveVisitorList()
        {
            var dbHelper = new DBHelper(ConnectionString, SqlEngine);
            var SearchVisitor = new Visitor();
            var visitors = dbHelper.getMultipleRecord(SearchVisitor);

            var SearchAttendance = new Attendance();
            var Attendances = new List<Attendance>();
            List<Visitor> activeVisitors = new List<Visitor>();

            try
            {
                Attendances = dbHelper.getMultipleRecord(SearchAttendance).Where(t => !t.CheckOutDateTime.HasValue).ToList();
                activeVisitors = (from v in visitors join a in Attendances on v.VisitorId equals a.VisitorId select v).ToList();

                log.Info("Get Active Visitor List Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Get Active Visitor List Error: ", ex);
                Attendances = null;
                activeVisitors = null;
            }

            return activeVisitors;
        }

        /// <summary>
        /// An attendance counts as open when its CheckOutDateTime has no value; the filter runs in
        /// memory over the full list from getAttendanceList.
        /// </summary>
        public static List<Attendance> getActiveAttendanceList()
        {
            return getAttendanceList().Where(t => !t.CheckOutDateTime.HasValue).ToList();
        }

        /// <summary>
        /// Finds the first visitor from getVisitorList that meets every criterion at once, using
        /// case-insensitive substring tests for name, phone and company. A blank criterion matches
        /// anything, because Contains with an empty string is true. For example, FullName "ann"
        /// with everything else blank matches the first visitor whose "First Last" lowercased
        /// contains "ann", such as "Joanne Smith". Returns null when all criteria are blank, when
        /// nothing matches, or when an exception is caught.
        /// </summary>
        public static Visitor getVisitor(string FullName, DocType SelectedDoctype, string DocNumber, string PhoneNumber, string SelectedCompany, string Comment, bool IsMale, bool IsFemale)
        {
            // IsMale wins when both flags are set. With neither flag the empty string turns off
            // the gender test below.
            var Gender = IsMale ? "M" : IsFemale ? "F" : "";
            // A null doc type falls back to the DocTypeId of a new DocType. When that id is 0, the
            // doc type test in the query passes for every visitor.
            var DocTypeId = (SelectedDoctype ?? new DocType()).DocTypeId;

            Visitor visitor = new Visitor();

            try
            {

                // With every criterion blank, no search runs, so an empty form yields null instead
                // of whatever visitor happens to come first in the list.
                if (String.IsNullOrEmpty(FullName) && SelectedDoctype == null && String.IsNullOrEmpty(DocNumber) && String.IsNullOrEmpty(PhoneNumber) && String.IsNullOrEmpty(SelectedCompany) && String.IsNullOrEmpty(Comment) && String.IsNullOrEmpty(Gender))
                    visitor = null;

                else
                    visitor = getVisitorList()
                        .FirstOrDefault(t => (t.FirstName + " " + t.LastName).ToLower().Contains((FullName ?? String.Empty).ToLower()) &&
                        (t.PhoneNumber ?? String.Empty).ToLower().Contains((PhoneNumber ?? String.Empty).ToLower()) &&
                        (t.Company ?? String.Empty).ToLower().Contains((SelectedCompany ?? String.Empty).ToLower()) &&
                        (t.Gender ?? String.Empty).ToUpper().Contains(Gender) &&
                        (t.DocNumber.ToString() ?? String.Empty).ToUpper().Contains(DocNumber ?? String.Empty) &&
                       (t.DocTypeId == DocTypeId || DocTypeId == 0));

                log.Info("Get Visitor: " + FullName + " Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Get Visitor: " + FullName + " Error: ", ex);
                visitor = null;
            }

            return visitor;
        }

        /// <summary>
        /// Loads one record through DBHelper.getRecord, with qVisitor as the query object. A null
        /// argument gives null. If getRecord throws, the method returns the new Visitor created
        /// before the try block, not null.
        /// </summary>
        public static Visitor getVisitor(Visitor qVisitor)
        {
            Visitor visitor = new Visitor();

            try
            {
                if (qVisitor == null)
                    visitor = null;
                else
                {
                    var dbHelper = new DBHelper(ConnectionString, SqlEngine);
                    visitor = dbHelper.getRecord(qVisitor);

                    log.Fatal("Get Visitor (VisitorId = " + qVisitor.VisitorId + ") Success");
                }
            }
            catch (Exception ex)
            {
                log.Fatal("Get Visitor (VisitorId = " + qVisitor.VisitorId + ") Error: ", ex);
            }

            return visitor;
        }

        /// <summary>
        /// Matches the attendance's VisitorId against the list from getVisitorList. The result is
        /// null when no visitor matches or when an exception is caught.
        /// </summary>
        public static Visitor getVisitor(Attendance attendance)
        {
            Visitor visitor = new Visitor();

            try
            {
                visitor = getVisitorList().FirstOrDefault(t => t.VisitorId == attendance.VisitorId);

                log.Fatal("Get Visitor (VisitorId = " + attendance.VisitorId + ") Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Get Visitor (VisitorId = " + attendance.VisitorId + ") Error: ", ex);
                visitor = null;
            }

            return visitor;
        }

        /// <summary>
        /// DBHelper.insertRecord returns an error message. Success means that message is null or
        /// empty and nothing was thrown. The visitor is passed by ref so the helper can replace the
        /// caller's reference. The VisitorId is logged after the call returns.
        /// </summary>
        public static bool InsertVisitor(ref Visitor visitor)
        {
            string ErrorMessage = String.Empty;
            var dbHelper = new DBHelper(ConnectionString, SqlEngine);

            try
            {
                ErrorMessage = dbHelper.insertRecord(ref visitor);

                log.Info("Insert Visitor with VisitorId = " + visitor.VisitorId.ToString() + " Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Delete Visitor with VisitorId = " + visitor.VisitorId.ToString() + ". Error: ", ex);
                ErrorMessage = ex.Message;
            }

            return String.IsNullOrEmpty(ErrorMessage) ? true : false;
        }

        /// <summary>
        /// Follows the same insert pattern as InsertVisitor, applied to an AttendanceData record,
        /// and logs its AttendanceDataId after the call.
        /// </summary>
        public static bool InsertAttendanceData(ref AttendanceData attendanceData)
        {
            string ErrorMessage = String.Empty;
            var dbHelper = new DBHelper(ConnectionString, SqlEngine);

            try
            {
                ErrorMessage = dbHelper.insertRecord(ref attendanceData);

                log.Info("Insert AttendanceData with AttendanceDataId = " + attendanceData.AttendanceDataId.ToString() + " Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Insert AttendanceData with AttendanceDataId = " + attendanceData.AttendanceDataId.ToString() + ". Error: ", ex);
                ErrorMessage = ex.Message;
            }

            return String.IsNullOrEmpty(ErrorMessage) ? true : false;
        }

        /// <summary>
        /// Follows the same insert pattern, applied to an Attendance record. The logged
        /// AttendanceId is read after insertRecord returns.
        /// </summary>
        public static bool InsertAttendance(ref Attendance attendance)
        {
            string ErrorMessage = String.Empty;
            var dbHelper = new DBHelper(ConnectionString, SqlEngine);

            try
            {
                ErrorMessage = dbHelper.insertRecord(ref attendance);

                log.Info("Insert Attendance with AttendanceId = " + attendance.AttendanceId.ToString() + " Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Insert Attendance with AttendanceId = " + attendance.AttendanceId.ToString() + ". Error: ", ex);
                ErrorMessage = ex.Message;
            }

            return String.IsNullOrEmpty(ErrorMessage) ? true : false;
        }

        /// <summary>
        /// Branch precedence: a visitor closes that visitor's open attendances; with no visitor,
        /// a card and no attendanceId closes the card's open attendances; otherwise a
        /// positive attendanceId closes just that one. Each closed attendance gets the same
        /// check-out time, key and leaving entrance.
        /// </summary>
        public static bool CloseVisit(Visitor SelectedVisitor, CardCode SelectedCardCode, DateTime? closeDateTime, Entrance SelectedEntrance, bool IsBlacklisted, int attendanceId = 0,bool toDropBox = false)
        {
            // Result starts true and can only be lowered. Any failed write or caught exception
            // makes the whole call report false, but writes that already succeeded are not undone.
            var Result = true;
            string ErrorMessage = String.Empty;
            Attendance SearchAttendance = new Attendance();
            // The timestamp is taken once, before any branch, so every attendance closed in this
            // call gets the same check-out time.
            var checkOutTime = closeDateTime ?? DateTime.Now;
            // The key concatenates year, month, day, hour and minute into a 12-digit number,
            // dropping seconds. For example, a check-out at 09:05 gives a key ending in 0905.
            var checkOutDateKey = long.Parse(checkOutTime.ToString("yyyyMMddHHmm"));
            List<Attendance> Attendances = new List<Attendance>();

            try
            {
                var dbHelper = new DBHelper(ConnectionString, SqlEngine);

                // The visitor branch takes precedence: when a visitor is given, attendanceId is
                // ignored and the card is only released, never set to drop box.
                if (SelectedVisitor != null)
                {
                    // With IsBlacklisted set, the visitor record is written back as passed in,
                    // before any card or attendance change is made.
                    if (IsBlacklisted)
                    {
                        ErrorMessage = dbHelper.updateRecord(SelectedVisitor);

                        if (!String.IsNullOrEmpty(ErrorMessage))
                            Result = false;
                    }

                    // The card is released only if the visitor update did not fail. If that update
                    // failed, control falls to the else branch. That branch still loads the
                    // visitor's open attendances, so they get closed while the card keeps its
                    // status.
                    if (SelectedCardCode != null && Result)
                    {
                        // Status ids are looked up by their localized name, combining
                        // Language.getString with getCardStatus.
                        SelectedCardCode.CardStatusId = getCardStatus(Language.getString("cardStatusAvailable")).CardStatusId;
                        ErrorMessage = dbHelper.updateRecord(SelectedCardCode);

                        // If the card update fails, Attendances stays empty, so none of this
                        // visitor's attendances get closed.
                        if (!String.IsNullOrEmpty(ErrorMessage))
                            Result = false;
                        else
                            Attendances = dbHelper.getMultipleRecord(SearchAttendance).Where(t => t.VisitorId == SelectedVisitor.VisitorId && !t.CheckOutDateTime.HasValue).ToList();
                    }
                    else
                        Attendances = dbHelper.getMultipleRecord(SearchAttendance).Where(t => t.VisitorId == SelectedVisitor.VisitorId && !t.CheckOutDateTime.HasValue).ToList();
                }
                else if (SelectedCardCode != null && attendanceId <= 0)
                {
                    // This card-only branch runs when there is no visitor and attendanceId is 0 or
                    // less. It frees the card and then closes every open attendance that used that
                    // card.
                    SelectedCardCode.CardStatusId = getCardStatus(Language.getString("cardStatusAvailable")).CardStatusId;
                    ErrorMessage = dbHelper.updateRecord(SelectedCardCode);

                    if (!String.IsNullOrEmpty(ErrorMessage))
                        Result = false;
                    else
                        Attendances = dbHelper.getMultipleRecord(SearchAttendance).Where(t => t.CardCodeId == SelectedCardCode.CardCodeId && !t.CheckOutDateTime.HasValue).ToList();
                }
                else if (attendanceId > 0)
                {
                    // This branch filters by id alone, not by open status, so the attendance is
                    // stamped even if it already has a check-out time.
                    Attendances = dbHelper.getMultipleRecord(SearchAttendance).Where(t => t.AttendanceId == attendanceId).ToList();

                    // Card Status Becomes Drop Box If Dropped Off In Drop Box, Otherwise Available
                    var SelectedStatus = toDropBox ? Language.getString("cardStatusCardDropBox") : Language.getString("cardStatusAvailable");

                    // The card update runs after the attendance is loaded. If it fails, only
                    // Result drops to false; the attendance is still closed in the loop below.
                    SelectedCardCode.CardStatusId = getCardStatus(SelectedStatus).CardStatusId;
                    ErrorMessage = dbHelper.updateRecord(SelectedCardCode);

                    if (!String.IsNullOrEmpty(ErrorMessage))
                        Result = false;
                }

                // All three branches feed this loop. With no visitor, no card and an attendanceId
                // of 0 or less, the list stays empty and the call returns true.
                foreach (var attendance in Attendances)
                {
                    // SelectedEntrance is read only when there is at least one attendance to
                    // close.
                    attendance.LeavingEntranceId = SelectedEntrance.EntranceId;
                    attendance.CheckOutDateTime = checkOutTime;
                    attendance.CheckOutDateKey = checkOutDateKey;
                    // A failed update turns Result false; the other visits are still closed.
                    ErrorMessage = dbHelper.updateRecord(attendance);

                    if (!String.IsNullOrEmpty(ErrorMessage))
                        Result = false;
                }

                log.Info("Close Visit Success");
            }
            catch (Exception ex)
            {
                // Writes that finished before the exception stay in the database, because this
                // method has no rollback.
                Result = false;
                log.Error("Close Visit Error: ", ex);
            }

            return Result;
        }

        /// <summary>
        /// Returns cards whose status id matches the localized available status, sorted by
        /// CardCodeValue. The sort runs outside the try block, on whatever list the try left
        /// behind.
        /// </summary>
        public static List<CardCode> getAvailableCardList()
        {
            var dbHelper = new DBHelper(ConnectionString, SqlEngine);
            var SearchStatus = new CardStatus();
            var Statuses = new List<CardStatus>();
            var SearchCardCode = new CardCode();
            var CardCodes = new List<CardCode>();
            var cardCodeList = new List<CardCode>();

            try
            {
                var cardStatusId = getCardStatus(Language.getString("cardStatusAvailable")).CardStatusId;
                CardCodes = dbHelper.getMultipleRecord(SearchCardCode).Where(t => t.CardStatusId == cardStatusId).ToList();
                cardCodeList = CardCodes;

                log.Info("Get Available Card List Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Get Available Card List Error: ", ex);
                cardCodeList = null;
            }

            var SortedCardCodes = cardCodeList.OrderBy(t => t.CardCodeValue).ToList();

            return SortedCardCodes;
        }


        /// <summary>
        /// Works like getAvailableCardList, but keeps cards with the localized in-use status
        /// instead.
        /// </summary>
        public static List<CardCode> getUnAvailableCardList()
        {
            var dbHelper = new DBHelper(ConnectionString, SqlEngine);
            var SearchCardCode = new CardCode();
            var CardCodes = new List<CardCode>();
            var cardCodeList = new List<CardCode>();

            try
            {
                var cardStatusId = getCardStatus(Language.getString("cardStatusInUse")).CardStatusId;
                CardCodes = dbHelper.getMultipleRecord(SearchCardCode).Where(t => t.CardStatusId == cardStatusId).ToList();

                cardCodeList = CardCodes;

                log.Info("Get UnAvailable Card List Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Get UnAvailable Card List Error: ", ex);
                cardCodeList = null;

            }

            var SortedCardCodes = cardCodeList.OrderBy(t => t.CardCodeValue).ToList();

            return SortedCardCodes;
        }

        /// <summary>
        /// Returns in-use cards that appear on any of the visitor's attendances, open or closed.
        /// The join yields a card once for each matching attendance. For example, a card on three
        /// attendances comes out three times, and Distinct after the sort keeps one copy of that
        /// same object while keeping the CardCodeValue order.
        /// </summary>
        public static List<CardCode> getUnAvailableCardList(Visitor selectedVisitor)
        {
            var dbHelper = new DBHelper(ConnectionString, SqlEngine);
            var SearchAttendance = new Attendance();
            var Attendances = new List<Attendance>();
            var SearchStatus = new CardStatus();
            var Statuses = new List<CardStatus>();
            var SearchCardCode = new CardCode();
            var CardCodes = new List<CardCode>();
            var cardCodeList = new List<CardCode>();

            try
            {
                Attendances = dbHelper.getMultipleRecord(SearchAttendance).Where(t => t.VisitorId == selectedVisitor.VisitorId).ToList();

                var cardStatusId = getCardStatus(Language.getString("cardStatusInUse")).CardStatusId;
                CardCodes = dbHelper.getMultipleRecord(SearchCardCode).Where(t => t.CardStatusId == cardStatusId).ToList();

                cardCodeList = (from cc in CardCodes join a in Attendances on cc.CardCodeId equals a.CardCodeId select cc).ToList();

                log.Info("Get UnAvailable Card List Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Get UnAvailable Card List (VisitorId = " + selectedVisitor.VisitorId + ") Error: ", ex);
                cardCodeList = null;
            }

            var SortedCardCodes = cardCodeList.OrderBy(t => t.CardCodeValue).Distinct().ToList();

            return SortedCardCodes;
        }

        /// <summary>
        /// Returns every card regardless of status, in the order DBHelper supplies them, or null if
        /// an exception is caught.
        /// </summary>
        public static List<CardCode> getCardCodeList()
        {
            var dbHelper = new DBHelper(ConnectionString, SqlEngine);
            var SearchCardCode = new CardCode();
            var CardCodes = new List<CardCode>();

            try
            {
                CardCodes = dbHelper.getMultipleRecord(SearchCardCode);

                log.Info("Get Card Code List Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Get Card Code List Error: ", ex);
                CardCodes = null;
            }

            return CardCodes;
        }

        /// <summary>
        /// Keeps only statuses whose Language equals Language.GetLanguage(), so the list holds just
        /// the status names of the current UI language.
        /// </summary>
        public static List<CardStatus> getCardStatusList()
        {
            var dbHelper = new DBHelper(ConnectionString, SqlEngine);
            var SearchStatus = new CardStatus();
            var Statuses = new List<CardStatus>();

            try
            {
                Statuses = dbHelper.getMultipleRecord(SearchStatus).Where(t => t.Language == Language.GetLanguage()).ToList();

                log.Info("Get Card Status List Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Get Card Status List Error: ", ex);
                Statuses = null;
            }

            return Statuses;
        }
       
        /// <summary>
        /// Returns all coverages without filtering, or null when the read throws.
        /// </summary>
        public static List<InsuranceCoverage> getInsuranceCoverageList()
        {
            var dbHelper = new DBHelper(ConnectionString, SqlEngine);
            var SearchCoverage = new InsuranceCoverage();
            var Coverages = new List<InsuranceCoverage>();
            try
            {
                Coverages = dbHelper.getMultipleRecord(SearchCoverage);
                log.Info("Get Insurance Coverage List Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Get Insurance Coverage List Error: ", ex);
                Coverages = null;
            }

            return Coverages;
        }

        /// <summary>
        /// Reads every coverage and then filters them in memory by the given ART's ARTId. The
        /// filter runs after the try block, on the list the try produced.
        /// </summary>
        public static List<InsuranceCoverage> getInsuranceCoverageList(ART ARTObj)
        {
            var dbHelper = new DBHelper(ConnectionString, SqlEngine);
            var SearchCoverage = new InsuranceCoverage();
            var Coverages = new List<InsuranceCoverage>();
            try
            {
                Coverages = dbHelper.getMultipleRecord(SearchCoverage);
                log.Info("Get Insurance Coverage List (ArtId = " + ARTObj.ARTId + ") Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Get Insurance Coverage List (ArtId = " + ARTObj.ARTId + ") Error: ", ex);
                Coverages = null;
            }
            List<InsuranceCoverage> InsuranceCoverages = Coverages.Where(t => t.ArtId == ARTObj.ARTId).ToList();

            return InsuranceCoverages;
        }


        /// <summary>
        /// Uses the same insert pattern as InsertVisitor, returning true only for an empty or null
        /// message and no exception.
        /// </summary>
        public static bool InsertInsuranceCoverage(ref InsuranceCoverage insuranceCoverage)
        {
            string ErrorMessage = String.Empty;
            var dbHelper = new DBHelper(ConnectionString, SqlEngine);

            try
            {
                ErrorMessage = dbHelper.insertRecord(ref insuranceCoverage);

                log.Info("Insert Insurance Coverage Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Insert Insurance Coverage Error: ", ex);
                ErrorMessage = ex.Message;
            }

            return String.IsNullOrEmpty(ErrorMessage) ? true : false;
        }

        /// <summary>
        /// Returns only the ART rows tagged with the current language, matching how InsertART and
        /// UpdateART stamp them.
        /// </summary>
        public static List<ART> getARTList()
        {
            var dbHelper = new DBHelper(ConnectionString, SqlEngine);
            var Search = new ART();
            var ARTList = new List<ART>();

            try
            {
                ARTList = dbHelper.getMultipleRecord(Search).Where(t => t.Language == Language.GetLanguage()).ToList();

                log.Info("Get ART List Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Get ART List Error: ", ex);
                ARTList = null;
            }

            return ARTList;
        }

        /// <summary>
        /// Stamps the current language on the ART before inserting, so the new record shows up in
        /// getARTList while that language is active.
        /// </summary>
        public static bool InsertART(ref ART art)
        {
            string ErrorMessage = String.Empty;
            var dbHelper = new DBHelper(ConnectionString, SqlEngine);

            try
            {
                art.Language = Language.GetLanguage();
                ErrorMessage = dbHelper.insertRecord(ref art);

                log.Info("Insert ART Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Insert ART Error: ", ex);
                ErrorMessage = ex.Message;
            }

            return String.IsNullOrEmpty(ErrorMessage) ? true : false;
        }

        /// <summary>
        /// Also restamps Language with the current language before the update. An ART saved while
        /// another language is active therefore moves to that language's list in getARTList.
        /// </summary>
        public static bool UpdateART(ART art)
        {
            string ErrorMessage = String.Empty;
            var dbHelper = new DBHelper(ConnectionString, SqlEngine);

            try
            {
                art.Language = Language.GetLanguage();
                ErrorMessage = dbHelper.updateRecord(art);

                log.Info("Insert ART Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Insert ART Error: ", ex);
                ErrorMessage = ex.Message;
            }

            return String.IsNullOrEmpty(ErrorMessage) ? true : false;
        }

        /// <summary>
        /// Deletes the record through DBHelper.deleteRecord. Returns true when the returned message
        /// is null or empty and nothing was thrown.
        /// </summary>
        public static bool DeleteART(ART art)
        {
            string ErrorMessage = String.Empty;
            var dbHelper = new DBHelper(ConnectionString, SqlEngine);

            try
            {
                ErrorMessage = dbHelper.deleteRecord(art);

                log.Info("Delete ART Success");
            }
            catch (Exception ex)
            {
                log.Fatal("Delete ART Error: ", ex);
                ErrorMessage = ex.Message;
            }

            return String.IsNullOrEmpty(ErrorMessage) ? true : false;
        }
    }
}
