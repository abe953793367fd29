/*
 * Records a planned price change for all articles matching a prefix as one new change in
 * historia_ceny, leaving artykul untouched. One generated ID covers every row, and each new price
 * is rounded to cents, so 19.99 with a modifier of 10 gives 21.99.
 */
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Dto.KsztaltowanieCeny;

namespace SelroTro.MotoDB.KsztaltowanieCeny.Services
{
    public class HistorySource
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();
        /// <summary>Nowa zmiana: ceny, które da SaveNewPrices.</summary>
        public void SavePricesToHistory(FiltersDTO filter, int userID) => _polaczenie.WykonajPolecenie("insert into historia_ceny (zmiana, art_id, cena_stara, cena_nowa, uzyt_id) " +
            "select z, art_id, cena_zbytu, round(cena_zbytu * (1 + @p1 / 100), 2), @p2 from artykul, cast(gen_random_uuid() as text) z where coalesce(@p0, '') in ('', prefiks)", filter.Prefix, filter.PriceModifier, userID);
    }
}
