/*
 * The public methods choose the marker kind, "A" or "K", and delegate to two private helpers: one
 * reads all markers of that kind and the other rewrites one description. No method inserts or
 * deletes markers.
 */
using System.Data;
using System.Linq;
using SelroTro.MotoCls.ColorMarkerModel;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB.ColorMarkerDB
{
    /// <summary>
    /// Stały słownik kolorów znaczników artykułów ('A') i kontrahentów ('K'); użytkownik zmienia tylko opisy.
    /// </summary>
    public class ColorMarkerDefinitionRepository
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        public ColorMarker[] GetArticleColorMarker() { return Pobierz("A"); }

        public ColorMarker[] GetContractorColorMarker() { return Pobierz("K"); }

        public void UpdateArticleColorDescription(int id_color, string description) { Opisz("A", id_color, description); }

        public void UpdateContractorColorDescription(int id_color, string description) { Opisz("K", id_color, description); }

        private ColorMarker[] Pobierz(string rodzaj)
        {
            // Rows come ordered by id_color, and a null opis becomes a null Description.
            return _polaczenie.ZwrocTabele("select id_color, kolor, opis from znacznik_koloru where rodzaj = @p0 order by id_color", rodzaj)
                .Rows.Cast<DataRow>().Select(r => new ColorMarker { IdColor = (int)r["id_color"], Color = (string)r["kolor"], Description = r["opis"] as string }).ToArray();
        }

        private void Opisz(string rodzaj, int id_color, string opis)
        {
            // Matches on kind and id together, so the same id_color in the other kind is
            // untouched. An unknown id changes nothing.
            _polaczenie.WykonajPolecenie("update znacznik_koloru set opis = @p2 where rodzaj = @p0 and id_color = @p1", rodzaj, id_color, opis);
        }
    }
}
