/*
 * Links a card code to a device by their ids, with an enabled flag for that pairing.
 */
using System;

namespace TorlaVelDAL.Entities
{
    public class CardCodePerDevice
    {
        public int CardCodePerDeviceId { get; set; }
        public int CardCodeId { get; set; }
        public int DeviceId { get; set; }
        public bool IsDeviceEnabled { get; set; }
        public System.DateTime CreationDateTime { get; set; }
    }
}
