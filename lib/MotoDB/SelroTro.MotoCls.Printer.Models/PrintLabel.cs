using System.Collections.Generic;

namespace SelroTro.MotoCls.Printer.Models
{
    /// <summary>
    /// Zlecenie wydruku etykiet artykułów przez użytkownika.
    /// </summary>
    public class PrintLabel
    {
        public int Userid { get; set; }
        public List<PrintLabelArticle> Articles { get; set; }
    }
}
