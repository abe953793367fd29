/*
 * Maintains bonus thresholds in bonus_prog. It creates, updates and removes thresholds, edits
 * their prefiksy and bazy array columns, and reads all thresholds grouped per contractor.
 */
using System.Linq;
using PBR.Bonuses.Common.Entities;
using SelroTro.MotoDB.Exports.Accounting.Jpk;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace PBR.Bonuses.Repository.Repositories
{
    public class BonusThresholdRepository
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();
        /// <summary>
        /// Rebuilds array column k as a set operation between its elements and w. For example,
        /// prefiksy {A,B} with union {B,C} holds A, B and C once each, while except {B} leaves {A}.
        /// Element order is not kept. k is pasted into the SQL, and the callers only pass fixed
        /// column names.
        /// </summary>
        private void Zmien(int id, string k, string op, object w) => _polaczenie.WykonajPolecenie($"update bonus_prog set {k} = array(select unnest({k}) {op} select unnest(@p1)) where id = @p0", id, w);
        public void AddPrefixes(int id, string[] w) => Zmien(id, "prefiksy", "union", w);
        public void AddDiscountGroups(int id, int[] w) => Zmien(id, "bazy", "union", w);
        public void RemovePrefixes(int id, string[] w) => Zmien(id, "prefiksy", "except", w);
        public void RemoveDiscountGroups(int id, int[] w) => Zmien(id, "bazy", "except", w);
        public void RemoveBonusThreshold(BonusThreshold b) => _polaczenie.WykonajPolecenie("delete from bonus_prog where id = @p0", b.Id);
        public int CreateBonusThreshold(BonusThreshold b, int k) => (int)_polaczenie.ZwrocWartosc("insert into bonus_prog values (default, @p1, @p2, @p3, @p4, @p5) returning id", b.Id, k, b.DateFrom, b.DateTo, b.Threshold, b.Percent);
        public void UpdateBonusThreshold(BonusThreshold b, int k) => _polaczenie.WykonajPolecenie("update bonus_prog set (kontr_id, data_od, data_do, prog, procent) = (@p1, @p2, @p3, @p4, @p5) where id = @p0",
            b.Id, k, b.DateFrom, b.DateTo, b.Threshold, b.Percent);
        public ContractorWithBonusesThresholds[] GetContractorsWithBonusThresholdsAssigned()
        {
            var t = _polaczenie.ZwrocTabele("select id, kontr_id, skrot, data_od datefrom, data_do dateto, prog threshold, procent \"percent\", prefiksy prefixes, bazy discountgroups " +
                "from bonus_prog join kontrahent using (kontr_id) order by 3, 1");
            // Each mapped threshold is zipped with its source row, so the contractor id (column 1)
            // and short name (column 2) are read from the row. GroupBy keeps first-seen order, so
            // contractors come sorted by short name and their thresholds by id.
            return MapowanieWierszy.Lista<BonusThreshold>(t).Zip(t.Select(), (b, w) => (b, w)).GroupBy(x => (int)x.w[1]).Select(g => new ContractorWithBonusesThresholds
                { ContractorId = g.Key, ShortName = g.First().w[2] as string, BonusThresholds = g.Select(x => x.b).ToArray() }).ToArray();
        }
    }
}
