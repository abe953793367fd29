using System.Data;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Models.Documents;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Dokumenty: słownik adnotacji. Statusy zapisu: 'T' zapisano, 'N' nie zapisano (nazwa zajęta albo brak adnotacji).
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
        /// Faktura (numer "FA/id") z pozycjami paragonu doksp_id_par i zlecenie jej wydruku (z kopią dwa egzemplarze);
        /// zwraca numer faktury, "" gdy to nie paragon albo ma już fakturę.
        /// </summary>
        public string UtworzFaktureDlaParagonu(int doksp_id_par, int uzyt_id, string stacja, bool kopia)
        {
            return _polaczenie.ZwrocWartosc("with r as (select * from dokument where dok_id = @p0 and typ = 'PG' and not exists " +
                "(select 1 from dokument where dok_id_zrodlowy = @p0)), n as (select nextval(pg_get_serial_sequence('dokument', 'dok_id'))::int as id from r), " +
                "f as (insert into dokument (dok_id, kontr_id, nr_dokumentu, typ, nr_waluty, filia_id, nr_mag, uzyt_id, dok_id_zrodlowy) " +
                "select n.id, kontr_id, 'FA/' || n.id, 'FA', nr_waluty, filia_id, nr_mag, @p1, dok_id from r, n returning dok_id, nr_dokumentu, filia_id), " +
                "p as (insert into dokument_pozycja (dok_id, art_id, ilosc, cena, nr_stawki) select f.dok_id, art_id, ilosc, cena, nr_stawki from f, dokument_pozycja p where p.dok_id = @p0), " +
                "k as (insert into kolejka_wydruku (dok_id, rodzaj, stacja, filia_id, kopie, uzyt_id) select dok_id, 'FA', @p2, filia_id, case when @p3 then 2 else 1 end, @p1 from f) " +
                "select nr_dokumentu from f", doksp_id_par, uzyt_id, stacja, kopia) as string ?? "";
        }

        /// <summary>
        /// Zamiana faktury na paragon lub odwrotnie: dokument doksp_id_new dostaje rodzaj rodzaj_new ("FA"/"PG", numer "rodzaj/id"),
        /// pozycje i dokumenty magazynowe dokumentu doksp_id_old, który znika. False, gdy stary nie jest drugiego z tych rodzajów.
        /// </summary>
        public bool ZmienDokumentFakturaParagon(int doksp_id_old, int doksp_id_new, string rodzaj_new, int sposob_podsumowania, int uzyt_id)
        {
            return (long)_polaczenie.ZwrocWartosc("with o as (select dok_id from dokument where dok_id = @p0 and dok_id <> @p1 and typ in ('FA', 'PG') and typ <> @p2 and @p2 in ('FA', 'PG')), " +
                "n as (update dokument set typ = @p2, nr_dokumentu = @p2 || '/' || dok_id where dok_id = @p1 and exists (select 1 from o) returning dok_id), " +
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
        /// "FKZ/id" z formą płatności i kwotą kasy. Podaje wartość korekt w PLN (po kursie waluty nr_waluty) oraz zwrócone artykuły
        /// z lokalizacją zwrotów magazynu korekty. False, gdy któraś z listy nie jest przygotowaną korektą kontrahenta.
        /// </summary>
        public bool GenerujZbiorczaRynek(int kontr_id, int sposob_podsumowania, int uzyt_id, int filia_id, int nr_waluty, int[] lista_kor, int nrSposobuPlatnosci,
            decimal wartoscKasy, bool korektyZbiorcze, out MotoCls.LokalizacjaZwroty[] listaLokalizacjaZwroty, out decimal wartoscPln, out int dokspIdFkz, out string numerFkz)
        {
            DataRow w = _polaczenie.ZwrocTabele("with n as (select nextval(pg_get_serial_sequence('dokument', 'dok_id'))::int as id), " +
                "k as (update dokument set w_przygotowaniu = 'N', nr_dokumentu = 'FK/' || dok_id, dok_id_zbiorczy = case when @p6 then n.id end from n " +
                "where dok_id = any(@p0) and kontr_id = @p1 and dok_id_korygowany is not null and w_przygotowaniu = 'T' and (select count(*) from dokument where dok_id = any(@p0) " +
                "and kontr_id = @p1 and dok_id_korygowany is not null and w_przygotowaniu = 'T') = (select count(distinct x) from unnest(@p0) x) returning dok_id), " +
                "f as (insert into dokument (dok_id, kontr_id, nr_dokumentu, typ, nr_waluty, filia_id, uzyt_id, sposob_plat_id, wartosc_kasy) " +
                "select id, @p1, 'FKZ/' || id, 'FKZ', @p4, @p3, @p2, @p5, @p7 from n where @p6 and exists (select 1 from k) returning dok_id, nr_dokumentu) " +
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
    }
}
