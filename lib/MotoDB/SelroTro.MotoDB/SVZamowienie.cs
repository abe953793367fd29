using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelroTro.MotoDB.Dtos;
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
            return _polaczenie.ZwrocWiersze("select * from (select z.zam_id, z.nr_zamowienia, z.data::date::text as data, z.kontr_id, k.skrot, z.status, z.filia_id, z.uzyt_id, " +
                "z.specjalne, z.kontr_id_zam " + WarunekListy + " and (@p3 = 0 or z.zam_id = @p3)) t order by " + sort + (kierunekSortGora ? "" : " desc") +
                ", zam_id offset @p4 limit case when @p5 > @p4 then @p5 - @p4 end", Status(status), filia_id, iSpecjalne, zamId, wskaznikOd, wskaznikDo);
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

        #region Propozycje zamówień, dostawcy online, odpowiedzi

        /// <summary>
        /// Oczekujące pozycje rezerwacji filii, których nie pokrywa wolny stan (do zamówienia).
        /// </summary>
        public DataTable ZwrocListeOczekujacychDoZamowienia(int filia_id)
        {
            return _polaczenie.ZwrocTabele("select o.poz_id, o.art_id, a.prefiks, a.indeks, a.nazwa, o.ilosc, o.cena, o.nr_mag, o.kontr_id, k.skrot, o.dokmag_id, " +
                "d.numer, o.uzyt_id, o.data, o.uwagi, o.specjalna from pozycja_oczekujaca o join artykul a using (art_id) join kontrahent k using (kontr_id) " +
                "left join dokument_magazynowy d using (dokmag_id) where o.filia_id = @p0 and o.dokmag_id is not null and o.pozmag_id is null " +
                "and o.dostepna = 'N' order by a.prefiks, a.indeks, o.data", filia_id);
        }

        /// <summary>
        /// Propozycja zamówienia z magazynu nr_mag (0: wszystkie magazyny filii filiId) dla artykułów dostawcy dost_id (0: wszystkich)
        /// o prefiksie (pusty: wszystkie) i rotacji (lista rot_id, pusta: wszystkie): gdy stan (mniej WZ do wydania, gdy uwzglednij_wz,
        /// plus zamówione w filii, gdy uwzglednij_zam) spadł poniżej stan_min, zamawia do stan_min (do stan_max gdy zam_do_max);
        /// zamDoMaxBezMin zamawia do stan_max bez względu na minimum. uwzglednij_opakowanie zaokrągla w górę do pełnych opakowań.
        /// sprzedaz: sprzedaż z magazynu od dataOd do dataDo.
        /// </summary>
        public DataTable ZwrocListeZamowieniaMinMax(int dost_id, int nr_mag, string prefiks, bool uwzglednij_zam, bool uwzglednij_opakowanie, bool zam_do_max,
            bool uwzglednij_wz, bool zamDoMaxBezMin, DateTime dataOd, DateTime dataDo, int filiId, string rotacja)
        {
            return _polaczenie.ZwrocTabele("select a.art_id, a.prefiks, a.indeks, a.nazwa, s.nr_mag, s.stan, s.stan_min, s.stan_max, s.stan_wz, z.ilosc as zamowione, " +
                "coalesce(p.ilosc, 0) as sprzedaz, a.opakowanie, q.ilosc from stan_magazynowy s join magazyn m using (nr_mag) join artykul a using (art_id) " +
                "cross join lateral (select coalesce(sum(zp.ilosc), 0) as ilosc from zamowienie_pozycja zp join zamowienie zz using (zam_id) where zp.art_id = a.art_id and zz.filia_id = m.filia_id) z " +
                "left join lateral (select sum(dp.ilosc) as ilosc from dokument_pozycja dp join dokument d using (dok_id) where dp.art_id = a.art_id and d.nr_mag = s.nr_mag " +
                "and d.data between @p8::date and @p9::date) p on true " +
                "cross join lateral (select s.stan - case when @p6 then s.stan_wz else 0 end + case when @p3 then z.ilosc else 0 end as dostepne) w " +
                "cross join lateral (select case when @p7 then s.stan_max - w.dostepne when w.dostepne < s.stan_min then case when @p5 then s.stan_max else s.stan_min end - w.dostepne " +
                "else 0 end as brak) b cross join lateral (select case when @p4 and a.opakowanie > 0 then ceil(b.brak / a.opakowanie) * a.opakowanie else b.brak end as ilosc) q " +
                "where (s.nr_mag = @p1 or @p1 = 0 and m.filia_id = @p10) and coalesce(@p2, '') in ('', a.prefiks) and q.ilosc > 0 " +
                "and (@p0 = 0 or exists (select 1 from artykul_dostawca ad where ad.art_id = a.art_id and ad.kontr_id = @p0)) " +
                "and (coalesce(@p11, '') = '' or a.rot_id = any (regexp_split_to_array(trim(@p11), '\\s*[,;]\\s*')::int[])) order by a.prefiks, a.indeks, s.nr_mag",
                dost_id, nr_mag, prefiks, uwzglednij_zam, uwzglednij_opakowanie, zam_do_max, uwzglednij_wz, zamDoMaxBezMin, dataOd, dataDo, filiId, rotacja);
        }

        /// <summary>
        /// Dostawca internetowy dost_id filii (dostawca_online rodzaj 'I'); sprawdz_stan_cene 'T' gdy jest też pytany o stany i ceny.
        /// </summary>
        public DataTable ZwrocDaneDostawcyOnline(int dost_id, int filia_id)
        {
            return _polaczenie.ZwrocTabele("select o.*, k.skrot, k.nazwa, case when exists (select 1 from dostawca_online s where s.kontr_id = o.kontr_id " +
                "and s.filia_id = o.filia_id and s.rodzaj = 'S') then 'T' else 'N' end as sprawdz_stan_cene from dostawca_online o join kontrahent k using (kontr_id) " +
                "where o.kontr_id = @p0 and o.filia_id = @p1 and o.rodzaj = 'I'", dost_id, filia_id);
        }

        /// <summary>
        /// Zapisuje dostawcę internetowego filii (rodzaj 'I'); sprawdzStanCene 'T' zapisuje też wiersz rodzaju 'S' (pytany o stany i ceny), inaczej go usuwa.
        /// </summary>
        public bool ZapiszDostawceOnline(int dost_id, string ws1, string ws2, char aktywny, char pobierzDok, int filia_id, string ediMpRef, string ediStd,
            char sprawdzStanCene, string k_fiks, string k_motonet, string k_pin)
        {
            return Convert.ToInt32(_polaczenie.ZwrocWartosc("with d as (delete from dostawca_online where kontr_id = @p0 and filia_id = @p5 and rodzaj = 'S' and @p8 <> 'T'), " +
                "i as (insert into dostawca_online (kontr_id, filia_id, rodzaj, adres_ws1, adres_ws2, aktywny, pobierz_dok, edi_mp_ref, edi_std, fiks, motonet, pin) " +
                "select @p0, @p5, r, @p1, @p2, @p3, @p4, @p6, @p7, @p9, @p10, @p11 from unnest(case when @p8 = 'T' then '{I,S}' else '{I}' end::text[]) r " +
                "on conflict (kontr_id, filia_id, rodzaj) do update set adres_ws1 = excluded.adres_ws1, adres_ws2 = excluded.adres_ws2, aktywny = excluded.aktywny, " +
                "pobierz_dok = excluded.pobierz_dok, edi_mp_ref = excluded.edi_mp_ref, edi_std = excluded.edi_std, fiks = excluded.fiks, motonet = excluded.motonet, " +
                "pin = excluded.pin returning 1) select count(*) from i", dost_id, ws1, ws2, aktywny.ToString(), pobierzDok.ToString(), filia_id, ediMpRef, ediStd,
                sprawdzStanCene.ToString(), k_fiks, k_motonet, k_pin)) > 0;
        }

        /// <summary>
        /// Usuwa zapis dostawcy online dos_id (dostawcy internetowego razem z jego wierszem 'S') z numerami; zwraca liczbę usuniętych wierszy.
        /// </summary>
        public int UsunDostawceOnline(int dos_id)
        {
            return _polaczenie.WykonajPolecenie("delete from dostawca_online o using dostawca_online d where d.dos_id = @p0 and o.kontr_id = d.kontr_id " +
                "and o.filia_id = d.filia_id and (o.dos_id = d.dos_id or d.rodzaj = 'I' and o.rodzaj = 'S')", dos_id);
        }

        public DataTable ZwrocDostawceMPF(int filia_id)
        {
            return new SVDostawa().ZwrocDostawceMpf(filia_id);
        }

        /// <summary>
        /// Dostawcy MPF (rodzaj 'M') filii głównej (centrala 'T').
        /// </summary>
        public DataTable ZwrocDostawceMPFGlownaFilia()
        {
            return _polaczenie.ZwrocTabele("select o.*, k.skrot, k.nazwa from dostawca_online o join kontrahent k using (kontr_id) join filia f on f.filia_id = o.filia_id " +
                "where f.centrala = 'T' and o.rodzaj = 'M' order by k.skrot");
        }

        /// <summary>
        /// kontr_id dostawcy obsługiwanego interfejsem nr_interfejsu; 0 gdy żadnego.
        /// </summary>
        public int ZwrocKontrIdDlaInterfejsu(int nr_interfejsu)
        {
            return Convert.ToInt32(_polaczenie.ZwrocWartosc("select coalesce(min(kontr_id), 0) from kontrahent where nr_interfejsu = @p0", nr_interfejsu));
        }

        public DataTable ZwrocNumeryDostawcyOnline(int dos_id)
        {
            return _polaczenie.ZwrocTabele("select dostnumery_id, dos_id, fiks, motonet, pin, glowne from dostawca_numery where dos_id = @p0 order by dostnumery_id", dos_id);
        }

        /// <summary>
        /// Zapisuje numery dostawcy dos_id z tabeli (kolumny jak z ZwrocNumeryDostawcyOnline): wiersze z dostnumery_id zmienia, bez niego (lub 0)
        /// dopisuje, a numery dostawcy, których w tabeli nie ma, usuwa. false gdy nie ma dostawcy dos_id.
        /// </summary>
        public bool ZapiszNumeryDostawcyOnLine(int dos_id, DataTable dtNumery)
        {
            DataRow[] w = dtNumery.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted).ToArray();
            Func<string, string[]> kol = k => w.Select(r => r[k] is DBNull ? null : Convert.ToString(r[k])).ToArray();
            return (bool)_polaczenie.ZwrocWartosc("with t as (select * from unnest(@p1::int[], @p2::text[], @p3::text[], @p4::text[], @p5::text[]) as t(id, fiks, motonet, pin, glowne)), " +
                "d as (delete from dostawca_numery n where dos_id = @p0 and not exists (select 1 from t where t.id = n.dostnumery_id)), " +
                "u as (update dostawca_numery n set fiks = t.fiks, motonet = t.motonet, pin = t.pin, glowne = coalesce(t.glowne, 'N') from t where n.dostnumery_id = t.id and n.dos_id = @p0), " +
                "i as (insert into dostawca_numery (dos_id, fiks, motonet, pin, glowne) select @p0, fiks, motonet, pin, coalesce(glowne, 'N') from t " +
                "where coalesce(id, 0) <= 0 and exists (select 1 from dostawca_online where dos_id = @p0)) select exists (select 1 from dostawca_online where dos_id = @p0)",
                dos_id, w.Select(r => r["dostnumery_id"] is DBNull ? 0 : Convert.ToInt32(r["dostnumery_id"])).ToArray(), kol("fiks"), kol("motonet"), kol("pin"), kol("glowne"));
        }

        /// <summary>
        /// true gdy numery dostnumery_id są użyte w zamówieniu.
        /// </summary>
        public bool SprawdzUzycieNumerowDostawcyOnLine(int dostnumery_id)
        {
            return (bool)_polaczenie.ZwrocWartosc("select exists (select 1 from zamowienie where dostnumery_id = @p0)", dostnumery_id);
        }

        /// <summary>
        /// Numery dostnumery_id stają się głównymi numerami dostawcy dos_id; false gdy nie są jego.
        /// </summary>
        public bool UstawGlowneNumery(int dos_id, int dostnumery_id)
        {
            return _polaczenie.WykonajPolecenie("update dostawca_numery set glowne = case when dostnumery_id = @p1 then 'T' else 'N' end where dos_id = @p0 " +
                "and exists (select 1 from dostawca_numery where dos_id = @p0 and dostnumery_id = @p1)", dos_id, dostnumery_id) > 0;
        }

        /// <summary>
        /// Zamówienie zam_id będzie złożone na numery dostnumery_id (0: bez wskazania).
        /// </summary>
        public void AktualizujDostNumery(int zam_id, int dostnumery_id)
        {
            _polaczenie.WykonajPolecenie("update zamowienie set dostnumery_id = nullif(@p1, 0) where zam_id = @p0", zam_id, dostnumery_id);
        }

        /// <summary>
        /// Zapisuje odpowiedzi dostawcy online na pozycje zamówienia (nowsza odpowiedź zastępuje poprzednią pozycji); false dla pustej listy.
        /// </summary>
        public bool ZapiszSzczegolyOdpowiedziPozycji(List<ZamowienieSzczegolyOdpowiedziDto> odpowiedzi)
        {
            return odpowiedzi.Count > 0 && _polaczenie.WykonajWTransakcji(p => odpowiedzi.Sum(o => p.WykonajPolecenie("insert into zamowienie_odpowiedz " +
                "(poz_id, ilosc, cena, data_dostawy, komunikat) values (@p0, @p1, @p2, @p3, @p4) on conflict (poz_id) do update set ilosc = excluded.ilosc, " +
                "cena = excluded.cena, data_dostawy = excluded.data_dostawy, komunikat = excluded.komunikat, czas = now()",
                o.PozId, o.Ilosc, o.Cena, o.DataDostawy, o.Komunikat))) == odpowiedzi.Count;
        }

        #endregion

        #region WSMotoKlient: dostawcy online filii
        /// <summary>Dostawca MPF filii (dostawca_online rodzaj 'M'): kontr_id, adres_ws1, adres_ws2, fiks, motonet, pin.</summary>
        public DataTable ZwrocDostawceMPFGlowneNumery(int filia_id) => DostawcaOnline(filia_id, "M");

        /// <summary>Dostawca GP filii (rodzaj 'G').</summary>
        public DataTable ZwrocDostawceGP(int filia_id) => DostawcaOnline(filia_id, "G");

        /// <summary>Aktywny dostawca online filii danego rodzaju ('N': usługa filii nadrzędnej).</summary>
        internal DataTable DostawcaOnline(int filia_id, string rodzaj)
        {
            return _polaczenie.ZwrocTabele("select kontr_id, adres_ws1, adres_ws2, fiks, motonet, pin from dostawca_online where filia_id = @p0 and rodzaj = @p1 and aktywny = 'T'",
                filia_id, rodzaj);
        }
        #endregion
    }
}
