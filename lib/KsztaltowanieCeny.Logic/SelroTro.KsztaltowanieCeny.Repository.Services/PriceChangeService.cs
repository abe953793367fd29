using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SelroTro.KsztaltowanieCeny.Repository.Models;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.KsztaltowanieCeny.Repository.Services
{
    /// <summary>
    /// Zmiany cen zbytu zapisywane w historii cen i ich cofanie.
    /// </summary>
    public class PriceChangeService
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();
        /// <summary>
        /// Ustawia nowe ceny, zapisując w historii cenę starą i nową.
        /// </summary>
        public void ChangePrice(PriceGeneratorDictionary[] priceList) => _polaczenie.WykonajPolecenie("with x as (select * from unnest(@p0, @p1, @p2) x (art_id, cena, zmiana)), " +
            "h as (insert into historia_ceny (zmiana, art_id, cena_stara, cena_nowa) select x.zmiana, a.art_id, a.cena_zbytu, x.cena from x join artykul a using (art_id)) " +
            "update artykul a set cena_zbytu = x.cena from x where a.art_id = x.art_id",
            priceList.Select(p => p.ArticleID).ToArray(), priceList.Select(p => p.NewPrice).ToArray(), priceList.Select(p => p.ChangeID).ToArray());
        public void ReverPriceChange(string[] changesIDs) => new HistoryService().Cofnij(changesIDs, null, 0);
        /// <summary>
        /// Cofa zmiany podane jako JSON {"zmiana": [art_id, …], …}.
        /// </summary>
        public void ReverPriceChange(string dictionaryChanges)
        {
            foreach (var z in JsonConvert.DeserializeObject<Dictionary<string, int[]>>(dictionaryChanges))
                new HistoryService().Cofnij(new[] { z.Key }, z.Value, 0);
        }
    }
}
