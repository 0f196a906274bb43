/*
 * Holds one ART record: an id, a name, a description, a language tag and a creation time.
 */
using System;

namespace TorlaVelDAL.Entities
{
    public class ART
    {
        public int ARTId { get; set; }
        public string ArtName { get; set; }
        public string ArtDescription { get; set; }
        public string Language { get; set; }
        public System.DateTime CreationDateTime { get; set; }
    }
}
