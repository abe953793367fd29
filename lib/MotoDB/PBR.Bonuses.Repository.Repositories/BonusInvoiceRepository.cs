/*
 * Generates, lists, deletes and counts bonus invoices in bonus_faktura. Generation is one SQL
 * statement. Step o sums ilosc * cena * kurs per threshold, skips thresholds that already have an
 * invoice, and keeps only sums reaching prog. Step f rounds the sum and the bonus to two decimals,
 * so 10000 at 3 percent gives premia 300.00. Step i inserts those rows only when @p1 is true. The
 * final union therefore returns either the inserted rows or the unsaved rows with id 0, never
 * both.
 */
using System;
using System.Linq;
using PBR.Bonuses.Common.Entities;
using PBR.Bonuses.Common.QueryResults;
using SelroTro.MotoDB.Exports.Accounting.Jpk;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace PBR.Bonuses.Repository.Repositories
{
    public class BonusInvoiceRepository
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();
        /// <summary>
        /// Aliases rename the columns to the BonusInvoice property names. The leading and trailing
        /// spaces let F sit between other SQL text.
        /// </summary>
        private const string F = " select id, prog_id bonusthresholdid, kontr_id contractorid, obrot turnover, premia bonus, data date from ";
        private BonusInvoice[] Lista(string sql, ContractorWithBonusesThresholds[] k, bool z = false) =>
            MapowanieWierszy.Lista<BonusInvoice>(_polaczenie.ZwrocTabele(sql, k.Select(x => x.ContractorId).ToArray(), z)).ToArray();
        /// <summary>
        /// Premie za progi bez faktury premii, których obrót (jak w WSObroty: wystawione dokumenty sprzedaży z okresu progu, pozycje
        /// w jego prefiksach lub grupach rabatowych) osiągnął próg; zapisane gdy saveBonuses, inaczej z id 0.
        /// </summary>
        public GenerateBonusInvoicesResult GenerateBonusInvoices(ContractorWithBonusesThresholds[] k, bool shapingThePriceModule, bool saveBonuses) =>
            new GenerateBonusInvoicesResult { BonusInvoices = Lista("with o as (select t.id, t.kontr_id, sum(ilosc * cena * kurs) s, procent from bonus_prog t join dokument d " +
                "on d.kontr_id = t.kontr_id and data between data_od and data_do join dokument_pozycja using (dok_id) join artykul using (art_id) where t.kontr_id = any(@p0) " +
                "and w_przygotowaniu = 'N' and typ <> 'PF' and dok_id not in (select dok_id from dokument_anulowany where rodzaj_dok = 3) and t.id not in (select prog_id from bonus_faktura) " +
                "and (prefiks = any(prefiksy) or nr_grupy = any(bazy)) group by t.id having sum(ilosc * cena * kurs) >= prog), " +
                "f as (select 0 id, id prog_id, kontr_id, round(s, 2) obrot, round(s * procent / 100, 2) premia, current_date data from o), " +
                "i as (insert into bonus_faktura select nextval('bonus_faktura_id_seq'), prog_id, kontr_id, obrot, premia from f where @p1 returning *)" + F + "i union all" + F + "f where not @p1", k, saveBonuses) };
        /// <summary>
        /// Lists the saved invoices of the given contractors, ordered by id.
        /// </summary>
        public BonusInvoice[] GetBonusInvoices(ContractorWithBonusesThresholds[] k) => Lista(F + "bonus_faktura where kontr_id = any(@p0) order by 1", k);
        /// <summary>
        /// Returns true when at least one of the given ids was deleted; ids no longer present are
        /// skipped.
        /// </summary>
        public bool DeleteBonusInvoice(BonusInvoice[] f) => _polaczenie.WykonajPolecenie("delete from bonus_faktura where id = any(@p0)", f.Select(x => x.Id).ToArray()) > 0;
        /// <summary>
        /// count(*) returns a bigint, which Convert.ToInt32 accepts where a direct int unboxing
        /// cast would throw.
        /// </summary>
        public int CountBonusInvoicesForThreshold(int id) => Convert.ToInt32(_polaczenie.ZwrocWartosc("select count(*) from bonus_faktura where prog_id = @p0", id));
    }
}
