using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace PBR.Contest.API
{
    /// <summary>
    /// Konkursy: znaczniki konkursowe pozycji sprzedaży (konkurs_znacznik), które czyta podsumowanie konkursu.
    /// </summary>
    public class ContestService
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>
        /// Oznacza pozycje dokumentu sprzedaży z artykułami prefiksów konkursów trwających w dniu dokumentu (raz na konkurs i pozycję).
        /// </summary>
        public void AddContestMakrsForSaleDocument(int documentId)
        {
            _polaczenie.WykonajPolecenie("insert into konkurs_znacznik (konkurs_id, poz_id, ilosc, wartosc) select k.konkurs_id, p.poz_id, p.ilosc, p.ilosc * p.cena " +
                "from dokument_pozycja p join dokument d using (dok_id) join artykul a using (art_id) join konkurs k on d.data between k.data_od and k.data_do " +
                "and a.prefiks = any(k.prefiksy) where p.dok_id = @p0 on conflict do nothing", documentId);
        }
    }
}
