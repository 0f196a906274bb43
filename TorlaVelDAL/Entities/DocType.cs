/*
 * Holds a document type: a name, a description, a language tag and a creation time.
 */
using System;

namespace TorlaVelDAL.Entities
{
    public class DocType
    {
        public int DocTypeId { get; set; }
        public string DocName { get; set; }
        public string DocDescription { get; set; }
        public string Language { get; set; }
        public System.DateTime CreationDateTime { get; set; }
    }
}
