/*
 * Loads products by article id or by SKU, where the SKU is the stored link SKU when set and
 * prefix.index otherwise.
 */
using System.Collections.Generic;
using System.Linq;
using PBR.Integrations.BaseLinker.Common.Entities;

namespace PBR.Integrations.BaseLinker.DB
{
    public class ProductDBCommands
    {
        public Product GetProductFromDB(int art_id) => GetProductsFromDB(new List<int> { art_id }).FirstOrDefault();
        public List<Product> GetProductsFromDB(List<int> art_ids) => Wczytaj("art_id", art_ids.ToArray());
        public List<Product> GetProductsFromDB(List<string> skus) => Wczytaj("sku", skus.ToArray());

        /// <summary>
        /// Filtering on the derived sku column lets a lookup by "ABC.123" find an article without a
        /// stored SKU; results come in no set order.
        /// </summary>
        private List<Product> Wczytaj(string pole, object p) => new SelroTro.MotoDB.Utilities.ConnectionHandler.SimpleConnectionHandler().ZwrocTabele("select * from (select art_id, coalesce(sku, prefiks " +
            "|| '.' || indeks) sku, nazwa from artykul left join artykul_baselinker using (art_id)) x where " + pole + " = any(@p0)", p).Select().Select(w => new Product { Id = (int)w[0], Sku = (string)w[1], Name = w[2] as string }).ToList();
    }
}
