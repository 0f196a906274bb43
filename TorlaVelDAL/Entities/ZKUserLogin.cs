/*
 * Records one login: ZKUserId, its role, entrance and event type id, with creation time.
 */
using System;
namespace TorlaVelDAL.Entities
{
    public class ZKUserLogin
    {
        public int ZKUserLoginId { get; set; }
        public int ZKUserId { get; set; }
        public int RoleId { get; set; }
        public int EntranceId { get; set; }
        public int EventTypeId { get; set; }
        public DateTime CreationDateTime { get; set; }
    }
}
