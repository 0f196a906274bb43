/*
 * Holds ten byte-array template slots under one TemplateId, with an FPVersion string and a
 * creation time.
 */
using System;

namespace TorlaVelDAL.Entities
{
    public class Template
    {
        public int TemplateId { get; set; }
        public string FPVersion { get; set; }
        /// <summary>
        /// Every slot is null until set, so readers must allow for any of the ten being empty.
        /// </summary>
        public byte[] FPTemplate1 { get; set; }
        public byte[] FPTemplate2 { get; set; }
        public byte[] FPTemplate3 { get; set; }
        public byte[] FPTemplate4 { get; set; }
        public byte[] FPTemplate5 { get; set; }
        public byte[] FPTemplate6 { get; set; }
        public byte[] FPTemplate7 { get; set; }
        public byte[] FPTemplate8 { get; set; }
        public byte[] FPTemplate9 { get; set; }
        public byte[] FPTemplate10 { get; set; }
        public System.DateTime CreationDateTime { get; set; }
    }
}
