/*
 * Maps grupa_notowan onto ArticleGroup through Galaz, and adds a batch insert and a delete by
 * article and group name.
 */
using SelroTro.KsztaltowanieCeny.Repository.Models;
using System.Collections.Generic;

namespace SelroTro.KsztaltowanieCeny.Repository.Services.Branches
{
    /// <summary>Grupy notowań: artykuł w co najwyżej jednej.</summary>
    public class ArticleGroupService : Galaz<ArticleGroup>
    {
        public ArticleGroupService() : base("grupa_notowan", "id", "nr_grupy", "art_id nazwa nr_grupy", "ArticleID Name ParentID") { }
        public void CreateNew(List<ArticleGroup> p) => p.ForEach(CreateNew);
        /// <summary>
        /// ids are article IDs (art_id), not row keys as in the inherited RemovePositions(int[]).
        /// </summary>
        public void RemovePositions(int[] ids, string name) => _polaczenie.WykonajPolecenie("delete from grupa_notowan where art_id = any(@p0) and nazwa = @p1", ids, name);
    }
}
