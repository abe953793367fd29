/*
 * Reads categories sorted by name with one query in which id 0 means all. The list handler passes
 * 0. The single handler passes its id and returns the first row, or null when none exists.
 */
using System.Collections.Generic;
using System.Linq;
using PBR.Articles.AttributesAndCategories.API.Queries;
using PBR.Articles.AttributesAndCategories.Domain.Projections;
using SelroTro.MotoDB.Exports.Accounting.Jpk;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace PBR.Articles.AttributesAndCategories.API.Handlers
{
    public class ArticleCategoryQueryHandler
    {
        private static List<CategoryProjection> Q(int id) =>
            MapowanieWierszy.Lista<CategoryProjection>(new SimpleConnectionHandler().ZwrocTabele("select kat_id id, nazwa name from kategoria where @p0 in (0, kat_id) order by 2", id));
        public List<CategoryProjection> Handle(ReadAllCategoriesQuery q) => Q(0);
        public CategoryProjection Handle(ReadByIdSingleCategoryQuery q) => Q(q.Id).FirstOrDefault();
    }
}
