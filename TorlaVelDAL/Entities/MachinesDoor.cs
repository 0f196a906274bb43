/*
 * Holds a machine number and alias with a door number and its name.
 */
namespace TorlaVelDAL.Entities
{
    public class MachinesDoor
    {
        public int MachineNumber { get; set; }
        public string MachineAlias { get; set; }
        public short door_no { get; set; }
        public string door_name { get; set; }
    }
}
