/*
 * Answers attribute queries with one shared read of attributes joined to their category, sorted by
 * name. The rows are mapped onto AttributeProjection or AttributeCategoryProjection, and the
 * single-item handlers take the first row, or null when the id is absent.
 */
using System.Collections.Generic;
using System.Linq;
using PBR.Articles.AttributesAndCategories.API.Queries;
using PBR.Articles.AttributesAndCategories.Domain.Projections;
using SelroTro.MotoDB.Exports.Accounting.Jpk;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace PBR.Articles.AttributesAndCategories.API.Handlers
{
    public class ArticleAttributeQueryHandler
    {
        /// <summary>
        /// 0 means "any" for both arguments. Q(0) lists all attributes, Q(5) those of category 5,
        /// and Q(0, 7) only attribute 7. The inner join drops attributes whose category row is
        /// missing.
        /// </summary>
        private static List<T> Q<T>(int kat, int atr = 0) where T : new() => MapowanieWierszy.Lista<T>(new SimpleConnectionHandler().ZwrocTabele("select atr_id id, a.nazwa name, " +
            "kat_id categoryid, k.nazwa categoryname from atrybut a join kategoria k using (kat_id) where @p0 in (0, kat_id) and @p1 in (0, atr_id) order by 2", kat, atr));
        public List<AttributeProjection> Handle(ReadAllAttributeQuery q) => Q<AttributeProjection>(0);
        public List<AttributeProjection> Handle(ReadAttributesByCategoryId q) => Q<AttributeProjection>(q.Id);
        public AttributeProjection Handle(ReadByIdSingleAttributeQuery q) => Q<AttributeProjection>(0, q.Id).FirstOrDefault();
        public AttributeCategoryProjection Handle(ReadByIdSingleAttributeAndCategoryQuery q) => Q<AttributeCategoryProjection>(0, q.Id).FirstOrDefault();
    }
}
