/*
 * Holds one card with its code link, number, status id and enabled state.
 */
using System;

namespace TorlaVelDAL.Entities
{
    public class Card
    {
        public int CardId { get; set; }
        public int CardCodeId { get; set; }
        public bool IsEnabled { get; set; }
        /// <summary>
        /// Nullable, so it stays null when no disable time is recorded.
        /// </summary>
        public DateTime? DisabledDateTime { get; set; }
        public int CardNumber { get; set; }
        public int CardStatusId { get; set; }
        public System.DateTime CreationDateTime { get; set; }
    }
}
