using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Dto.KsztaltowanieCeny;

namespace SelroTro.MotoDB.KsztaltowanieCeny.Services
{
    public class PriceChangeSource
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>Zmienia ceny zbytu artykułów prefiksu filter.Prefix (pusty - wszystkich) o filter.PriceModifier procent (do grosza).</summary>
        public void SaveNewPrices(FiltersDTO filter) => _polaczenie.WykonajPolecenie("update artykul set cena_zbytu = round(cena_zbytu * (100 + @p1) / 100, 2) where coalesce(@p0, '') in ('', prefiks)",
            filter.Prefix, filter.PriceModifier);
    }
}
