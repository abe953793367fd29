using System;

namespace SelroTro.Ogolne
{
    /// <summary>
    /// Zmiana artykułu na lokalizacji: Operation "U" zdjęty z lokalizacji, "Z" stan wyzerowany; Stock to stan sprzed zmiany.
    /// </summary>
    public class HistoryofArticleLocalization
    {
        public int LocationId { get; set; }

        public string Location { get; set; }

        public int WareHouseId { get; set; }

        public decimal Stock { get; set; }

        public int UserId { get; set; }

        public string User { get; set; }

        public string Operation { get; set; }

        public DateTime Date { get; set; }
    }
}
