using System;
using System.Data;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Kasa: raporty kasowe (główne i wewnętrzne), kasy wewnętrzne, dokumenty kasowe KP/KW i ich pozycje.
    /// </summary>
    public class SVKasa
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        #region Raporty kasowe, kasy wewnętrzne, dokumenty kasowe

        /// <summary>
        /// Ze zmian z(doksp_id, kwota) poprawia zapłacono wierzytelności dokumentów sprzedaży, które spłacają pozycje.
        /// </summary>
        private const string Splac = ", s as (update wierzytelnosc w set zaplacono = w.zaplacono + z.kwota from (select doksp_id, sum(kwota) kwota from z group by 1) z " +
            "join dokument x on x.dok_id = z.doksp_id where w.kontr_id = x.kontr_id and w.nr_dokumentu = x.nr_dokumentu) ";

        /// <summary>
        /// Raporty o stanie stan (O/Z, inny - wszystkie) kasy nr_kasy (0 - wszystkie).
        /// </summary>
        public DataTable ZwrocRaportyKasowe(char stan, int nr_kasy)
        {
            return _polaczenie.ZwrocTabele("select * from raport_kasowy where (@p0 not in ('O', 'Z') or stan = @p0) and (@p1 = 0 or nr_kasy = @p1) order by rap_id desc",
                stan.ToString().Trim('\0'), nr_kasy);
        }

        /// <summary>
        /// Otwarty raport kasy w filii; bez niego, gdy otworz_nowy, nowy raport użytkownika.
        /// </summary>
        public DataTable ZwrocOtwartyLubNowyRaport(int nr_kasy, int filia_id, int uzyt_id, bool otworz_nowy)
        {
            return _polaczenie.ZwrocTabele("with o as (select * from raport_kasowy where nr_kasy = @p0 and filia_id = @p1 and stan = 'O'), " +
                "n as (insert into raport_kasowy (nr_kasy, filia_id, uzyt_id) select @p0, @p1, @p2 where @p3 and not exists (select 1 from o) returning *) " +
                "select * from o union all select * from n", nr_kasy, filia_id, uzyt_id, otworz_nowy);
        }

        public DataTable ZwrocOtwartyRaportKasowyUzytkownika(int uzyt_id)
        {
            return _polaczenie.ZwrocTabele("select * from raport_kasowy where uzyt_id = @p0 and stan = 'O' order by rap_id", uzyt_id);
        }

        public bool ZamknijRaportKasowy(int Rap_id, int uzyt_id)
        {
            return _polaczenie.WykonajPolecenie("update raport_kasowy set stan = 'Z', data_zam = now(), uzyt_zam_id = @p1 where rap_id = @p0 and stan = 'O'", Rap_id, uzyt_id) > 0;
        }

        public DataTable ZwrocRaportKasowyWew(int kasa_id, int raporgGl_id, bool tylko_otwarte)
        {
            return _polaczenie.ZwrocTabele("select * from raport_kasowy_wew where kasawew_id = @p0 and rap_gl_id = @p1 and (not @p2 or stan = 'O') order by rapwew_id",
                kasa_id, raporgGl_id, tylko_otwarte);
        }

        /// <summary>
        /// Zamyka raport rapWew_id (i inne otwarte kasy) i otwiera nowy raport wewnętrzny kasy w raporcie rapGl_id.
        /// </summary>
        public DataTable OtworzNowyRaportKasowy(int rapWew_id, int uzyt_id, int kasawew_id, int rapGl_id)
        {
            return _polaczenie.ZwrocTabele("with z as (update raport_kasowy_wew set stan = 'Z', data_zam = now() where stan = 'O' and (rapwew_id = @p0 or kasawew_id = @p2)) " +
                "insert into raport_kasowy_wew (kasawew_id, rap_gl_id, uzyt_id) select kasawew_id, @p3, @p1 from kasa_wew where kasawew_id = @p2 returning *",
                rapWew_id, uzyt_id, kasawew_id, rapGl_id);
        }

        /// <summary>
        /// Otwarty raport kasy wewnętrznej, a bez niego nowy w otwartym raporcie jej kasy głównej.
        /// </summary>
        public DataTable ZwrocOtwartyRaportKasowyWew(int kasa_id)
        {
            return _polaczenie.ZwrocTabele("with o as (select * from raport_kasowy_wew where kasawew_id = @p0 and stan = 'O'), " +
                "n as (insert into raport_kasowy_wew (kasawew_id, rap_gl_id) select kasawew_id, (select rap_id from raport_kasowy r where r.nr_kasy = k.kasa_gl_id " +
                "and r.filia_id = k.filia_id and r.stan = 'O') from kasa_wew k where kasawew_id = @p0 and not exists (select 1 from o) returning *) " +
                "select * from o union all select * from n", kasa_id);
        }

        public DataTable ZwrocKaseDlaPC(String pc_id)
        {
            return _polaczenie.ZwrocTabele("select * from kasa_wew where pc_id = @p0", pc_id);
        }

        public DataTable ZwrocDostepneKasyWew()
        {
            return _polaczenie.ZwrocTabele("select * from kasa_wew order by nazwa");
        }

        public DataTable ZwrocDostepneKasyWewFilii(int filia_id)
        {
            return _polaczenie.ZwrocTabele("select * from kasa_wew where filia_id = @p0 order by nazwa", filia_id);
        }

        /// <summary>
        /// Nowa kasa wewnętrzna o nazwie wolnej w filii (kasa w K+ jest poza systemem).
        /// </summary>
        public bool DodajKaseWewnetrzna(string nazwa, string pc_id, int filia_id, int kasa_gl_id)
        {
            return _polaczenie.WykonajPolecenie("insert into kasa_wew (nazwa, pc_id, filia_id, kasa_gl_id) values (@p0, @p1, @p2, @p3) on conflict do nothing",
                nazwa, pc_id, filia_id, kasa_gl_id) > 0;
        }

        public bool EdytujKaseWewnetrzna(int kasa_id, string nazwa, string PC_ID)
        {
            return _polaczenie.WykonajPolecenie("update kasa_wew k set nazwa = @p1, pc_id = @p2 where kasawew_id = @p0 and not exists " +
                "(select 1 from kasa_wew o where o.filia_id = k.filia_id and o.nazwa = @p1 and o.kasawew_id <> @p0)", kasa_id, nazwa, PC_ID) > 0;
        }

        /// <summary>
        /// Usuwa kasę wewnętrzną bez raportów.
        /// </summary>
        public bool UsunKaseWewnetrzna(int kasa_id)
        {
            return _polaczenie.WykonajPolecenie("delete from kasa_wew where kasawew_id = @p0 and not exists (select 1 from raport_kasowy_wew where kasawew_id = @p0)", kasa_id) > 0;
        }

        /// <summary>
        /// Nowy dokument kasowy w otwartym raporcie rap_id; numer z numeracji 'K' + rodzaj filii.
        /// </summary>
        public bool ZapiszDokumentKasowy(int rap_id, DateTime dataWystawienia, int kontr_id, int uzyt_id, char rodzaj, int filia_id, bool przygotowanie, int dokid_old,
            int rapwew_id, char status, string uwagi, ref int dok_id, ref string dok_nr)
        {
            DataTable t = _polaczenie.ZwrocTabele("insert into dokument_kasowy (rap_id, data, kontr_id, uzyt_id, rodzaj, filia_id, przygotowanie, dokid_old, rapwew_id, status, uwagi, dok_nr) " +
                "select @p0, @p1, nullif(@p2, 0), @p3, @p4, @p5, case when @p6 then 'T' else 'N' end, nullif(@p7, 0), nullif(@p8, 0), @p9, @p10, nastepny_numer('K' || @p4, @p5) " +
                "from raport_kasowy where rap_id = @p0 and stan = 'O' returning dok_id, dok_nr",
                rap_id, dataWystawienia, kontr_id, uzyt_id, rodzaj.ToString(), filia_id, przygotowanie, dokid_old, rapwew_id, status.ToString(), uwagi);
            if (t.Rows.Count == 0)
                return false;
            dok_id = (int)t.Rows[0][0];
            dok_nr = (string)t.Rows[0][1];
            return true;
        }

        public void AktualizujKontrahenta(int Dok_id, int Kontr_id, int uzyt_id)
        {
            _polaczenie.WykonajPolecenie("update dokument_kasowy set kontr_id = @p1, zmienil = @p2 where dok_id = @p0", Dok_id, Kontr_id, uzyt_id);
        }

        public bool AktualizujUwagiDokKasowy(int dok_id, string uwagi, int uzyt_id)
        {
            return _polaczenie.WykonajPolecenie("update dokument_kasowy set uwagi = @p1, zmienil = @p2 where dok_id = @p0", dok_id, uwagi, uzyt_id) > 0;
        }

        /// <summary>
        /// Oznacza dokument jako usunięty (uwagi - powód) i oddaje spłaty jego pozycji.
        /// </summary>
        public bool UsunDokumentKasowy(int dok_id, int uzyt_id, string uwagi)
        {
            return Convert.ToInt32(_polaczenie.ZwrocWartosc("with d as (update dokument_kasowy set usuniety = 'T', zmienil = @p1, uwagi = @p2 where dok_id = @p0 and usuniety = 'N' returning dok_id), " +
                "z as (select doksp_id, -wartosc kwota from dokument_kasowy_pozycja p join d using (dok_id) where usunieta = 'N')" + Splac + "select count(*) from d",
                dok_id, uzyt_id, uwagi)) > 0;
        }

        /// <summary>
        /// Kasuje dokument z pozycjami, oddając ich spłaty.
        /// </summary>
        public void UsunDokumentIWszystkiePozycje(int dokId)
        {
            _polaczenie.WykonajPolecenie("with p as (delete from dokument_kasowy_pozycja where dok_id = @p0 returning *), z as (select doksp_id, -wartosc kwota from p where usunieta = 'N')" +
                Splac + "delete from dokument_kasowy where dok_id = @p0", dokId);
        }

        /// <summary>
        /// Ostatni nieusunięty dokument raportu rap_id o rodzaju i statusie; 0 w kontr_id, uzyt_id, rap_wew_id - dowolny.
        /// </summary>
        public DataTable ZwrocOstatniDokumentKasowy(int rap_id, int kontr_id, int uzyt_id, char rodzaj_dok, int rap_wew_id, char status)
        {
            return _polaczenie.ZwrocTabele("select * from dokument_kasowy where rap_id = @p0 and @p1 in (0, kontr_id) and @p2 in (0, uzyt_id) and rodzaj = @p3 " +
                "and @p4 in (0, rapwew_id) and status = @p5 and usuniety = 'N' order by dok_id desc limit 1",
                rap_id, kontr_id, uzyt_id, rodzaj_dok.ToString(), rap_wew_id, status.ToString());
        }

        /// <summary>
        /// Nowa pozycja nieusuniętego dokumentu z kolejnym numerem; dokspid (dokument sprzedaży) - spłaca jego wierzytelność.
        /// </summary>
        public bool ZapiszPozycjeDokumenuKasowego(int dok_id, int dokspid, string Opis, decimal Wartosc, int uzyt_id, out int poz_id, out int poz_nr)
        {
            DataTable t = _polaczenie.ZwrocTabele("with z as (insert into dokument_kasowy_pozycja (dok_id, poz_nr, opis, wartosc, doksp_id, uzyt_id) " +
                "select dok_id, (select coalesce(max(poz_nr), 0) + 1 from dokument_kasowy_pozycja where dok_id = @p0), @p2, @p3, nullif(@p1, 0), @p4 " +
                "from dokument_kasowy where dok_id = @p0 and usuniety = 'N' returning poz_id, poz_nr, doksp_id, wartosc kwota)" + Splac + "select poz_id, poz_nr from z",
                dok_id, dokspid, Opis, Wartosc, uzyt_id);
            poz_id = poz_nr = -1;
            if (t.Rows.Count == 0)
                return false;
            poz_id = (int)t.Rows[0][0];
            poz_nr = (int)t.Rows[0][1];
            return true;
        }

        public DataTable ZwrocPozycjeDokumentu(int dok_id)
        {
            return _polaczenie.ZwrocTabele("select * from dokument_kasowy_pozycja where dok_id = @p0 order by poz_nr", dok_id);
        }

        /// <summary>
        /// Zmienia pozycję (nieusuniętą), przenosząc spłatę ze starej na nową wartość i dokument.
        /// </summary>
        public bool EdytujPozycjeDokumentuKasowego(int did, int pid, string opis, decimal wartosc, int uzyt_id, int doksp_id)
        {
            return Convert.ToInt32(_polaczenie.ZwrocWartosc("with o as (select doksp_id, wartosc from dokument_kasowy_pozycja where poz_id = @p1 and dok_id = @p0 and usunieta = 'N'), " +
                "u as (update dokument_kasowy_pozycja set opis = @p2, wartosc = @p3, uzyt_id = @p4, doksp_id = nullif(@p5, 0) where poz_id = @p1 and dok_id = @p0 and usunieta = 'N' " +
                "returning doksp_id, wartosc), z as (select doksp_id, -wartosc kwota from o union all select * from u)" + Splac + "select count(*) from u",
                did, pid, opis, wartosc, uzyt_id, doksp_id)) > 0;
        }

        /// <summary>
        /// Usuwa (usun) albo przywraca pozycję, oddając albo ponownie zaliczając jej spłatę.
        /// </summary>
        public bool UsunPozycjeDokumentuKasowego(int pid, int did, int uzyt_id, bool usun)
        {
            return Convert.ToInt32(_polaczenie.ZwrocWartosc("with z as (update dokument_kasowy_pozycja set usunieta = case when @p3 then 'T' else 'N' end, uzyt_id = @p2 " +
                "where poz_id = @p0 and dok_id = @p1 and usunieta = case when @p3 then 'N' else 'T' end returning doksp_id, case when @p3 then -wartosc else wartosc end kwota)" +
                Splac + "select count(*) from z", pid, did, uzyt_id, usun)) > 0;
        }

        #endregion
    }
}
