namespace TorlaVelDAL.Entities
{
    /// <summary>
    /// One visit: a check-in and, once the visitor leaves, a check-out.
    /// </summary>
    public class Attendance
    {
        public int AttendanceId { get; set; }
        public int VisitorId { get; set; }
        public int HostId { get; set; }
        public int VisitReasonId { get; set; }
        /// <summary>
        /// The date keys are long values held alongside the DateTime fields.
        /// </summary>
        public long CheckInDateKey { get; set; }
        public long CheckOutDateKey { get; set; }
        public int AttendanceDataId { get; set; }
        public int CardCodeId { get; set; }
        public int EntranceId { get; set; }
        public string LicensePlate { get; set; }
        public int InsuranceCoverageId { get; set; }
        public System.DateTime CheckInDateTime { get; set; }
        /// <summary>
        /// Null while the visitor is still inside; only CheckOutDateTime is nullable here.
        /// </summary>
        public System.DateTime? CheckOutDateTime { get; set; }

        /// <summary>
        /// When the worker performed checkout in the system the LeavingEntranceId will be this entrance, 
        /// that was the latest used in the checkin process or system logged in.
        /// </summary>
        public int LeavingEntranceId { get; set; }

        public System.DateTime CreationDateTime { get; set; }
    }
}
