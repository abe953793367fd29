/*
 * Returns one customer's issued corrections as InvoiceCorrection objects. A single query joins
 * each correction line to the line it corrects and to the corrected invoice, giving one row per
 * line. The rows are grouped by dok_id, and each group becomes one object whose entries hold the
 * values after and before the correction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.MotoDB.WSAPI.Models.InvoicesCorrection;

namespace SelroTro.MotoDB.WSAPI.Services
{
    /// <summary>
    /// Wystawione korekty kontrahenta bez zakończonego pobrania ('FK' w pobranie_dokumentu; kończy je SetDownloadStatusDone). Pozycje korekt niosą
    /// zmianę ('I': ilość po cenie sprzed korekty, 'C': cena przy ilości po korekcie), tu podaną jako stan po korekcie i przed nią.
    /// </summary>
    public class InvoiceCorrectionWSAPIService
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        public IList<InvoiceCorrection> GetInvoiceCorrection(int kontrId, string ip)
        {
            // For a 'C' line the stored quantity is kept, and the price becomes the old price plus
            // the stored change. For other lines the quantity becomes the old quantity plus the
            // change, at the stored price. For example, an old line of 5 at 10.00 with an 'I'
            // change of -2 gives 3 at 10.00. A missing original line counts as quantity 0 at the
            // line's own price. The third argument is always 'N' here.
            return _polaczenie.ZwrocTabele(InvoiceWSAPIService.Pobranie("FK", "dokument", "dok_id", "d.dok_id_korygowany is not null and d.w_przygotowaniu = 'N'") +
                "select d.dok_id, d.nr_dokumentu, d.tytul_korekty, k.nr_dokumentu nr_kor, d.data, coalesce(d.data_transakcji, d.data) dt, coalesce(d.termin_platnosci, d.data) tp, " +
                "case p.korekta when 'C' then p.ilosc else coalesce(o.ilosc, 0) + p.ilosc end il, case p.korekta when 'C' then coalesce(o.cena, 0) + p.cena else p.cena end ce, " +
                "coalesce(o.ilosc, 0) il_przed, coalesce(o.cena, p.cena) ce_przed, round(p.ilosc * p.cena * (100 + s.procent) / 100, 2) brutto, " + InvoiceWSAPIService.Pozycje("dokument_pozycja", "dok_id") +
                "left join dokument_pozycja o on o.poz_id = p.poz_id_korygowana join dokument k on k.dok_id = d.dok_id_korygowany order by d.dok_id, p.poz_id", kontrId, ip, "N")
                .Rows.Cast<DataRow>().GroupBy(w => w["dok_id"]).Select(g =>
                {
                    var w = g.First();
                    // Net is rounded once after summing, while gross adds per-line amounts already
                    // rounded in SQL. VatWorth, their plain difference, can therefore absorb a
                    // rounding cent.
                    decimal n = Math.Round(g.Sum(x => (decimal)x["ilosc"] * (decimal)x["cena"]), 2), b = g.Sum(x => (decimal)x["brutto"]);
                    return new InvoiceCorrection { Number = (string)w["nr_dokumentu"], CorrectionTitle = w["tytul_korekty"] as string, InvoiceNumber = w["nr_kor"] as string,
                        IssueDate = (DateTime)w["data"], TransactionDate = (DateTime)w["dt"], PaymentTerm = (DateTime)w["tp"], NetWorth = n, GrossWorth = b, VatWorth = b - n,
                        Entries = g.Select(x => new InvoiceCorrectionEntry { ArticleNumber = (string)x["nr"], ArticleName = x["nazwa"] as string, Unit = x["jm"] as string,
                            Quantity = (decimal)x["il"], NetPrice = (decimal)x["ce"], QuantityBefore = (decimal)x["il_przed"], NetPriceBefore = (decimal)x["ce_przed"] }).ToList() };
                }).ToList();
        }
    }
}
