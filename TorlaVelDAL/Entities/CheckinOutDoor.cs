/*
 * Holds one door event: user and badge, check type and time, machine alias, card number, device id
 * and event point name.
 */
using System;

namespace TorlaVelDAL.Entities
{
    public class CheckinOutDoor
    {
        public int UserId { get; set; }
        public string BadgeNumber { get; set; }
        public string CheckType { get; set; }
        public DateTime CHECKTIME { get; set; }
        public string MachineAlias { get; set; }
        public string CardNo { get; set; }
        public int device_id { get; set; }
        public string event_point_name { get; set; }
    }
}
