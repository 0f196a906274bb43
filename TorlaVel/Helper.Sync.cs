using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Data.Odbc;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System.Windows.Threading;
using TorlaVelDAL;
using TorlaVelDAL.Entities;

namespace TorlaVel
{
	public static partial class Helper
	{
		/// <summary>
		/// Closes open visits that have a card, at an entrance with a door machine, in three passes over
		/// badge reads since the oldest open check-in: exit doors, drop boxes, then entrance doors with
		/// paired reads. Returns the rows from the last pass it reached, or an empty list when there are
		/// no open visits.
		/// </summary>
		public static List<Attendance> SyncedAttendance()
		{
			List<Attendance> openVisits = new List<Attendance>();

			// These lookups run before the try block, so a failure while loading them is not
			// caught or logged here.
			List<EntranceMachineDoor> machines = getEntranceMachineList();
			List<Attendance> attendances = getActiveAttendanceList();
			List<CardCode> cardCodes = getCardCodeList();
			List<Entrance> entrances = getEntranceList();
			List<Visitor> visitors = getVisitorList();

			try
			{
				if (attendances.Count > 0)
				{
					// The oldest check-in bounds the log query, so every open visit has all of its
					// reads in the fetched set.
					DateTime oldestDateTime = attendances.Min(t => t.CheckInDateTime);
					List<CheckinOutDoor> alldata = getCheckinOutDoorList(oldestDateTime);
					// Exit-door pass: a read must match machine alias, door name and the card's
					// external user id and come after the visit's check-in, so only the visitor's own
					// badge closes the visit.
					openVisits = (from aa in attendances
								  join dlc in cardCodes on aa.CardCodeId equals dlc.CardCodeId
								  join dle in entrances on aa.EntranceId equals dle.EntranceId
								  join dlemd in machines on dle.EntranceId equals dlemd.EntranceId
								  join cd in alldata on new { MachineAlias = dlemd.MachineAlias, DoorName = dlemd.door_name, ext_user_id = dlc.extUserId } equals new { MachineAlias = cd.MachineAlias, DoorName = cd.event_point_name, ext_user_id = cd.BadgeNumber }
								  where dlemd.IsDropBox == false && dlemd.IsEntrance == false && cd.CHECKTIME > aa.CheckInDateTime
								  select new Attendance
								  {
									  AttendanceId = aa.AttendanceId,
									  CardCodeId = aa.CardCodeId,
									  AttendanceDataId = aa.AttendanceDataId,
									  CheckInDateKey = aa.CheckInDateKey,
									  CheckInDateTime = aa.CheckInDateTime,
									  CheckOutDateKey = long.Parse(cd.CHECKTIME.ToString("yyyyMMddHHmm")),
									  CheckOutDateTime = cd.CHECKTIME,
									  EntranceId = aa.EntranceId,
									  HostId = aa.HostId,
									  InsuranceCoverageId = aa.InsuranceCoverageId,
									  LeavingEntranceId = aa.LeavingEntranceId,
									  VisitorId = aa.VisitorId,
									  VisitReasonId = aa.VisitReasonId,
									  LicensePlate = aa.LicensePlate,
									  CreationDateTime = aa.CreationDateTime
								  }).ToList();
					foreach (var att in openVisits)
					{
						// One visit can match several reads and is then closed once per read, in
						// list order.
						CloseVisit(null,
							cardCodes.FirstOrDefault(t => t.CardCodeId == att.CardCodeId),
							att.CheckOutDateTime,
							entrances.FirstOrDefault(t => t.EntranceId == att.EntranceId),
							false,
							att.AttendanceId,
							false);
					}
					openVisits.Clear();

					// Drop-box pass: as at the exit doors, only the visitor's own badge read at the
					// drop box of the visit's entrance closes the visit.
					openVisits = (from aa in attendances
								  join dlc in cardCodes on aa.CardCodeId equals dlc.CardCodeId
								  join dle in entrances on aa.EntranceId equals dle.EntranceId
								  join dlemd in machines on dle.EntranceId equals dlemd.EntranceId
								  join cd in alldata on new { MachineAlias = dlemd.MachineAlias, DoorName = dlemd.door_name, ext_user_id = dlc.extUserId } equals new { MachineAlias = cd.MachineAlias, DoorName = cd.event_point_name, ext_user_id = cd.BadgeNumber }
								  where dlemd.IsDropBox == true && dlemd.IsEntrance == false && cd.CHECKTIME > aa.CheckInDateTime
								  select new Attendance
								  {
									  AttendanceId = aa.AttendanceId,
									  CardCodeId = aa.CardCodeId,
									  AttendanceDataId = aa.AttendanceDataId,
									  CheckInDateKey = aa.CheckInDateKey,
									  CheckInDateTime = aa.CheckInDateTime,
									  CheckOutDateKey = long.Parse(cd.CHECKTIME.ToString("yyyyMMddHHmm")),
									  CheckOutDateTime = cd.CHECKTIME,
									  EntranceId = aa.EntranceId,
									  HostId = aa.HostId,
									  InsuranceCoverageId = aa.InsuranceCoverageId,
									  LeavingEntranceId = aa.LeavingEntranceId,
									  VisitorId = aa.VisitorId,
									  VisitReasonId = aa.VisitReasonId,
									  LicensePlate = aa.LicensePlate,
									  CreationDateTime = aa.CreationDateTime
								  }).ToList();
					foreach (var att in openVisits)
					{
						CloseVisit(null,
							cardCodes.FirstOrDefault(t => t.CardCodeId == att.CardCodeId),
							att.CheckOutDateTime,
							entrances.FirstOrDefault(t => t.EntranceId == att.EntranceId),
							false,
							att.AttendanceId,
							true);
					}
					alldata.Clear();
					// Entrance reads are fetched again with their own query, limited to machines
					// flagged as entrances.
					alldata = getCheckinOutDoorInOutList(oldestDateTime, machines.Where(t => t.IsEntrance == true).ToList());

					// Reads are grouped per machine, door and badge. An even count is taken as
					// matched in/out pairs, so the visitor has left, if the last read comes after the
					// visit's check-in. An odd count means the visitor is still inside and is skipped.
					var pairedReads = (from t in alldata
									   group t by new { t.MachineAlias, t.event_point_name, t.BadgeNumber } into grp
									   where (grp.Count() % 2) == 0
									   select new
									   {
										   MachineAlias = grp.Key.MachineAlias,
										   event_point_name = grp.Key.event_point_name,
										   BadgeNumber = grp.Key.BadgeNumber,
										   CHECKTIME = grp.Max(read => read.CHECKTIME)
									   }).ToList();
					openVisits = (from aa in attendances
								  join dlc in cardCodes on aa.CardCodeId equals dlc.CardCodeId
								  join dle in entrances on aa.EntranceId equals dle.EntranceId
								  join dlemd in machines on dle.EntranceId equals dlemd.EntranceId
								  join cd in pairedReads on new { MachineAlias = dlemd.MachineAlias, DoorName = dlemd.door_name, ext_user_id = dlc.extUserId } equals new { MachineAlias = cd.MachineAlias, DoorName = cd.event_point_name, ext_user_id = cd.BadgeNumber }
								  where dlemd.IsDropBox == false && dlemd.IsEntrance == true && cd.CHECKTIME > aa.CheckInDateTime
								  select new Attendance
								  {
									  AttendanceId = aa.AttendanceId,
									  CardCodeId = aa.CardCodeId,
									  AttendanceDataId = aa.AttendanceDataId,
									  CheckInDateKey = aa.CheckInDateKey,
									  CheckInDateTime = aa.CheckInDateTime,
									  CheckOutDateKey = long.Parse(cd.CHECKTIME.ToString("yyyyMMddHHmm")),
									  CheckOutDateTime = cd.CHECKTIME,
									  EntranceId = aa.EntranceId,
									  HostId = aa.HostId,
									  InsuranceCoverageId = aa.InsuranceCoverageId,
									  LeavingEntranceId = aa.LeavingEntranceId,
									  VisitorId = aa.VisitorId,
									  VisitReasonId = aa.VisitReasonId,
									  LicensePlate = aa.LicensePlate,
									  CreationDateTime = aa.CreationDateTime
								  }).ToList();
					foreach (var att in openVisits)
					{
						CloseVisit(null,
							cardCodes.FirstOrDefault(t => t.CardCodeId == att.CardCodeId),
							att.CheckOutDateTime,
							entrances.FirstOrDefault(t => t.EntranceId == att.EntranceId),
							false,
							att.AttendanceId,
							false);
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure stops the remaining passes. Visits closed by earlier passes stay
				// closed.
				log.Fatal("Get Synced Att Info  Error", ex);
			}

			// This holds only the last pass that completed, not every visit closed in this call.
			return openVisits;
		}
	}
}
