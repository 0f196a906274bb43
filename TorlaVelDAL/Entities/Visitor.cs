using System;

namespace TorlaVelDAL.Entities
{
    /// <summary>
    /// A person who comes to see a host, identified by document type and number.
    /// </summary>
    public class Visitor
    {
        public int VisitorId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public int DocTypeId { get; set; }
        public string DocNumber { get; set; }
        public string Company { get; set; }
        public string PhoneNumber { get; set; }
        /// <summary>
        /// "M" or "F".
        /// </summary>
        public string Gender { get; set; }
        public byte[] PhotoImage { get; set; }
        public int DocumentId { get; set; }
        public bool IsBlackListed { get; set; }
        public string Comments { get; set; }
        public System.DateTime CreationDateTime { get; set; }
    }
}
