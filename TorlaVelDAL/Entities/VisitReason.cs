/*
 * Holds one visit reason text with its language tag and creation time.
 */
using System;

namespace TorlaVelDAL.Entities
{
    public class VisitReason
    {
        public int VisitReasonId { get; set; }
        public string Reason { get; set; }
        public string Language { get; set; }
        public System.DateTime CreationDateTime { get; set; }
    }
}
