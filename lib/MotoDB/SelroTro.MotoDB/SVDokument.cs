using System;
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
    }
}
