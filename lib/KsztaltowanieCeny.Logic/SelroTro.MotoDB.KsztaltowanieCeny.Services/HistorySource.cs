using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Dto.KsztaltowanieCeny;

namespace SelroTro.MotoDB.KsztaltowanieCeny.Services
{
    /// <summary>
    /// Zapis planowanej zmiany cen do historii (przed PriceChangeSource.SaveNewPrices z tym samym filtrem).
    /// </summary>
    public class HistorySource
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();
        /// <summary>
        /// Jedna nowa zmiana: artykuły prefiksu filtra z ceną starą i nową (o PriceModifier %).
        /// </summary>
        public void SavePricesToHistory(FiltersDTO filter, int userID) => _polaczenie.WykonajPolecenie("insert into historia_ceny (zmiana, art_id, cena_stara, cena_nowa, uzyt_id) " +
            "select z, art_id, cena_zbytu, round(cena_zbytu * (1 + @p1 / 100), 2), @p2 from artykul, (select gen_random_uuid()::text z) g where coalesce(@p0, '') in ('', prefiks)", filter.Prefix, filter.PriceModifier, userID);
    }
}
