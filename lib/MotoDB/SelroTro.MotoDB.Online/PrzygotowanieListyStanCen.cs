using System.Collections.Generic;
using System.Data;
using SelroTro.MotoDB.Cls;

namespace SelroTro.MotoDB.Online
{
    /// <summary>Przygotowanie listy stanów i cen dla klienta online.</summary>
    public class PrzygotowanieListyStanCen
    {
        /// <summary>Uzupełnia pozycje o artykuły, ceny kontrahenta i detaliczne, VAT i stany (SVCeny.ZwrocCenyVatNew).</summary>
        public void PrzygotujListeStanCeny(List<CLZamowienie> lista, DataRow drKontr) => new SVCeny().ZwrocCenyVatNew(lista, drKontr);
    }
}
