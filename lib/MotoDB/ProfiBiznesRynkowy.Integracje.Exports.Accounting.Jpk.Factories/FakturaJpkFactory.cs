/*
 * Turns flat invoice rows into invoice objects with their positions. The table is mapped twice,
 * once as positions and once as headers, and the two lists are joined on DokId.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using AutoMapper;
using SelroTro.MotoDB.Exports.Accounting.Jpk;
using SelroTro.Ogolne.Integracje.Accounting.Jpk;

namespace ProfiBiznesRynkowy.Integracje.Exports.Accounting.Jpk.Factories
{
    /// <summary>
    /// Faktury JPK z wierszy pozycji (JpkInvoiceRepository): nagłówek z pierwszego wiersza dokumentu, pozycje ze wszystkich.
    /// </summary>
    public class FakturaJpkFactory
    {
        public FakturaJpkFactory(IMapper mapper)
        {
        }

        public List<FakturaJpk> Utworz(DataTable wiersze)
        {
            List<PozycjaFakturyJpk> pozycje = MapowanieWierszy.Lista<PozycjaFakturyJpk>(wiersze);
            return MapowanieWierszy.Lista<FakturaJpk>(wiersze).GroupBy(f => f.DokId).Select(g =>
            {
                FakturaJpk f = g.First();
                // Rows for documents 7, 7 and 9 give two invoices, 7 with two positions and 9 with
                // one, in order of first appearance.
                f.Pozycje = pozycje.Where(p => p.DokId == f.DokId).ToList();
                return f;
            }).ToList();
        }
    }
}
