using System;

namespace SelroTro.Ogolne
{
    /// <summary>
    /// Zmiana stanu artykułu w magazynie.
    /// </summary>
    public class HistoryChangesInArticleCount
    {
        public decimal StockBefore { get; set; }

        public decimal StockAfter { get; set; }

        public DateTime Date { get; set; }
    }
}
