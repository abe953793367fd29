using System;

namespace SelroTro.MotoDB.LogisticMinimum.Models
{
    /// <summary>
    /// Przewidywana data wysyłki dokumentu (dokument_magazynowy.data_wysylki).
    /// </summary>
    public class ShipmentDateDetails
    {
        public int DocumentId { get; set; }

        public DateTime ExpectedDate { get; set; }
    }
}
