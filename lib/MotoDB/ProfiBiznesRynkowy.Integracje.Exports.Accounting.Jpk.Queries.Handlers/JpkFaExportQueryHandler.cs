/*
 * Builds a JPK_FA file object of type T for the query's date range, ready for XmlSerializer. It
 * combines the company record from MainBranchRepository with the invoices from
 * JpkInvoiceQueryHandler. Handle fills the parts in this order: header, subject, invoices, invoice
 * control, StawkiPodatku, rows, row control. Each control block is computed from the lists
 * assigned just before it. The variant-specific output depends on a single flag taken from the
 * variant of the new T.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using ProfiBiznesRynkowy.Integracje.Exports.Accounting.Jpk.Invoices;
using ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Queries;
using ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Xml;
using SelroTro.MotoDB.Exports.Accounting.Jpk;
using SelroTro.Ogolne.Integracje.Accounting.Jpk;

namespace ProfiBiznesRynkowy.Integracje.Exports.Accounting.Jpk.Queries.Handlers
{
    /// <summary>
    /// JPK_FA wersji T z faktur okresu; do wariantu 2 typ="G", waluta w nagłówku i StawkiPodatku, od 3 KodWaluty faktury i P_18A.
    /// </summary>
    public abstract class JpkFaExportQueryHandler<T> where T : JpkFa, new()
    {
        private readonly MainBranchRepository _centrala;
        private readonly JpkInvoiceQueryHandler _faktury;

        protected JpkFaExportQueryHandler(MainBranchRepository centrala, JpkInvoiceQueryHandler faktury)
        {
            _centrala = centrala;
            _faktury = faktury;
        }

        public T Handle(ExportJpkFaQuery query)
        {
            T jpk = new T();
            FirmaJpk f = _centrala.Pobierz();
            // Variants 1 and 2 count as old, and every per-variant switch below depends on this
            // flag. XmlSerializer leaves out null values, so for variants 3 and 4 the typ
            // attribute and DomyslnyKodWaluty disappear from the output.
            bool stara = jpk.Wariant < 3;
            string typ = stara ? "G" : null;
            List<FakturaJpk> faktury = _faktury.Handle(query.DateFrom, query.DateTo);
            jpk.Naglowek = JpkNaglowek.Utworz(jpk, query, f, stara ? "PLN" : null);
            jpk.Podmiot1 = JpkNaglowek.Podmiot(f);
            // Seller fields P_3C, P_3D and P_4B come from the company record, and buyer fields
            // come from the invoice. Kwoty walks the rates 23, 8 and 5 with index i and emits
            // P_13_{i+1} and P_14_{i+1} only where Netto(rate) is not null. For example, an
            // invoice with a net amount only at rate 8 yields just P_13_2 and P_14_2. Any Typ
            // other than FA becomes KOREKTA.
            jpk.Faktury = faktury.Select(d => new Faktura
            {
                Typ = typ, KodWaluty = stara ? null : d.Waluta, P_1 = d.Data, P_2A = d.Numer, P_3A = d.Nabywca, P_3B = d.AdresNabywcy,
                P_3C = f.Nazwa, P_3D = $"{f.Ulica} {f.NrDomu}, {f.KodPocztowy} {f.Miejscowosc}", P_4B = f.Nip, P_5B = d.NipNabywcy, P_6 = d.Data,
                Kwoty = new[] { 23, 8, 5 }.SelectMany((s, i) => d.Netto(s) == null ? new XmlElement[0] : new[]
                    { JpkElementy.Element(jpk.Ns, "P_13_" + (i + 1), d.Netto(s)), JpkElementy.Element(jpk.Ns, "P_14_" + (i + 1), d.Vat(s)) }).ToArray(),
                P_15 = d.Brutto, P_18A = stara ? null : "false", RodzajFaktury = d.Typ == "FA" ? "VAT" : "KOREKTA"
            }).ToList();
            // This must follow the Faktury assignment because it sums their P_15 values. An empty
            // date range gives 0 and 0.
            jpk.FakturaCtrl = new FakturaCtrl { LiczbaFaktur = faktury.Count, WartoscFaktur = jpk.Faktury.Sum(x => x.P_15) };
            jpk.StawkiPodatku = stara ? new StawkiPodatku() : null;
            // Creates one row per position across all invoices, linked back to its invoice through
            // P_2B. The XML order comes from JpkFa's property order, not from the order of
            // assignment.
            jpk.Wiersze = faktury.SelectMany(d => d.Pozycje.Select(p => new FakturaWiersz
                { Typ = typ, P_2B = d.Numer, P_7 = p.Nazwa, P_8A = p.Jm, P_8B = p.Ilosc, P_9A = p.Cena, P_11 = p.Wartosc, P_12 = p.Stawka.ToString() })).ToList();
            jpk.FakturaWierszCtrl = new FakturaWierszCtrl { LiczbaWierszyFaktur = jpk.Wiersze.Count, WartoscWierszyFaktur = jpk.Wiersze.Sum(x => x.P_11) };
            return jpk;
        }
    }
}
