using System;

namespace SelroTro.Ogolne.Dto.Payment
{
    /// <summary>Wpłata na wierzytelność dokumentu o numerze.</summary>
    public class Payment
    {
        public string DocumentNumber { get; set; }
        public decimal Amount { get; set; }
        public DateTime Date { get; set; }
    }
}
