/*
 * Repeats every field of Card under its own CardHistoryId, so CardId names the card each row
 * belongs to and several rows can share it.
 */
using System;

namespace TorlaVelDAL.Entities
{
    public class CardHistory
    {
        public int CardHistoryId { get; set; }
        public int CardId { get; set; }
        public int CardCodeId { get; set; }
        public bool IsEnabled { get; set; }
        public DateTime? DisabledDateTime { get; set; }
        public int CardNumber { get; set; }
        public int CardStatusId { get; set; }
        public System.DateTime CreationDateTime { get; set; }
    }
}
