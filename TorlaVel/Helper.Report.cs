/*
 * Builds the visit report for the reporting screen as a partial of the static Helper class. One
 * search method loads the visitor, host, attendance, reason, entrance, card and custom-field lists
 * through other Helper loaders. It filters visitors, hosts and attendances in memory by the
 * caller's criteria and joins the results into flat ReportList rows. Failures are logged, not
 * thrown.
 */
using System;
using System.Linq;
using System.Windows;
using System.Data.OleDb;
using Microsoft.Win32;
using System.Windows.Threading;
using TorlaVelDAL;
using TorlaVelDAL.Entities;
using log4net;
using log4net.Config;
using System.Collections.Generic;

namespace TorlaVel
{
    public static partial class Helper
    {
        #region Extra
        /// <summary>
        /// Empty text filters match every row, and null dates leave that bound open. Any exception,
        /// including one raised by a null text filter in Contains, is logged, and the caller gets
        /// an empty list.
        /// </summary>
        public static List<ReportList> SearchReport(string VisitorFirstName, string VisitorLastName, string HostFullName, CardCode SelectedCardCode, string SelectedCompany, VisitReason SelectedVisitReason, DateTime? SelectedCheckIndateTime, DateTime? SelectedCheckOutdateTime)
        {
            DBHelper dbHelper = new DBHelper(ConnectionString, SqlEngine);
            List<ReportList> result = new List<ReportList>();

            List<SystemParameter> cfList1 = null;
            List<SystemParameter> cfList2 = null;
            List<SystemParameter> cfList3 = null;
            List<Visitor> vl = null;
            List<Host> hl = null;
            List<Attendance> al = null;
            List<VisitReason> vrl = null;
            List<Entrance> el = null;
            List<AttendanceData> adl = null;
            List<CardCode> ccl = null;
            List<CardStatus> csl = null;

            try
            {
                // Each date becomes a sortable yyyyMMddHHmm number, so a null check-in falls back
                // to DateTime.MinValue's key and a null check-out to DateTime.MaxValue's key.
                long CheckInDateKey = Int64.Parse((SelectedCheckIndateTime ?? DateTime.MinValue).ToString("yyyyMMddHHmm"));
                long CheckOutDateKey = Int64.Parse((SelectedCheckOutdateTime ?? DateTime.MaxValue).ToString("yyyyMMddHHmm"));

                // The attendance filter treats a VisitReasonId of 0 as any reason, so a fresh
                // instance stands in for no selection without a separate null check.
                if (SelectedVisitReason == null)
                    SelectedVisitReason = new VisitReason();

                // Captions for the three visitor custom-field slots come from the "CF" parameter
                // group. Later joins match them by SystemParameterId.
                cfList1 = GetSystemParameterList("CF", "Visitor_1");
                cfList2 = GetSystemParameterList("CF", "Visitor_2");
                cfList3 = GetSystemParameterList("CF", "Visitor_3");

                // Contains here is case-sensitive. A null Company is read as empty, so it passes
                // only when SelectedCompany is empty.
                vl = getVisitorList().Where(t => t.FirstName.Contains(VisitorFirstName) && t.LastName.Contains(VisitorLastName) && (t.Company ?? string.Empty).Contains(SelectedCompany)).ToList();
                // Both sides are lower-cased, so the host match ignores case and looks anywhere in
                // "First Last".
                hl = getHostList().Where(t => (t.FirstName + " " + t.LastName).ToLower().Contains(HostFullName.ToLower())).ToList();
                // A visit is kept only when it lies entirely inside the window: check-in at or
                // after the lower key and check-out at or before the upper key. The card filter
                // applies only when a card is selected.
                al = getAttendanceList().Where(t => CheckInDateKey <= t.CheckInDateKey && CheckOutDateKey >= t.CheckOutDateKey && (t.VisitReasonId == SelectedVisitReason.VisitReasonId || SelectedVisitReason.VisitReasonId == 0) && (SelectedCardCode == null || t.CardCodeId == SelectedCardCode.CardCodeId)).ToList();
                vrl = getVisitReasonList();
                el = getEntranceList();
                adl = new List<AttendanceData>();
                adl = getAttendanceDataList();
                ccl = new List<CardCode>();
                ccl = getCardCodeList();
                csl = new List<CardStatus>();
                csl = getCardStatusList();

                // Joins to visitors, hosts, entrances and reasons are inner joins, so a visit
                // missing any of them drops out. Attendance data, card and custom-field joins are
                // left joins. Without attendance data, the custom-field keys fall back to 0.
                result = (from a in al
                          join v in vl
                          on a.VisitorId equals v.VisitorId
                          join h in hl
                          on a.HostId equals h.HostId
                          join e in el
                          on a.EntranceId equals e.EntranceId
                          join vr in vrl
                          on a.VisitReasonId equals vr.VisitReasonId
                          join lad in adl
                          on a.AttendanceDataId equals lad.AttendanceDataId into ladl
                          from ad in ladl.DefaultIfEmpty()
                          join lcc in ccl
                          on a.CardCodeId equals lcc.CardCodeId into lccl
                          from cc in lccl.DefaultIfEmpty()
                          join lcf1 in cfList1
                          on (ad == null ? 0 : ad.CustomFieldId1) equals lcf1.SystemParameterId into lcf1l
                          from cf1 in lcf1l.DefaultIfEmpty()
                          join lcf2 in cfList2
                          on (ad == null ? 0 : ad.CustomFieldId2) equals lcf2.SystemParameterId into lcf2l
                          from cf2 in lcf2l.DefaultIfEmpty()
                          join lcf3 in cfList3
                          on (ad == null ? 0 : ad.CustomFieldId3) equals lcf3.SystemParameterId into lcf3l
                          from cf3 in lcf3l.DefaultIfEmpty()
                          select new ReportList
                          {
                              // Values from the left-joined sources (cc, ad, cf1 to cf3) may be
                              // null and then become empty strings.
                              AttendanceId = a.AttendanceId,
                              VisitorFirstName = v.FirstName,
                              VisitorLastName = v.LastName,
                              VisitorFullName = v.FirstName + " " + v.LastName,
                              HostFullName = h.FirstName + " " + h.LastName,
                              CheckInDateTime = a.CheckInDateTime,
                              CheckOutDateTime = a.CheckOutDateTime,
                              CardNumber = cc != null ? cc.CardCodeValue.ToString() : string.Empty,
                              Entrance = e != null ? e.EntranceName : string.Empty,
                              VisitorReason = vr != null ? vr.Reason : string.Empty,
                              Company = v != null ? v.Company : string.Empty,
                              CustomFieldHeader1 = cf1 != null ? cf1.ParameterValue : string.Empty,
                              CustomFieldValue1 = ad != null ? ad.CustomFieldValue1 : string.Empty,
                              CustomFieldHeader2 = cf2 != null ? cf2.ParameterValue : string.Empty,
                              CustomFieldValue2 = ad != null ? ad.CustomFieldValue2 : string.Empty,
                              CustomFieldHeader3 = cf3 != null ? cf3.ParameterValue : string.Empty,
                              CustomFieldValue3 = ad != null ? ad.CustomFieldValue3 : string.Empty
                          }).ToList();

                // Logged only when every load and join finished without throwing.
                log.Info("Get Report List Success");
            }
            catch (Exception ex)
            {
                // On failure, result still holds the empty list created at the start, so the
                // caller gets no partial rows.
                log.Fatal("Get Report List Error: ", ex);
            }

            // Rows are ordered by AttendanceId on both the success and the failure path.
            List<ReportList> rl = result.OrderBy(t => t.AttendanceId).ToList();
            return rl;
        }
        #endregion
    }
}
