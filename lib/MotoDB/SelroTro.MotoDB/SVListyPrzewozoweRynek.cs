using System;
using System.Data;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Listy przewozowe (LP) tras: WZ-ki do zabrania (wydanie_id z wydania WZ), listy (rodzaj 'L') z kwotami do pobrania
    /// za dokumenty sprzedaży, ich korekty (rodzaj 'K') i zlecenia wydruku w kolejka_wydruku (rodzaj 'LP', korekta 'LPK').
    /// </summary>
    public class SVListyPrzewozoweRynek
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        // WZ-ki trasy i dostawy filii, których nie ma jeszcze na żadnej liście, z niezapłaconą kwotą ich dokumentu sprzedaży
        private const string Wz =
            "select w.wydanie_id, m.numer, m.data, m.doksp_id, d.nr_dokumentu, k.skrot, k.nazwa, m.skanowany, coalesce((select " +
            "sum(w.kwota - w.zaplacono) from wierzytelnosc w where w.kontr_id = d.kontr_id and w.nr_dokumentu = d.nr_dokumentu), 0) as do_zaplaty " +
            "from dokument_magazynowy m join wydanie w on w.dokmag_id = m.dokmag_id left join dokument d on d.dok_id = m.doksp_id left join kontrahent k on k.kontr_id = m.kontr_id " +
            "where m.rodzaj = 'WZ' and m.tr_id = @p0 and m.dost_id = @p1 and m.filia_id = @p2 " +
            "and not exists (select 1 from lista_przewozowa_pozycja p where p.wydanie_id = w.wydanie_id) and ";

        private const string Wydruk = "insert into kolejka_wydruku (dok_id, rodzaj, stacja, filia_id, uzyt_id) ";

        /// <summary>
        /// WZ-ki gotowe do listy: zeskanowane, a przy bezSkanowania wszystkie.
        /// </summary>
        public DataTable ZwrocWzListaPrzewozowa(int trId, int dostId, int filia, bool bezSkanowania)
        {
            return _polaczenie.ZwrocTabele(Wz + "(@p3 or m.skanowany = 'T') order by k.skrot, m.dokmag_id", trId, dostId, filia, bezSkanowania);
        }

        public DataTable ZwrocWzListaPrzewozowaNieGotowe(int trId, int dostId, int filia)
        {
            return _polaczenie.ZwrocTabele(Wz + "m.skanowany = 'N' order by k.skrot, m.dokmag_id", trId, dostId, filia);
        }

        /// <summary>
        /// Nowa lista trasy: WZ-ki wydanieId z dokumentami dokspId i kwotami dokspIdDoZaplaty (tablice równoległe) oraz ponownie
        /// pozycje pozLpId wcześniejszych list z kwotami doZaplaty; zlecenie wydruku na stanowisko pcId. false, gdy któraś
        /// z WZ jest już na liście.
        /// </summary>
        public bool UtworzListePrzewozowaRynek(int trId, int uzytId, int[] wydanieId, int[] dokspId, decimal[] dokspIdDoZaplaty, string pcId, int filia,
            decimal[] doZaplaty, int[] pozLpId, string uwagi)
        {
            return (long)_polaczenie.ZwrocWartosc(
                "with l as (insert into lista_przewozowa (tr_id, uzyt_id, pc, filia_id, uwagi) select @p0, @p1, @p5, @p6, @p9 " +
                "where not exists (select 1 from lista_przewozowa_pozycja where wydanie_id = any(@p2::int[])) returning doklp_id), " +
                "n as (insert into lista_przewozowa_pozycja (doklp_id, wydanie_id, doksp_id, do_zaplaty) " +
                "select l.doklp_id, z.* from l, unnest(@p2::int[], @p3::int[], @p4::numeric[]) z), " +
                "s as (insert into lista_przewozowa_pozycja (doklp_id, wydanie_id, doksp_id, do_zaplaty) select l.doklp_id, p.wydanie_id, p.doksp_id, z.k " +
                "from l, unnest(@p8::int[], @p7::numeric[]) z(id, k) join lista_przewozowa_pozycja p on p.pozlp_id = z.id), " +
                "w as (" + Wydruk + "select doklp_id, 'LP', @p5, @p6, @p1 from l) select count(*) from l",
                trId, uzytId, wydanieId, dokspId, dokspIdDoZaplaty, pcId, filia, doZaplaty, pozLpId, uwagi) > 0;
        }

        /// <summary>
        /// Listy i korekty filii z okresu z liczbą pozycji i sumą do pobrania.
        /// </summary>
        public DataTable PobierzListyPrzewozowe(DateTime dataOd, DateTime dataDo, int filiaId)
        {
            return _polaczenie.ZwrocTabele("select l.*, count(p.pozlp_id) as pozycje, coalesce(sum(p.do_zaplaty), 0) as do_zaplaty from lista_przewozowa l " +
                "left join lista_przewozowa_pozycja p using (doklp_id) where l.data::date between @p0::date and @p1::date and l.filia_id = @p2 " +
                "group by l.doklp_id order by l.doklp_id", dataOd, dataDo, filiaId);
        }

        /// <summary>
        /// Zlecenie wydruku listy na stanowisko pc; znacznik 'K' drukuje korektę (rodzaj 'LPK').
        /// </summary>
        public bool WydrukujListePrzewozowaRynek(int doklp_id, string pc, int uzyt_id, int filiaId, char znacznik)
        {
            return _polaczenie.WykonajPolecenie(Wydruk + "select doklp_id, case @p4 when 'K' then 'LPK' else 'LP' end, @p1, @p3, @p2 " +
                "from lista_przewozowa where doklp_id = @p0", doklp_id, pc, uzyt_id, filiaId, znacznik.ToString()) > 0;
        }

        /// <summary>
        /// Dokumenty sprzedaży z okresu (kontrahenta kontrId, gdy różny od 0, z numerem zawierającym numer) z ich pozycjami list, do korekty.
        /// </summary>
        public DataTable PobierzDokSp(DateTime dataOd, DateTime dataDo, int kontrId, string numer)
        {
            return _polaczenie.ZwrocTabele("select d.dok_id as doksp_id, d.nr_dokumentu, d.data, d.kontr_id, k.skrot, p.pozlp_id, p.doklp_id, p.do_zaplaty " +
                "from dokument d join lista_przewozowa_pozycja p on p.doksp_id = d.dok_id join lista_przewozowa l on l.doklp_id = p.doklp_id and l.rodzaj = 'L' " +
                "left join kontrahent k on k.kontr_id = d.kontr_id where d.data between @p0::date and @p1::date and (@p2 = 0 or d.kontr_id = @p2) " +
                "and d.nr_dokumentu ilike '%' || coalesce(@p3, '') || '%' order by d.data, d.dok_id, p.pozlp_id", dataOd, dataDo, kontrId, numer);
        }

        /// <summary>
        /// Pozycje listy (rodzaj 'L') albo korekty ('K') doklpId z dokumentem sprzedaży i kontrahentem.
        /// </summary>
        public DataTable PobierzPozycjeLP(int doklpId, char rodzaj)
        {
            return _polaczenie.ZwrocTabele("select p.*, d.nr_dokumentu, k.skrot, k.nazwa from lista_przewozowa_pozycja p join lista_przewozowa l using (doklp_id) " +
                "left join dokument d on d.dok_id = p.doksp_id left join kontrahent k on k.kontr_id = d.kontr_id where p.doklp_id = @p0 and l.rodzaj = @p1 " +
                "order by p.pozlp_id", doklpId, rodzaj.ToString());
        }

        /// <summary>
        /// Kwota do pobrania za pozycję listy: z najnowszej korekty (jestKorekta), bez korekty z samej pozycji; 0 dla nieznanej pozycji.
        /// </summary>
        public decimal DajDoZaplatyKoreta(int pozlpId, ref bool jestKorekta)
        {
            DataRow[] w = _polaczenie.ZwrocTabele("select coalesce(k.do_zaplaty, p.do_zaplaty), k.pozlp_id is not null from lista_przewozowa_pozycja p " +
                "left join lateral (select * from lista_przewozowa_pozycja where pozlp_id_zrodlo = p.pozlp_id order by pozlp_id desc limit 1) k on true " +
                "where p.pozlp_id = @p0", pozlpId).Select();
            jestKorekta = w.Length > 0 && (bool)w[0][1];
            return w.Length > 0 ? (decimal)w[0][0] : 0;
        }

        /// <summary>
        /// Korekta listy doklpIdZrodlo: jej pozycje listaPozLpId z nowymi kwotami listaDoZaplaty i dotychczasowymi listaDoZaplatyPrzed
        /// (tablice równoległe); przy CzyWydruk zlecenie wydruku na stanowisko pcId. false, gdy żadna pozycja nie jest z tej listy.
        /// </summary>
        public bool UtworzKorekteDoLp(int trId, int uzytId, int[] listaPozLpId, decimal[] listaDoZaplaty, decimal[] listaDoZaplatyPrzed, string pcId,
            int filiaId, int doklpIdZrodlo, bool CzyWydruk, string uwagiDokument)
        {
            return (long)_polaczenie.ZwrocWartosc(
                "with z as (select p.*, n.k, n.kp from unnest(@p2::int[], @p3::numeric[], @p4::numeric[]) n(id, k, kp) " +
                "join lista_przewozowa_pozycja p on p.pozlp_id = n.id and p.doklp_id = @p7), " +
                "l as (insert into lista_przewozowa (rodzaj, doklp_id_zrodlo, tr_id, uzyt_id, pc, filia_id, uwagi) " +
                "select 'K', @p7, @p0, @p1, @p5, @p6, @p9 where exists (select 1 from z) returning doklp_id), " +
                "n as (insert into lista_przewozowa_pozycja (doklp_id, wydanie_id, doksp_id, do_zaplaty, do_zaplaty_przed, pozlp_id_zrodlo) " +
                "select l.doklp_id, z.wydanie_id, z.doksp_id, z.k, z.kp, z.pozlp_id from l, z), " +
                "w as (" + Wydruk + "select doklp_id, 'LPK', @p5, @p6, @p1 from l where @p8) select count(*) from l",
                trId, uzytId, listaPozLpId, listaDoZaplaty, listaDoZaplatyPrzed, pcId, filiaId, doklpIdZrodlo, CzyWydruk, uwagiDokument) > 0;
        }

        /// <summary>
        /// Korekty listy z sumami kwot po korekcie i przed nią.
        /// </summary>
        public DataTable PobierzKorektyDlaDokumentu(int doklp_id)
        {
            return _polaczenie.ZwrocTabele("select l.*, sum(p.do_zaplaty) as do_zaplaty, sum(p.do_zaplaty_przed) as do_zaplaty_przed from lista_przewozowa l " +
                "join lista_przewozowa_pozycja p using (doklp_id) where l.doklp_id_zrodlo = @p0 group by l.doklp_id order by l.doklp_id", doklp_id);
        }
    }
}
