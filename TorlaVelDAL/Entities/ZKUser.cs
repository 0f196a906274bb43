using System;

namespace TorlaVelDAL.Entities
{
    /// <summary>
    /// A user of the program; the password is kept encrypted and the checksum seals RoleId, names
    /// and password.
    /// </summary>
    public class ZKUser
    {
        public int ZKUserId { get; set; }
        public string UserName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EncryptedPassword { get; set; }
        public int RoleId { get; set; }
        public string checksum { get; set; }
        public System.DateTime CreationDateTime { get; set; }
    }
}
