/*
 * Returns one customer's WZ documents as GoodsIssue objects. A single query, with its prefix from
 * InvoiceWSAPIService.Pobranie and its line columns from InvoiceWSAPIService.Pozycje, yields one
 * row per line ordered by document and line. The rows are grouped by dokmag_id, and GroupBy keeps
 * first-appearance order, so the documents come out in dokmag_id order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.MotoDB.WSAPI.Models;

namespace SelroTro.MotoDB.WSAPI.Services
{
    /// <summary>
    /// WZ kontrahenta bez zakończonego pobrania ('WZ' w pobranie_dokumentu); pobranie jest zakończone od razu przy aktualizujStatus, inaczej po SetDownloadStatusDone.
    /// </summary>
    public class GoodsIssueWSAPIService
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        public IList<GoodsIssue> GetGoodsIssue(int kontrId, string ip, bool aktualizujStatus)
        {
            // kontrId, ip and the status flag bind as @p0, @p1 and @p2 for the shared fragments;
            // aktualizujStatus is passed as 'T' or 'N'.
            return _polaczenie.ZwrocTabele(InvoiceWSAPIService.Pobranie("WZ", "dokument_magazynowy", "dokmag_id", "d.rodzaj = 'WZ'") + "select d.dokmag_id, d.numer, d.data, d.uwagi, " +
                "p.cena netto, round(p.cena * (100 + s.procent) / 100, 2) brutto, " + InvoiceWSAPIService.Pozycje("dokmag_pozycja", "dokmag_id") + "order by d.dokmag_id, p.pozmag_id",
                kontrId, ip, aktualizujStatus ? "T" : "N").Rows.Cast<DataRow>().GroupBy(w => w["dokmag_id"]).Select(g =>
                {
                    var w = g.First();
                    var e = g.Select(InvoiceWSAPIService.Pozycja<GoodsIssueEntry>).ToList();
                    // Totals come from InvoiceWSAPIService.Suma over the entries'
                    // NetPriceAfterSkonto and GrossPriceAfterSkonto. VatWorth is their difference,
                    // so gross 123.00 and net 100.00 give 23.00.
                    decimal n = InvoiceWSAPIService.Suma(e, c => c.NetPriceAfterSkonto), b = InvoiceWSAPIService.Suma(e, c => c.GrossPriceAfterSkonto);
                    return new GoodsIssue { ID = (int)w["dokmag_id"], Number = w["numer"] as string, IssueDate = (DateTime)w["data"], Notes = w["uwagi"] as string,
                        NetWorth = n, GrossWorth = b, VatWorth = b - n, Entries = e };
                }).ToList();
        }
    }
}
