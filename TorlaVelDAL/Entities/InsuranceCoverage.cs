using System;

namespace TorlaVelDAL.Entities
{
    /// <summary>
    /// An insurance (ART) certificate of a visitor, valid from FromDate to ToDate.
    /// </summary>
    public class InsuranceCoverage
    {
        public int InsuranceCoverageId { get; set; }
        public int ArtId { get; set; }
        public int CertificateNumber { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public System.DateTime CreationDateTime { get; set; }
    }
}
