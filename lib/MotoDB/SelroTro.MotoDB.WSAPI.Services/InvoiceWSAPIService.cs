using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.MotoDB.WSAPI.Models;

namespace SelroTro.MotoDB.WSAPI.Services
{
    /// <summary>
    /// Faktury (FA) kontrahenta, których klient WSAPI jeszcze nie pobrał; pobranie zapisuje się w pobranie_dokumentu ('FA') od razu jako zakończone.
    /// </summary>
    public class InvoiceWSAPIService
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>Dokumenty d kontrahenta @p0 z tabeli t (klucz k, warunek w) bez zakończonego pobrania rodzaju r; każde pobranie trafia do logu (ip @p1, zakonczone @p2).</summary>
        internal static string Pobranie(string r, string t, string k, string w) =>
            $"with d as (select * from {t} d where d.kontr_id = @p0 and {w} and not exists (select 1 from pobranie_dokumentu where dok_id = d.{k} and rodzaj = '{r}' and zakonczone = 'T')), " +
            $"l as (insert into pobranie_dokumentu (dok_id, rodzaj, kontr_id, ip, zakonczone) select {k}, '{r}', @p0, @p1, @p2 from d) ";

        /// <summary>Kolumny artykułu pozycji p dokumentów d z tabeli t (klucz k).</summary>
        internal static string Pozycje(string t, string k) =>
            $"a.prefiks || '.' || a.indeks nr, coalesce(p.nazwa, a.nazwa) nazwa, j.jm, p.ilosc, p.cena, s.procent from d join {t} p on p.{k} = d.{k} join artykul a on a.art_id = p.art_id " +
            "left join jednostka_miary j on j.nr_jm = a.nr_jm join stawka_vat s on s.nr_stawki = p.nr_stawki ";

        /// <summary>Pozycja z ceną jednostkową po skoncie (kolumny netto, brutto).</summary>
        internal static T Pozycja<T>(DataRow w) where T : InvoiceEntry, new() => new T
        {
            ArticleNumber = (string)w["nr"], ArticleName = w["nazwa"] as string, Unit = w["jm"] as string, Quantity = (decimal)w["ilosc"],
            UnitPrice = new EntryPrice { PercentVat = (int)w["procent"], NetPriceAfterSkonto = (decimal)w["netto"], GrossPriceAfterSkonto = (decimal)w["brutto"] }
        };

        internal static decimal Suma(IEnumerable<InvoiceEntry> e, Func<EntryPrice, decimal> cena) => Math.Round(e.Sum(x => x.Quantity * cena(x.UnitPrice)), 2);

        public IList<Invioce> GetInvoice(int kontrId, string ip)
        {
            return _polaczenie.ZwrocTabele(Pobranie("FA", "dokument", "dok_id", "d.typ = 'FA' and d.w_przygotowaniu = 'N'") + "select d.dok_id, d.nr_dokumentu, d.data, " +
                "coalesce(d.data_transakcji, d.data_sprzedazy, d.data) dt, coalesce(d.termin_platnosci, d.data) tp, coalesce(d.sposob_plat_id, 0) sp, round(p.cena * (100 - d.skonto) / 100, 2) netto, " +
                "round(p.cena * (100 - d.skonto) * (100 + s.procent) / 10000, 2) brutto, " + Pozycje("dokument_pozycja", "dok_id") + "order by d.dok_id, p.poz_id", kontrId, ip, "T")
                .Rows.Cast<DataRow>().GroupBy(w => w["dok_id"]).Select(g =>
                {
                    var w = g.First();
                    var e = g.Select(Pozycja<InvoiceEntry>).ToList();
                    decimal n = Suma(e, c => c.NetPriceAfterSkonto), b = Suma(e, c => c.GrossPriceAfterSkonto);
                    return new Invioce { Number = (string)w["nr_dokumentu"], IssueDate = (DateTime)w["data"], TransactionDate = (DateTime)w["dt"], PaymentTerm = (DateTime)w["tp"],
                        PaymentTypeId = (int)w["sp"], NetWorth = n, GrossWorth = b, VatWorth = b - n, Entries = e };
                }).ToList();
        }
    }
}
