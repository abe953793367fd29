/*
 * Imports attribute assignments in one statement. The rows are split into four parallel arrays,
 * which unnest rebuilds into a table. That table is matched to articles by prefix and index, and
 * to attributes by category name and attribute name. An article that already has an attribute gets
 * it replaced.
 */
using System.Linq;
using PBR.Articles.AttributesAndCategories.API.Commands.Import;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace PBR.Articles.AttributesAndCategories.API.Handlers
{
    public class ImportCommandHandler
    {
        /// <summary>Przypisuje artykuły atrybutom (nazwa kategorii i atrybutu); wiersze bez artykułu lub atrybutu pomija.</summary>
        public void Handle(ImportCommand c) => new SimpleConnectionHandler().WykonajPolecenie("insert into artykul_atrybut select art_id, atr_id from unnest(@p0, @p1, @p2, @p3) " +
            "d (prefiks, indeks, k, a) join artykul using (prefiks, indeks) join kategoria g on g.nazwa = k join atrybut t using (kat_id) where t.nazwa = a " +
            "on conflict (art_id) do update set atr_id = excluded.atr_id", c.Data.Select(r => r.Prefix).ToArray(), c.Data.Select(r => r.Index).ToArray(),
            c.Data.Select(r => r.Category).ToArray(), c.Data.Select(r => r.Attribute).ToArray());
    }
}
