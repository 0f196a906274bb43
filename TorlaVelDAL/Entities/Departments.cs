/*
 * Holds a department row with its id, name, code and SUPDEPTID.
 */
namespace TorlaVelDAL.Entities
{
    public class Departments
    {
        public int DEPTID { get; set; }
        public string DEPTNAME { get; set; }
        public int SUPDEPTID { get; set; }
        public string code { get; set; }
    }
}
