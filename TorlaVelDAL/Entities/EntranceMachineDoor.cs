/*
 * Maps an entrance by EntranceId to a machine alias and door name, flagging entrance or drop box.
 */
namespace TorlaVelDAL.Entities
{
    public class EntranceMachineDoor
    {
        public int EntranceMachineDoorId { get; set; }
        public int EntranceId { get; set; }
        public string MachineAlias { get; set; }
        public string door_name { get; set; }
        public bool IsEntrance { get; set; }
        public bool IsDropBox { get; set; }
    }
}
