/*
 * Holds extra data captured for a visit under AttendanceDataId, tied to a visitor by VisitorId;
 * Attendance points to it through its own AttendanceDataId.
 */
using System;

namespace TorlaVelDAL.Entities
{
    public class AttendanceData
    {
        public int AttendanceDataId { get; set; }
        public int VisitorId { get; set; }
        /// <summary>
        /// Each CustomFieldIdN goes with the CustomFieldValueN after it, giving three fixed slots.
        /// </summary>
        public int CustomFieldId1 { get; set; }
        public string CustomFieldValue1 { get; set; }
        public int CustomFieldId2 { get; set; }
        public string CustomFieldValue2 { get; set; }
        public int CustomFieldId3 { get; set; }
        public string CustomFieldValue3 { get; set; }
        public string PhoneNumber { get; set; }
        public string DeviceInfo1 { get; set; }
        public string DeviceInfo2 { get; set; }
        public string Comments { get; set; }
        public System.DateTime CreationDateTime { get; set; }
    }
}
