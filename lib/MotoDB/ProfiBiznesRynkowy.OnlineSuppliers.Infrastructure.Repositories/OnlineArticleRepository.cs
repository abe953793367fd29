/*
 * Reads and stores supplier-specific article symbols in artykul_dostawca, and resolves articles by
 * index or by motonet number. Every symbol lookup goes through Symbol, which joins
 * artykul_dostawca with kontrahent and artykul and appends the caller's condition. All other
 * statements use the same connection handler field.
 */
using System.Linq;
using OnlineSuppliers.Structures.Models;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace ProfiBiznesRynkowy.OnlineSuppliers.Infrastructure.Repositories
{
    /// <summary>Symbole artykułów u dostawców (artykul_dostawca); supplierId to nr_interfejsu dostawcy.</summary>
    public class OnlineArticleRepository
    {
        IConnectionHandler _polaczenie = new SimpleConnectionHandler();
        string Symbol(string warunek, object a, object b) => (string)_polaczenie.ZwrocWartosc("select coalesce(min(symbol), '') from artykul_dostawca join kontrahent using (kontr_id) " +
            "join artykul a using (art_id) where " + warunek, a, b);
        /// <summary>
        /// supplierId is matched against the contractor's nr_interfejsu. The third lookup matches
        /// kontr_id directly instead.
        /// </summary>
        public string GetSupplierArticleId(int supplierId, int artId) => Symbol("nr_interfejsu = @p0 and art_id = @p1", supplierId, artId);
        public string GetSupplierArticleIdMotonet(int supplierId, string motonetNumber) => Symbol("nr_interfejsu = @p0 and a.nr_motonet = @p1", supplierId, motonetNumber);
        public string GetSupplierArticleIdBasedOnContractorId(int contractorId, int articleId) => Symbol("kontr_id = @p0 and art_id = @p1", contractorId, articleId);
        public void SaveSupplierArticleIdMapping(int kontrId, int artId, string symbol) => _polaczenie.WykonajPolecenie("insert into artykul_dostawca values (@p1, @p0, @p2) on conflict do nothing", kontrId, artId, symbol);
        public void UpdateSupplierArticleIdMapping(int kontrId, int artId, string symbol) => _polaczenie.WykonajPolecenie("update artykul_dostawca set symbol = @p2 where kontr_id = @p0 and art_id = @p1", kontrId, artId, symbol);
        /// <summary>
        /// Matches prefiks and indeks joined by a dot, so prefix AB and index 123 match AB.123.
        /// Returns null when no article matches.
        /// </summary>
        public SimpleArticleDBO GetPBRSimpleArticle(string prefiksIndex) => OnlineSupplierRepository.Mapuj<SimpleArticleDBO>("select * from artykul where prefiks || '.' || indeks = @p0", prefiksIndex).FirstOrDefault();
        /// <summary>
        /// When a symbol is mapped to several articles, the smallest art_id wins. An unknown symbol
        /// returns null.
        /// </summary>
        public SimpleArticleDBO GetPBRSimpleArticleByOnlineSupplierSymbol(string symbol) =>
            OnlineSupplierRepository.Mapuj<SimpleArticleDBO>("select * from artykul where art_id = (select min(art_id) from artykul_dostawca where symbol = @p0)", symbol).FirstOrDefault();
        /// <summary>
        /// If several rows match, max picks one number; if none match, the result is an empty
        /// string.
        /// </summary>
        public string GetPBRMotoNumber(int articleId) => (string)_polaczenie.ZwrocWartosc("select coalesce(max(nr_motonet), '') from artykul where art_id = @p0", articleId);
        /// <summary>
        /// Returns 0 when no article has that number, and the smallest art_id when several do.
        /// </summary>
        public int GetPBRArticleId(string motonetNumber) => (int)_polaczenie.ZwrocWartosc("select coalesce(min(art_id), 0) from artykul where nr_motonet = @p0", motonetNumber);
    }
}
