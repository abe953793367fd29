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
                "select i.id, 'WZ', 'WZ/' || i.id, @p3, d.nr_mag, @p4, @p2, d.nr_waluty, d.kurs, d.docelowo from i, dokument_magazynowy d " +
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
                "kurs, nr_waluty, nr_mag, filia_id) select i.id, 'WZ', 'WZ/' || i.id, kontr_id, @p1, @p2, @p3, @p4, @p5 from i join kontrahent on kontr_id = @p0 " +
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
        /// Ilość pozycji p, którą można jeszcze zwrócić: po korektach PZK, bez zwróconej na ZD.
        /// </summary>
        private static readonly string DoZwrotu = "p.ilosc + " + IloscPowiazana("PZK") + " - " + IloscPowiazana("ZD") + " as do_zwrotu";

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
    }
}
