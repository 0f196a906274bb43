/*
 * Holds one card code: its value, its holder's first and last name, extUserId, a status id and
 * creation time.
 */
using System;

namespace TorlaVelDAL.Entities
{
    public class CardCode
    {
        public int CardCodeId { get; set; }
        public string CardCodeValue { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string extUserId { get; set; }
        public int CardStatusId { get; set; }
        public System.DateTime CreationDateTime { get; set; }
    }
}
