/*
 * Holds a visit booked ahead: visitor name and document number, host id, appointment time and
 * status.
 */
namespace TorlaVelDAL.Entities
{
    public class PreRegistration
    {
        public int PreRegistrationId { get; set; }
        public string VisitorName { get; set; }        
        public int VisitorDocumentNumber { get; set; }
        public int HostId { get; set; }
        /// <summary>
        /// Starts at midnight of the day the object is created.
        /// </summary>
        public System.DateTime ScheduledAppointment { get; set; } = System.DateTime.Today;
        public string Status { get; set; }
        public System.DateTime CreationDateTime { get; set; }
    }
}
