using System;

namespace SelroTro.Ogolne.Dto.Dokument
{
    /// <summary>
    /// Ruch artykułu na dokumencie magazynowym: ilość dodatnia przyjęta (PZ, PW), ujemna wydana (WZ, RW, MM).
    /// </summary>
    public class DocumentTurnoverInfoDto
    {
        public int DocumentId { get; set; }

        public string DocumentType { get; set; }

        public string DocumentNumber { get; set; }

        public DateTime DocumentDate { get; set; }

        public string Contractor { get; set; }

        public decimal Quantity { get; set; }

        public decimal Price { get; set; }
    }
}
