/*
 * Reads attendance records and shapes them for callers: the most recent attendance, the raw
 * attendance data rows, and today's visits joined with host and visitor names as display rows. The
 * first two methods log success or failure and return null when an exception occurs, while the day
 * list builds its rows from the attendance, host and visitor lists fetched in turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using TorlaVelDAL;
using TorlaVelDAL.Entities;
using System.Data;
using Microsoft.Reporting.WinForms;
using log4net;

namespace TorlaVel
{
    public static partial class Helper
    {
        /// <summary>
        /// Gets the last attendance.
        /// </summary>
        /// <returns>Last attendance.</returns>
        public static Attendance GetLastAttendance()
        {
            DBHelper dbUtil = new DBHelper(ConnectionString, SqlEngine);
            Attendance searchAttendance = new Attendance();
            Attendance result;

            try
            {
                // The highest AttendanceId counts as the last record; an empty list makes First
                // throw, so the catch returns null.
                result = getAttendanceList().OrderByDescending(t => t.AttendanceId).First();
                log.Info("Get Last Attendance Success");
            }
            catch (Exception e)
            {
                log.Fatal("Get Last Attendance Error: ", e);
                // Callers must check for null, which stands for both an error and an empty
                // attendance list.
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Gets the attendance data list.
        /// </summary>
        /// <returns>Attendance data list.</returns>
        public static List<AttendanceData> getAttendanceDataList()
        {
            DBHelper dbUtil = new DBHelper(ConnectionString, SqlEngine);
            AttendanceData searchAttendance = new AttendanceData();
            List<AttendanceData> result = new List<AttendanceData>();

            try
            {
                // A freshly constructed AttendanceData is handed to getMultipleRecord to choose
                // the record type to read.
                result = dbUtil.getMultipleRecord<AttendanceData>(searchAttendance);
                log.Info("Get Attendance Data List Success");
            }
            catch (Exception e)
            {
                log.Fatal("Get Attendance Data List Error: ", e);
                // Null replaces the empty list here, so callers see null on failure, not an empty
                // list.
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Gets the attendance day list.
        /// </summary>
        /// <returns>Attendance day list.</returns>
        public static List<AttendanceDay> getAttendanceDayList()
        {
            List<Attendance> newAttendance = new List<Attendance>();
            // Compares only the date part of check-in with today's local date, so a check-in at
            // 23:59 yesterday is left out.
            newAttendance = getAttendanceList()
                .Where(t => t.CheckInDateTime.Date.CompareTo(DateTime.Now.Date) == 0).ToList();

            List<Host> hostlist = new List<Host>();
            hostlist = getHostList();

            List<Visitor> visitorlist = new List<Visitor>();
            visitorlist = getVisitorList();

            // Times use 24-hour format plus "hs", so 14:05 shows as "14:05hs"; Status is true only
            // once a check-out time exists, and a missing one leaves CheckOutDateTime empty.
            var result =
                    (from t in newAttendance
                     select new AttendanceDay
                     {
                         // Each name lookup runs twice over the full list per record. A missing
                         // host or visitor leaves its name parts empty.
                         attendance = t,
                         HostName = hostlist.FirstOrDefault(x => x.HostId == t.HostId)?.FirstName + " " + hostlist.FirstOrDefault(x => x.HostId == t.HostId)?.LastName,
                         VisitorName = visitorlist.FirstOrDefault(y => y.VisitorId == t.VisitorId)?.FirstName + " " + visitorlist.FirstOrDefault(y => y.VisitorId == t.VisitorId)?.LastName,
                         CheckInDateTime = t.CheckInDateTime.ToString("HH:mm") + "hs",
                         CheckOutDateTime = t.CheckOutDateTime == null ? string.Empty : t.CheckOutDateTime.Value.ToString("HH:mm") + "hs",
                         Status = t.CheckOutDateTime == null ? false : true
                     }).ToList();
            // With no check-ins today this is an empty list.
            return result;
        }
    }
}
