using System;
using System.Data;
using System.Linq;
using SelroTro.MotoCls;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Analiza rotacji zapasów na podstawie sprzedaży (pozycje dokumentów sprzedaży).
    /// </summary>
    public class SVRotacja
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>
        /// Rotacja artykułów z ostatnich okres dni w magazynie nrMag (0: we wszystkich). Rotacja = stan / sprzedaż dzienna;
        /// do zamówienia = sprzedaż dzienna × (dostawa + zapas) dni − stan, w górę do całości, nie mniej niż 0.
        /// Zawężają (puste/0: bez zawężenia): prefiks, rotacjiOgranicz (klasy rotacji artykułu, np. "1,3"), idProductManag,
        /// idDostawca, filtr (fragment indeksu lub nazwy), wyprzedaz (1 tylko wyprzedawane, 2 bez nich), filtrEmptyRotation
        /// (bez artykułów nie sprzedanych w okresie). Okres krótszy niż dzień daje pustą listę.
        /// </summary>
        public CLRotacja[] PobierzRotacje(string prefiks, int okres, int nrMag, int dostawa, int zapas, string rotacjiOgranicz, int idProductManag,
            int idDostawca, string filtr, int wyprzedaz, bool filtrEmptyRotation)
        {
            if (okres < 1)
                return new CLRotacja[0];
            return _polaczenie.ZwrocTabele(
                "select a.art_id, a.prefiks, a.indeks, a.nazwa, coalesce(s.stan, 0) as stan, coalesce(p.ilosc, 0) as ilosc from artykul a " +
                "left join (select art_id, sum(stan) as stan from stan_magazynowy where @p1 in (0, nr_mag) group by art_id) s on s.art_id = a.art_id " +
                "left join (select art_id, sum(ilosc) as ilosc from dokument_pozycja join dokument using (dok_id) where @p1 in (0, nr_mag) " +
                "and data > current_date - @p2 group by art_id) p on p.art_id = a.art_id " +
                "where coalesce(@p0, '') in ('', a.prefiks) and (coalesce(@p3, '') = '' or a.rot_id = any (regexp_split_to_array(trim(@p3), '\\s*[,;]\\s*')::int[])) " +
                "and @p4 in (0, a.manager_id) and (@p5 = 0 or exists (select 1 from artykul_dostawca d where d.art_id = a.art_id and d.kontr_id = @p5)) " +
                "and (coalesce(@p6, '') = '' or a.indeks || ' ' || coalesce(a.nazwa, '') ilike '%' || @p6 || '%') " +
                "and (@p7 not in (1, 2) or a.wyprzedaz = case @p7 when 1 then 'T' else 'N' end) and (not @p8 or p.ilosc > 0) order by a.prefiks, a.indeks",
                prefiks, nrMag, okres, rotacjiOgranicz, idProductManag, idDostawca, filtr, wyprzedaz, filtrEmptyRotation).Rows.Cast<DataRow>().Select(w =>
                {
                    decimal stan = (decimal)w["stan"], sprzedaz = (decimal)w["ilosc"], dziennie = sprzedaz / okres;
                    return new CLRotacja
                    {
                        ArtId = (int)w["art_id"], Prefiks = (string)w["prefiks"], Indeks = (string)w["indeks"], Nazwa = w["nazwa"] as string, Stan = stan, Sprzedaz = sprzedaz,
                        Rotacja = sprzedaz > 0 ? Math.Round(stan / dziennie, 1) : (decimal?)null, DoZamowienia = Math.Max(0, Math.Ceiling(dziennie * (dostawa + zapas) - stan))
                    };
                }).ToArray();
        }
    }
}
