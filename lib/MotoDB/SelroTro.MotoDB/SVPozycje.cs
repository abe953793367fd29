using System;
using System.Data;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Pozycje dokumentów sprzedaży (dokument_pozycja) i magazynowych (dokmag_pozycja).
    /// </summary>
    public class SVPozycje
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        #region Edycja pozycji, korekty i historia

        /// <summary>
        /// Numer stawki VAT o procencie z parametru @p{nr}; bez takiej stawki zostaje dotychczasowa.
        /// </summary>
        private static string Stawka(int nr) => $"coalesce((select min(nr_stawki) from stawka_vat where procent = @p{nr}), nr_stawki)";

        /// <summary>
        /// Pozycja p otwartej (nieanulowanej, niezafakturowanej) WZ.
        /// </summary>
        private const string OtwartaWz = "from dokument_magazynowy d where d.dokmag_id = p.dokmag_id and d.rodzaj = 'WZ' and d.status <> 'A' and d.doksp_id is null and ";

        /// <summary>
        /// Pozycja p otwartej (status N) rezerwacji RZ.
        /// </summary>
        private const string OtwartaRz = "from dokument_magazynowy d where d.dokmag_id = p.dokmag_id and d.rodzaj = 'RZ' and d.status = 'N' and ";

        /// <summary>
        /// Pozycja dokumentu magazynowego z artykułem i nagłówkiem dokumentu.
        /// </summary>
        public DataTable ZaladujPozycje(int poz_id)
        {
            return _polaczenie.ZwrocTabele("select p.*, a.prefiks, a.indeks, a.nazwa as nazwa_artykulu, d.rodzaj, d.numer, d.status, d.kontr_id, d.nr_mag, d.doksp_id " +
                "from dokmag_pozycja p join dokument_magazynowy d using (dokmag_id) join artykul a using (art_id) where p.pozmag_id = @p0", poz_id);
        }

        /// <summary>
        /// Zmienia pozycję otwartej WZ (vat: procent stawki); ilość 0 usuwa pozycję. Towar zdjęty z WZ trafia na lokalizację zwrotów
        /// magazynu WZ (listaLokalizacjaZwrot; LokalizacjaId 0, gdy magazyn jej nie ma). 1 zapisano, 0 nie ma takiej pozycji.
        /// </summary>
        public int UpdatePozycjiNaWz(int poz_id, decimal cena, decimal vat, decimal rabat, decimal ilosc, string nazwa, char sztywna_cena, char docelowo, int uzyt_id,
            int sposob_podsumowania, int filia_id, bool automat, ref MotoCls.LokalizacjaZwroty[] listaLokalizacjaZwrot)
        {
            MotoCls.LokalizacjaZwroty[] zwroty = null;
            int wynik = _polaczenie.WykonajWTransakcji(t =>
            {
                DataRow p = t.ZwrocTabele("update dokmag_pozycja p set zmienil = @p1 " + OtwartaWz + "p.pozmag_id = @p0 returning p.art_id, p.ilosc, d.nr_mag",
                    poz_id, uzyt_id).Rows.Cast<DataRow>().FirstOrDefault();
                if (p == null)
                    return 0;
                decimal zdjete = (decimal)p["ilosc"] - Math.Max(ilosc, 0);
                DataRow l = t.ZwrocTabele("with u as (update dokmag_pozycja set cena = @p1, nr_stawki = " + Stawka(2) + ", rabat = @p3, ilosc = @p4, nazwa = @p5, " +
                    "sztywna_cena = @p6, docelowo = @p7 where pozmag_id = @p0 and @p4 > 0), x as (delete from dokmag_pozycja where pozmag_id = @p0 and @p4 <= 0), " +
                    "l as (select lok_id, nazwa from lokalizacja where nr_mag = @p8 and zwroty = 'T' order by lok_id limit 1), " +
                    "s as (insert into artykul_lokalizacja (art_id, lok_id, stan) select @p9, lok_id, @p10 from l where @p10 > 0 " +
                    "on conflict (art_id, lok_id) do update set stan = artykul_lokalizacja.stan + excluded.stan), " +
                    "h as (insert into lokalizacja_hist (art_id, lok_id, stan, uzyt_id, operacja) select @p9, lok_id, @p10, @p11, 'D' from l where @p10 > 0) " +
                    "select coalesce((select lok_id from l), 0), (select nazwa from l)", poz_id, cena, vat, rabat, ilosc, nazwa, sztywna_cena.ToString(), docelowo.ToString(),
                    p["nr_mag"], p["art_id"], zdjete, uzyt_id).Rows[0];
                zwroty = zdjete > 0 ? new[] { new MotoCls.LokalizacjaZwroty { ArtId = (int)p["art_id"], Ilosc = zdjete, LokalizacjaId = (int)l[0], Nazwa = l[1] as string } }
                    : new MotoCls.LokalizacjaZwroty[0];
                return 1;
            });
            listaLokalizacjaZwrot = zwroty;
            return wynik;
        }

        /// <summary>
        /// Zmienia pozycję proformy (PF); vat: procent stawki.
        /// </summary>
        public bool UpdatePozycjiNaProformiePlus(int poz_id, decimal cena, decimal vat, decimal rabat, decimal ilosc, string nazwa, int uzyt_id, int sposob_podsumowania,
            int filia_id, char sztywna_cena)
        {
            return _polaczenie.WykonajPolecenie("update dokument_pozycja p set cena = @p1, nr_stawki = " + Stawka(2) + ", rabat = @p3, ilosc = @p4, nazwa = @p5, " +
                "sztywna_cena = @p6 from dokument d where d.dok_id = p.dok_id and d.typ = 'PF' and p.poz_id = @p0 and @p4 > 0",
                poz_id, cena, vat, rabat, ilosc, nazwa, sztywna_cena.ToString()) > 0;
        }

        /// <summary>
        /// Wydziela z pozycji nieanulowanego, niezafakturowanego dokumentu magazynowego o ilości stara_ilosc nową pozycję o ilości
        /// nowa_ilosc (mniejszej) z podaną ceną, stawką (procent), rabatem, nazwą i znacznikami; pozycji zostaje reszta.
        /// </summary>
        public bool RozdzielPozycje(int poz_id, decimal stara_ilosc, decimal nowa_ilosc, decimal cena, decimal stawka_vat, decimal rabat, string nazwa,
            char sztywna_cena, char docelowo, int sposob_podsumowania, int uzyt_id, int filia_id)
        {
            return _polaczenie.WykonajPolecenie("with p as (update dokmag_pozycja p set ilosc = p.ilosc - @p2, zmienil = @p9 from dokument_magazynowy d " +
                "where d.dokmag_id = p.dokmag_id and d.status <> 'A' and d.doksp_id is null and p.pozmag_id = @p0 and p.ilosc = @p1 and @p2 > 0 and @p2 < @p1 returning p.*) " +
                "insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena, nr_stawki, rabat, nazwa, sztywna_cena, docelowo, zmienil) " +
                "select dokmag_id, art_id, @p2, @p3, " + Stawka(4) + ", @p5, @p6, @p7, @p8, @p9 from p",
                poz_id, stara_ilosc, nowa_ilosc, cena, stawka_vat, rabat, nazwa, sztywna_cena.ToString(), docelowo.ToString(), uzyt_id) > 0;
        }

        /// <summary>
        /// Zmienia pozycję otwartej rezerwacji; lada: odbiór przy ladzie.
        /// </summary>
        public bool EdytujPozycjeRezerwacji(int poz_id, decimal cena, decimal rabat, char docelowo, string nazwa, char sztywna_cena, int uzyt_id, int sposob_podsumowania, bool lada)
        {
            return _polaczenie.WykonajPolecenie("update dokmag_pozycja p set cena = @p1, rabat = @p2, docelowo = @p3, nazwa = @p4, sztywna_cena = @p5, zmienil = @p6, " +
                "lada = case when @p7 then 'T' else 'N' end " + OtwartaRz + "p.pozmag_id = @p0", poz_id, cena, rabat, docelowo.ToString(), nazwa, sztywna_cena.ToString(), uzyt_id, lada) > 0;
        }

        /// <summary>
        /// Ustawia docelowo i sztywną cenę pozycjom otwartych rezerwacji z listy; false, gdy żadnej nie zmieniono.
        /// </summary>
        public bool EdytujPozycjeRezerwacjiMulti(string[] lista_poz_id, char docelowo, char sztywna_cena, int uzyt_id, int sposob_podsumowania)
        {
            return _polaczenie.WykonajPolecenie("update dokmag_pozycja p set docelowo = @p1, sztywna_cena = @p2, zmienil = @p3 " + OtwartaRz + "p.pozmag_id = any(@p0)",
                lista_poz_id.Select(int.Parse).ToArray(), docelowo.ToString(), sztywna_cena.ToString(), uzyt_id) > 0;
        }

        /// <summary>
        /// Zmienia pozycję otwartej rezerwacji z ilością (dodatnią), uwagami i znacznikami; 1 zapisano, 0 nie.
        /// </summary>
        public int EdytujRZOczek(int poz_id, string uwagi, decimal ilosc, decimal cena, decimal rabat, char docel, string nazwa, bool specjalna, int uzyt_id,
            string sztywna_cena, char niezwracalny)
        {
            return _polaczenie.WykonajPolecenie("update dokmag_pozycja p set uwagi = @p1, ilosc = @p2, cena = @p3, rabat = @p4, docelowo = @p5, nazwa = @p6, " +
                "specjalna = case when @p7 then 'T' else 'N' end, zmienil = @p8, sztywna_cena = coalesce(left(@p9, 1), 'N'), niezwracalny = @p10 " + OtwartaRz +
                "p.pozmag_id = @p0 and @p2 > 0", poz_id, uwagi, ilosc, cena, rabat, docel.ToString(), nazwa, specjalna, uzyt_id, sztywna_cena, niezwracalny.ToString());
        }

        public void ZapiszUwagiPozycji(int poz_id, string uwagi)
        {
            _polaczenie.WykonajPolecenie("update dokmag_pozycja set uwagi = @p1 where pozmag_id = @p0", poz_id, uwagi);
        }

        /// <summary>
        /// Pozycje kaucji (kaucja 'T') dokumentu magazynowego z artykułem.
        /// </summary>
        public DataTable ZaladujPozycjeKaucji(int dokmag_id)
        {
            return _polaczenie.ZwrocTabele("select p.*, a.prefiks, a.indeks, a.nazwa as nazwa_artykulu from dokmag_pozycja p join artykul a using (art_id) " +
                "where p.dokmag_id = @p0 and p.kaucja = 'T' order by p.pozmag_id", dokmag_id);
        }

        /// <summary>
        /// Kolumna pozycji sprzedaży p po korektach rodzaju ('I' ilość, 'C' cena) z dokumentów d spełniających warunek.
        /// </summary>
        private static string PoKorektach(string kolumna, char rodzaj, string warunek) =>
            $"p.{kolumna} + coalesce((select sum(k.{kolumna}) from dokument_pozycja k join dokument d on d.dok_id = k.dok_id " +
            $"where k.poz_id_korygowana = p.poz_id and k.korekta = '{rodzaj}' and {warunek}), 0)";

        public bool CzyJestKorekta(int poz_id)
        {
            return (bool)_polaczenie.ZwrocWartosc("select exists (select 1 from dokument_pozycja where poz_id_korygowana = @p0)", poz_id);
        }

        /// <summary>
        /// Cena i ilość pozycji po wystawionych korektach, przy ostatnia także po przygotowanych; false, gdy pozycji nie ma.
        /// </summary>
        public bool ZwrocCeneIloscPoKorektach(int poz_id, int reg_id, ref decimal cena, ref decimal ilosc, bool ostatnia)
        {
            const string Warunek = "(@p1 or d.w_przygotowaniu = 'N')";
            DataRow w = _polaczenie.ZwrocTabele($"select {PoKorektach("cena", 'C', Warunek)}, {PoKorektach("ilosc", 'I', Warunek)} from dokument_pozycja p where p.poz_id = @p0",
                poz_id, ostatnia).Rows.Cast<DataRow>().FirstOrDefault();
            if (w == null)
                return false;
            cena = (decimal)w[0];
            ilosc = (decimal)w[1];
            return true;
        }

        /// <summary>
        /// Usuwa z przygotowanej korekty doksp_id korekty pozycji poz_id i reg_id (pozycji rdzenia, GetPositonForReg).
        /// </summary>
        public bool UsunPozycjeKorekty(int doksp_id, int poz_id, int reg_id, int uzyt_id, int sposob_podsumowania, int filia_id)
        {
            return _polaczenie.WykonajPolecenie("delete from dokument_pozycja k using dokument d where d.dok_id = k.dok_id and d.dok_id = @p0 and d.w_przygotowaniu = 'T' " +
                "and d.dok_id_korygowany is not null and k.poz_id_korygowana in (@p1, @p2)", doksp_id, poz_id, reg_id) > 0;
        }

        /// <summary>
        /// Korekta ilości pozycji do quantity w przygotowanej korekcie dokumentu (zastępuje wcześniejszą w tej korekcie); null, gdy to nie
        /// przygotowana korekta tego dokumentu, pozycji w nim nie ma albo ilość jest ujemna.
        /// </summary>
        public Ogolne.Dto.Pozycja.EntryCorrectionDto CorrectEntryQuantity(int correctionDocumentId, int correctedDocumentId, int correctedEntryId, decimal quantity,
            bool recalculateExchangeRate, Ogolne.Abstractions.Uzytkownik.SimpleCurrentUserProvider user)
        {
            return Koryguj('I', correctionDocumentId, correctedDocumentId, correctedEntryId, quantity, user.UserId);
        }

        /// <summary>
        /// Korekta ceny pozycji do price, jak CorrectEntryQuantity.
        /// </summary>
        public Ogolne.Dto.Pozycja.EntryCorrectionDto CorrectEntryPrice(int correctionDocumentId, int correctedDocumentId, int correctedEntryId, decimal price,
            bool recalculateExchangeRate, Ogolne.Abstractions.Uzytkownik.SimpleCurrentUserProvider user)
        {
            return Koryguj('C', correctionDocumentId, correctedDocumentId, correctedEntryId, price, user.UserId);
        }

        /// <summary>
        /// Pozycja korekty rodzaju 'I' (zmiana ilości po cenie sprzed tej korekty; pozycja 'C' tej korekty dostaje nową ilość)
        /// albo 'C' (zmiana ceny na ilości po korektach).
        /// </summary>
        private Ogolne.Dto.Pozycja.EntryCorrectionDto Koryguj(char rodzaj, int kor, int dok, int poz, decimal wartosc, int uzyt_id)
        {
            const string Przed = "d.dok_id <> @p0";
            bool ilosc = rodzaj == 'I';
            return _polaczenie.ZwrocTabele("with k as (update dokument set zmienil = @p5 where dok_id = @p0 and dok_id_korygowany = @p1 and w_przygotowaniu = 'T' returning dok_id), " +
                $"p as (select p.*, {PoKorektach("ilosc", 'I', ilosc ? Przed : "true")} as il, {PoKorektach("cena", 'C', Przed)} as ce from dokument_pozycja p " +
                "where p.poz_id = @p2 and p.dok_id = @p1 and @p3 >= 0 and exists (select 1 from k)), " +
                $"x as (delete from dokument_pozycja where dok_id in (select dok_id from k) and poz_id_korygowana = @p2 and korekta = '{rodzaj}'), " +
                "c as (update dokument_pozycja set ilosc = @p3 where @p4 and dok_id in (select dok_id from k) and poz_id_korygowana = @p2 and korekta = 'C') " +
                "insert into dokument_pozycja (dok_id, art_id, ilosc, cena, nr_stawki, poz_id_korygowana, korekta) " +
                $"select @p0, art_id, {(ilosc ? "@p3 - il, ce" : "il, @p3 - ce")}, nr_stawki, poz_id, '{rodzaj}' from p returning poz_id, ilosc, cena",
                kor, dok, poz, wartosc, ilosc, uzyt_id).Rows.Cast<DataRow>().Select(w => new Ogolne.Dto.Pozycja.EntryCorrectionDto
                {
                    EntryId = (int)w[0], Quantity = (decimal)w[1], Price = (decimal)w[2], Value = (decimal)w[1] * (decimal)w[2]
                }).FirstOrDefault();
        }

        /// <summary>
        /// Pozycja artykułu źródłowego (rdzenia) na dokumencie pozycji artykułu regenerowanego; 0, gdy jej nie ma.
        /// </summary>
        public int GetPositonForReg(int pozId)
        {
            return (int)_polaczenie.ZwrocWartosc("select coalesce((select z.poz_id from dokument_pozycja p join regeneracja r on r.reg_id = p.art_id " +
                "join dokument_pozycja z on z.dok_id = p.dok_id and z.art_id = r.artzr_id where p.poz_id = @p0 order by z.poz_id limit 1), 0)", pozId);
        }

        /// <summary>
        /// Zmiany pozycji dokumentu magazynowego "data|login|kolumna|wartosc_stara|wartosc_nowa"; dsInne: jej skanowania
        /// (tabela skanowanie_wz) i usunięcie z WZ (dokmag_pozycja_usunieta).
        /// </summary>
        public string[] HistoriaPozycji(int poz_id, ref DataSet dsInne)
        {
            dsInne = new DataSet();
            foreach (string tabela in new[] { "skanowanie_wz", "dokmag_pozycja_usunieta" })
            {
                DataTable t = _polaczenie.ZwrocTabele($"select h.*, u.login from {tabela} h left join uzytkownik u using (uzyt_id) where h.pozmag_id = @p0 order by h.czas", poz_id);
                t.TableName = tabela;
                dsInne.Tables.Add(t);
            }
            return _polaczenie.ZwrocTabele("select array_to_string(array[to_char(h.data, 'YYYY-MM-DD HH24:MI:SS'), u.login, h.kolumna, h.wartosc_stara, h.wartosc_nowa], '|', '') " +
                "from dokmag_pozycja_hist h left join uzytkownik u using (uzyt_id) where h.pozmag_id = @p0 order by h.data, h.kolumna", poz_id)
                .Rows.Cast<DataRow>().Select(w => (string)w[0]).ToArray();
        }

        public bool SprawdzCzyPozycjaZeskanowana(int poz_id)
        {
            return (bool)_polaczenie.ZwrocWartosc("select exists (select 1 from skanowanie_wz where pozmag_id = @p0)", poz_id);
        }

        /// <summary>
        /// Skanowania pozycji WZ od najstarszego.
        /// </summary>
        public MotoCls.HistoriaPozycji.DtoHistoriaSkanowaniaWydania[] ZwrocHistorieSkanowania(int pozId)
        {
            return _polaczenie.ZwrocTabele("select s.ilosc, s.czas, s.uzyt_id, u.login from skanowanie_wz s left join uzytkownik u using (uzyt_id) " +
                "where s.pozmag_id = @p0 order by s.czas", pozId).Rows.Cast<DataRow>().Select(w => new MotoCls.HistoriaPozycji.DtoHistoriaSkanowaniaWydania
                {
                    Ilosc = (decimal)w[0], Czas = (DateTime)w[1], UzytId = w[2] as int? ?? 0, Uzytkownik = w[3] as string
                }).ToArray();
        }

        /// <summary>
        /// Ilość pozycji WZ, ile z niej zeskanowano i kiedy ostatnio, kto zakończył skanowanie WZ; null, gdy pozycji nie ma.
        /// </summary>
        public Ogolne.Dto.Pozycja.HistoriaSkanowaniaWzDto ZwrocHistorieSkanowaniaWz(int poz_id)
        {
            return _polaczenie.ZwrocTabele("select p.ilosc, coalesce(sum(s.ilosc), 0), u.login, max(s.czas) from dokmag_pozycja p join dokument_magazynowy d using (dokmag_id) " +
                "left join uzytkownik u on u.uzyt_id = d.skanowal left join skanowanie_wz s on s.pozmag_id = p.pozmag_id where p.pozmag_id = @p0 group by p.pozmag_id, u.login",
                poz_id).Rows.Cast<DataRow>().Select(w => new Ogolne.Dto.Pozycja.HistoriaSkanowaniaWzDto
                {
                    Ilosc = (decimal)w[0], IloscZeskanowana = (decimal)w[1], Skanowal = w[2] as string, OstatnieSkanowanie = w[3] as DateTime?
                }).FirstOrDefault();
        }

        /// <summary>
        /// Numer (doklp_id) ostatniej listy przewozowej z wydaniem WZ pozycji; "" gdy jej nie ma.
        /// </summary>
        public string ZwrocNumerLp(int pozId)
        {
            return (string)_polaczenie.ZwrocWartosc("select coalesce((select l.doklp_id::text from dokmag_pozycja p join wydanie w on w.dokmag_id = p.dokmag_id " +
                "join lista_przewozowa_pozycja lp on lp.wydanie_id = w.wydanie_id join lista_przewozowa l on l.doklp_id = lp.doklp_id and l.rodzaj = 'L' " +
                "where p.pozmag_id = @p0 order by l.doklp_id desc limit 1), '')", pozId);
        }

        public DataTable ZaladujSkasowanePozycjeWZ(DateTime dataod, DateTime datado)
        {
            return Skasowane(dataod, datado, false);
        }

        public DataTable ZaladujSkasowanePozycjeWzSkanowane(DateTime dataod, DateTime datado)
        {
            return Skasowane(dataod, datado, true);
        }

        /// <summary>
        /// Pozycje usunięte z WZ w dniach od-do (przy skanowane tylko te, które skanowano) z WZ, kontrahentem, artykułem i usuwającym.
        /// </summary>
        private DataTable Skasowane(DateTime dataod, DateTime datado, bool skanowane)
        {
            return _polaczenie.ZwrocTabele("select s.*, d.numer, d.kontr_id, k.skrot, a.prefiks, a.indeks, a.nazwa, u.login from dokmag_pozycja_usunieta s " +
                "left join dokument_magazynowy d using (dokmag_id) left join kontrahent k on k.kontr_id = d.kontr_id join artykul a on a.art_id = s.art_id " +
                "left join uzytkownik u on u.uzyt_id = s.uzyt_id where s.czas::date between @p0::date and @p1::date and (not @p2 or s.zeskanowano > 0) order by s.czas",
                dataod, datado, skanowane);
        }

        #endregion
    }
}
