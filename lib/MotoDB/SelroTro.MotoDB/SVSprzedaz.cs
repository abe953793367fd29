using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    public class SVSprzedaz
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>
        /// Blokuje kontrahenta do edycji dla użytkownika; "" gdy się udało (także gdy już ją miał),
        /// inaczej opis użytkownika, który go edytuje.
        /// </summary>
        public string ZablokujKontrahentaDoEdycji(int kontr_id, int uzyt_id)
        {
            _polaczenie.WykonajPolecenie("insert into blokada_kontrahenta (kontr_id, uzyt_id) values (@p0, @p1) on conflict (kontr_id) do nothing", kontr_id, uzyt_id);
            return Blokujacy(kontr_id, uzyt_id);
        }

        public void ZwolnijKontrahentaDoEdycji(int kontr_id)
        {
            _polaczenie.WykonajPolecenie("delete from blokada_kontrahenta where kontr_id = @p0", kontr_id);
        }

        /// <summary>
        /// "" gdy kontrahenta nikt nie edytuje, inaczej opis użytkownika, który go edytuje.
        /// </summary>
        public string SprawdzBlokadeKontrahentaDoEdycji(int kontr_id)
        {
            return Blokujacy(kontr_id, -1);
        }

        private string Blokujacy(int kontr_id, int pomijany_uzyt_id)
        {
            return System.Convert.ToString(_polaczenie.ZwrocWartosc(
                "select coalesce(u.login || ' (' || trim(coalesce(u.imie, '') || ' ' || coalesce(u.nazwisko, '')) || ')', b.uzyt_id::text) " +
                "from blokada_kontrahenta b left join uzytkownik u on u.uzyt_id = b.uzyt_id where b.kontr_id = @p0 and b.uzyt_id <> @p1",
                kontr_id, pomijany_uzyt_id));
        }

        #region Proformy, noty, raporty, remanent i wydruki zbiorcze

        /// <summary>
        /// Nagłówek nowej proformy (numer z rejestru 'PF'): @p0 filia, @p1 kontrahent, @p2 waluta, @p3 kurs, @p4 tabela kursów, @p5 użytkownik,
        /// @p6 uwagi; filia f i warunek utworzenia daje źródło dopisane po "from".
        /// </summary>
        private const string NowaProforma = "insert into dokument (kontr_id, nr_dokumentu, typ, nr_waluty, kurs, id_tabeli, filia_id, uzyt_id, uwagi) " +
            "select @p1, nastepny_numer('PF', f), 'PF', @p2, @p3, @p4, f, @p5, @p6 from ";

        /// <summary>
        /// Proforma (jeszcze istniejąca @p7 albo nowa, gdy @p7 &lt;= 0) w CTE d; nowa w filii f ze źródła.
        /// </summary>
        private const string ProformaDocelowa = "n as (" + NowaProforma + "{0} returning dok_id), " +
            "d as (select dok_id from n union all select dok_id from dokument where dok_id = @p7 and typ = 'PF'), ";

        public int UtworzNowaProforme(int filia_id, int kontr_id, int uzyt_id, decimal kurs, int nr_waluty, int id_tabeli_kursu)
        {
            return (int)_polaczenie.ZwrocWartosc(NowaProforma + "(select @p0::int as f) z returning dok_id", filia_id, kontr_id, nr_waluty, kurs, id_tabeli_kursu, uzyt_id, null);
        }

        /// <summary>
        /// Pozycja proformy (cena po rabacie, rabat w %, zmieniona_nazwa drukowana zamiast nazwy artykułu); przy proforma dokument musi
        /// być proformą. Zwraca poz_id, -1 gdy nie ma dokumentu.
        /// </summary>
        public int NowaPozycjaProformyPlus(int doksp_id, int art_id, int kontr_id, int uzyt_id, decimal ilosc, decimal cena, decimal rabat, int nr_stawki_vat, int nr_waluty,
            int nr_magazynu, string zmieniona_nazwa, int sposob_podsumowania, char sztywna_cena, bool proforma, char docelowo)
        {
            return (int?)_polaczenie.ZwrocWartosc("insert into dokument_pozycja (dok_id, art_id, ilosc, cena, rabat, nr_stawki, nazwa, sztywna_cena) " +
                "select dok_id, @p1, @p2, @p3, @p4, @p5, nullif(@p6, ''), @p7 from dokument where dok_id = @p0 and (typ = 'PF' or not @p8) returning poz_id",
                doksp_id, art_id, ilosc, cena, rabat, nr_stawki_vat, zmieniona_nazwa, sztywna_cena == 'T' ? "T" : "N", proforma) ?? -1;
        }

        /// <summary>
        /// Usuwa pozycje proformy; wiersze poz_lista zaczynają się od poz_id ("poz_id[|…]"). False, gdy żadna nie była jej pozycją.
        /// </summary>
        public bool SkasujPozycjeProformyPlus(string[] poz_lista, int doksp_id, int sposob_podsumowania, int uzyt_id)
        {
            return _polaczenie.WykonajPolecenie("delete from dokument_pozycja p using dokument d where d.dok_id = p.dok_id and d.dok_id = @p0 and d.typ = 'PF' " +
                "and p.poz_id::text in (select split_part(x, '|', 1) from unnest(@p1::text[]) x)", doksp_id, poz_lista ?? new string[0]) > 0;
        }

        /// <summary>
        /// Proforma dla kontrahenta z pozycjami faktury lub paragonu doksp_id_przyg (także przygotowanego), uwagi: numer_fa.
        /// False, gdy to nie faktura ani paragon.
        /// </summary>
        public bool UtworzProformeZFakturyLubParagonu(int doksp_id_przyg, int kontr_id, int nr_waluty, decimal kurs, int id_tabeli_kursu, string numer_fa, int uzyt_id,
            int sposob_podsumowania, int filia_id)
        {
            return (long)_polaczenie.ZwrocWartosc("with n as (" + NowaProforma + "(select @p0::int as f from dokument where dok_id = @p7 and typ in ('FA', 'PG')) z returning dok_id), " +
                "p as (insert into dokument_pozycja (dok_id, art_id, ilosc, cena, nr_stawki, rabat, nazwa, sztywna_cena) " +
                "select n.dok_id, p.art_id, p.ilosc, p.cena, p.nr_stawki, p.rabat, p.nazwa, p.sztywna_cena from n, dokument_pozycja p where p.dok_id = @p7) select count(*) from n",
                filia_id, kontr_id, nr_waluty, kurs, id_tabeli_kursu, uzyt_id, numer_fa, doksp_id_przyg) > 0;
        }

        /// <summary>
        /// Jedna proforma z pozycjami rezerwacji RZ z listy (stawka VAT artykułu), uwagi: numer_rz. False, gdy któraś z listy nie jest RZ.
        /// </summary>
        public bool UtworzProformeZRezerwacji(int[] lista_rez_id, int kontr_id, int nr_waluty, decimal kurs, int id_tabeli_kursu, string numer_rz, int uzyt_id,
            int sposob_podsumowania, int filia_id)
        {
            return (long)_polaczenie.ZwrocWartosc("with n as (" + NowaProforma + "(select @p0::int as f from dokument_magazynowy where dokmag_id = any(@p7) and rodzaj = 'RZ' " +
                "having count(*) = cardinality(@p7) and count(*) > 0) z returning dok_id), p as (insert into dokument_pozycja (dok_id, art_id, ilosc, cena, nr_stawki) " +
                "select n.dok_id, p.art_id, p.ilosc, p.cena, a.nr_stawki from n, dokmag_pozycja p join artykul a on a.art_id = p.art_id where p.dokmag_id = any(@p7)) " +
                "select count(*) from n", filia_id, kontr_id, nr_waluty, kurs, id_tabeli_kursu, uzyt_id, numer_rz, lista_rez_id ?? new int[0]) > 0;
        }

        /// <summary>
        /// Dopisuje do proformy doksp_id_prof pozycje dokumentu magazynowego dokmag_id (stawka VAT artykułu); gdy doksp_id_prof &lt;= 0,
        /// tworzy proformę w filii dokumentu i podaje jej id. False, gdy nic nie dopisano.
        /// </summary>
        public bool ImportujPozycjeProformy(ref int doksp_id_prof, int dokmag_id, int uzyt_id, int sposob_podsumowania, int kontr_id, decimal kurs, int id_tabeli, int nr_waluty)
        {
            int[] wynik = (int[])_polaczenie.ZwrocWartosc("with " + string.Format(ProformaDocelowa, "(select filia_id as f from dokument_magazynowy where dokmag_id = @p8 and @p7 <= 0) z") +
                "p as (insert into dokument_pozycja (dok_id, art_id, ilosc, cena, nr_stawki) select d.dok_id, p.art_id, p.ilosc, p.cena, a.nr_stawki " +
                "from d, dokmag_pozycja p join artykul a on a.art_id = p.art_id where p.dokmag_id = @p8 returning 1) select array[dok_id, (select count(*) from p)::int] from d",
                null, kontr_id, nr_waluty, kurs, id_tabeli, uzyt_id, null, doksp_id_prof, dokmag_id);
            doksp_id_prof = wynik?[0] ?? doksp_id_prof;
            return wynik != null && wynik[1] > 0;
        }

        /// <summary>
        /// Import pozycji proformy z wierszy "prefiks.indeks|ilosc[|cena]" (bez ceny: cena artykułu dla kontrahenta w walucie proformy,
        /// jak w SVArtykul.Wiersze); gdy doksp_id_prof &lt;= 0 tworzy proformę. Zwraca wiersze niezaimportowane (nieznany artykuł, zła ilość lub cena).
        /// </summary>
        public string[] ImportujPozycjeProformyZPliku(ref int doksp_id_prof, int uzyt_id, int sposob_podsumowania, int kontr_id, decimal kurs, int id_tabeli, int nr_waluty,
            string rodzaj_kraj, string[] lista, int filia_id)
        {
            lista = lista ?? new string[0];
            var ceny = new System.Collections.Generic.Dictionary<string, string[]>();
            foreach (string w in new SVArtykul().Wiersze("where a.prefiks || '.' || a.indeks = any(@p2)", kontr_id, 'N', nr_waluty, new SVKursyWalut().ZwrocWaluteDomyslna(), 0,
                true, false, null, null, null, new object[] { System.Array.ConvertAll(lista, l => l.Split('|')[0]) }))
            {
                string[] pola = w.Split('|');
                ceny[pola[1] + "." + pola[2]] = pola;
            }
            var art = new System.Collections.Generic.List<int>();
            var ilosc = new System.Collections.Generic.List<decimal>();
            var cena = new System.Collections.Generic.List<decimal>();
            var zle = new System.Collections.Generic.List<string>();
            foreach (string l in lista)
            {
                string[] p = (l + "||").Split('|'), w;
                decimal i, c;
                if (ceny.TryGetValue(p[0], out w) && Liczba(p[1], out i) && i > 0 && Liczba(p[2] == "" ? w[6] : p[2], out c))
                {
                    art.Add(int.Parse(w[0]));
                    ilosc.Add(i);
                    cena.Add(c);
                }
                else
                    zle.Add(l);
            }
            object id = _polaczenie.ZwrocWartosc("with " + string.Format(ProformaDocelowa, "(select @p0::int as f where @p7 <= 0 and cardinality(@p8) > 0) z") +
                "p as (insert into dokument_pozycja (dok_id, art_id, ilosc, cena, nr_stawki) select d.dok_id, x.a, x.i, x.c, a.nr_stawki " +
                "from d, unnest(@p8, @p9, @p10) x (a, i, c) join artykul a on a.art_id = x.a) select dok_id from d",
                filia_id, kontr_id, nr_waluty, kurs, id_tabeli, uzyt_id, null, doksp_id_prof, art.ToArray(), ilosc.ToArray(), cena.ToArray());
            if (id == null)
                return lista;
            doksp_id_prof = (int)id;
            return zle.ToArray();
        }

        private static bool Liczba(string tekst, out decimal liczba)
        {
            return decimal.TryParse(tekst.Replace(',', '.'), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out liczba);
        }

        /// <summary>
        /// Noty kaucyjne filii (0: wszystkich) o rodzaju zawartym w rodzaj_in (np. "NKO,NKU"; "": każdym) z kontrahentem i wartością.
        /// </summary>
        public System.Data.DataTable ZaladujNotyKaucyjne(string rodzaj_in, int filia_id)
        {
            return _polaczenie.ZwrocTabele("select n.*, k.skrot, coalesce((select round(sum(ilosc * cena), 2) from nota_pozycja p where p.nota_id = n.nota_id), 0) as wartosc " +
                "from nota n left join kontrahent k on k.kontr_id = n.kontr_id where (coalesce(@p0, '') = '' or strpos(@p0, n.rodzaj) > 0) and @p1 in (0, n.filia_id) " +
                "order by n.data, n.nota_id", rodzaj_in, filia_id);
        }

        /// <summary>
        /// Pozycje noty nota_id: NKO przy nko_nku, inaczej noty uznaniowej; uznana 'T': pozycja NKO jest już na nocie uznaniowej.
        /// </summary>
        public System.Data.DataTable ZaladujPozycjeNotyKaucyjnej(bool nko_nku, int nota_id)
        {
            return _polaczenie.ZwrocTabele("select p.*, a.prefiks, a.indeks, a.nazwa, round(p.ilosc * p.cena, 2) as wartosc, case when exists (select 1 from nota_pozycja u " +
                "where u.nota_poz_id_zrodlo = p.nota_poz_id) then 'T' else 'N' end as uznana from nota_pozycja p join nota n on n.nota_id = p.nota_id " +
                "join artykul a on a.art_id = p.art_id where p.nota_id = @p1 and (n.rodzaj = 'NKO') = @p0 order by p.nota_poz_id", nko_nku, nota_id);
        }

        /// <summary>
        /// Oznacza pozycje NKO jako zwrócone; false, gdy żadna nie była niezwróconą pozycją NKO.
        /// </summary>
        public bool ZwrocPozycjeNotyKaucyjnej(int[] lista_nota_poz_id)
        {
            return _polaczenie.WykonajPolecenie("update nota_pozycja p set zwrocona = 'T' from nota n where n.nota_id = p.nota_id and n.rodzaj = 'NKO' " +
                "and p.nota_poz_id = any(@p0) and p.zwrocona = 'N'", lista_nota_poz_id ?? new int[0]) > 0;
        }

        /// <summary>
        /// Nota uznaniowa rodzaju rodzaj (numer z rejestru tego rodzaju) na zwrócone, jeszcze nieuznane pozycje NKO z listy jednego kontrahenta,
        /// z formą i terminem płatności, i zlecenie jej wydruku na stacji. False, gdy któraś z listy się nie nadaje.
        /// </summary>
        public bool UtworzNoteUznaniowa(int[] lista_nota_poz_id, int filia_id, string stacja, int nr_platnosci, System.DateTime termin_platnosci, int uzyt_id, string nr_dostawcy, string rodzaj)
        {
            return (long)_polaczenie.ZwrocWartosc("with p as (select p.*, n.kontr_id from nota_pozycja p join nota n on n.nota_id = p.nota_id where p.nota_poz_id = any(@p0) " +
                "and n.rodzaj = 'NKO' and p.zwrocona = 'T' and not exists (select 1 from nota_pozycja u where u.nota_poz_id_zrodlo = p.nota_poz_id)), " +
                "o as (select min(kontr_id) as kontr_id from p having count(*) = cardinality(@p0) and count(distinct kontr_id) = 1), " +
                "n as (insert into nota (rodzaj, numer, filia_id, kontr_id, uzyt_id, sposob_plat_id, termin_platnosci, nr_dostawcy, wydrukow) " +
                "select @p7, nastepny_numer(@p7, @p1), @p1, kontr_id, @p5, @p3, @p4::date, @p6, 1 from o returning nota_id), " +
                "i as (insert into nota_pozycja (nota_id, art_id, ilosc, cena, nota_poz_id_zrodlo) select n.nota_id, p.art_id, p.ilosc, p.cena, p.nota_poz_id from n, p), " +
                "k as (insert into kolejka_wydruku (dok_id, rodzaj, stacja, filia_id, uzyt_id) select nota_id, @p7, @p2, @p1, @p5 from n) select count(*) from n",
                lista_nota_poz_id ?? new int[0], filia_id, stacja, nr_platnosci, termin_platnosci, uzyt_id, nr_dostawcy, rodzaj) > 0;
        }

        /// <summary>
        /// Zlecenie wydruku noty (rodzaj zlecenia: rodzaj noty) i kolejny egzemplarz w wydrukow.
        /// </summary>
        public void WydrukujNoteKsiegowa(int nota_id, int uzyt_id, int filia_id, string stacja)
        {
            _polaczenie.WykonajPolecenie("with n as (update nota set wydrukow = wydrukow + 1 where nota_id = @p0 returning nota_id, rodzaj) " +
                "insert into kolejka_wydruku (dok_id, rodzaj, stacja, filia_id, uzyt_id) select nota_id, rodzaj, @p3, @p2, @p1 from n", nota_id, uzyt_id, filia_id, stacja);
        }

        /// <summary>
        /// Pozycje rezerwacji RZ od data_od o statusie rodzaj (' ': każdym) kontrahenta kontr_id (0: każdego; z posrednik także jego
        /// kontrahentów, których jest centralą): "dokmag_id|numer|data|skrot|prefiks.indeks|nazwa|ilosc|cena|status".
        /// </summary>
        public string[] RaportRezerwacji(System.DateTime data_od, char rodzaj, int kontr_id, bool posrednik)
        {
            return (string[])_polaczenie.ZwrocWartosc("select coalesce(array_agg(array_to_string(array[m.dokmag_id::text, m.numer, m.data::text, k.skrot, a.prefiks || '.' || a.indeks, " +
                "a.nazwa, p.ilosc::text, p.cena::text, m.status], '|', '') order by m.data, m.dokmag_id, p.pozmag_id), '{}') from dokument_magazynowy m " +
                "join kontrahent k on k.kontr_id = m.kontr_id join dokmag_pozycja p on p.dokmag_id = m.dokmag_id join artykul a on a.art_id = p.art_id " +
                "where m.rodzaj = 'RZ' and m.data >= @p0::date and @p1 in ('', m.status) and (@p2 = 0 or m.kontr_id = @p2 or @p3 and k.kontr_centrala = @p2)",
                data_od, rodzaj > ' ' ? rodzaj.ToString() : "", kontr_id, posrednik);
        }

        /// <summary>
        /// Skasowane dokumenty magazynowe rodzaju @p0 z dziennika dokmag_skasowany, skasowane od @p1 do @p2, kontrahenta @p3 (0: każdego):
        /// "dokmag_id|numer|data|skrot|wartosc|login kasującego|czas skasowania"; dalsze warunki od @p4.
        /// </summary>
        private string[] SkasowaneDokumenty(string warunek, params object[] parametry)
        {
            return (string[])_polaczenie.ZwrocWartosc("select coalesce(array_agg(array_to_string(array[s.dokmag_id::text, s.numer, s.data::text, k.skrot, s.wartosc::text, u.login, " +
                "to_char(s.czas, 'YYYY-MM-DD HH24:MI')], '|', '') order by s.czas), '{}') from dokmag_skasowany s left join kontrahent k on k.kontr_id = s.kontr_id " +
                "left join uzytkownik u on u.uzyt_id = s.uzyt_id where s.rodzaj = @p0 and s.czas::date between @p1::date and @p2::date and @p3 in (0, s.kontr_id) " + warunek, parametry);
        }

        /// <summary>
        /// Skasowane rezerwacje RZ (jak SkasowaneDokumenty) filii filia_id i obsługi kontrahenta nr_obslugi (0: każdej).
        /// </summary>
        public string[] ZaladujSkasowaneRezerwacje(int kontr_id, System.DateTime data_skas_od, System.DateTime data_skas_do, int filia_id, int nr_obslugi)
        {
            return SkasowaneDokumenty("and @p4 in (0, s.filia_id) and @p5 in (0, k.obsluga_id)", "RZ", data_skas_od, data_skas_do, kontr_id, filia_id, nr_obslugi);
        }

        /// <summary>
        /// Skasowane dokumenty dostaw PZD (jak SkasowaneDokumenty) skasowane przez uzytId (0: kogokolwiek).
        /// </summary>
        public string[] ZaladujSkasowaneDostawy(int kontrId, System.DateTime dataOd, System.DateTime dataDo, int uzytId)
        {
            return SkasowaneDokumenty("and @p4 in (0, s.uzyt_id)", "PZD", dataOd, dataDo, kontrId, uzytId);
        }

        /// <summary>
        /// Pozycje skasowane z przygotowywanych dokumentów sprzedaży w dniach od–do w filii (0: każdej), z artykułem, kontrahentem i kasującym.
        /// </summary>
        public System.Data.DataTable ZaladujSkasowanePozPrzyg(System.DateTime data_od, System.DateTime data_do, int filia_id)
        {
            return _polaczenie.ZwrocTabele("select s.*, a.prefiks, a.indeks, a.nazwa, k.skrot, u.login from pozycja_przyg_skasowana s left join artykul a on a.art_id = s.art_id " +
                "left join kontrahent k on k.kontr_id = s.kontr_id left join uzytkownik u on u.uzyt_id = s.uzyt_id " +
                "where s.czas::date between @p0::date and @p1::date and @p2 in (0, s.filia_id) order by s.czas", data_od, data_do, filia_id);
        }

        /// <summary>
        /// Wystawione faktury z dni od–do rozbite na miesiące ich WZ: liczba, numery i wartość WZ faktury z każdego miesiąca.
        /// </summary>
        public System.Data.DataTable ZwrocFakturyZRozbiciemNaWzMiesiac(System.DateTime data_od, System.DateTime data_do)
        {
            return _polaczenie.ZwrocTabele("select d.dok_id, d.nr_dokumentu, d.data, d.kontr_id, k.skrot, to_char(m.data, 'YYYY-MM') as miesiac, count(distinct m.dokmag_id) as liczba_wz, " +
                "string_agg(distinct m.numer, ', ') as numery_wz, coalesce(round(sum(p.ilosc * p.cena), 2), 0) as wartosc from dokument d join dokument_magazynowy m on m.doksp_id = d.dok_id and m.rodzaj = 'WZ' " +
                "left join dokmag_pozycja p on p.dokmag_id = m.dokmag_id left join kontrahent k on k.kontr_id = d.kontr_id where d.typ = 'FA' and d.w_przygotowaniu = 'N' " +
                "and d.data between @p0::date and @p1::date group by d.dok_id, k.skrot, miesiac order by d.data, d.dok_id, miesiac", data_od, data_do);
        }

        /// <summary>
        /// Pozycja dokumentu remanentu bookingId: entryId &lt;= 0 dopisuje nową z quantityAfter, inaczej zmienia ilość pozycji z quantityBefore
        /// na quantityAfter; różnicę zdejmuje ze stanu magazynu pozycji. Zwraca [poz_id, ilosc, stan magazynu po zmianie], pustą tablicę
        /// gdy pozycji nie ma albo jej ilość nie jest już quantityBefore.
        /// </summary>
        public string[] UpdateStockTakingDocumentEntryStocks(int articleId, int entryId, int depotId, decimal quantityBefore, decimal quantityAfter, decimal unitPrice,
            int userId, int summaryType, int branchId, int bookingId, int currencyId, char isFixedPrice, string name)
        {
            return (string[])_polaczenie.ZwrocWartosc("with u as (update remanent_pozycja set ilosc = @p4, cena = @p5, uzyt_id = @p6, nr_waluty = @p10, sztywna_cena = @p11, " +
                "nazwa = nullif(@p12, ''), czas = now() where poz_id = @p1 and dokmag_id = @p9 and ilosc = @p3 returning poz_id, art_id, nr_mag, ilosc, @p3 as przed), " +
                "i as (insert into remanent_pozycja (dokmag_id, art_id, nr_mag, ilosc, cena, nr_waluty, sztywna_cena, nazwa, uzyt_id) " +
                "select @p9, @p0, @p2, @p4, @p5, @p10, @p11, nullif(@p12, ''), @p6 where @p1 <= 0 returning poz_id, art_id, nr_mag, ilosc, 0 as przed), " +
                "r as (select * from u union all select * from i), s as (insert into stan_magazynowy as s (art_id, nr_mag, stan) select art_id, nr_mag, przed - ilosc from r " +
                "on conflict (art_id, nr_mag) do update set stan = s.stan + excluded.stan returning stan) select array[r.poz_id::text, r.ilosc::text, s.stan::text] from r, s",
                articleId, entryId, depotId, quantityBefore, quantityAfter, unitPrice, userId, summaryType, branchId, bookingId, currencyId,
                isFixedPrice == 'T' ? "T" : "N", name) ?? new string[0];
        }

        #endregion
    }
}
