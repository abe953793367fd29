using System;
using System.Data;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Dto.Dokument;
using SelroTro.Ogolne.Models.Documents;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Dokumenty sprzedaży i magazynowe: przegląd, nagłówki, numeracja, wydruki, korekty, MM; słownik adnotacji. Statusy zapisu: 'T' zapisano, 'N' nie zapisano (nazwa zajęta albo brak adnotacji).
    /// </summary>
    public class SVDokument
    {
        private const string KolumnyAdnotacji =
            "aktywna, nazwa, tekst, na_fv, na_wz, na_faex, na_fp, nr_waluty, skonterm, kontr_id, uzyt_id, " +
            "przedprocesowe, przypomnienie, taxfree_stopka, split_payment_value, split_payment_currency, split_payment_pln";

        private const string WartosciAdnotacji = "@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p14, @p15, @p16";

        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>
        /// Adnotacje: tylko aktywne (aktywna) albo wszystkie.
        /// </summary>
        public DataTable ZaladujAdnotacje(bool aktywna)
        {
            return _polaczenie.ZwrocTabele("select * from adnotacja where not @p0 or aktywna = 'T' order by nazwa", aktywna);
        }

        /// <summary>
        /// Nowa adnotacja o wolnej nazwie.
        /// </summary>
        public char ZapiszAdnotacje(DocAnnotation adnotacja)
        {
            return _polaczenie.WykonajPolecenie(
                "insert into adnotacja (" + KolumnyAdnotacji + ") select " + WartosciAdnotacji +
                " where not exists (select 1 from adnotacja where nazwa = @p1)", Wartosci(adnotacja)) > 0 ? 'T' : 'N';
        }

        /// <summary>
        /// Zmienia adnotacje AdnId; z SprawdzNazwe tylko gdy nazwa jest wolna.
        /// </summary>
        public char AktualizujAdnotacje(DocAnnotation adnotacja)
        {
            return _polaczenie.WykonajPolecenie(
                "update adnotacja set (" + KolumnyAdnotacji + ") = (" + WartosciAdnotacji + ") where adn_id = @p17 " +
                "and not (@p18 and exists (select 1 from adnotacja where nazwa = @p1 and adn_id <> @p17))",
                Wartosci(adnotacja).Concat(new object[] { adnotacja.AdnId, adnotacja.SprawdzNazwe }).ToArray()) > 0 ? 'T' : 'N';
        }

        public bool UsunAdnotacje(int adn_id)
        {
            return _polaczenie.WykonajPolecenie("delete from adnotacja where adn_id = @p0", adn_id) > 0;
        }

        private static object[] Wartosci(DocAnnotation a)
        {
            return new object[]
            {
                a.Aktywna, a.Nazwa, a.Tekst, a.NaFV, a.NaWZ, a.NaFAEx, a.NaFP, a.NrWaluty, a.Skonterm, a.KontrId, a.UzytId,
                a.Przedprocesowe, a.Przypomnienie, a.TaxfreeStopka, a.SplitPaymentValue, a.SplitPaymentCurrency, a.SplitPaymentPLN
            };
        }

        #region KSeF i podzielona płatność

        /// <summary>
        /// Adres faktury w KSeF: ustawienie ksef_link z numerem KSeF dokumentu; "" bez numeru.
        /// </summary>
        public string ZwrocUrlFaKsef(int dokspId)
        {
            return (string)_polaczenie.ZwrocWartosc("select u.wartosc || d.ksef_numer from dokument d, ustawienia u where u.nazwa = 'ksef_link' and d.dok_id = @p0", dokspId) ?? "";
        }

        /// <summary>
        /// Liczba dokumentów z błędem KSeF.
        /// </summary>
        public int ZliczBledyKsef()
        {
            return System.Convert.ToInt32(_polaczenie.ZwrocWartosc("select count(*) from dokument where ksef_blad is not null"));
        }

        /// <summary>
        /// Numer KSeF (NIP-RRRRMMDD-12 znaków hex-2 znaki hex) zapisuje w ksef_numer i kasuje błąd; każdy inny tekst to błąd wysyłki (ksef_blad).
        /// </summary>
        public void ZapiszNumerKsefNaDoksp(int doksp_id, string numerKsef)
        {
            bool numer = System.Text.RegularExpressions.Regex.IsMatch(numerKsef ?? "", "^[0-9]{10}-[0-9]{8}-[0-9A-F]{12}-[0-9A-F]{2}$");
            _polaczenie.WykonajPolecenie("update dokument set ksef_numer = coalesce(@p1, ksef_numer), ksef_blad = @p2 where dok_id = @p0",
                doksp_id, numer ? numerKsef : null, numer ? null : numerKsef);
        }

        /// <summary>
        /// Czy dokument sprzedaży ma mechanizm podzielonej płatności (mpp 'T').
        /// </summary>
        public bool CheckDocumentWithMpp(int id)
        {
            return _polaczenie.ZwrocWartosc("select mpp = 'T' from dokument where dok_id = @p0", id) as bool? ?? false;
        }

        /// <summary>
        /// Znacznik "MPP" dokumentu z podzieloną płatnością, inaczej "".
        /// </summary>
        public string GetMppSPtagFromDocument(int dokId)
        {
            return CheckDocumentWithMpp(dokId) ? "MPP" : "";
        }

        #endregion

        #region Paragony i faktury, proformy, korekty i MM

        /// <summary>
        /// Faktura (numer z rejestru 'F') z pozycjami paragonu doksp_id_par i zlecenie jej wydruku (z kopią dwa egzemplarze);
        /// zwraca numer faktury, "" gdy to nie paragon albo ma już fakturę.
        /// </summary>
        public string UtworzFaktureDlaParagonu(int doksp_id_par, int uzyt_id, string stacja, bool kopia)
        {
            return _polaczenie.ZwrocWartosc("with r as (select * from dokument where dok_id = @p0 and typ = 'PG' and not exists " +
                "(select 1 from dokument where dok_id_zrodlowy = @p0)), n as (select nextval(pg_get_serial_sequence('dokument', 'dok_id'))::int as id from r), " +
                "f as (insert into dokument (dok_id, kontr_id, nr_dokumentu, typ, nr_waluty, filia_id, nr_mag, uzyt_id, dok_id_zrodlowy) " +
                "select n.id, kontr_id, nastepny_numer('F', filia_id), 'FA', nr_waluty, filia_id, nr_mag, @p1, dok_id from r, n returning dok_id, nr_dokumentu, filia_id), " +
                "p as (insert into dokument_pozycja (dok_id, art_id, ilosc, cena, nr_stawki) select f.dok_id, art_id, ilosc, cena, nr_stawki from f, dokument_pozycja p where p.dok_id = @p0), " +
                "k as (insert into kolejka_wydruku (dok_id, rodzaj, stacja, filia_id, kopie, uzyt_id) select dok_id, 'FA', @p2, filia_id, case when @p3 then 2 else 1 end, @p1 from f) " +
                "select nr_dokumentu from f", doksp_id_par, uzyt_id, stacja, kopia) as string ?? "";
        }

        /// <summary>
        /// Zamiana faktury na paragon lub odwrotnie: dokument doksp_id_new dostaje rodzaj rodzaj_new ("FA"/"PG", numer z rejestru 'F' albo 'P'),
        /// pozycje i dokumenty magazynowe dokumentu doksp_id_old, który znika. False, gdy stary nie jest drugiego z tych rodzajów.
        /// </summary>
        public bool ZmienDokumentFakturaParagon(int doksp_id_old, int doksp_id_new, string rodzaj_new, int sposob_podsumowania, int uzyt_id)
        {
            return (long)_polaczenie.ZwrocWartosc("with o as (select dok_id from dokument where dok_id = @p0 and dok_id <> @p1 and typ in ('FA', 'PG') and typ <> @p2 and @p2 in ('FA', 'PG')), " +
                "n as (update dokument set typ = @p2, nr_dokumentu = nastepny_numer(case @p2 when 'FA' then 'F' else 'P' end, filia_id) where dok_id = @p1 and exists (select 1 from o) returning dok_id), " +
                "p as (update dokument_pozycja set dok_id = n.dok_id from n where dokument_pozycja.dok_id = @p0), " +
                "m as (update dokument_magazynowy set doksp_id = n.dok_id from n where doksp_id = @p0), " +
                "d as (delete from dokument where dok_id in (select dok_id from o) and exists (select 1 from n)) select count(*) from n",
                doksp_id_old, doksp_id_new, rodzaj_new) > 0;
        }

        /// <summary>
        /// Zdejmuje znacznik ufiskalnienia; false, gdy dokument nie był ufiskalniony.
        /// </summary>
        public bool DefiskalizujDokument(int doksp_id, int uzyt_id)
        {
            return _polaczenie.WykonajPolecenie("update dokument set fiskalny = 'N' where dok_id = @p0 and fiskalny = 'T'", doksp_id) > 0;
        }

        /// <summary>
        /// Zapisuje nagłówek proformy (rodzaj "PF"); false, gdy dokument nie jest proformą.
        /// </summary>
        public bool ZapiszProforme(int doksp_id, string uwagi, string drukowanie_uwag, decimal skonto, int uzyt_id, int filia_id, int kontr_id, int sposob_podsumowania)
        {
            return _polaczenie.WykonajPolecenie("update dokument set uwagi = @p1, drukowanie_uwag = left(@p2, 1), skonto = @p3, uzyt_id = @p4, filia_id = @p5, kontr_id = @p6, " +
                "nr_dokumentu = coalesce(nr_dokumentu, 'PF/' || dok_id) where dok_id = @p0 and typ = 'PF'", doksp_id, uwagi, drukowanie_uwag, skonto, uzyt_id, filia_id, kontr_id) > 0;
        }

        /// <summary>
        /// Usuwa proformę z pozycjami; false, gdy dokument nie jest proformą.
        /// </summary>
        public bool SkasujProformePlus(int doksp_id, int uzyt_id)
        {
            return _polaczenie.WykonajPolecenie("delete from dokument where dok_id = @p0 and typ = 'PF'", doksp_id) > 0;
        }

        /// <summary>
        /// Usuwa przygotowaną (niewystawioną) korektę doksp_id_kor dokumentu doksp_id.
        /// </summary>
        public bool UsunKorektePrzygot(int doksp_id, int doksp_id_kor, int uzyt_id, int sposob_podsumowania, int filia_id)
        {
            return _polaczenie.WykonajPolecenie("delete from dokument where dok_id = @p1 and dok_id_korygowany = @p0 and w_przygotowaniu = 'T'", doksp_id, doksp_id_kor) > 0;
        }

        public bool CzyJestKorektaPrzyg(int doksp_id)
        {
            return (bool)_polaczenie.ZwrocWartosc("select exists (select 1 from dokument where dok_id_korygowany = @p0 and w_przygotowaniu = 'T')", doksp_id);
        }

        /// <summary>
        /// Przygotowane korekty kontrahenta z numerem korygowanego dokumentu i wartością (ujemna: do zwrotu).
        /// </summary>
        public DataTable ZaladujKorektyPrzygDlaKontr(int kontr_id)
        {
            return _polaczenie.ZwrocTabele("select k.dok_id, k.typ, k.data, k.dok_id_korygowany, d.nr_dokumentu as nr_korygowanego, k.nr_waluty, " +
                "coalesce(sum(p.ilosc * p.cena), 0) as wartosc from dokument k join dokument d on d.dok_id = k.dok_id_korygowany left join dokument_pozycja p on p.dok_id = k.dok_id " +
                "where k.kontr_id = @p0 and k.w_przygotowaniu = 'T' group by k.dok_id, d.nr_dokumentu order by k.dok_id", kontr_id);
        }

        /// <summary>
        /// Pozycje korekty (ilość: zmiana, ujemna przy zwrocie) jako obiekty poz_id, art_id, indeks (prefiks.indeks), nazwa, ilosc, cena, nr_stawki.
        /// </summary>
        public System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>> ZwrocPozycjeKorekty(int dokspId)
        {
            DataTable t = _polaczenie.ZwrocTabele("select p.poz_id, p.art_id, a.prefiks || '.' || a.indeks as indeks, coalesce(a.nazwa, '') as nazwa, p.ilosc, p.cena, p.nr_stawki " +
                "from dokument_pozycja p join artykul a on a.art_id = p.art_id where p.dok_id = @p0 order by p.poz_id", dokspId);
            return t.Rows.Cast<DataRow>().Select(w => t.Columns.Cast<DataColumn>().ToDictionary(k => k.ColumnName, k => w[k])).ToList();
        }

        /// <summary>
        /// Najnowsza korekta dokumentu (przygotowana lub wystawiona), 0 gdy jej nie ma.
        /// </summary>
        public int ZwrocIDKorekty(int dokId)
        {
            return (int)_polaczenie.ZwrocWartosc("select coalesce(max(dok_id), 0) from dokument where dok_id_korygowany = @p0", dokId);
        }

        /// <summary>
        /// Wystawia przygotowane korekty lista_kor kontrahenta (numery "FK/id") i, przy korektyZbiorcze, łączy je w korektę zbiorczą
        /// numerem z rejestru 'A' (jak wystawione korekty) z formą płatności i kwotą kasy. Podaje wartość korekt w PLN (po kursie waluty nr_waluty) oraz zwrócone artykuły
        /// z lokalizacją zwrotów magazynu korekty; ich brutto zmienia wierzytelności. False, gdy któraś z listy nie jest przygotowaną korektą kontrahenta.
        /// </summary>
        public bool GenerujZbiorczaRynek(int kontr_id, int sposob_podsumowania, int uzyt_id, int filia_id, int nr_waluty, int[] lista_kor, int nrSposobuPlatnosci,
            decimal wartoscKasy, bool korektyZbiorcze, out MotoCls.LokalizacjaZwroty[] listaLokalizacjaZwroty, out decimal wartoscPln, out int dokspIdFkz, out string numerFkz)
        {
            DataRow w = _polaczenie.ZwrocTabele("with n as (select nextval(pg_get_serial_sequence('dokument', 'dok_id'))::int as id), " +
                "k as (update dokument set w_przygotowaniu = 'N', nr_dokumentu = nastepny_numer('A', filia_id), dok_id_zbiorczy = case when @p6 then n.id end from n " +
                "where dok_id = any(@p0) and kontr_id = @p1 and dok_id_korygowany is not null and w_przygotowaniu = 'T' and (select count(*) from dokument where dok_id = any(@p0) " +
                "and kontr_id = @p1 and dok_id_korygowany is not null and w_przygotowaniu = 'T') = (select count(distinct x) from unnest(@p0) x) returning dok_id, dok_id_korygowany), " +
                "w as (update wierzytelnosc w set kwota = w.kwota + " + SVSprzedaz.Brutto("dokument_pozycja") + " where p.dok_id in (select dok_id from k where dok_id_korygowany = d.dok_id)) " +
                "from dokument d where d.dok_id in (select dok_id_korygowany from k) and w.kontr_id = d.kontr_id and w.nr_dokumentu = d.nr_dokumentu), " +
                "f as (insert into dokument (dok_id, kontr_id, nr_dokumentu, typ, nr_waluty, filia_id, uzyt_id, sposob_plat_id, wartosc_kasy) " +
                "select id, @p1, nastepny_numer('A', @p3), 'FKZ', @p4, @p3, @p2, @p5, @p7 from n where @p6 and exists (select 1 from k) returning dok_id, nr_dokumentu) " +
                "select (select count(*) from k) as n, coalesce((select dok_id from f), 0) as dok_id, coalesce((select nr_dokumentu from f), '') as numer, " +
                "round(coalesce((select sum(ilosc * cena) from dokument_pozycja where dok_id in (select dok_id from k)), 0) * (select kurs from waluta where nr_waluty = @p4), 2) as pln",
                lista_kor, kontr_id, uzyt_id, filia_id, nr_waluty, nrSposobuPlatnosci, korektyZbiorcze, wartoscKasy).Rows[0];
            dokspIdFkz = (int)w["dok_id"];
            numerFkz = (string)w["numer"];
            wartoscPln = w["pln"] as decimal? ?? 0;
            listaLokalizacjaZwroty = _polaczenie.ZwrocTabele("select p.art_id, -sum(p.ilosc) as ilosc, coalesce(l.lok_id, 0) as lok_id, l.nazwa from dokument k " +
                "join dokument_pozycja p on p.dok_id = k.dok_id left join lateral (select lok_id, nazwa from lokalizacja where nr_mag = k.nr_mag and zwroty = 'T' " +
                "order by lok_id limit 1) l on true where k.dok_id = any(@p0) and p.ilosc < 0 and @p1 group by p.art_id, l.lok_id, l.nazwa order by p.art_id",
                lista_kor, (long)w["n"] > 0).Rows.Cast<DataRow>().Select(r => new MotoCls.LokalizacjaZwroty
                {
                    ArtId = (int)r["art_id"], Ilosc = (decimal)r["ilosc"], LokalizacjaId = (int)r["lok_id"], Nazwa = r["nazwa"] as string
                }).ToArray();
            return (long)w["n"] > 0;
        }

        /// <summary>
        /// Pozycje korekt korekty zbiorczej dok_id z numerami korekt i korygowanych dokumentów.
        /// </summary>
        public DataTable ZaladujPozycjeKorektyZbiorczej(int dok_id)
        {
            return _polaczenie.ZwrocTabele("select k.dok_id, k.nr_dokumentu, d.nr_dokumentu as nr_korygowanego, p.poz_id, p.art_id, a.prefiks, a.indeks, a.nazwa, " +
                "p.ilosc, p.cena, p.nr_stawki, p.ilosc * p.cena as wartosc from dokument k join dokument d on d.dok_id = k.dok_id_korygowany " +
                "join dokument_pozycja p on p.dok_id = k.dok_id join artykul a on a.art_id = p.art_id where k.dok_id_zbiorczy = @p0 order by k.dok_id, p.poz_id", dok_id);
        }

        /// <summary>
        /// Zlecenie pierwszego wydruku (oryginału) korekty zbiorczej; zwraca jej numer, "" gdy jej nie ma albo już była drukowana.
        /// </summary>
        public string WydrukujKorekteZbiorcza(int zbiorcza_id, string stacja, int uzyt_id, string drukPdf)
        {
            return DrukujFKZ(zbiorcza_id, stacja, uzyt_id, drukPdf, true, false);
        }

        /// <summary>
        /// Kolejne zlecenie wydruku korekty zbiorczej, jako oryginał albo kopia; zwraca jej numer, "" gdy jej nie ma.
        /// </summary>
        public string DodrukujKorekteZbiorcza(int zbiorcza_id, string stacja, int uzyt_id, string drukPdf, bool czyOryginal)
        {
            return DrukujFKZ(zbiorcza_id, stacja, uzyt_id, drukPdf, czyOryginal, true);
        }

        /// <summary>
        /// Wiersz w kolejce wydruków (pdf 'T' gdy drukPdf "T", parametry ORYGINAL/KOPIA) i licznik wydruków dokumentu.
        /// </summary>
        private string DrukujFKZ(int zbiorcza_id, string stacja, int uzyt_id, string drukPdf, bool oryginal, bool dodruk)
        {
            return _polaczenie.ZwrocWartosc("with d as (update dokument set wydrukow = wydrukow + 1 where dok_id = @p0 and typ = 'FKZ' and (wydrukow = 0 or @p5) " +
                "returning dok_id, nr_dokumentu, filia_id), k as (insert into kolejka_wydruku (dok_id, rodzaj, stacja, filia_id, pdf, uzyt_id, parametry) " +
                "select dok_id, 'FKZ', @p1, filia_id, case when @p3 = 'T' then 'T' else 'N' end, @p2, case when @p4 then 'ORYGINAL' else 'KOPIA' end from d) " +
                "select nr_dokumentu from d", zbiorcza_id, stacja, uzyt_id, drukPdf, oryginal, dodruk) as string ?? "";
        }

        public bool EdytujDokumentKorektaZbiorcza(int zbiorcza_id, string uwagi, char drukowanie_uwag, int uzyt_id)
        {
            return _polaczenie.WykonajPolecenie("update dokument set uwagi = @p1, drukowanie_uwag = @p2 where dok_id = @p0 and typ = 'FKZ'",
                zbiorcza_id, uwagi, drukowanie_uwag.ToString()) > 0;
        }

        /// <summary>
        /// Dokumenty magazynowe MM doksp_id: tabela "PZ" (przyjęcie w magazynie docelowym) i "WZ" (wydanie ze źródłowego).
        /// </summary>
        public DataSet ZwrocDokumentyPzMWz_DlaMM(int doksp_id)
        {
            DataSet zestaw = new DataSet();
            foreach (string rodzaj in new[] { "PZ", "WZ" })
            {
                DataTable t = _polaczenie.ZwrocTabele("select dokmag_id, numer, data, filia_id, nr_mag, kontr_id, status from dokument_magazynowy " +
                    "where doksp_id = @p0 and rodzaj = @p1 order by dokmag_id", doksp_id, rodzaj);
                t.TableName = rodzaj;
                zestaw.Tables.Add(t);
            }
            return zestaw;
        }

        #endregion

        #region Numeracja, wydruki, edycja nagłówków i priorytety WZ

        /// <summary>
        /// Numeracje wszystkich rejestrów: num_id, rodzaj, format, zerowanie, numer (ostatni nadany), okres, domyslny.
        /// </summary>
        public DataTable ZwrocNumeracjeDokumenty()
        {
            return _polaczenie.ZwrocTabele("select * from numeracja order by num_id, rodzaj");
        }

        /// <summary>
        /// Zmienia numerację rodzaju w rejestrze num_id; format musi zawierać {N}. Z domyslny rejestr staje się domyślnym dla rodzaju.
        /// </summary>
        public bool EdytujNumeracjeDokumentu(char rodzaj, string format, char zerowanie, int numer, bool domyslny, int num_id)
        {
            return (long)_polaczenie.ZwrocWartosc("with n as (update numeracja set format = @p1, zerowanie = @p2, numer = @p3, okres = current_date, " +
                "domyslny = case when @p4 then 'T' else 'N' end where num_id = @p5 and rodzaj = @p0 and @p1 like '%{N}%' returning rodzaj), " +
                "d as (update numeracja set domyslny = 'N' where @p4 and num_id <> @p5 and rodzaj in (select rodzaj from n)) select count(*) from n",
                rodzaj.ToString(), format, zerowanie.ToString(), numer, domyslny, num_id) > 0;
        }

        /// <summary>
        /// Nowy rejestr z numeracjami F, P, R, T, A (format "rodzaj/{N}/{RRRR}", zerowanie roczne); domyślny dla rodzajów bez domyślnego.
        /// </summary>
        public int UtworzNowyRejestrNumeracji()
        {
            return (int)_polaczenie.ZwrocWartosc("insert into numeracja (num_id, rodzaj, format, domyslny) select n, r, r || '/{N}/{RRRR}', " +
                "case when exists (select 1 from numeracja where rodzaj = r and domyslny = 'T') then 'N' else 'T' end " +
                "from (select coalesce(max(num_id), 0) + 1 as n from numeracja) m, unnest('{F,P,R,T,A}'::text[]) r returning num_id");
        }

        /// <summary>
        /// Usuwa rejestr, którego nie używa żadna filia.
        /// </summary>
        public bool UsunRejestrNumeracji(int num_id)
        {
            return _polaczenie.WykonajPolecenie("delete from numeracja where num_id = @p0 and not exists (select 1 from filia where num_id = @p0)", num_id) > 0;
        }

        public int[] ZwrocDostepneRejestryNumeracji()
        {
            return _polaczenie.ZwrocTabele("select distinct num_id from numeracja order by 1").Rows.Cast<DataRow>().Select(w => (int)w[0]).ToArray();
        }

        private const string DoDruku = "insert into kolejka_wydruku (dok_id, rodzaj, stacja, filia_id, uzyt_id, pdf, parametry) ";

        /// <summary>
        /// Przy wydruk_niewydruk zlecenie wydruku dokumentu (magazynowego przy mag_sp, inaczej sprzedaży; rodzaj zlecenia rodzaj_wz
        /// albo rodzaj dokumentu, parametry wydruk_zf, drukPdf "T" do PDF) i kolejny egzemplarz w wydrukow, inaczej wydrukow = 0.
        /// Zwraca numer dokumentu, null gdy go nie ma.
        /// </summary>
        public string ZmienStanWydrukuDok(int dok_id, bool mag_sp, bool wydruk_niewydruk, int uzyt_id, string stacja, string wydruk_zf, string rodzaj_wz, int filia_id, string drukPdf = "N")
        {
            return (string)_polaczenie.ZwrocWartosc("with d as (update dokument_magazynowy set wydrukow = case when @p2 then wydrukow + 1 else 0 end " +
                "where @p1 and dokmag_id = @p0 returning dokmag_id, numer, coalesce(nullif(@p6, ''), rodzaj)), " +
                "s as (update dokument set wydrukow = case when @p2 then wydrukow + 1 else 0 end where not @p1 and dok_id = @p0 returning dok_id, nr_dokumentu, typ), " +
                "u (id, numer, rodzaj) as (select * from d union all select * from s), " +
                "k as (" + DoDruku + "select id, rodzaj, @p4, @p7, @p3, case when @p8 = 'T' then 'T' else 'N' end, @p5 from u where @p2) select numer from u",
                dok_id, mag_sp, wydruk_niewydruk, uzyt_id, stacja, wydruk_zf, rodzaj_wz, filia_id, drukPdf);
        }

        /// <summary>
        /// Zlecenie wydruku oryginału dokumentu rodzaju rodzaj (dla WZ rodzaj_wz, o ile podany); parametry "ORYGINAL|znacz".
        /// </summary>
        public void WydrukujOryginal(int dok_id, string stacja, int filia_id, int znacz, string rodzaj, string rodzaj_wz, int uzyt_id, string drukPDF)
        {
            _polaczenie.WykonajPolecenie(DoDruku + "values (@p0, case when @p4 = 'WZ' and @p5 <> '' then @p5 else @p4 end, @p1, @p2, @p6, " +
                "case when @p7 = 'T' then 'T' else 'N' end, 'ORYGINAL|' || @p3)", dok_id, stacja, filia_id, znacz, rodzaj, rodzaj_wz, uzyt_id, drukPDF);
        }

        /// <summary>
        /// WZ do wydruku: z otwartego dokumentu innego rodzaju (np. RZ) nowa WZ z jego pozycjami i numerem z rejestru (dokument
        /// dostaje status 'Z', RZ zwalnia rezerwacje), WZ bez zmian. Z drukuj_fizycznie_wz zlecenie wydruku (rodzaj_wydruku, domyślnie WZ) i egzemplarz
        /// w wydrukow. Zwraca pozycje "prefiks.indeks|nazwa|ilosc|cena" w wierszach; bez WZ null i dokmag_new = -1.
        /// </summary>
        public string WydrukujUtworzWZ(int dokmag_id, int uzyt_id, string stacja, int filia_id, bool drukuj_fizycznie_wz, string rodzaj_wydruku, int sposob_podsumowania, out int dokmag_new)
        {
            DataRow w = _polaczenie.ZwrocTabele("with s as (select * from dokument_magazynowy where dokmag_id = @p0), " +
                "n as (insert into dokument_magazynowy (rodzaj, numer, filia_id, nr_mag, kontr_id, doksp_id, uzyt_id, nr_waluty, uwagi, wydrukow) " +
                "select 'WZ', nastepny_numer('WZ', filia_id), filia_id, nr_mag, kontr_id, doksp_id, @p1, nr_waluty, uwagi, case when @p4 then 1 else 0 end " +
                "from s where rodzaj <> 'WZ' and status = 'N' returning dokmag_id), " +
                "p as (insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena) select n.dokmag_id, p.art_id, p.ilosc, p.cena from n, dokmag_pozycja p where p.dokmag_id = @p0), " +
                "w as (select dokmag_id from n union all select dokmag_id from s where rodzaj = 'WZ'), " +
                "z as (update dokument_magazynowy set status = case when rodzaj = 'WZ' then status else 'Z' end, " +
                "wydrukow = wydrukow + case when @p4 and rodzaj = 'WZ' then 1 else 0 end where dokmag_id = @p0 and exists (select 1 from w)), " +
                SVSprzedaz.Rezerwuj("select p.art_id, p.zest_id, s.nr_mag, -p.ilosc as ilosc from s join dokmag_pozycja p using (dokmag_id) where s.rodzaj = 'RZ' and s.status = 'N'") + ", " +
                "k as (" + DoDruku + "select dokmag_id, coalesce(nullif(@p5, ''), 'WZ'), @p2, @p3, @p1, 'N', null from w where @p4) " +
                "select dokmag_id, (select string_agg(concat_ws('|', a.prefiks || '.' || a.indeks, a.nazwa, p.ilosc, p.cena), chr(10) order by p.pozmag_id) " +
                "from dokmag_pozycja p join artykul a on a.art_id = p.art_id where p.dokmag_id = @p0) from w",
                dokmag_id, uzyt_id, stacja, filia_id, drukuj_fizycznie_wz, rodzaj_wydruku).Rows.Cast<DataRow>().FirstOrDefault();
            dokmag_new = w == null ? -1 : (int)w[0];
            return w?[1] as string;
        }

        /// <summary>
        /// Dane etykiety WZ o numerze (najnowszej z takim numerem); null gdy jej nie ma.
        /// </summary>
        public SelroTro.Ogolne.Dto.Dokument.WydrukDataDto ZwrocDaneDlaEtykietyWz(string numerWz)
        {
            return _polaczenie.ZwrocTabele("select m.numer, m.data, m.numer_przewozowy, k.skrot, k.nazwa, concat_ws(' ', k.ulica, k.ulica_nr), k.kod, k.miejscowosc, " +
                "(select count(*) from dokmag_pozycja p where p.dokmag_id = m.dokmag_id)::int from dokument_magazynowy m left join kontrahent k on k.kontr_id = m.kontr_id " +
                "where m.numer = @p0 and m.rodzaj = 'WZ' order by m.dokmag_id desc limit 1", numerWz).Rows.Cast<DataRow>()
                .Select(w => new SelroTro.Ogolne.Dto.Dokument.WydrukDataDto
                {
                    Numer = w[0] as string, Data = (System.DateTime)w[1], NumerPrzewozowy = w[2] as string, Skrot = w[3] as string, Nazwa = w[4] as string,
                    Ulica = w[5] as string, KodPocztowy = w[6] as string, Miejscowosc = w[7] as string, Pozycji = (int)w[8]
                }).FirstOrDefault();
        }

        /// <summary>
        /// Nagłówek dokumentu sprzedaży; poza pominRozliczenia także termin i sposób płatności jego wierzytelności, z usun_splaty
        /// bez dotychczasowych spłat. 1 - zapisano, -1 - nie ma dokumentu.
        /// </summary>
        public int EdytujDokumentSp(int doksp_id, decimal skonto, int nr_sposobu_platnosci, System.DateTime termin_platnosci, string uwagi, char drukowanie_uwag, int uzyt_id,
            int nr_faktora, int tytul_korekty_id, string nr_fak_dostawcy, System.DateTime data_transakcji, int sposob_podsumowania, char pomijany_rotacja,
            string tytul_korekty, string pochodzenie_korekty, bool usun_splaty, bool pominRozliczenia)
        {
            return (long)_polaczenie.ZwrocWartosc("with d as (update dokument set skonto = @p1, sposob_plat_id = @p2, termin_platnosci = @p3, uwagi = @p4, " +
                "drukowanie_uwag = @p5, zmienil = @p6, nr_faktora = @p7, tytul_korekty_id = @p8, nr_fak_dostawcy = @p9, data_transakcji = @p10, " +
                "pomijany_rotacja = @p11, tytul_korekty = @p12, pochodzenie_korekty = @p13 where dok_id = @p0 returning kontr_id, nr_dokumentu), " +
                "w as (update wierzytelnosc w set termin_platnosci = @p3, sposob_plat_id = @p2, zaplacono = case when @p14 then 0 else zaplacono end " +
                "from d where not @p15 and w.kontr_id = d.kontr_id and w.nr_dokumentu = d.nr_dokumentu) select count(*) from d",
                doksp_id, skonto, nr_sposobu_platnosci, termin_platnosci, uwagi, drukowanie_uwag.ToString(), uzyt_id, nr_faktora, tytul_korekty_id, nr_fak_dostawcy,
                data_transakcji, pomijany_rotacja.ToString(), tytul_korekty, pochodzenie_korekty, usun_splaty, pominRozliczenia) > 0 ? 1 : -1;
        }

        /// <summary>
        /// 1 - zmieniono sposób płatności, -1 - nie ma dokumentu albo sposobu płatności.
        /// </summary>
        public int EdytujSposobPlatnosciWDokumentSp(int doksp_id, int nr_sposobu_platnosci)
        {
            return _polaczenie.WykonajPolecenie("update dokument set sposob_plat_id = @p1 where dok_id = @p0 " +
                "and exists (select 1 from sposob_platnosci where sposob_plat_id = @p1)", doksp_id, nr_sposobu_platnosci) > 0 ? 1 : -1;
        }

        public bool ZapiszUwagi(int doksp_id, string uwagi)
        {
            return _polaczenie.WykonajPolecenie("update dokument set uwagi = @p1 where dok_id = @p0", doksp_id, uwagi) > 0;
        }

        /// <summary>
        /// Termin płatności dokumentu magazynowego (mag_sp) albo sprzedaży razem z jego wierzytelnością.
        /// </summary>
        public bool AktualizujTerminPlatnosci(int dok_id, bool mag_sp, System.DateTime termin_platnosci, int uzyt_id)
        {
            return (long)_polaczenie.ZwrocWartosc("with m as (update dokument_magazynowy set termin_platnosci = @p2, zmienil = @p3 where @p1 and dokmag_id = @p0 returning 1), " +
                "s as (update dokument set termin_platnosci = @p2, zmienil = @p3 where not @p1 and dok_id = @p0 returning kontr_id, nr_dokumentu), " +
                "w as (update wierzytelnosc w set termin_platnosci = @p2 from s where w.kontr_id = s.kontr_id and w.nr_dokumentu = s.nr_dokumentu) " +
                "select (select count(*) from m) + (select count(*) from s)", dok_id, mag_sp, termin_platnosci, uzyt_id) > 0;
        }

        /// <summary>
        /// Dodatkowa forma płatności dokumentu "nr_sposobu|nazwa|wartosc"; null gdy jej nie ma.
        /// </summary>
        public string ZwrocDodatkowaSposobPlatnosci(int dokspId)
        {
            return (string)_polaczenie.ZwrocWartosc("select d.dod_sposob_plat_id || '|' || s.nazwa || '|' || d.dod_wartosc from dokument d " +
                "join sposob_platnosci s on s.sposob_plat_id = d.dod_sposob_plat_id where d.dok_id = @p0", dokspId);
        }

        /// <summary>
        /// Zapisuje dodatkową formę płatności dokumentu; nrSposobuPlatnosci 0 ją usuwa.
        /// </summary>
        public void ZapiszDodatkowaFormePlatnosci(int dokspId, int nrSposobuPlatnosci, decimal wartosc)
        {
            _polaczenie.WykonajPolecenie("update dokument set dod_sposob_plat_id = nullif(@p1, 0), dod_wartosc = @p2 where dok_id = @p0", dokspId, nrSposobuPlatnosci, wartosc);
        }

        public bool EdytujDokumentPZ(int dokpz_id, int nr_sposobu_platnosci, System.DateTime termin_platnosci, string uwagi, char drukowanie_uwag, string nr_fak_dostawcy,
            System.DateTime data_transakcji, int uzyt_id)
        {
            return _polaczenie.WykonajPolecenie("update dokument_magazynowy set sposob_plat_id = @p1, termin_platnosci = @p2, uwagi = @p3, drukowanie_uwag = @p4, " +
                "nr_fak_dostawcy = @p5, data_transakcji = @p6, zmienil = @p7 where dokmag_id = @p0 and rodzaj = 'PZ'", dokpz_id, nr_sposobu_platnosci, termin_platnosci,
                uwagi, drukowanie_uwag.ToString(), nr_fak_dostawcy, data_transakcji, uzyt_id) > 0;
        }

        /// <summary>
        /// Nagłówek WZ; czy_wz_komisowa "B" zostawia znacznik komisu bez zmian.
        /// </summary>
        public bool EdytujDokumentWZ(int dokmag_id, string uwagi, char drukowanie_uwag, int uzyt_id, string docelowo, char zbiorcze_wydanie, string autoFA, string czy_wz_komisowa, int priorytetId)
        {
            return EdytujWZ(dokmag_id, uwagi, drukowanie_uwag, uzyt_id, docelowo, zbiorcze_wydanie, autoFA, czy_wz_komisowa, priorytetId, "", false, null, 0, 0, false);
        }

        public bool EdytujDokumentWZ(int dokmag_id, string uwagi, char drukowanie_uwag, int uzyt_id, string docelowo, char zbiorcze_wydanie, string autoFA, bool czyOdbiorOsobisty,
            string czy_wz_komisowa, int priorytetId)
        {
            return EdytujWZ(dokmag_id, uwagi, drukowanie_uwag, uzyt_id, docelowo, zbiorcze_wydanie, autoFA, czy_wz_komisowa, priorytetId, czyOdbiorOsobisty ? "T" : "N", false, null, 0, 0, false);
        }

        /// <summary>
        /// Nagłówek WZ w koszyku, także dokument specjalny, trasa odbioru, dostawa i trasa (0 - brak).
        /// </summary>
        public bool EdytujDokumentMagazynowyWKoszyku(int dokmag_id, string uwagi, char drukowanie_uwag, int uzyt_id, string docelowo, bool specjalna, char zbiorcze_wydanie,
            string autoFA, bool czyOdbiorOsobisty, string czy_wz_komisowa, int priorytetId, string trasaOdbior, int dostawaId, int trasaId)
        {
            return EdytujWZ(dokmag_id, uwagi, drukowanie_uwag, uzyt_id, docelowo, zbiorcze_wydanie, autoFA, czy_wz_komisowa, priorytetId, czyOdbiorOsobisty ? "T" : "N",
                specjalna, trasaOdbior, dostawaId, trasaId, true);
        }

        /// <summary>
        /// Nagłówek nieanulowanego dokumentu magazynowego; odbior "" i bez koszyk pola koszyka zostają bez zmian, nieznany priorytet to brak.
        /// </summary>
        private bool EdytujWZ(int dokmag_id, string uwagi, char drukowanie_uwag, int uzyt_id, string docelowo, char zbiorcze_wydanie, string autoFA, string komisowa,
            int priorytetId, string odbior, bool specjalna, string trasaOdbior, int dost_id, int tr_id, bool koszyk)
        {
            return _polaczenie.WykonajPolecenie("update dokument_magazynowy set uwagi = @p1, drukowanie_uwag = @p2, zmienil = @p3, docelowo = @p4, zbiorcze_wydanie = @p5, " +
                "auto_fa = @p6, komisowa = coalesce(nullif(@p7, 'B'), komisowa), priorytet_id = (select priorytet_id from priorytet_wz where priorytet_id = @p8), " +
                "odbior_osobisty = coalesce(nullif(@p9, ''), odbior_osobisty), specjalna = case when @p14 then @p10 else specjalna end, " +
                "trasa_odbior = case when @p14 then @p11 else trasa_odbior end, dost_id = case when @p14 then nullif(@p12, 0) else dost_id end, " +
                "tr_id = case when @p14 then nullif(@p13, 0) else tr_id end where dokmag_id = @p0 and status <> 'A'",
                dokmag_id, uwagi, drukowanie_uwag.ToString(), uzyt_id, docelowo, zbiorcze_wydanie.ToString(), autoFA, komisowa, priorytetId, odbior,
                specjalna ? "T" : "N", trasaOdbior, dost_id, tr_id, koszyk) > 0;
        }

        public bool AktualizujNumerPrzewozowy(int dok_id, string numer_przewozowy)
        {
            return _polaczenie.WykonajPolecenie("update dokument_magazynowy set numer_przewozowy = @p1 where dokmag_id = @p0", dok_id, numer_przewozowy) > 0;
        }

        /// <summary>
        /// Odbiór osobisty bez trasy i dostawy, inaczej najbliższa (od teraz) dostawa kontrahenta z jej trasą.
        /// </summary>
        public void UstawNajblizszaTrase(int kontrahentId, int dokumentMagazynowyId, bool odbiorOsobisty)
        {
            _polaczenie.WykonajPolecenie("update dokument_magazynowy set odbior_osobisty = case when @p2 then 'T' else 'N' end, (tr_id, dost_id) = " +
                "(select k.tr_id, k.dost_id from kontrahent_dostawa k join dostawa d on d.dost_id = k.dost_id where k.kontr_id = @p0 and not @p2 " +
                "order by (select min(t) from generate_series(0, 7) i, lateral (select current_date + i + d.godzina as t) x " +
                "where t > localtimestamp and d.dzien in (0, extract(isodow from t))) limit 1) where dokmag_id = @p1", kontrahentId, dokumentMagazynowyId, odbiorOsobisty);
        }

        /// <summary>
        /// Status wydania WZ (0 do wydania, 1 w kompletacji, 2 wydana); zakłada wydanie, gdy go nie ma.
        /// </summary>
        public void UstawStatusMagazynowyWz(int dokmagId, int status)
        {
            _polaczenie.WykonajPolecenie("insert into wydanie (dokmag_id, status, czas_statusu) select dokmag_id, @p1, now() from dokument_magazynowy where dokmag_id = @p0 " +
                "on conflict (dokmag_id) do update set status = excluded.status, czas_statusu = now()", dokmagId, status);
        }

        public SelroTro.MotoCls.PriorytetyWz.DcPriorytetWz[] ZwrocPriorytetyWz()
        {
            return _polaczenie.ZwrocTabele("select * from priorytet_wz order by kolejnosc, priorytet_id").Rows.Cast<DataRow>()
                .Select(w => new SelroTro.MotoCls.PriorytetyWz.DcPriorytetWz { PriorytetId = (int)w["priorytet_id"], Kolejnosc = (int)w["kolejnosc"], Nazwa = (string)w["nazwa"], Opis = w["opis"] as string })
                .ToArray();
        }

        /// <summary>
        /// false gdy nie ma priorytetu albo nazwa jest zajęta.
        /// </summary>
        public bool AktualizujPriorytetWz(int priorytetId, int kolejnosc, string nazwa, string opis)
        {
            return _polaczenie.WykonajPolecenie("update priorytet_wz set kolejnosc = @p1, nazwa = @p2, opis = @p3 where priorytet_id = @p0 " +
                "and not exists (select 1 from priorytet_wz where nazwa = @p2 and priorytet_id <> @p0)", priorytetId, kolejnosc, nazwa, opis) > 0;
        }

        /// <summary>
        /// Numer nowego priorytetu; -1 gdy nazwa jest zajęta.
        /// </summary>
        public int ZapiszPriorytet(int kolejnosc, string nazwa, string opis)
        {
            return (int?)_polaczenie.ZwrocWartosc("insert into priorytet_wz (kolejnosc, nazwa, opis) values (@p0, @p1, @p2) on conflict (nazwa) do nothing returning priorytet_id",
                kolejnosc, nazwa, opis) ?? -1;
        }

        public bool SprawdzCzyPriorytetUzywany(int priorytetId)
        {
            return (bool)_polaczenie.ZwrocWartosc("select exists (select 1 from dokument_magazynowy where priorytet_id = @p0)", priorytetId);
        }

        /// <summary>
        /// Usuwa priorytet, którego nie ma żaden dokument.
        /// </summary>
        public bool UsunPriorytetWz(int priorytetId)
        {
            return _polaczenie.WykonajPolecenie("delete from priorytet_wz where priorytet_id = @p0 " +
                "and not exists (select 1 from dokument_magazynowy where priorytet_id = @p0)", priorytetId) > 0;
        }

        /// <summary>
        /// Priorytet WZ; nieznany (np. 0) usuwa priorytet.
        /// </summary>
        public void AktualizujPrioryrtetIdWz(int dokmagId, int priorytetId)
        {
            _polaczenie.WykonajPolecenie("update dokument_magazynowy set priorytet_id = (select priorytet_id from priorytet_wz where priorytet_id = @p1) where dokmag_id = @p0",
                dokmagId, priorytetId);
        }

        #endregion

        #region Obroty, przegląd dokumentów, dokumenty kontrahenta i raporty WZ

        private const string Przychod = "d.rodzaj in ('PZ', 'PW')";

        private const string Rozchod = "d.rodzaj in ('WZ', 'RW', 'MM')";

        private const string Wartosc = "(select coalesce(sum(ilosc * cena), 0) from dokmag_pozycja where dokmag_id = d.dokmag_id)";

        private const string WartoscSp = "(select coalesce(sum(ilosc * cena), 0) from dokument_pozycja where dok_id = d.dok_id)";

        /// <summary>
        /// Ruchy artykułu (przyjęcia PZ, PW; wydania WZ, RW, MM; bez anulowanych) w filii i magazynie (0: wszystkie) w datach.
        /// </summary>
        public DocumentTurnoverInfoDto[] GeDocumentTurnoverInfos(DateTime fromDate, DateTime toDate, int branchId, int depotId, int articleId)
        {
            return _polaczenie.ZwrocTabele(
                "select d.dokmag_id, d.rodzaj, d.numer, d.data, k.skrot, case when " + Przychod + " then p.ilosc else -p.ilosc end as ilosc, p.cena " +
                "from dokument_magazynowy d join dokmag_pozycja p using (dokmag_id) left join kontrahent k on k.kontr_id = d.kontr_id " +
                "where p.art_id = @p0 and (" + Przychod + " or " + Rozchod + ") and d.status <> 'A' and @p1 in (0, d.filia_id) and @p2 in (0, d.nr_mag) " +
                "and d.data between @p3::date and @p4::date order by d.data, d.dokmag_id", articleId, branchId, depotId, fromDate, toDate)
                .Rows.Cast<DataRow>().Select(w => new DocumentTurnoverInfoDto
                {
                    DocumentId = (int)w["dokmag_id"], DocumentType = (string)w["rodzaj"], DocumentNumber = w["numer"] as string, DocumentDate = (DateTime)w["data"],
                    Contractor = w["skrot"] as string, Quantity = (decimal)w["ilosc"], Price = (decimal)w["cena"]
                }).ToArray();
        }

        /// <summary>
        /// Pozycje artykułu (sp_mag 'M' magazynowe, 'S' sprzedaży) na dokumentach magazynowych rodzajów rodzajMag, sprzedaży rodzajów
        /// rodzajSp i korektach rodzajów rodzajKor (listy po przecinku), w magazynie i filii (0: wszystkie), w datach; status: litery
        /// dopuszczonych statusów dokumentów magazynowych ("" każdy); nr_obslugi: obsługa kontrahenta (0: każda); skasowane_poz dołącza
        /// dokumenty anulowane; ceny_zakupu podaje cenę zakupu artykułu.
        /// </summary>
        public DataTable ZwrocDokumentyArt(int idArt, string rodzajMag, string rodzajSp, string rodzajKor, int nrMag, int filia_id, DateTime dataOd, DateTime dataDo,
            string status, int nr_obslugi, bool skasowane_poz, bool ceny_zakupu)
        {
            return _polaczenie.ZwrocTabele(DokumentyArt + " order by x.data, x.dok_id",
                ParametryArt(idArt, rodzajMag, rodzajSp, rodzajKor, nrMag, filia_id, dataOd, dataDo, status, nr_obslugi, skasowane_poz, ceny_zakupu));
        }

        /// <summary>
        /// Pozycje jak w ZwrocDokumentyArt zsumowane na miesiące (okres RRRR-MM) i rodzaje dokumentów.
        /// </summary>
        public DataTable ZwrocDokumentyAnalizaRotacji(int idArt, string rodzajMag, string rodzajSp, string rodzajKor, int nrMag, int filia_id, DateTime dataOd,
            DateTime dataDo, string status, int nr_obslugi, bool skasowane_poz, bool ceny_zakupu)
        {
            return _polaczenie.ZwrocTabele("select to_char(data, 'YYYY-MM') as okres, rodzaj, count(distinct dok_id) as dokumentow, sum(ilosc) as ilosc, " +
                "sum(wartosc) as wartosc, sum(ilosc * cena_zakupu) as wartosc_zakupu from (" + DokumentyArt + ") r group by 1, 2 order by 1, 2",
                ParametryArt(idArt, rodzajMag, rodzajSp, rodzajKor, nrMag, filia_id, dataOd, dataDo, status, nr_obslugi, skasowane_poz, ceny_zakupu));
        }

        private const string DokumentyArt =
            "select x.*, k.skrot, x.ilosc * x.cena as wartosc, case when @p11 then a.cena_zakupu end as cena_zakupu from (" +
            "select 'M' as sp_mag, d.dokmag_id as dok_id, d.rodzaj, d.numer, d.data, d.kontr_id, d.filia_id, d.nr_mag, d.status, p.ilosc, p.cena " +
            "from dokument_magazynowy d join dokmag_pozycja p using (dokmag_id) where p.art_id = @p0 and d.rodzaj = any(@p1) " +
            "and (@p8 = '' or strpos(@p8, d.status) > 0) and (@p10 or d.status <> 'A') union all " +
            "select 'S', d.dok_id, d.typ, d.nr_dokumentu, d.data, d.kontr_id, d.filia_id, d.nr_mag, null, p.ilosc, p.cena from dokument d join dokument_pozycja p " +
            "using (dok_id) where p.art_id = @p0 and d.typ = any(case when d.dok_id_korygowany is null then @p2 else @p3 end)) x " +
            "join artykul a on a.art_id = @p0 left join kontrahent k on k.kontr_id = x.kontr_id " +
            "where @p4 in (0, x.nr_mag) and @p5 in (0, x.filia_id) and x.data between @p6::date and @p7::date and @p9 in (0, k.obsluga_id)";

        private static object[] ParametryArt(int idArt, string rodzajMag, string rodzajSp, string rodzajKor, int nrMag, int filia_id, DateTime dataOd,
            DateTime dataDo, string status, int nr_obslugi, bool skasowane_poz, bool ceny_zakupu)
        {
            Func<string, string[]> rodzaje = r => (r ?? "").Split(',').Select(x => x.Trim()).Where(x => x != "").ToArray();
            return new object[] { idArt, rodzaje(rodzajMag), rodzaje(rodzajSp), rodzaje(rodzajKor), nrMag, filia_id, dataOd, dataDo, status ?? "", nr_obslugi,
                skasowane_poz, ceny_zakupu };
        }

        /// <summary>
        /// Ilości artykułu w magazynie (0: we wszystkich) z dokumentów magazynowych bez anulowanych: "przychody|rozchody|wz|rz|pozostalo|braki",
        /// pola nieliczone puste. Przychody PZ, PW; rozchody WZ, RW, MM; wz: WZ bez dokumentu sprzedaży; rz: otwarte RZ;
        /// pozostało: przychody - rozchody; braki: otwarte WZD.
        /// </summary>
        public string ObliczPrzychodyRozchody(int art_id, int nr_magazynu, bool licz_przych_rozch, bool licz_wz, bool licz_rz, bool licz_pozostalo, bool licz_wzd_braki)
        {
            return (string)_polaczenie.ZwrocWartosc(
                "select array_to_string(array[case when @p2 then s.przychody end, case when @p2 then s.rozchody end, case when @p3 then s.wz end, " +
                "case when @p4 then s.rz end, case when @p5 then s.przychody - s.rozchody end, case when @p6 then s.braki end], '|', '') from (select " +
                "coalesce(sum(p.ilosc) filter (where " + Przychod + "), 0) as przychody, coalesce(sum(p.ilosc) filter (where " + Rozchod + "), 0) as rozchody, " +
                "coalesce(sum(p.ilosc) filter (where d.rodzaj = 'WZ' and d.doksp_id is null), 0) as wz, " +
                "coalesce(sum(p.ilosc) filter (where d.rodzaj = 'RZ' and d.status = 'N'), 0) as rz, " +
                "coalesce(sum(p.ilosc) filter (where d.rodzaj = 'WZD' and d.status = 'N'), 0) as braki " +
                "from dokument_magazynowy d join dokmag_pozycja p using (dokmag_id) where p.art_id = @p0 and @p1 in (0, d.nr_mag) and d.status <> 'A') s",
                art_id, nr_magazynu, licz_przych_rozch, licz_wz, licz_rz, licz_pozostalo, licz_wzd_braki);
        }

        /// <summary>
        /// Pozycje dokumentu sprzedaży idDok z artykułami prefiksu pref ("" wszystkie): "poz_id|prefiks.indeks|nazwa|ilosc|cena|wartosc|obrot",
        /// obrot: ilość artykułu w obrotach kontrahenta (jak SVObroty) od daty data.
        /// </summary>
        public string[] ZwrocPozycjeDokumentuRaportPrefiksObroty(int idDok, string pref, DateTime data)
        {
            return _polaczenie.ZwrocWiersze("select array_to_string(array[p.poz_id::text, a.prefiks || '.' || a.indeks, a.nazwa, p.ilosc::text, p.cena::text, " +
                "(p.ilosc * p.cena)::text, (select coalesce(sum(o.ilosc), 0) from dokument_pozycja o join dokument s using (dok_id) " +
                "where o.art_id = p.art_id and s.kontr_id = d.kontr_id and s.data >= @p2::date and " + SVObroty.Wystawiony("s") + ")::text], '|', '') " +
                "from dokument d join dokument_pozycja p using (dok_id) join artykul a using (art_id) where d.dok_id = @p0 and @p1 in ('', a.prefiks) order by p.poz_id",
                idDok, pref ?? "", data);
        }

        /// <summary>
        /// Przeglądarka dokumentów: sprzedaży (dokument, status pusty, powiązane: ich dokumenty magazynowe) i magazynowych
        /// (powiązany: dokument sprzedaży). Wiersz: "dok_id|rodzaj|numer|data|kontr_id|skrot|filia_id|nr_mag|status|docelowo|wartosc|powiazane|uwagi".
        /// Filtry (0 lub "": bez filtra): kontrahent, rodzaj, podtyp (rodzaj dokumentu powiązanego), status (litery), docelowo, filia, daty,
        /// fragment uwag, wystawiający; ukryjSystemowe pomija dokumenty kontrahentów technicznych filii; sort_kontr 1 porządkuje po skrócie kontrahenta.
        /// </summary>
        private string[] Dokumenty(string zapytanie, int kontr_id, string rodzaj, string podtyp, string status, string docelowo, int filia_id, DateTime data_od,
            DateTime data_do, string filtr_uwagi, int uzytkownik_id, bool ukryjSystemowe, int sort_kontr, int dok_id, int rozmiar, object dodatkowy)
        {
            return _polaczenie.ZwrocWiersze(
                "with f as (select x.*, k.skrot, case when @p11 = 1 then coalesce(k.skrot, '') else '' end as klucz, array_to_string(array[x.dok_id::text, " +
                "x.rodzaj, x.numer, x.data::text, x.kontr_id::text, k.skrot, x.filia_id::text, x.nr_mag::text, x.status, x.docelowo, x.wartosc::text, " +
                "x.powiazane, x.uwagi], '|', '') as wiersz from (" +
                "select d.dok_id, d.typ as rodzaj, d.nr_dokumentu as numer, d.data, d.kontr_id, d.filia_id, d.nr_mag, null as status, null as docelowo, " +
                "d.uwagi, d.uzyt_id, d.dok_id_korygowany, " + WartoscSp + " as wartosc, " +
                "(select string_agg(numer, ',' order by dokmag_id) from dokument_magazynowy where doksp_id = d.dok_id) as powiazane, " +
                "array(select rodzaj from dokument_magazynowy where doksp_id = d.dok_id)::text[] as rodzaje from dokument d union all " +
                "select d.dokmag_id, d.rodzaj, d.numer, d.data, d.kontr_id, d.filia_id, d.nr_mag, d.status, d.docelowo, d.uwagi, d.uzyt_id, null, " + Wartosc +
                ", s.nr_dokumentu, array[s.typ]::text[] from dokument_magazynowy d left join dokument s on s.dok_id = d.doksp_id) x " +
                "left join kontrahent k on k.kontr_id = x.kontr_id where @p0 in (0, x.kontr_id) and @p1 in ('', x.rodzaj) and (@p2 = '' or @p2 = any(x.rodzaje)) " +
                "and (@p3 = '' or strpos(@p3, x.status) > 0 or x.status is null) and @p4 in ('', x.docelowo) and @p5 in (0, x.filia_id) " +
                "and x.data between @p6::date and @p7::date and (@p8 = '' or x.uwagi ilike '%' || @p8 || '%') and @p9 in (0, x.uzyt_id) " +
                "and not (@p10 and exists (select 1 from filia where kontr_tech_id = x.kontr_id))), " +
                "a as (select klucz as k0, dok_id as d0 from f where dok_id = @p12) " + zapytanie,
                kontr_id, rodzaj ?? "", podtyp ?? "", status ?? "", docelowo ?? "", filia_id, data_od, data_do, filtr_uwagi ?? "", uzytkownik_id, ukryjSystemowe,
                sort_kontr, dok_id, rozmiar, dodatkowy);
        }

        /// <summary>
        /// Strona rozmiar dokumentów (wiersze jak w Dokumenty) nad (gora_dol) albo pod dokumentem dok_id; dok_id 0: ostatnia albo pierwsza strona.
        /// </summary>
        public string[] ZaladujDokumentySpMag(int kontr_id, string rodzaj, string podtyp, int dok_id, bool gora_dol, int rozmiar, string status, string docelowo,
            int filia_id, DateTime data_od, DateTime data_do, int sort_kontr, string filtr_uwagi, int uzytkownik_id, bool ukryjSystemowe)
        {
            return Dokumenty("select wiersz from (select f.* from f left join a on true where @p12 = 0 or case when @p14 then (klucz, dok_id) < (k0, d0) " +
                "else (klucz, dok_id) > (k0, d0) end order by case when @p14 then klucz end desc, case when @p14 then dok_id end desc, klucz, dok_id limit @p13) s " +
                "order by klucz, dok_id", kontr_id, rodzaj, podtyp, status, docelowo, filia_id, data_od, data_do, filtr_uwagi, uzytkownik_id, ukryjSystemowe,
                sort_kontr, dok_id, rozmiar, gora_dol);
        }

        /// <summary>
        /// Wiersz jednego dokumentu (jak w Dokumenty); "" gdy go nie ma albo filtry go pomijają.
        /// </summary>
        public string ZaladujDokumentSpMag(int dok_id, string rodzaj, string podtyp, int filia_id, int sort_kontr, string filtr_uwagi, int uzytkownik_id, bool ukryjSystemowe)
        {
            return Dokumenty("select wiersz from f where dok_id = @p12", 0, rodzaj, podtyp, "", "", filia_id, DateTime.MinValue, DateTime.MaxValue, filtr_uwagi,
                uzytkownik_id, ukryjSystemowe, sort_kontr, dok_id, 1, null).FirstOrDefault() ?? "";
        }

        /// <summary>
        /// Pierwsze rozmiar dokumentów, których numer zaczyna się od filtr.
        /// </summary>
        public string[] ZaladujDokumentSpMagKlawisz(string filtr, int kontr_id, string rodzaj, string podtyp, int rozmiar, string status, string docelowo, int filia_id,
            DateTime data_od, DateTime data_do, string filtr_uwagi, int uzytkownik_id, bool ukryjSystemowe)
        {
            return Dokumenty("select wiersz from f where numer ilike @p14 || '%' order by dok_id limit @p13", kontr_id, rodzaj, podtyp, status, docelowo, filia_id,
                data_od, data_do, filtr_uwagi, uzytkownik_id, ukryjSystemowe, 0, 0, rozmiar, filtr ?? "");
        }

        /// <summary>
        /// Strona rozmiar dokumentów od dokumentu dok_id włącznie.
        /// </summary>
        public string[] ZaladujDokumentSpMag_Id(int dok_id, int kontr_id, string rodzaj, string podtyp, int rozmiar, string status, string docelowo, int filia_id,
            DateTime data_od, DateTime data_do, int sort_kontr, string filtr_uwagi, int uzytkownik_id, bool ukryjSystemowe)
        {
            return Dokumenty("select wiersz from f, a where (klucz, dok_id) >= (k0, d0) order by klucz, dok_id limit @p13", kontr_id, rodzaj, podtyp, status, docelowo,
                filia_id, data_od, data_do, filtr_uwagi, uzytkownik_id, ukryjSystemowe, sort_kontr, dok_id, rozmiar, null);
        }

        /// <summary>
        /// Korekty (rodzaju rodzaj, "" każdego) dokumentu sprzedaży dok_id, wiersze jak w Dokumenty.
        /// </summary>
        public string[] ZaladujDokumentySpMagKorektyDlaFA(string rodzaj, string podtyp, int dok_id)
        {
            return Dokumenty("select wiersz from f where dok_id_korygowany = @p12 order by dok_id", 0, rodzaj, podtyp, "", "", 0, DateTime.MinValue, DateTime.MaxValue,
                "", 0, false, 0, dok_id, 0, null);
        }

        /// <summary>
        /// Dokumenty sprzedaży jeszcze niedrukowane (wydrukow 0) kontrahenta, rodzaju i filii (0 lub "": wszystkie).
        /// </summary>
        public DataTable ZaladujNiewydrukowaneDokumentySp(int kontr_id, string rodzaj, int filia_id)
        {
            return _polaczenie.ZwrocTabele("select d.dok_id, d.typ, d.nr_dokumentu, d.data, d.kontr_id, k.skrot, d.filia_id, " + WartoscSp +
                " as wartosc from dokument d left join kontrahent k on k.kontr_id = d.kontr_id where d.wydrukow = 0 and @p0 in (0, d.kontr_id) " +
                "and @p1 in ('', d.typ) and @p2 in (0, d.filia_id) order by d.dok_id", kontr_id, rodzaj ?? "", filia_id);
        }

        /// <summary>
        /// Dokumenty sprzedaży ze skontem (bez korekt; bez_korekt: tylko jeszcze nieskorygowane): "dok_id|numer|data|kontr_id|skrot|skonto|wartosc".
        /// </summary>
        public string[] ZaladujFakturySkontowe(bool bez_korekt)
        {
            return _polaczenie.ZwrocWiersze("select array_to_string(array[d.dok_id::text, d.nr_dokumentu, d.data::text, d.kontr_id::text, k.skrot, d.skonto::text, " +
                WartoscSp + "::text], '|', '') from dokument d left join kontrahent k on k.kontr_id = d.kontr_id where d.skonto > 0 and d.dok_id_korygowany is null " +
                "and not (@p0 and exists (select 1 from dokument c where c.dok_id_korygowany = d.dok_id)) order by d.dok_id", bez_korekt);
        }

        /// <summary>
        /// Nieanulowane WZ kontrahentów z ich dokumentem sprzedaży; obsluga_id: obsługa kontrahenta (0: każda).
        /// </summary>
        public DataTable ZwrocDokumentyWZ(int[] kontr_id, int obsluga_id)
        {
            return _polaczenie.ZwrocTabele("select d.dokmag_id, d.numer, d.data, d.kontr_id, k.skrot, d.filia_id, d.nr_mag, d.docelowo, d.uwagi, d.doksp_id, " +
                "s.nr_dokumentu as nr_faktury, " + Wartosc + " as wartosc from dokument_magazynowy d join kontrahent k on k.kontr_id = d.kontr_id " +
                "left join dokument s on s.dok_id = d.doksp_id where d.rodzaj = 'WZ' and d.status <> 'A' and d.kontr_id = any(@p0) and @p1 in (0, k.obsluga_id) " +
                "order by d.data desc, d.dokmag_id desc", kontr_id ?? new int[0], obsluga_id);
        }

        /// <summary>
        /// Otwarte RZ kontrahentów (rez_id: dokmag_id); obsluga_id: obsługa kontrahenta (0: każda).
        /// </summary>
        public DataTable ZaladujRezerwacjeKontrahenta(int[] kontr_id, int obsluga_id)
        {
            return _polaczenie.ZwrocTabele("select d.dokmag_id as rez_id, d.*, k.skrot from dokument_magazynowy d join kontrahent k on k.kontr_id = d.kontr_id " +
                "where d.rodzaj = 'RZ' and d.status = 'N' and d.kontr_id = any(@p0) and @p1 in (0, k.obsluga_id) order by d.data, d.dokmag_id", kontr_id ?? new int[0], obsluga_id);
        }

        /// <summary>
        /// Pozycje oczekujące kontrahenta rezerwacji RZ o numerze dokument_rezerwacja: "poz_id|indeks|ilosc|cena|nr_waluty".
        /// </summary>
        public string[] ZwrocPozycjeOczekujaceDlaRezerwacji(string dokument_rezerwacja)
        {
            return _polaczenie.ZwrocWiersze("select array_to_string(array[poz_id::text, indeks, ilosc::text, cena::text, nr_waluty::text], '|', '') from pozycja_oczekujaca " +
                "where kontr_id = (select kontr_id from dokument_magazynowy where rodzaj = 'RZ' and numer = @p0 order by dokmag_id desc limit 1) order by poz_id",
                dokument_rezerwacja);
        }

        /// <summary>
        /// Liczba otwartych (status N) rezerwacji RZ ze sklepu internetowego (z external_id).
        /// </summary>
        public int ZwrocLiczbeOtwartychRZInternetowych()
        {
            return Convert.ToInt32(_polaczenie.ZwrocWartosc("select count(*) from dokument_magazynowy where rodzaj = 'RZ' and status = 'N' and external_id is not null"));
        }

        public void UstawRezerwacjaReklamowa(int rez_id, bool rek)
        {
            _polaczenie.WykonajPolecenie("update dokument_magazynowy set reklamowa = @p1 where dokmag_id = @p0 and rodzaj = 'RZ'", rez_id, rek ? "T" : "N");
        }

        /// <summary>
        /// WZ w datach z kontrahentem, wystawiającym (login), dokumentem sprzedaży i wartością. uzyt_id: tylko filie użytkownika (0: wszystkie);
        /// docelowo (' ' lub 0: każde); tylko_wazne pomija anulowane; kontr_id (0: każdy), z fiks także kontrahenci o tym samym FIKS-ie;
        /// filia: filie (puste: wszystkie); sprzedawca: wystawiający (null lub 0: każdy).
        /// </summary>
        public DataTable ZwrocWzRaport(DateTime dataOd, DateTime dataDo, int uzyt_id, char docelowo, bool tylko_wazne, int kontr_id, bool fiks, int[] filia, int? sprzedawca)
        {
            return _polaczenie.ZwrocTabele(WzRaport + "and (@p5 = 0 or d.kontr_id = @p5 or (@p6 and k.fiks = (select nullif(fiks, '') from kontrahent where kontr_id = @p5))) " +
                "and (cardinality(@p7) = 0 or d.filia_id = any(@p7)) and @p8 in (0, d.uzyt_id) order by d.data, d.dokmag_id",
                dataOd, dataDo, uzyt_id, docelowo > ' ' ? docelowo.ToString() : "", tylko_wazne, kontr_id, fiks, filia ?? new int[0], sprzedawca ?? 0);
        }

        /// <summary>
        /// WZ jak w ZwrocWzRaport, jeszcze niedrukowane (wydrukow 0).
        /// </summary>
        public DataTable ZwrocWzNiewydrukowaneRaport(DateTime dataOd, DateTime dataDo, int uzyt_id, char docelowo, bool tylko_wazne)
        {
            return _polaczenie.ZwrocTabele(WzRaport + "and d.wydrukow = 0 order by d.data, d.dokmag_id",
                dataOd, dataDo, uzyt_id, docelowo > ' ' ? docelowo.ToString() : "", tylko_wazne);
        }

        private const string WzRaport =
            "select d.dokmag_id, d.numer, d.data, d.kontr_id, k.skrot, k.nazwa, k.fiks, d.filia_id, d.nr_mag, d.status, d.docelowo, d.uzyt_id, u.login, " +
            "d.wydrukow, d.doksp_id, s.nr_dokumentu as nr_faktury, " + Wartosc + " as wartosc from dokument_magazynowy d " +
            "left join kontrahent k on k.kontr_id = d.kontr_id left join uzytkownik u on u.uzyt_id = d.uzyt_id left join dokument s on s.dok_id = d.doksp_id " +
            "where d.rodzaj = 'WZ' and d.data between @p0::date and @p1::date and (@p2 = 0 or d.filia_id in (select filia_id from uzytkownik_filia " +
            "where uzyt_id = @p2)) and @p3 in ('', d.docelowo) and not (@p4 and d.status = 'A') ";

        #endregion

        #region Skanowanie, fakturowanie i podział WZ, zmiana kontrahenta, źródła zwrotów

        /// <summary>
        /// Nowy dokmag_id (tabela i) dla dokumentu numerowanego "rodzaj/id" do czasu rejestrów numeracji.
        /// </summary>
        private const string NowyDokmagId = "i as (select nextval(pg_get_serial_sequence('dokument_magazynowy', 'dokmag_id'))::int as id";

        private const string WartoscWz = "(select coalesce(sum(p.ilosc * p.cena), 0) from dokmag_pozycja p where p.dokmag_id = d.dokmag_id) as wartosc";

        public void OznaczWzJakoZeskanowany(int dokmagId, int uzytId)
        {
            _polaczenie.WykonajPolecenie("update dokument_magazynowy set skanowany = 'T', skanowal = @p1 where dokmag_id = @p0", dokmagId, uzytId);
        }

        public bool SprawdzCzySkanowany(int dokmagId)
        {
            return _polaczenie.ZwrocWartosc("select 1 from dokument_magazynowy where dokmag_id = @p0 and skanowany = 'T'", dokmagId) != null;
        }

        /// <summary>
        /// Dolicza zeskanowaną ilość do pozycji WZ (pozycje innych dokumentów są pomijane).
        /// </summary>
        public void DoliczArtykulNaLiscieZeskanowanychPozycjiWz(int pozId, decimal ilosc, int uzytId)
        {
            _polaczenie.WykonajPolecenie("insert into skanowanie_wz (pozmag_id, ilosc, uzyt_id) select pozmag_id, @p1, @p2 from dokmag_pozycja " +
                "join dokument_magazynowy d using (dokmag_id) where pozmag_id = @p0 and d.rodzaj = 'WZ'", pozId, ilosc, uzytId);
        }

        /// <summary>
        /// Ilości zeskanowane dotąd na podanych pozycjach WZ (0 na niezeskanowanych).
        /// </summary>
        public Ogolne.Dto.Dokument.IloscZeskanowanychPozycjiDto[] ZwrocIloscZeskanowanychDlaPozycjiWz(int[] pozycjeWz)
        {
            return _polaczenie.ZwrocTabele("select p.pozmag_id, coalesce(sum(s.ilosc), 0) from dokmag_pozycja p left join skanowanie_wz s using (pozmag_id) " +
                "where p.pozmag_id = any(@p0) group by p.pozmag_id order by p.pozmag_id", pozycjeWz).Rows.Cast<DataRow>()
                .Select(w => new Ogolne.Dto.Dokument.IloscZeskanowanychPozycjiDto { PozId = (int)w[0], Ilosc = (decimal)w[1] }).ToArray();
        }

        public void UsunBrakiMagazynowe(Documents.Commands.UsunBrakiMagazynoweCommand command)
        {
            _polaczenie.WykonajPolecenie("delete from wydanie_brak b using wydanie w where w.wydanie_id = b.wydanie_id and w.dokmag_id = @p0 " +
                "and b.uwzgledniony = 'N'", command.DokmagId);
        }

        /// <summary>
        /// Niezafakturowane, nieanulowane WZ kontrahenta (i, przy nipx, kontrahentów o tym NIP) w filii (0: każdej), o docelowo
        /// zawartym w docelowo_in ("": każde).
        /// </summary>
        public DataTable ZaladujWZDoFakturowania(int kontr_id, string docelowo_in, int filia_id, string nipx)
        {
            return _polaczenie.ZwrocTabele("select d.dokmag_id, d.numer, d.data, d.kontr_id, k.skrot, k.nip, d.filia_id, d.nr_mag, d.docelowo, d.nr_waluty, " + WartoscWz +
                " from dokument_magazynowy d join kontrahent k using (kontr_id) where d.rodzaj = 'WZ' and d.status <> 'A' and d.doksp_id is null " +
                "and (d.kontr_id = @p0 or coalesce(@p3, '') <> '' and k.nip = @p3) and (coalesce(@p1, '') = '' or strpos(@p1, d.docelowo) > 0) " +
                "and @p2 in (0, d.filia_id) order by d.data, d.dokmag_id", kontr_id, docelowo_in, filia_id, nipx);
        }

        /// <summary>
        /// Otwarte WZD kontrahenta w filii, do przeniesienia na RW.
        /// </summary>
        public DataTable ZaladujWZDNaRW(int kontr_id, int filia_id)
        {
            return _polaczenie.ZwrocTabele("select d.dokmag_id, d.numer, d.data, d.nr_mag, d.nr_waluty, " + WartoscWz + " from dokument_magazynowy d " +
                "where d.rodzaj = 'WZD' and d.status = 'N' and d.kontr_id = @p0 and d.filia_id = @p1 order by d.data, d.dokmag_id", kontr_id, filia_id);
        }

        /// <summary>
        /// Przenosi pozycje (pozmag_id) otwartych WZ na otwartą WZ dokmag_id_new albo (0) na nową WZ kontrahenta kontr_id w filii,
        /// z magazynem, walutą i docelowo WZ pierwszej pozycji. Numer WZ docelowej; "" gdy nic nie przeniesiono.
        /// </summary>
        public string WydzielNowaWZ(int[] lista_pozid, int dokmag_id_new, int sposob_podsum, int uzyt_id, int filia_id, int kontr_id)
        {
            return (string)_polaczenie.ZwrocWartosc("with p as (select p.pozmag_id, p.dokmag_id from dokmag_pozycja p join dokument_magazynowy d using (dokmag_id) " +
                "where p.pozmag_id = any(@p0) and d.rodzaj = 'WZ' and d.status = 'N' and d.dokmag_id <> @p1), " + NowyDokmagId + " where @p1 <= 0 and exists (select 1 from p)), " +
                "n as (insert into dokument_magazynowy (dokmag_id, rodzaj, numer, filia_id, nr_mag, kontr_id, uzyt_id, nr_waluty, kurs, docelowo) " +
                "select i.id, 'WZ', nastepny_numer('WZ', @p3), @p3, d.nr_mag, @p4, @p2, d.nr_waluty, d.kurs, d.docelowo from i, dokument_magazynowy d " +
                "where d.dokmag_id = (select min(dokmag_id) from p) returning dokmag_id, numer), t as (select dokmag_id, numer from n union all " +
                "select dokmag_id, numer from dokument_magazynowy where dokmag_id = @p1 and rodzaj = 'WZ' and status = 'N' and exists (select 1 from p)), " +
                "u as (update dokmag_pozycja z set dokmag_id = t.dokmag_id from t where z.pozmag_id in (select pozmag_id from p)) select numer from t",
                lista_pozid, dokmag_id_new, uzyt_id, filia_id, kontr_id) ?? "";
        }

        /// <summary>
        /// Nowa pusta WZ kontrahenta na pozycje przenoszone (WydzielNowaWZ): "dokmag_id|numer"; "" gdy nie ma kontrahenta.
        /// </summary>
        public string UtworzNowaWZPrzeniesienie(int kontr_id, int uzyt_id, decimal kurs, int nr_waluty, int nr_magazynu, int filia_id)
        {
            return (string)_polaczenie.ZwrocWartosc("with " + NowyDokmagId + ") insert into dokument_magazynowy (dokmag_id, rodzaj, numer, kontr_id, uzyt_id, " +
                "kurs, nr_waluty, nr_mag, filia_id) select i.id, 'WZ', nastepny_numer('WZ', @p5), kontr_id, @p1, @p2, @p3, @p4, @p5 from i join kontrahent on kontr_id = @p0 " +
                "returning dokmag_id || '|' || numer", kontr_id, uzyt_id, kurs, nr_waluty, nr_magazynu, filia_id) ?? "";
        }

        /// <summary>
        /// Bieżące ceny artykułów dla kontrahenta (w walucie WZ) na pozycjach niezafakturowanej, nieanulowanej WZ; false gdy jej nie ma.
        /// </summary>
        public bool PrzeliczCenyNaWZ(int dok_id, int kontr_id, int uzyt_id, int sposob_podsumowania)
        {
            object waluta = _polaczenie.ZwrocWartosc("select nr_waluty from dokument_magazynowy where dokmag_id = @p0 and rodzaj = 'WZ' and status <> 'A' " +
                "and doksp_id is null", dok_id);
            return waluta != null && PrzeliczCeny("dokmag_pozycja", "dokmag_id", dok_id, kontr_id, (int)waluta);
        }

        /// <summary>
        /// Ustawia pozycjom dokumentu (tabela pozycji, kolumna dokumentu) ceny artykułów dla kontrahenta w walucie, jak liczy je SVArtykul.Wiersze.
        /// </summary>
        private bool PrzeliczCeny(string pozycje, string dokument, int dokId, int kontrId, int waluta)
        {
            string[][] ceny = new SVArtykul().Wiersze("where a.art_id in (select art_id from " + pozycje + " where " + dokument + " = @p2)", kontrId, 'N', waluta,
                new SVKursyWalut().ZwrocWaluteDomyslna(), 0, true, false, null, null, null, dokId).Select(w => w.Split('|')).ToArray();
            return _polaczenie.WykonajPolecenie("update " + pozycje + " p set cena = c.cena from unnest(@p1, @p2) c (art_id, cena) where p." + dokument + " = @p0 " +
                "and p.art_id = c.art_id", dokId, ceny.Select(w => int.Parse(w[0])).ToArray(),
                ceny.Select(w => decimal.Parse(w[w.Length - 4], System.Globalization.CultureInfo.InvariantCulture)).ToArray()) > 0;
        }

        /// <summary>
        /// Zmienia kontrahenta dokumentu rodzaju rodzaj: magazynowego (nieanulowanego, niezafakturowanego) albo sprzedaży razem z jego
        /// dokumentami magazynowymi; paragonu (PG) tylko przy kontrKasaPG. Przy przelicz_ceny pozycje dostają ceny nowego kontrahenta.
        /// </summary>
        public bool ZmienKontrahentaDokumentu(int dok_id, string rodzaj, bool przelicz_ceny, int kontr_id, int uzyt_id, int sposob_podsumowania, bool kontrKasaPG)
        {
            DataTable zmienione = _polaczenie.ZwrocTabele("with k as (select kontr_id from kontrahent where kontr_id = @p2), s as (update dokument " +
                "set kontr_id = @p2, zmienil = @p3 where dok_id = @p0 and typ = @p1 and (typ <> 'PG' or @p4) and exists (select 1 from k) returning dok_id, nr_waluty), " +
                "m as (update dokument_magazynowy set kontr_id = @p2, zmienil = @p3 where dokmag_id = @p0 and rodzaj = @p1 and status <> 'A' and doksp_id is null " +
                "and exists (select 1 from k) or doksp_id in (select dok_id from s) returning dokmag_id, nr_waluty) " +
                "select 'dokument_pozycja', 'dok_id', dok_id, nr_waluty from s union all select 'dokmag_pozycja', 'dokmag_id', dokmag_id, nr_waluty from m",
                dok_id, rodzaj, kontr_id, uzyt_id, kontrKasaPG);
            foreach (DataRow w in zmienione.Rows)
                if (przelicz_ceny)
                    PrzeliczCeny((string)w[0], (string)w[1], (int)w[2], kontr_id, (int)w[3]);
            return zmienione.Rows.Count > 0;
        }

        /// <summary>
        /// Zmienia dostawcę nieanulowanej PZ, zapisując na niej jego skrót i fiks; false gdy nie ma takiej PZ albo dostawcy.
        /// </summary>
        public bool ZmienKontrahentaDokumentuPZ(int dok_id, int kontr_id, string kontr_skrot, string fiks, int uzyt_id)
        {
            return _polaczenie.WykonajPolecenie("update dokument_magazynowy set kontr_id = @p1, kontr_skrot = @p2, fiks = @p3, zmienil = @p4 where dokmag_id = @p0 " +
                "and rodzaj = 'PZ' and status <> 'A' and exists (select 1 from kontrahent where kontr_id = @p1)", dok_id, kontr_id, kontr_skrot, fiks, uzyt_id) > 0;
        }

        /// <summary>
        /// Przenosi otwarte rezerwacje RZ z listy (dokmag_id) na kontrahenta kontr_id_new w walucie, filii i magazynie, przy przelicz_ceny
        /// z jego cenami; false gdy nic nie przeniesiono.
        /// </summary>
        public bool ZmienKontrahentaNaRZOczek(int[] lista, int kontr_id_new, int nr_waluty, int filia_id, int nr_mag, int uzyt_id, bool przelicz_ceny)
        {
            DataTable rz = _polaczenie.ZwrocTabele("update dokument_magazynowy set kontr_id = @p1, nr_waluty = @p2, filia_id = @p3, nr_mag = @p4, zmienil = @p5 " +
                "where dokmag_id = any(@p0) and rodzaj = 'RZ' and status = 'N' and exists (select 1 from kontrahent where kontr_id = @p1) returning dokmag_id",
                lista, kontr_id_new, nr_waluty, filia_id, nr_mag, uzyt_id);
            foreach (DataRow w in rz.Rows)
                if (przelicz_ceny)
                    PrzeliczCeny("dokmag_pozycja", "dokmag_id", (int)w[0], kontr_id_new, nr_waluty);
            return rz.Rows.Count > 0;
        }

        /// <summary>
        /// Ilość pozycji p zmieniona przez nieanulowane pozycje dokumentów rodzaju rodzaj, które na nią wskazują (pozmag_id_zrodlo).
        /// </summary>
        private static string IloscPowiazana(string rodzaj)
        {
            return "coalesce((select sum(z.ilosc) from dokmag_pozycja z join dokument_magazynowy r on r.dokmag_id = z.dokmag_id " +
                "where z.pozmag_id_zrodlo = p.pozmag_id and r.rodzaj = '" + rodzaj + "' and r.status <> 'A'), 0)";
        }

        /// <summary>
        /// Ilość pozycji p, którą można jeszcze zwrócić: po korektach PZK, bez zwróconej na WZD.
        /// </summary>
        private static readonly string DoZwrotu = "p.ilosc + " + IloscPowiazana("PZK") + " - " + IloscPowiazana("WZD") + " as do_zwrotu";

        /// <summary>
        /// Pozycje artykułu (przy regeneracja także jego artykułu źródłowego) na nieanulowanych PZ dostawcy (przy zwrotMM: na MM)
        /// w magazynie (0: każdym), z ilością jeszcze do zwrotu, najstarsze najpierw.
        /// </summary>
        public DataTable ZwrocDokumentyPZDoZwrotu(int art_id, int kontr_id, int nr_mag, bool regeneracja, bool zwrotMM)
        {
            return _polaczenie.ZwrocTabele("select * from (select d.dokmag_id, d.rodzaj, d.numer, d.data, d.kontr_id, d.nr_mag, p.pozmag_id, p.art_id, p.ilosc, " +
                "p.cena, " + DoZwrotu + " from dokmag_pozycja p join dokument_magazynowy d using (dokmag_id) where d.status <> 'A' and @p2 in (0, d.nr_mag) " +
                "and (p.art_id = @p0 or @p3 and p.art_id = (select artzr_id from regeneracja where reg_id = @p0)) " +
                "and (d.rodzaj = 'PZ' and d.kontr_id = @p1 and not @p4 or d.rodzaj = 'MM' and @p4)) x where do_zwrotu > 0 order by data, pozmag_id",
                art_id, kontr_id, nr_mag, regeneracja, zwrotMM);
        }

        /// <summary>
        /// Pozycja dokumentu z artykułem regenerowanym: dostawca, artykuł, jego artykuł źródłowy i ilość do zwrotu; pusto dla innych.
        /// </summary>
        public DataTable ZwrocDanePozycjiRegenerowanejDoZwrotu(int pozreg_id)
        {
            return _polaczenie.ZwrocTabele("select p.pozmag_id, d.dokmag_id, d.rodzaj, d.numer, d.kontr_id, k.skrot, p.art_id, a.prefiks, a.indeks, r.artzr_id, " +
                "z.prefiks as prefiks_zr, z.indeks as indeks_zr, p.ilosc, p.cena, " + DoZwrotu + " from dokmag_pozycja p join dokument_magazynowy d using (dokmag_id) " +
                "join regeneracja r on r.reg_id = p.art_id join artykul a on a.art_id = p.art_id join artykul z on z.art_id = r.artzr_id " +
                "left join kontrahent k on k.kontr_id = d.kontr_id where p.pozmag_id = @p0", pozreg_id);
        }

        /// <summary>
        /// Pozycje nieanulowanej PZ do korekty z ilością po dotychczasowych korektach PZK.
        /// </summary>
        public DataTable ZaladujPzKDlaKorekty(int dok_id)
        {
            return _polaczenie.ZwrocTabele("select p.pozmag_id, p.art_id, a.prefiks, a.indeks, a.nazwa, p.ilosc, p.cena, p.ilosc + " + IloscPowiazana("PZK") +
                " as ilosc_po_korektach from dokmag_pozycja p join dokument_magazynowy d using (dokmag_id) join artykul a on a.art_id = p.art_id " +
                "where d.dokmag_id = @p0 and d.rodzaj = 'PZ' and d.status <> 'A' order by p.pozmag_id", dok_id);
        }

        #endregion

        #region Otwarcie dokumentu, odczyty, blokady edycji

        private const string NaglowekSp = "select d.*, k.skrot, k.nazwa, k.nip, kor.nr_dokumentu as numer_korygowanej from dokument d " +
            "left join kontrahent k on k.kontr_id = d.kontr_id left join dokument kor on kor.dok_id = d.dok_id_korygowany ";

        internal const string NaglowekMag = "select d.*, k.skrot, k.nazwa, k.nip, s.nr_dokumentu as nr_dok_sp from dokument_magazynowy d " +
            "left join kontrahent k on k.kontr_id = d.kontr_id left join dokument s on s.dok_id = d.doksp_id ";

        /// <summary>
        /// Nagłówek (tabela "Naglowek") dokumentu magazynowego, gdy dokument magazynowy dok_id jest rodzaju rodzaj, inaczej sprzedaży;
        /// numer_korygowanej: numer dokumentu korygowanego przez korektę ("" w pozostałych).
        /// </summary>
        public DataSet ZaladujNaglowekDokumentuSpMag_Id(int dok_id, string rodzaj, out string numer_korygowanej)
        {
            DataTable t = ZaladujNaglowekDokumentu(dok_id, Magazynowy(dok_id, rodzaj));
            t.TableName = "Naglowek";
            numer_korygowanej = t.Rows.Count > 0 && t.Columns.Contains("numer_korygowanej") ? Convert.ToString(t.Rows[0]["numer_korygowanej"]) : "";
            DataSet zestaw = new DataSet("Dokument");
            zestaw.Tables.Add(t);
            return zestaw;
        }

        /// <summary>
        /// Nagłówek z danymi kontrahenta: mag_sp true dokumentu magazynowego (z numerem dokumentu sprzedaży), false sprzedaży.
        /// </summary>
        public DataTable ZaladujNaglowekDokumentu(int dok_id, bool mag_sp)
        {
            return _polaczenie.ZwrocTabele(mag_sp ? NaglowekMag + "where d.dokmag_id = @p0" : NaglowekSp + "where d.dok_id = @p0", dok_id);
        }

        /// <summary>
        /// Nagłówek korekty zbiorczej (FKZ) z numerami jej korekt (korekty, po przecinku); pusta tabela dla innego dokumentu.
        /// </summary>
        public DataTable ZaladujNaglowekDokumentuZbiorcza(int dok_id)
        {
            return _polaczenie.ZwrocTabele(NaglowekSp.Replace(" from", ", (select string_agg(nr_dokumentu, ', ' order by dok_id) from dokument where dok_id_zbiorczy = d.dok_id) as korekty from") +
                "where d.dok_id = @p0 and d.typ = 'FKZ'", dok_id);
        }

        /// <summary>
        /// Nagłówki dokumentów powiązanych: dla magazynowego (mag_sp true) jego dokument sprzedaży, dla dokumentu sprzedaży jego dokumenty magazynowe.
        /// </summary>
        public DataTable ZaladujNaglowekDokumentuPowiazanego(int dok_id, bool mag_sp)
        {
            return _polaczenie.ZwrocTabele(mag_sp ? NaglowekSp + "where d.dok_id = (select doksp_id from dokument_magazynowy where dokmag_id = @p0)"
                : NaglowekMag + "where d.doksp_id = @p0 order by d.dokmag_id", dok_id);
        }

        public DataTable ZaladujNaglowekAutomatycznegoDokumentuWzd(int kontrId)
        {
            return new AutoWzd.AutoWzdRepository().ZaladujNaglowek(kontrId);
        }

        /// <summary>
        /// Pozycje dokumentu (jak w ZaladujNaglowekDokumentuSpMag_Id: magazynowego rodzaju rodzaj albo sprzedaży) z prefiksem, indeksem i nazwą artykułu.
        /// </summary>
        public DataTable ZaladujPozycjeDokumentu(int dok_id, string rodzaj, string dok_sprzedazy)
        {
            bool mag = Magazynowy(dok_id, rodzaj);
            return _polaczenie.ZwrocTabele("select p.*, a.prefiks, a.indeks, a.nazwa from " + (mag ? "dokmag_pozycja" : "dokument_pozycja") +
                " p join artykul a using (art_id) where p." + (mag ? "dokmag_id" : "dok_id") + " = @p0 order by 1", dok_id);
        }

        /// <summary>
        /// Adnotacje dokumentu (sp_mag true: magazynowego) z nazwą adnotacji słownika; adn_id pusty: tekst wolny.
        /// </summary>
        public DataTable ZaladujAdnotacjeDokumentu(int dok_id, bool sp_mag)
        {
            return _polaczenie.ZwrocTabele("select d.*, a.nazwa from dokument_adnotacja d left join adnotacja a using (adn_id) where d.dok_id = @p0 and d.mag = @p1 " +
                "order by d.dokadn_id", dok_id, sp_mag);
        }

        /// <summary>
        /// Zastępuje adnotacje słownikowe dokumentu adnotacjami adnid (z ich tekstem); tekstów wolnych nie rusza. False, gdy nie ma dokumentu.
        /// </summary>
        public bool ZapiszAdnotacjeDokumentu(int dok_id, bool sp_mag, int[] adnid)
        {
            return (bool)_polaczenie.ZwrocWartosc("with d as (select 1 from dokument_magazynowy where @p1 and dokmag_id = @p0 union all " +
                "select 1 from dokument where not @p1 and dok_id = @p0), u as (delete from dokument_adnotacja where dok_id = @p0 and mag = @p1 and adn_id is not null), " +
                "i as (insert into dokument_adnotacja (dok_id, mag, adn_id, tekst) select @p0, @p1, adn_id, tekst from adnotacja where adn_id = any(@p2) " +
                "and exists (select 1 from d)) select exists (select 1 from d)", dok_id, sp_mag, adnid);
        }

        /// <summary>
        /// Dostawa, z której pochodzi towar pozycji WZ: najnowsze zatwierdzone PZ artykułu do tego magazynu z dnia WZ lub wcześniej
        /// (dokmag_id, numer, data RRRR-MM-DD, dostawca, cena, ilosc); null, gdy takiego nie ma.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, object> ZwrocDaneDostawyPozycji(int pozId)
        {
            DataTable t = _polaczenie.ZwrocTabele("select p.dokmag_id, coalesce(p.numer, '') as numer, to_char(p.data, 'YYYY-MM-DD') as data, coalesce(k.skrot, '') as dostawca, " +
                "x.cena, x.ilosc from dokmag_pozycja w join dokument_magazynowy d using (dokmag_id) join dokument_magazynowy p on p.rodzaj = 'PZ' and p.status = 'Z' " +
                "and p.nr_mag = d.nr_mag and p.data <= d.data join dokmag_pozycja x on x.dokmag_id = p.dokmag_id and x.art_id = w.art_id " +
                "left join kontrahent k on k.kontr_id = p.kontr_id where w.pozmag_id = @p0 order by p.data desc, p.dokmag_id desc limit 1", pozId);
            return t.Rows.Count == 0 ? null : t.Columns.Cast<DataColumn>().ToDictionary(c => c.ColumnName, c => t.Rows[0][c]);
        }

        /// <summary>
        /// Id korekty zbiorczej (FKZ) o numerze; 0 gdy jej nie ma.
        /// </summary>
        public int PobierzIdDokumentuFKZ(string numerDokumentu)
        {
            return Convert.ToInt32(_polaczenie.ZwrocWartosc("select dok_id from dokument where typ = 'FKZ' and nr_dokumentu = @p0", numerDokumentu));
        }

        /// <summary>
        /// { numer dokumentu sprzedaży, external_id jego dokumentu magazynowego }; pusta, gdy żaden jego dokument magazynowy nie ma identyfikatora zewnętrznego.
        /// </summary>
        public string[] ZwrocNumerDokumentuSpJezeliJestExternalId(int doksp_id)
        {
            return PolaWiersza("select s.nr_dokumentu, m.external_id from dokument s join dokument_magazynowy m on m.doksp_id = s.dok_id " +
                "where s.dok_id = @p0 and m.external_id <> '' order by m.dokmag_id limit 1", doksp_id);
        }

        public decimal OdczytajSkontoZDokumentu(int doksp_id)
        {
            return Convert.ToDecimal(_polaczenie.ZwrocWartosc("select skonto from dokument where dok_id = @p0", doksp_id));
        }

        /// <summary>
        /// { numer, external_id } dokumentu magazynowego; pusta, gdy go nie ma.
        /// </summary>
        public string[] OdczytajNrDokIExternalIdZDokumentu(int dokmag_id)
        {
            return PolaWiersza("select numer, external_id from dokument_magazynowy where dokmag_id = @p0", dokmag_id);
        }

        public string OdczytajDocelowoZDokumentuWZ(int dokmag_id)
        {
            return _polaczenie.ZwrocWartosc("select docelowo from dokument_magazynowy where dokmag_id = @p0", dokmag_id) as string;
        }

        /// <summary>
        /// Magazyn dokumentu magazynowego; -1 gdy go nie ma.
        /// </summary>
        public int OdczytajNrMagazynuZDokumentu(int dokmag_id)
        {
            return Convert.ToInt32(_polaczenie.ZwrocWartosc("select coalesce(max(nr_mag), -1) from dokument_magazynowy where dokmag_id = @p0", dokmag_id));
        }

        /// <summary>
        /// Data transakcji dokumentu sprzedaży (bez niej data wystawienia); DateTime.MinValue, gdy go nie ma.
        /// </summary>
        public DateTime ZaladujDateTransakcjiDokumentuSp(int dok_id)
        {
            return _polaczenie.ZwrocWartosc("select coalesce(data_transakcji, data) from dokument where dok_id = @p0", dok_id) as DateTime? ?? DateTime.MinValue;
        }

        /// <summary>
        /// { dok_id, sposob_plat_id (0: brak) } dokumentu sprzedaży o numerze (najnowszego); pusta, gdy go nie ma.
        /// </summary>
        public int[] PobierzIdDokumentuSprzedazyOrazNrSposobuPlatnosciPoNazwie(string nazwa_dokumentu)
        {
            DataTable t = _polaczenie.ZwrocTabele("select dok_id, coalesce(sposob_plat_id, 0) from dokument where nr_dokumentu = @p0 order by dok_id desc limit 1", nazwa_dokumentu);
            return t.Rows.Count == 0 ? new int[0] : t.Rows[0].ItemArray.Select(Convert.ToInt32).ToArray();
        }

        /// <summary>
        /// Dokumenty magazynowe utworzone z PZ (dokmag_id_zrodlowy): "dokmag_id|rodzaj|numer|data".
        /// </summary>
        public string[] ZwrocDokumentyDoceloweDlaPZ(int dokmag_id)
        {
            return _polaczenie.ZwrocTabele("select concat_ws('|', dokmag_id, rodzaj, coalesce(numer, ''), data) from dokument_magazynowy where dokmag_id_zrodlowy = @p0 " +
                "order by dokmag_id", dokmag_id).Rows.Cast<DataRow>().Select(w => (string)w[0]).ToArray();
        }

        /// <summary>
        /// Dokument, z którego utworzono ZD (dokmag_id_zrodlowy): { dokmag_id, rodzaj, numer, data RRRR-MM-DD, kontr_id, skrot }; pusta, gdy go nie ma.
        /// </summary>
        public string[] ZwrocDaneZrodloweDokumentuZD(int zd_id)
        {
            return PolaWiersza("select z.dokmag_id, z.rodzaj, z.numer, to_char(z.data, 'YYYY-MM-DD'), z.kontr_id, k.skrot from dokument_magazynowy d " +
                "join dokument_magazynowy z on z.dokmag_id = d.dokmag_id_zrodlowy left join kontrahent k on k.kontr_id = z.kontr_id where d.dokmag_id = @p0", zd_id);
        }

        /// <summary>
        /// Czy dokument magazynowy jest przypisany do dokumentu sprzedaży.
        /// </summary>
        public bool SprawdzPrzypisanieDoDokSp(int dokmag_id)
        {
            return (bool)_polaczenie.ZwrocWartosc("select exists (select 1 from dokument_magazynowy where dokmag_id = @p0 and doksp_id is not null)", dokmag_id);
        }

        /// <summary>
        /// Czy dokument magazynowy (dokMag) jest jedynym na swojej fakturze, a faktura (dokId sprzedaży) ma najwyżej jeden dokument magazynowy.
        /// </summary>
        public bool CheckIfOnlyOnInvoice(int dokId, bool dokMag)
        {
            return (bool)_polaczenie.ZwrocWartosc("select count(*) < 2 from dokument_magazynowy where doksp_id = case when @p1 then " +
                "(select doksp_id from dokument_magazynowy where dokmag_id = @p0) else @p0 end", dokId, dokMag);
        }

        /// <summary>
        /// Faktura sprzedaży, na której sprzedano towar pozycji dokumentu magazynowego pozzr_id (przez dokument magazynowy).
        /// </summary>
        public DataTable ZwrocFaktureSprzedazy(int pozzr_id)
        {
            return _polaczenie.ZwrocTabele("select s.dok_id, s.typ, s.nr_dokumentu, s.data, s.kontr_id, k.skrot, p.art_id, p.ilosc from dokmag_pozycja p " +
                "join dokument_magazynowy m using (dokmag_id) join dokument s on s.dok_id = m.doksp_id left join kontrahent k on k.kontr_id = s.kontr_id where p.pozmag_id = @p0", pozzr_id);
        }

        /// <summary>
        /// Blokuje dokument (dok_id, rodzaj) dla użytkownika; "" gdy się udało (także gdy już ją miał), inaczej login trzymającego blokadę.
        /// </summary>
        public string ZablokujDokumentDoEdycji(int dok_id, string rodzaj, int uzyt_id)
        {
            return Convert.ToString(_polaczenie.ZwrocWartosc("with i as (insert into blokada_dokumentu (dok_id, rodzaj, uzyt_id) values (@p0, upper(@p1), @p2) " +
                "on conflict do nothing) select coalesce(u.login, b.uzyt_id::text) from blokada_dokumentu b left join uzytkownik u using (uzyt_id) " +
                "where b.dok_id = @p0 and b.rodzaj = upper(@p1) and b.uzyt_id <> @p2", dok_id, rodzaj, uzyt_id));
        }

        /// <summary>
        /// Zdejmuje blokadę dokumentu; z zaloguj zapisuje ją w blokada_dokumentu_hist ze zwalniającym uzyt_id.
        /// </summary>
        public void ZwolnijDokumentDoEdycji(int dok_id, string rodzaj, bool zaloguj, int uzyt_id)
        {
            _polaczenie.WykonajPolecenie("with b as (delete from blokada_dokumentu where dok_id = @p0 and rodzaj = upper(@p1) returning *) " +
                "insert into blokada_dokumentu_hist (dok_id, rodzaj, uzyt_id, data, zwolnil) select dok_id, rodzaj, uzyt_id, data, @p3 from b where @p2",
                dok_id, rodzaj, zaloguj, uzyt_id);
        }

        /// <summary>
        /// Blokady dokumentów z loginem trzymającego i numerem dokumentu (magazynowego tego rodzaju, inaczej sprzedaży).
        /// </summary>
        public DataTable ZaladujZablokowaneDokumenty()
        {
            return _polaczenie.ZwrocTabele("select b.*, u.login, coalesce(m.numer, s.nr_dokumentu) as numer from blokada_dokumentu b left join uzytkownik u using (uzyt_id) " +
                "left join dokument_magazynowy m on m.dokmag_id = b.dok_id and m.rodzaj ilike b.rodzaj left join dokument s on s.dok_id = b.dok_id and m.dokmag_id is null " +
                "order by b.data");
        }

        /// <summary>
        /// Czy dokument magazynowy dok_id jest rodzaju rodzaj (inaczej to dokument sprzedaży).
        /// </summary>
        private bool Magazynowy(int dok_id, string rodzaj)
        {
            return (bool)_polaczenie.ZwrocWartosc("select exists (select 1 from dokument_magazynowy where dokmag_id = @p0 and rodzaj ilike @p1)", dok_id, rodzaj);
        }

        private string[] PolaWiersza(string sql, int id)
        {
            DataTable t = _polaczenie.ZwrocTabele(sql, id);
            return t.Rows.Count == 0 ? new string[0] : t.Rows[0].ItemArray.Select(Convert.ToString).ToArray();
        }

        #endregion

        /// <summary>
        /// Pozycje WZ o numerze numerDok albo wydanych do faktury o tym numerze: nazwa, ilosc, cena, numer faktury, jej doksp_id i wartość ogółem.
        /// </summary>
        public DataTable ZaladujPozycjeDokumentuWzNumer(string numerDok)
        {
            return _polaczenie.ZwrocTabele("select a.nazwa, p.ilosc, p.cena, d.nr_dokumentu as nr_faktury, m.doksp_id, sum(p.ilosc * p.cena) over ()::numeric(12, 2) as wartosc_ogolem " +
                "from dokument_magazynowy m join dokmag_pozycja p using (dokmag_id) join artykul a using (art_id) left join dokument d on d.dok_id = m.doksp_id " +
                "where m.rodzaj = 'WZ' and @p0 in (m.numer, d.nr_dokumentu) order by p.pozmag_id", numerDok);
        }

        #region Raporty dokumentów i zakupów
        /// <summary>Dokumenty sprzedaży (wystawione) i magazynowe rodzaju rodzaj_dok (puste: każdego): id|rodzaj|numer|data|skrot|wartosc; rodzaj_filtra 1: skrót
        /// kontrahenta zaczyna się od filtr, 2: numer zawiera filtr, inny: bez filtru. baza (archiwum): ta sama baza.</summary>
        public string[] RaportDokumenty(string filtr, int rodzaj_filtra, DateTime data_od, DateTime data_do, string rodzaj_dok, int baza)
        {
            return _polaczenie.ZwrocWiersze("select x.id, x.rodzaj, x.numer, x.data::text, k.skrot, x.wartosc::text from (select dok_id as id, typ as rodzaj, nr_dokumentu as numer, data, kontr_id, " +
                "(select round(sum(ilosc * cena), 2) from dokument_pozycja where dok_id = d.dok_id) as wartosc from dokument d where w_przygotowaniu = 'N' union all select dokmag_id, rodzaj, " +
                "numer, data, kontr_id, (select round(sum(ilosc * cena), 2) from dokmag_pozycja where dokmag_id = m.dokmag_id) from dokument_magazynowy m) x left join kontrahent k using (kontr_id) " +
                "where x.data between @p0::date and @p1::date and coalesce(@p4, '') in ('', x.rodzaj) and case @p3 when 1 then k.skrot ilike @p2 || '%' when 2 then x.numer ilike '%' || @p2 || '%' " +
                "else true end order by x.data, x.numer", data_od, data_do, filtr, rodzaj_filtra, rodzaj_dok);
        }

        /// <summary>Zakupy (PZ) i zwroty do dostawcy (WZD bez braków) kontrahenta (0: wszystkich), przy regeneracje tylko regeneracji: "zakupy|zwroty" netto.</summary>
        public string RaportZakupyZwroty(int kontr_id, DateTime data_od, DateTime data_do, bool regeneracje)
        {
            return (string)_polaczenie.ZwrocWartosc("select concat(round(coalesce(sum(p.ilosc * p.cena) filter (where m.rodzaj = 'PZ'), 0), 2), '|', round(coalesce(sum(p.ilosc * p.cena) " +
                "filter (where m.rodzaj = 'WZD'), 0), 2)) from dokument_magazynowy m join dokmag_pozycja p using (dokmag_id) join artykul a using (art_id) where m.rodzaj in ('PZ', 'WZD') " +
                "and m.braki = 'N' and @p0 in (0, m.kontr_id) and m.data between @p1::date and @p2::date and (not @p3 or a.regeneracja = 'T')", kontr_id, data_od, data_do, regeneracje);
        }
        #endregion

        #region WSMotoKlient: numery i pozycje faktur, faktury dla kontrahenta jako dostawcy (PIN)
        /// <summary>Numery wystawionych faktur (FA) kontrahenta z dnia; słownik dostaje numer → dok_id.</summary>
        public System.Collections.Generic.List<string> ZwrocNumeryFaktur(DateTime data, decimal kontr_id, System.Collections.Generic.Dictionary<string, decimal> slownik)
        {
            foreach (DataRow w in _polaczenie.ZwrocTabele("select nr_dokumentu, dok_id from dokument where kontr_id = @p0 and data = @p1::date and typ = 'FA' " +
                "and w_przygotowaniu = 'N' order by nr_dokumentu", kontr_id, data).Rows)
                slownik[(string)w[0]] = (int)w[1];
            return slownik.Keys.ToList();
        }

        /// <summary>Pozycje faktury kontrahenta o dok_id (0: o numerze) jako prefiks.indeks|[nazwa|]ilosc|cena|vat.</summary>
        public System.Collections.Generic.List<string> ZwrocPozycjeFaktury(string numer, decimal dok_id, bool nazwy, DataRow kontrahent)
        {
            return _polaczenie.ZwrocWiersze("select a.prefiks || '.' || a.indeks, " + (nazwy ? "coalesce(p.nazwa, a.nazwa), " : "") + "p.ilosc, p.cena, s.procent from dokument_pozycja p " +
                "join dokument d on d.dok_id = p.dok_id join artykul a on a.art_id = p.art_id join stawka_vat s on s.nr_stawki = p.nr_stawki " +
                "where d.kontr_id = @p2 and case when @p1 = 0 then d.nr_dokumentu = @p0 else d.dok_id = @p1 end order by p.poz_id", numer, dok_id, kontrahent["kontr_id"]).ToList();
        }

        /// <summary>Faktury kontrahenta (z prawem pobierania faktur) bez potwierdzonego odbioru, nagłówki jak SVSerwis.</summary>
        public DataTable ZwrocNoweFaktury(DataRow kontrahent, string ip)
        {
            return _polaczenie.ZwrocTabele(SVSerwis.Dok + "d.kontr_id = @p0 and d.typ = 'FA' and d.odbior_status is null and exists (select 1 from kontrahent " +
                "where kontr_id = @p0 and pobieranie_faktur = 'T')" + SVSerwis.Grupa + " order by d.dok_id", kontrahent["kontr_id"]);
        }

        /// <summary>Nagłówek faktury o numerze dla kontrahenta o FIKS-ie, numerze Motonet i PIN-ie z prawem pobierania faktur.</summary>
        public DataTable ZwrocDaneFakturyDostawcy(string numer, string motonet, string fiks, string pin)
        {
            return _polaczenie.ZwrocTabele(SVSerwis.Dok + "d.nr_dokumentu = @p0 and exists (select 1 from kontrahent where kontr_id = d.kontr_id and nr_motonet = @p1 " +
                "and fiks = @p2 and pin = @p3 and pobieranie_faktur = 'T')" + SVSerwis.Grupa, numer, motonet, fiks, pin);
        }

        /// <summary>Pozycje faktury kontrahenta, kolumny jak SerwisPozycja.</summary>
        public DataTable ZwrocPozycjeFakturyDostawcy(DataRow kontrahent, int dok_id)
        {
            return _polaczenie.ZwrocTabele(SVSerwis.PozDok + " order by p.poz_id", dok_id, kontrahent["kontr_id"]);
        }

        /// <summary>Odbiór dokumentu kontrahenta o numerze: status ('W' odebrany), adres IP i czas.</summary>
        public void PotwierdzenieOdbioruDokumentu(DataRow kontrahent, string numer, string ip, string status)
        {
            _polaczenie.WykonajPolecenie("update dokument set odbior_status = left(@p3, 1), odbior_ip = @p2, odbior_data = now() where kontr_id = @p0 and nr_dokumentu = @p1",
                kontrahent["kontr_id"], numer, ip, status);
        }
        #endregion
    }
}
