/*
 * Holds a host with name, company, area, floor, phone, photo and two custom field id and value
 * pairs; Attendance and PreRegistration refer to it by HostId.
 */
using System;

namespace TorlaVelDAL.Entities
{
    public class Host
    {
        public int HostId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Area { get; set; }
        public string Company { get; set; }
        public string Floor { get; set; }
        public string PhoneNumber { get; set; }
        /// <summary>
        /// Raw image bytes, null until set.
        /// </summary>
        public byte[] PhotoImage { get; set; }
        public int CustomFieldId1 { get; set; }
        public string CustomFieldValue1 { get; set; }
        public int CustomFieldId2 { get; set; }
        public string CustomFieldValue2 { get; set; }
        public System.DateTime CreationDateTime { get; set; }
    }
}
