using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Dostawy: dokumenty PZD (dokument_magazynowy, rodzaj 'PZD') i ich pozycje, przyjęcia PZ, skanowanie, zwroty do dostawców.
    /// </summary>
    public class SVDostawa
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        #region Ceny i marże dostawy

        /// <summary>
        /// Cena zbytu pozycji dostawy dokdost_id z ceny zakupu powiększonej o marżę (w procentach).
        /// </summary>
        public void UstawMarzeDlaDOstawy(decimal marza, int dokdost_id)
        {
            _polaczenie.WykonajPolecenie("update dokmag_pozycja set cena_zbytu = round(cena * (1 + @p0 / 100), 2) where dokmag_id = @p1", marza, dokdost_id);
        }

        /// <summary>
        /// Ceny zakupu artykułów o numerach Motonet ("prefiks.indeks") z listy; listaCen[i] dla listaMotonet[i].
        /// </summary>
        public void AktualizujCenyPzw(string[] listaMotonet, decimal[] listaCen)
        {
            _polaczenie.WykonajPolecenie("update artykul a set cena_zakupu = c.cena from unnest(@p0, @p1) c (nr, cena) where a.prefiks || '.' || a.indeks = c.nr",
                listaMotonet, listaCen);
        }

        #endregion
    }
}
