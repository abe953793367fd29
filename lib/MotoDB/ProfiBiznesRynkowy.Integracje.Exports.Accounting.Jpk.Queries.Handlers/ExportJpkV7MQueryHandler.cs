/*
 * Assembles a JPK_V7M record set for one period. Header and entity data come from
 * MainBranchRepository, while sales and purchase rows come from the two query handlers, both given
 * the query's DateFrom and DateTo. Each sales row carries GTU markers and per-rate amount fields,
 * each purchase row carries net and VAT amounts, and both lists get control totals.
 */
using System;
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
    /// Ewidencja JPK_V7M (1) za okres: faktury sprzedaży (GTU artykułów, K_15–K_20 w stawkach 5, 8, 23%) i zakupy PZ (K_42, K_43).
    /// </summary>
    public class ExportJpkV7MQueryHandler
    {
        private static readonly int[] Stawki = { 5, 8, 23 };
        private readonly MainBranchRepository _centrala;
        private readonly JpkInvoiceQueryHandler _faktury;
        private readonly JpkOrderQueryHandler _zakupy;

        public ExportJpkV7MQueryHandler(MainBranchRepository centrala, JpkInvoiceQueryHandler faktury, JpkOrderQueryHandler zakupy)
        {
            _centrala = centrala;
            _faktury = faktury;
            _zakupy = zakupy;
        }

        public JpkV7M Handle(ExportJpkV7MgQuery query)
        {
            var jpk = new JpkV7M();
            FirmaJpk f = _centrala.Pobierz();
            KodFormularza kod = JpkNaglowek.Kod(jpk);
            kod.Wartosc = "JPK_VAT";
            // Year and month come from DateFrom only, so a range crossing months is labelled with
            // its starting month.
            jpk.Naglowek = new NaglowekV7 { KodFormularza = kod, WariantFormularza = jpk.Wariant, DataWytworzeniaJPK = DateTime.Now,
                KodUrzedu = f.KodUrzedu, Rok = query.DateFrom.Year, Miesiac = query.DateFrom.Month };
            jpk.Podmiot1 = new Podmiot1V7 { OsobaNiefizyczna = new OsobaNiefizyczna { NIP = f.Nip, PelnaNazwa = f.Nazwa, Email = f.Email } };
            List<FakturaJpk> faktury = _faktury.Handle(query.DateFrom, query.DateTo);
            List<ZamowienieJpk> zakupy = _zakupy.Handle(query.DateFrom, query.DateTo);
            // Rows are numbered from 1; a null or empty buyer NIP and a null buyer name become
            // "brak". GTU markers are the distinct GTU_ codes of the positions, sorted, each set
            // to 1. Rate index n yields K_(15+2n) for net and K_(16+2n) for VAT, skipped when that
            // rate has no net amount, so an invoice with only 23% gives K_19 and K_20. The sales
            // control total adds VAT over the three rates, null counting as 0.
            jpk.Ewidencja = new Ewidencja
            {
                Sprzedaz = faktury.Select((d, i) => new SprzedazWiersz
                {
                    LpSprzedazy = i + 1, NrKontrahenta = string.IsNullOrEmpty(d.NipNabywcy) ? "brak" : d.NipNabywcy, NazwaKontrahenta = d.Nabywca ?? "brak",
                    DowodSprzedazy = d.Numer, DataWystawienia = d.Data,
                    Pola = d.Pozycje.Select(p => p.Gtu).Where(g => g != null && g.StartsWith("GTU_")).Distinct().OrderBy(g => g)
                        .Select(g => JpkElementy.Element(jpk.Ns, g, 1)).Concat(Stawki.SelectMany((s, n) => d.Netto(s) == null ? new XmlElement[0] : new[]
                        { JpkElementy.Element(jpk.Ns, "K_" + (15 + 2 * n), d.Netto(s)), JpkElementy.Element(jpk.Ns, "K_" + (16 + 2 * n), d.Vat(s)) })).ToArray()
                }).ToList(),
                SprzedazCtrl = new SprzedazCtrl { LiczbaWierszySprzedazy = faktury.Count, PodatekNalezny = faktury.Sum(d => Stawki.Sum(s => d.Vat(s) ?? 0)) },
                Zakup = zakupy.Select((z, i) => new ZakupWiersz { LpZakupu = i + 1, NrDostawcy = z.NipDostawcy ?? "brak", NazwaDostawcy = z.Dostawca ?? "brak",
                    DowodZakupu = z.Numer, DataZakupu = z.Data, K_42 = z.Netto, K_43 = z.Vat }).ToList(),
                ZakupCtrl = new ZakupCtrl { LiczbaWierszyZakupow = zakupy.Count, PodatekNaliczony = zakupy.Sum(z => z.Vat) }
            };
            return jpk;
        }
    }
}
