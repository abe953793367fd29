using System;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB.Terminal.Services
{
    /// <summary>
    /// Kody kreskowe artykułów (prefiks.indeks) nadawane terminalem.
    /// </summary>
    public class AdditionalFunctioncsService
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>Artykuł "prefiks.indeks", do którego należy kod; "", gdy kodu nie ma.</summary>
        public string IsExistBarCode(string barCode)
        {
            return Convert.ToString(_polaczenie.ZwrocWartosc("select a.prefiks || '.' || a.indeks from kod_kreskowy k join artykul a on a.art_id = k.art_id where k.kod = @p0", barCode));
        }

        /// <summary>Nazwa artykułu "prefiks.indeks"; "", gdy go nie ma.</summary>
        public string GetArticleNameByPrefixIndex(string prefixIndex)
        {
            return Convert.ToString(_polaczenie.ZwrocWartosc("select coalesce(nazwa, '') from artykul where prefiks || '.' || indeks = @p0", prefixIndex));
        }

        /// <summary>Dopisuje kod artykułowi "prefiks.indeks"; kod już nadany zostaje, jak był.</summary>
        public void AssaignBarcodeToArticle(string prefixIndex, string barcode)
        {
            _polaczenie.WykonajPolecenie("insert into kod_kreskowy (kod, art_id) select @p1, art_id from artykul where prefiks || '.' || indeks = @p0 on conflict do nothing", prefixIndex, barcode);
        }
    }
}
