using System;
using System.Collections.Generic;
using System.Linq;

namespace SelroTro.Ogolne.Integracje.Accounting.Jpk
{
    /// <summary>
    /// Faktura sprzedaży (lub korekta) do JPK z pozycjami.
    /// </summary>
    public class FakturaJpk
    {
        public int DokId { get; set; }
        public string Numer { get; set; }
        public DateTime Data { get; set; }
        public string Typ { get; set; }
        public string Nabywca { get; set; }
        public string AdresNabywcy { get; set; }
        public string NipNabywcy { get; set; }
        public string Waluta { get; set; }
        public List<PozycjaFakturyJpk> Pozycje { get; set; }

        /// <summary>Netto pozycji w stawce (procent), null gdy żadnej.</summary>
        public decimal? Netto(int stawka)
        {
            var p = Pozycje.Where(x => x.Stawka == stawka).ToList();
            return p.Count == 0 ? (decimal?)null : p.Sum(x => x.Wartosc);
        }

        /// <summary>VAT w stawce, null gdy żadnej pozycji.</summary>
        public decimal? Vat(int stawka) => Netto(stawka) is decimal n ? Math.Round(n * stawka / 100m, 2) : (decimal?)null;

        /// <summary>Brutto całej faktury.</summary>
        public decimal Brutto => Pozycje.GroupBy(x => x.Stawka).Sum(g => Netto(g.Key) + Vat(g.Key)).Value;
    }
}
