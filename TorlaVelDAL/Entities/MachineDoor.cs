/*
 * Names a door on a machine; ToString gives text such as "Gate1 -- Front".
 */
namespace TorlaVelDAL.Entities
{
    public class MachineDoor
    {
        public string MachineAlias { get; set; }
        public string door_name { get; set; }

        public override string ToString()
        {
            return string.Format("{0} -- {1}", MachineAlias, door_name);
        }
    }
}
