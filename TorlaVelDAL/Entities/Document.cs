/*
 * Holds up to five document images as raw bytes, each named by the DocName field with the same
 * number.
 */
using System;

namespace TorlaVelDAL.Entities
{
    public class Document
    {
        public int DocumentId { get; set; }
        /// <summary>
        /// Image slots are null until set, so any unused one stays null.
        /// </summary>
        public byte[] DocImage1 { get; set; }
        public byte[] DocImage2 { get; set; }
        public byte[] DocImage3 { get; set; }
        public byte[] DocImage4 { get; set; }
        public byte[] DocImage5 { get; set; }
        public string DocName1 { get; set; }
        public string DocName2 { get; set; }
        public string DocName3 { get; set; }
        public string DocName4 { get; set; }
        public string DocName5 { get; set; }
        public System.DateTime CreationDateTime { get; set; }
    }
}
