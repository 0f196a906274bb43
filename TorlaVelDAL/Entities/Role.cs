/*
 * Holds a named role with one flag per area of the program it may use, plus a checksum string, a
 * language tag and creation time.
 */
using System;

namespace TorlaVelDAL.Entities
{
    public class Role
    {
        public int RoleId { get; set; }
        public string RoleName { get; set; }
        /// <summary>
        /// Each flag defaults to false, so a new Role grants no area until its flags are set.
        /// </summary>
        public Boolean hostEnabled { get; set; }
        public Boolean entranceEnabled { get; set; }
        public Boolean visitReasonEnabled { get; set; }
        public Boolean documentEnabled { get; set; }
        public Boolean artEnabled { get; set; }
        public Boolean customFieldEnabled { get; set; }
        public Boolean reportEnabled { get; set; }
        public Boolean zkUserEnabled { get; set; }
        public Boolean databaseEnabled { get; set; }
        public Boolean userRoleEnabled { get; set; }
        public Boolean userEnabled { get; set; }
        public Boolean roleEnabled { get; set; }
        public Boolean configurationEnabled { get; set; }
        public Boolean thirdPartySyncEnabled { get; set; }
        public string checksum { get; set; }
        public string Language { get; set; }
        public System.DateTime CreationDateTime { get; set; }
    }
}
