/*
 * Plain data holder for the contractor fields read by the lookup service and tested one by one by
 * the authorization decorators.
 */
namespace SelroTro.ProfiBiznesWS.Authorization.Models
{
    public class Contractor
    {
        public int ID { get; set; }

        public string MotoNetNumber { get; set; }

        public string FiksNumber { get; set; }

        /// <summary>
        /// Compared after trimming by AuthorizationWithPinNumber.
        /// </summary>
        public string PinNumber { get; set; }

        public bool Active { get; set; }

        public bool MotoProfitProgram { get; set; }

        public bool DownloadInvoice { get; set; }
    }
}
