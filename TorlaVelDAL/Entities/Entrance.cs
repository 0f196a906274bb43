/*
 * Holds an entrance name with its language tag, creation time and an IsRemoved flag.
 */
using System;

namespace TorlaVelDAL.Entities
{
    public class Entrance
    {
        public int EntranceId { get; set; }
        public string EntranceName { get; set; }
        public string Language { get; set; }
        public System.DateTime CreationDateTime { get; set; }
        public Boolean IsRemoved { get; set; }
    }
}
