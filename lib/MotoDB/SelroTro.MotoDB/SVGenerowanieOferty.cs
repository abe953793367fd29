using System.Collections.Generic;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Oferty: wiersze artykułów prefiksów z cenami i stanami (jak SVArtykul.Wiersze), zamienniki, grupy rabatowe i kursy.
    /// </summary>
    public class SVGenerowanieOferty
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();
        private readonly Dictionary<decimal, decimal> _kursyExportowe, _kursyDetaliczne;
        private readonly Dictionary<string, decimal> _przeliczniki;

        /// <summary>
        /// Artykuły prefiksów @p2; @p3 - tylko prefiksy oferowane, @p4 - tylko artykuły oferowane; @p5 - tylko ze stanem (@p6 - także MP).
        /// </summary>
        private const string Oferta = "where a.prefiks = any(@p2) and (not @p3 or a.prefiks in (select prefiks from prefiks where oferowany = 'T')) " +
            "and (not @p4 or a.oferowany = 'T') and (not @p5 or @p6 and m.stan > 0 or exists (select 1 from stan_magazynowy s where s.art_id = a.art_id " +
            "and (@p1 <= 0 or s.nr_mag = @p1) and s.stan > 0)) ";

        public SVGenerowanieOferty() { }

        /// <summary>
        /// Słowniki null są czytane z SVCeny.
        /// </summary>
        public SVGenerowanieOferty(Dictionary<decimal, decimal> kursyExportowe, Dictionary<decimal, decimal> kursyDetaliczne, Dictionary<string, decimal> przeliczniki)
        {
            _kursyExportowe = kursyExportowe;
            _kursyDetaliczne = kursyDetaliczne;
            _przeliczniki = przeliczniki;
        }

        /// <summary>
        /// Oferta przedstawiciela: wiersze z ceną w walucie (numer) i stanem magazynu głównego filii (0 - wszystkich) oraz stanem MP.
        /// </summary>
        public string[] DajOferteCenyStanPH(int waluta, string[] prefiks, int filia_id, bool tylkoOferowane, bool oferowaneArtykul)
        {
            return DajOferteCenyStan(waluta.ToString(), prefiks, filia_id, tylkoOferowane, oferowaneArtykul);
        }

        /// <summary>
        /// Jak DajOferteCenyStanPH; waluta to numer albo symbol.
        /// </summary>
        public string[] DajOferteCenyStan(string waluta, string[] prefiks, int filia_id, bool tylkoOferowane, bool oferowaneArtykul)
        {
            return Wiersze(0, waluta, new SVMagazyn().ZwrocGlownyMagazynFilii(filia_id), true, "", prefiks, tylkoOferowane, oferowaneArtykul, false, false);
        }

        /// <summary>
        /// Katalog: wiersze bez cen, ze stanem we wszystkich magazynach; zamienniki_numery jak DajOferteZamienniki.
        /// </summary>
        public string[] DajOferteArtykuly(string[] prefiks, bool tylkoOferowane, bool oferowaneArtykul, ref string[] zamienniki_numery)
        {
            zamienniki_numery = DajOferteZamienniki(prefiks);
            return new SVArtykul().Wiersze(Oferta + "order by a.prefiks, a.indeks", 0, 'N', 0, 0, 0, false, false, _przeliczniki, _kursyExportowe, _kursyDetaliczne,
                prefiks, tylkoOferowane, oferowaneArtykul, false, false);
        }

        /// <summary>
        /// Zamienniki artykułów prefiksów: "prefiks.indeks|prefiks.indeks zamiennika|typ".
        /// </summary>
        public string[] DajOferteZamienniki(string[] prefiksy)
        {
            return _polaczenie.ZwrocWiersze("select a.prefiks || '.' || a.indeks, b.prefiks || '.' || b.indeks, z.typ from zamiennik z join artykul a on a.art_id = z.art_id " +
                "join artykul b on b.art_id = z.zam_id where a.prefiks = any(@p0) order by 1, 2", (object)prefiksy);
        }

        public string[] DajOferteGrupyRabatowe()
        {
            return new SVRabaty().ZwrocGrupyRabatowe().ToArray();
        }

        /// <summary>
        /// Dzisiejszy kurs detaliczny waluty: "nr_waluty|symbol|kurs"; null dla nieznanej.
        /// </summary>
        public string DajDaneKursoweCenyDetalicznej(string numerWaluty)
        {
            return new SVCeny().ZwrocKursyDetaliczneDlaWaluty(System.DateTime.Today).FirstOrDefault(k => k.StartsWith(numerWaluty + "|"));
        }

        /// <summary>
        /// Oferta eksportowa kontrahenta w skrócie: "prefiks|indeks|cena|stan|stan_mp" (stan w magazynie nr_magazynu, stan_mp przy czyStanMp).
        /// </summary>
        public string[] DajOferteCenyExpSkr(int idKontrahenta, string waluta, string[] prefiksy, bool tylkoOferowane, int nr_magazynu, bool czyStanMp, bool niezerowe)
        {
            return Skrot(Wiersze(idKontrahenta, waluta, nr_magazynu, czyStanMp, "", prefiksy, tylkoOferowane, false, niezerowe, czyStanMp));
        }

        /// <summary>
        /// Jak DajOferteCenyExpSkr, tylko artykuły z ceną specjalną kontrahenta, stan we wszystkich magazynach.
        /// </summary>
        public string[] DajOferteCenySpecjalneExpSkr(int idKontrahenta, string waluta, string[] prefiksy, bool tylkoOferowane, bool czyStanMp, bool niezerowe)
        {
            return Skrot(Wiersze(idKontrahenta, waluta, 0, czyStanMp, "and exists (select 1 from cena_specjalna c where c.art_id = a.art_id and c.kontr_id = @p0 " +
                "and current_date between c.data_od and c.data_do) ", prefiksy, tylkoOferowane, false, niezerowe, czyStanMp));
        }

        /// <summary>
        /// Stany artykułów prefiksów w filiach: "art_id|prefiks|indeks|filia_id|stan" (parametry od @p2 jak w Oferta).
        /// </summary>
        public string[] ZwrocStanyNaFiliach(string[] prefiksy, bool tylkoOferowane, bool oferowanyArtykul)
        {
            return _polaczenie.ZwrocWiersze("select a.art_id, a.prefiks, a.indeks, g.filia_id, sum(s.stan)::text from artykul a join stan_magazynowy s on s.art_id = a.art_id " +
                "join magazyn g on g.nr_mag = s.nr_mag left join stan_mp m on m.art_id = a.art_id " + Oferta + "group by a.art_id, g.filia_id order by 2, 3, 4",
                0, 0, prefiksy, tylkoOferowane, oferowanyArtykul, false, false);
        }

        private string[] Wiersze(int kontrId, string waluta, int nrMag, bool stanMP, string warunek, params object[] parametry)
        {
            int nr = System.Convert.ToInt32(_polaczenie.ZwrocWartosc("select nr_waluty from waluta where nr_waluty::text = @p0 or symbol = @p0", waluta));
            return new SVArtykul().Wiersze(Oferta + warunek + "order by a.prefiks, a.indeks", kontrId, 'N', nr, new SVKursyWalut().ZwrocWaluteDomyslna(), nrMag,
                true, stanMP, _przeliczniki, _kursyExportowe, _kursyDetaliczne, parametry);
        }

        private static string[] Skrot(string[] wiersze)
        {
            return wiersze.Select(w => w.Split('|')).Select(p => string.Join("|", p[1], p[2], p[6], p[7], p[8])).ToArray();
        }
    }
}
