/*
 * Holds the status text for a CardStatusId, with its language tag and creation time.
 */
using System;

namespace TorlaVelDAL.Entities
{
    public class CardStatus
    {
        public int CardStatusId { get; set; }
        public string Status { get; set; }
        public string Language { get; set; }
        public System.DateTime CreationDateTime { get; set; }
    }
}
