/*
 * Writes new sale prices to artykul while logging each old and new price in historia_ceny, and
 * reverts changes through HistoryService.Cofnij with no user recorded.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using SelroTro.KsztaltowanieCeny.Repository.Models;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.KsztaltowanieCeny.Repository.Services
{
    public class PriceChangeService
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();
        /// <summary>Ustawia nowe ceny zbytu, zapisując w historii starą i nową.</summary>
        public void ChangePrice(PriceGeneratorDictionary[] priceList)
        {
            // Each entry runs as its own command. The history insert reads cena_zbytu from the
            // statement's snapshot, before the update, so a second entry for the same article
            // records the first entry's price as old. A missing article changes nothing.
            foreach (var p in priceList)
                _polaczenie.WykonajPolecenie("with h as (insert into historia_ceny (zmiana, art_id, cena_stara, cena_nowa) select @p2, art_id, cena_zbytu, @p1 from artykul where art_id = @p0) " +
                    "update artykul set cena_zbytu = @p1 where art_id = @p0", p.ArticleID, p.NewPrice, p.ChangeID);
        }
        public void ReverPriceChange(string[] changesIDs) => new HistoryService().Cofnij(changesIDs, null, 0);
        /// <summary>Cofa zmiany podane jako JSON {"zmiana": [art_id, …], …}.</summary>
        public void ReverPriceChange(string dictionaryChanges)
        {
            foreach (var z in JsonConvert.DeserializeObject<Dictionary<string, int[]>>(dictionaryChanges))
                new HistoryService().Cofnij(new[] { z.Key }, z.Value, 0);
        }
    }
}
