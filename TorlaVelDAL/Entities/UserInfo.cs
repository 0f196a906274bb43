/*
 * Holds a user row with id, badge number, names, card number, DEFAULTDEPTID and OPHONE.
 */
namespace TorlaVelDAL.Entities
{
    public class UserInfo
    {
        public int UserId { get; set; }
        public string BadgeNumber { get; set; }
        public string Name { get; set; }
        public string LastName { get; set; }
        public string CardNo { get; set; }
        public int DEFAULTDEPTID { get; set; }
        public string OPHONE { get; set; }
    }
}
