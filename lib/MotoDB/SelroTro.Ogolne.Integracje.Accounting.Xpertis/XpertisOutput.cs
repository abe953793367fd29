using System;
using System.Collections.Generic;

namespace SelroTro.Ogolne.Integracje.Accounting.Xpertis
{
    /// <summary>
    /// Wynik eksportu do Xpertis: dokumenty dnia (zwracane wołającemu, nic nie jest wysyłane).
    /// </summary>
    public class XpertisOutput
    {
        public DateTime Date { get; set; }
        public List<XpertisDto> Documents { get; set; }
    }
}
