using System;
using System.Data;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Zamówienia do dostawców.
    /// </summary>
    public class SVZamowienie
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        #region Zamówienia, pozycje, blokada
        private const string WarunekListy = "from zamowienie z left join kontrahent k on k.kontr_id = z.kontr_id where (@p0 = '' or z.status::text = @p0) " +
            "and (@p1 = 0 or z.filia_id = @p1) and (@p2 or z.specjalne = 'N')";

        /// <summary>
        /// Zamówienia o statusie (znak '\0' lub ' ': wszystkie) w filii (0: wszystkie), specjalne tylko z iSpecjalne, jako
        /// "zam_id|nr_zamowienia|data|kontr_id|skrot|status|filia_id|uzyt_id|specjalne|kontr_id_zam"; sortowane po kolumnie
        /// z listy (inaczej zam_id), wiersze od wskaznikOd (od 0) do wskaznikDo (wyłącznie; nie większy: do końca); zamId &gt; 0: tylko ono.
        /// </summary>
        public string[] ZwrocListeZamowien(char status, int filia_id, bool iSpecjalne, object idOdKtoregoZaczac, bool kierunekSortGora, string kolumnaSort, int wskaznikOd, int wskaznikDo, int zamId)
        {
            string[] kolumny = { "zam_id", "nr_zamowienia", "data", "kontr_id", "skrot", "status", "filia_id", "uzyt_id" };
            string sort = kolumny.Contains(kolumnaSort) ? kolumnaSort : "zam_id";
            return _polaczenie.ZwrocTabele("select * from (select z.zam_id, z.nr_zamowienia, z.data::date::text as data, z.kontr_id, k.skrot, z.status, z.filia_id, z.uzyt_id, " +
                "z.specjalne, z.kontr_id_zam " + WarunekListy + " and (@p3 = 0 or z.zam_id = @p3)) t order by " + sort + (kierunekSortGora ? "" : " desc") +
                ", zam_id offset @p4 limit case when @p5 > @p4 then @p5 - @p4 end", Status(status), filia_id, iSpecjalne, zamId, wskaznikOd, wskaznikDo)
                .Rows.Cast<DataRow>().Select(w => string.Join("|", w.ItemArray)).ToArray();
        }

        public int ZwrocIloscZamowien(char status, int filiaId, bool iSpecjalne)
        {
            return Convert.ToInt32(_polaczenie.ZwrocWartosc("select count(*) " + WarunekListy, Status(status), filiaId, iSpecjalne));
        }

        private static string Status(char status)
        {
            return status.ToString().Trim('\0', ' ');
        }

        /// <summary>
        /// Nagłówek zamówienia o id (albo, gdy 0, o numerze): zam_id, nr_zamowienia, data, kontr_id, skrot, uzyt_id, guid, status,
        /// data_statusu, filia_id, specjalne, kontr_id_zam, uwagi; pusta tablica gdy nie ma.
        /// </summary>
        public string[] ZwrocZamowienie(int Zam_id, string numer)
        {
            DataTable t = _polaczenie.ZwrocTabele("select z.zam_id, z.nr_zamowienia, z.data::date::text, z.kontr_id, k.skrot, z.uzyt_id, z.guid, z.status, z.data_statusu::date::text, " +
                "z.filia_id, z.specjalne, z.kontr_id_zam, z.uwagi from zamowienie z left join kontrahent k on k.kontr_id = z.kontr_id where z.zam_id = @p0 or (@p0 = 0 and z.nr_zamowienia = @p1)", Zam_id, numer);
            return t.Rows.Count == 0 ? new string[0] : t.Rows[0].ItemArray.Select(Convert.ToString).ToArray();
        }

        public DataTable ZwrocPozycjeZamowienia(int zam_id)
        {
            return _polaczenie.ZwrocTabele("select p.*, a.prefiks, a.indeks, a.nazwa from zamowienie_pozycja p join artykul a using (art_id) where p.zam_id = @p0 order by p.poz_id", zam_id);
        }

        /// <summary>
        /// Pozycje zamówień z artykułem, najnowsze najpierw, z nagłówkiem zamówienia i skrótem dostawcy.
        /// </summary>
        public DataTable ZwrocHistorieZamownienArtykulu(int art_id)
        {
            return _polaczenie.ZwrocTabele("select z.zam_id, z.nr_zamowienia, z.data, z.kontr_id, k.skrot, z.status, z.filia_id, p.poz_id, p.nr_magazynu, p.ilosc, p.ilosc_zamowiona, " +
                "p.ilosc_potw, p.cena, p.status as status_pozycji from zamowienie_pozycja p join zamowienie z using (zam_id) left join kontrahent k on k.kontr_id = z.kontr_id " +
                "where p.art_id = @p0 order by z.data desc, p.poz_id desc", art_id);
        }

        /// <summary>
        /// Nowe zamówienie u dostawcy z kolejnym numerem rodzaju 'ZAM' filii (zwracanym w numer); zwraca zam_id.
        /// </summary>
        public int ZapiszZamowienia(int dostawca, DateTime dataUtworzenia, int uzyt_id, string guid, int status, int filia_id, bool specjalne, int kontridzam, ref string numer)
        {
            DataRow w = _polaczenie.ZwrocTabele("insert into zamowienie (kontr_id, data, uzyt_id, guid, status, filia_id, specjalne, kontr_id_zam, nr_zamowienia) " +
                "values (@p0, @p1, @p2, @p3, @p4, @p5, case when @p6 then 'T' else 'N' end, nullif(@p7, 0), nastepny_numer('ZAM', @p5)) returning zam_id, nr_zamowienia",
                dostawca, dataUtworzenia, uzyt_id, guid, status, filia_id, specjalne, kontridzam).Rows[0];
            numer = (string)w[1];
            return (int)w[0];
        }

        /// <summary>
        /// Usuwa zamówienie filii razem z pozycjami; false gdy nie ma go w tej filii.
        /// </summary>
        public bool UsunZamowienie(int Zam_id, int nr_magazynu, int filia_id)
        {
            return _polaczenie.WykonajPolecenie("delete from zamowienie where zam_id = @p0 and filia_id = @p1", Zam_id, filia_id) > 0;
        }

        public void AktualizujStatusZamowienia(int Zam_id, int status, DateTime data)
        {
            _polaczenie.WykonajPolecenie("update zamowienie set status = @p1, data_statusu = @p2 where zam_id = @p0", Zam_id, status, data);
        }

        public void AktualizujDostawceZamowienia(int zam_id, int kontr_id)
        {
            _polaczenie.WykonajPolecenie("update zamowienie set kontr_id = @p1 where zam_id = @p0", zam_id, kontr_id);
        }

        /// <summary>
        /// Kontrahent, dla którego zamówiono (0: żaden).
        /// </summary>
        public void AktualizujKontrZam(int zam_id, int kontr_id_zam)
        {
            _polaczenie.WykonajPolecenie("update zamowienie set kontr_id_zam = nullif(@p1, 0) where zam_id = @p0", zam_id, kontr_id_zam);
        }

        public void AktualizujStatusZamowienieSpecjalne(int zam_id, bool spec)
        {
            _polaczenie.WykonajPolecenie("update zamowienie set specjalne = case when @p1 then 'T' else 'N' end where zam_id = @p0", zam_id, spec);
        }

        public bool ZapiszUwagiZamowienia(int zamId, string uwagi)
        {
            return _polaczenie.WykonajPolecenie("update zamowienie set uwagi = @p1 where zam_id = @p0", zamId, uwagi) > 0;
        }

        public bool ZapiszPozycjeZamowienia(int art_id, int nr_magazynu, int zam_id, decimal ilosc, decimal cena, int status, string zrodlo, int uzyt_id, string uwagi, int uzyt_id_rzo)
        {
            return _polaczenie.WykonajPolecenie("insert into zamowienie_pozycja (art_id, nr_magazynu, zam_id, ilosc, cena, status, zrodlo, uzyt_id, uwagi, uzyt_id_rzo) " +
                "values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9)", art_id, nr_magazynu, zam_id, ilosc, cena, status, zrodlo, uzyt_id, uwagi, uzyt_id_rzo) > 0;
        }

        /// <summary>
        /// Zmienia artykuł, magazyn, ilości i uwagi pozycji; false gdy jej status nie jest już status_old.
        /// </summary>
        public bool EdytujPozycjeZamowienia(int Art_id, int Nr_magazynu, int Poz_id, int Zam_id, decimal ilosc_zam, decimal ilosc_potw, int status_old, string uwagi)
        {
            return _polaczenie.WykonajPolecenie("update zamowienie_pozycja set art_id = @p0, nr_magazynu = @p1, ilosc = @p4, ilosc_potw = @p5, uwagi = @p7 " +
                "where poz_id = @p2 and zam_id = @p3 and status = @p6", Art_id, Nr_magazynu, Poz_id, Zam_id, ilosc_zam, ilosc_potw, status_old, uwagi) > 0;
        }

        public bool UsunPozycjeZamowienia(int Art_id, int Nr_magazynu, int Poz_id, int Zam_id, decimal ilosc, decimal cena)
        {
            return _polaczenie.WykonajPolecenie("delete from zamowienie_pozycja where poz_id = @p0 and zam_id = @p1", Poz_id, Zam_id) > 0;
        }

        public void AktualizujStatusPozycji(int poz_id, int art_id, int na_magazynu, int status)
        {
            _polaczenie.WykonajPolecenie("update zamowienie_pozycja set status = @p1 where poz_id = @p0", poz_id, status);
        }

        /// <summary>
        /// IloscZamawiana to ilosc pozycji, IloscZamowiona już wysłana do dostawcy (ilosc_zamowiona), IloscZamowionaMP z MP (ilosc_mp).
        /// </summary>
        public void EdytujZamowionePozycje(int Poz_id, int Art_id, int nr_magazynu, int zam_id, decimal CenaZakupu, decimal IloscZamowiona, decimal IloscZamawiana, int Status, int IloscZamowionaMP, string uwagi)
        {
            _polaczenie.WykonajPolecenie("update zamowienie_pozycja set nr_magazynu = @p2, cena = @p3, ilosc_zamowiona = @p4, ilosc = @p5, status = @p6, ilosc_mp = @p7, uwagi = @p8 " +
                "where poz_id = @p0 and zam_id = @p1", Poz_id, zam_id, nr_magazynu, CenaZakupu, IloscZamowiona, IloscZamawiana, Status, IloscZamowionaMP, uwagi);
        }

        public void ZapiszZastepnikArtykulNaPozycji(int art_id, int poz_id)
        {
            _polaczenie.WykonajPolecenie("update zamowienie_pozycja set art_id_zast = @p0 where poz_id = @p1", art_id, poz_id);
        }

        /// <summary>
        /// Pozycje magazynu nr_magazynu zamówione ponad potwierdzone (ilosc_potw) schodzą do potwierdzonej ilości (bez potwierdzenia: usuwane);
        /// z nowe_zam reszta trafia do nowego zamówienia u tego samego dostawcy, założonego przez uzyt_id. False gdy nie było czego usunąć.
        /// </summary>
        public bool UsunNiezrealizowanaCzescZamownienia(int zam_id, bool nowe_zam, int nr_magazynu, int uzyt_id)
        {
            const string Reszta = "zam_id = @p0 and nr_magazynu = @p2 and ilosc > ilosc_potw";
            return (bool)_polaczenie.ZwrocWartosc("with n as (insert into zamowienie (kontr_id, filia_id, uzyt_id, specjalne, kontr_id_zam, nr_zamowienia) " +
                "select kontr_id, filia_id, @p3, specjalne, kontr_id_zam, nastepny_numer('ZAM', filia_id) from zamowienie where zam_id = @p0 and @p1 " +
                "and exists (select 1 from zamowienie_pozycja where " + Reszta + ") returning zam_id), " +
                "p as (insert into zamowienie_pozycja (zam_id, art_id, nr_magazynu, ilosc, cena, zrodlo, uzyt_id, uwagi) " +
                "select n.zam_id, p.art_id, p.nr_magazynu, p.ilosc - p.ilosc_potw, p.cena, p.zrodlo, @p3, p.uwagi from zamowienie_pozycja p, n " +
                "where p.zam_id = @p0 and p.nr_magazynu = @p2 and p.ilosc > p.ilosc_potw), " +
                "d as (delete from zamowienie_pozycja where " + Reszta + " and ilosc_potw <= 0 returning 1), " +
                "u as (update zamowienie_pozycja set ilosc = ilosc_potw where " + Reszta + " and ilosc_potw > 0 returning 1) " +
                "select (select count(*) from d) + (select count(*) from u) > 0", zam_id, nowe_zam, nr_magazynu, uzyt_id);
        }

        /// <summary>
        /// Blokada zamówienia (blokada_dokumentu, rodzaj 'ZAM'): "" gdy się udało, inaczej login trzymającego.
        /// </summary>
        public string ZablokujZamowienieDoEdycji(int zam_id, int uzyt_id)
        {
            return new SVDokument().ZablokujDokumentDoEdycji(zam_id, "ZAM", uzyt_id);
        }

        public void OdblokujZamowienieDoEdycji(int zam_id, int uzyt_id, bool zaloguj)
        {
            new SVDokument().ZwolnijDokumentDoEdycji(zam_id, "ZAM", zaloguj, uzyt_id);
        }
        #endregion
    }
}
