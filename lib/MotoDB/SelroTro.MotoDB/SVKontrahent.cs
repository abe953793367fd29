/*
 * Handles contractor data: lookups, keyset-paged listing, inserts and updates built from numbered
 * field DTOs with a per-column change history, copying, central/branch links, the NIP, FIKS and
 * nr_motonet identifiers, discounts, EDI and the postal-code (PNA) dictionary. Writes map each DTO
 * FieldId to a column through Pola and wrap numeric columns with Wartosc. ZapiszHistorie records
 * every change, and ZaladujDaneHistKontr later replays that history backwards to rebuild a past
 * state. Every NIP comparison strips non-digits on both sides through the NipCyfry expression. All
 * statements go through one handler and run as separate calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelroTro.MotoCls;
using SelroTro.MotoCls.Kontrahent;
using SelroTro.MotoDB.Dtos;
using SelroTro.MotoDB.Kontrahent.Models;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Kontrahenci: odczyt, zapis z historią zmian, identyfikatory, filie, słowniki, EDI i PNA.
    /// Statusy zapisu: 'T' zapisano, 'N' nie zapisano (skrót zajęty albo brak kontrahenta).
    /// </summary>
    public class SVKontrahent
    {
        /// <summary>
        /// Kolumny kontrahenta według numeru pola (pole_id) z ContractorInsertParameterDto / ContractorUpdateParameterDto.
        /// </summary>
        private static readonly string[] Pola =
        {
            null, "nazwa", "ulica", "ulica_nr", "droga_instalacji", "miejscowosc", "kod", "panstwo", "nip", "podatnik", "regon",
            "nr_klienta", "uwagi", "fiks", "nr_motonet", "aktywny", "motoprofit", "pin", "pobieranie_faktur", "rodzaj", "filia_id",
            "nr_waluty", "obsluga_id", "sposob_plat_id", "faktor", "status_spolki", "blokada", "kontr_mpf"
        };

        /// <summary>
        /// Columns whose incoming text Wartosc converts to integer in SQL, with an empty string
        /// becoming NULL; for example "" for filia_id is stored as NULL and "12" as 12.
        /// </summary>
        private static readonly string[] PolaLiczbowe = { "filia_id", "nr_waluty", "obsluga_id", "sposob_plat_id", "status_spolki", "kontr_mpf" };

        /// <summary>
        /// Kolumny wiersza strony kontrahentów, zarazem dozwolone kolumny sortowania.
        /// </summary>
        private static readonly string[] KolumnyStrony = { "kontr_id", "skrot", "nazwa", "miejscowosc", "kod", "ulica", "nip", "fiks", "nr_motonet", "aktywny" };

        /// <summary>
        /// Whitelist for the sort column in ZwrocStronePna; the column name is pasted into the SQL
        /// text, not bound as a parameter.
        /// </summary>
        private static readonly string[] KolumnyPna = { "kod", "miejscowosc", "gmina", "powiat", "wojewodztwo" };

        /// <summary>
        /// SQL expression for a NIP with NULL treated as empty and every non-digit removed, so
        /// "12-34 5" compares as "12345". Callers qualify it with Replace("nip", "k.nip"), which
        /// only works while "nip" occurs exactly once in this text.
        /// </summary>
        private const string NipCyfry = "regexp_replace(coalesce(nip, ''), '[^0-9]', '', 'g')";

        /// <summary>
        /// Same digits-only form for the fiks column, used where FIKS values are compared as
        /// numbers.
        /// </summary>
        private const string FiksCyfry = "regexp_replace(coalesce(fiks, ''), '[^0-9]', '', 'g')";

        /// <summary>
        /// The single handler that every query and write in this class uses.
        /// </summary>
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        #region Odczyt

        /// <summary>
        /// Kontrahent o podanym FIKS-ie i numerze Motonet; null gdy go nie ma.
        /// </summary>
        public DataRow ZwrocKontrahenta(string fiks, string nr)
        {
            DataTable kontrahent = ZaladujKontrahentaAktywny(fiks, nr);
            // The rows come ordered by kontr_id, so when several contractors share the pair, the
            // lowest id is returned.
            return kontrahent.Rows.Count == 0 ? null : kontrahent.Rows[0];
        }

        /// <summary>
        /// Kontrahenci o podanym FIKS-ie i numerze Motonet, z flagami aktywności, MotoProfit,
        /// PIN-em i prawem pobierania faktur (aktywność sprawdza wywołujący).
        /// </summary>
        public DataTable ZaladujKontrahentaAktywny(string fiks, string motonet)
        {
            // Both FIKS and nr_motonet must match exactly, and all columns are returned so callers
            // can read flags such as aktywny, pin or pobieranie_faktur.
            return _polaczenie.ZwrocTabele("select * from kontrahent where fiks = @p0 and nr_motonet = @p1 order by kontr_id", fiks, motonet);
        }

        public DataTable ZaladujKontrahenta(int kontr_id)
        {
            return _polaczenie.ZwrocTabele("select * from kontrahent where kontr_id = @p0", kontr_id);
        }

        public DataTable ZaladujKontrahenta(string skrot)
        {
            // Inserts treat skrot as a conflict key, so at most one row is expected here.
            return _polaczenie.ZwrocTabele("select * from kontrahent where skrot = @p0", skrot);
        }

        /// <summary>
        /// Strona kontrahentów ("kontr_id|skrot|nazwa|miejscowosc|kod|ulica|nip|fiks|nr_motonet|aktywny") za
        /// (dol_gora) albo przed wierszem o wartości sortowania wartosc_sortu i numerze kontr_id; bez tej wartości
        /// pierwsza strona, z ostatnia - ostatnia. nr_obslugi &lt;= 0 - wszystkie obsługi.
        /// </summary>
        public string[] ZaladujKontrahentowStrona(string sort, string wartosc_sortu, int kontr_id, int ile, bool dol_gora,
            bool aktywni_wszyscy, int typ, int nr_obslugi, bool ostatnia, string filtr, ContractorSearchCriteria searchCriteria)
        {
            // The sort name is concatenated into SQL, so only names listed in KolumnyStrony are
            // accepted; anything else falls back to kontr_id.
            string kolumna = KolumnyStrony.Contains(sort) ? sort : "kontr_id";
            // Text columns are wrapped in coalesce so NULLs sort and compare as "", which keeps
            // the row-value comparison in the keyset filter from meeting NULL; kontr_id is used
            // bare so it compares as an integer.
            string wyrazenie = kolumna == "kontr_id" ? "kontr_id" : "coalesce(" + kolumna + ", '')";
            // A previous page or the last page is read in descending order, so the limit takes the
            // rows nearest the cursor or the end; the list is reversed at the end.
            bool odKonca = ostatnia || !dol_gora;
            // The cursor filter applies only when a cursor value is given and the last page is not
            // requested; with ostatnia the cursor is ignored.
            bool odWiersza = !ostatnia && !string.IsNullOrEmpty(wartosc_sortu);
            // A null criteria object is replaced by an empty one so its properties can be read;
            // the SQL skips each criterion whose value is null or empty.
            ContractorSearchCriteria kryteria = searchCriteria ?? new ContractorSearchCriteria();
            // Each row is flattened into one pipe-separated string, with NULL as "". Parameters:
            // @p0/@p1 cursor value and id, @p2 active-only, @p3 handling id (<= 0 means all), @p4
            // free text on skrot, nazwa or miejscowosc, @p5 NIP digits, @p6 exact FIKS, @p7 a
            // miejscowosc pattern, @p8 page size. For example, with sort "nazwa" and cursor
            // ("Beta", 7), forward gives rows after it such as ("Beta", 9), ("Gamma", 2), while
            // backward gives ("Alfa", 5), ("Alfa", 3), later reversed. For the kontr_id sort the
            // cursor must be an integer string, because it is parsed.
            List<string> strona = _polaczenie.ZwrocTabele(
                "select " + string.Join(" || '|' || ", KolumnyStrony.Select(k => "coalesce(" + k + "::text, '')")) + " from kontrahent " +
                "where (not @p2 or aktywny = 'T') and (@p3 <= 0 or obsluga_id = @p3) " +
                "and (coalesce(@p4, '') = '' or skrot ilike '%' || @p4 || '%' or nazwa ilike '%' || @p4 || '%' or miejscowosc ilike '%' || @p4 || '%') " +
                "and (coalesce(@p5, '') = '' or " + NipCyfry + " = regexp_replace(@p5, '[^0-9]', '', 'g')) and (coalesce(@p6, '') = '' or fiks = @p6) " +
                "and (coalesce(@p7, '') = '' or miejscowosc ilike @p7) " +
                (odWiersza ? "and (" + wyrazenie + ", kontr_id) " + (dol_gora ? ">" : "<") + " (@p0, @p1) " : "") +
                "order by " + wyrazenie + (odKonca ? " desc" : "") + ", kontr_id" + (odKonca ? " desc" : "") + " limit @p8",
                kolumna == "kontr_id" ? (object)(odWiersza ? int.Parse(wartosc_sortu) : 0) : wartosc_sortu, kontr_id, aktywni_wszyscy, nr_obslugi,
                filtr, kryteria.Nip, kryteria.Fiks, kryteria.Miejscowosc, ile).Rows.Cast<DataRow>().Select(w => w[0].ToString()).ToList();
            // Restores ascending order after a descending read, so every page comes back in the
            // same direction.
            if (odKonca)
                strona.Reverse();
            return strona.ToArray();
        }

        public DataTable ZaladujWszystkichKontrahentow(bool tylko_aktywni, int nr_obslugi)
        {
            // A handling number of zero or below turns off the obsluga_id filter.
            return _polaczenie.ZwrocTabele(
                "select kontr_id, skrot, nazwa from kontrahent where (not @p0 or aktywny = 'T') and (@p1 <= 0 or obsluga_id = @p1) order by skrot",
                tylko_aktywni, nr_obslugi);
        }

        public DataTable ZaladujNazwyWszystkichKontrahentow(int nr_obslugi)
        {
            // Includes inactive contractors; handling numbers <= 0 return all of them.
            return _polaczenie.ZwrocTabele("select kontr_id, nazwa from kontrahent where (@p0 <= 0 or obsluga_id = @p0) order by nazwa", nr_obslugi);
        }

        /// <summary>
        /// Kontrahenci do eksportu; administrator dostaje wszystkie obsługi.
        /// </summary>
        public DataTable EksportKontrahentow(bool aktywni_wszyscy, int nr_obslugi, bool admin)
        {
            // Admin (@p2) skips the handling filter, but for other callers obsluga_id must equal
            // nr_obslugi exactly; there is no <= 0 shortcut here. The upper-case aliases are the
            // column names the export consumer receives, and podatnik is exported as KONTR_NIP_.
            return _polaczenie.ZwrocTabele(
                "select kontr_id as \"KONTR_KONTR_ID\", skrot as \"KONTR_SKROT\", nazwa as \"KONTR_NAZWA\", ulica as \"KONTR_ULICA\", " +
                "ulica_nr as \"KONTR_ULICA_NR\", droga_instalacji as \"KONTR_DROGA_INSTALACJI\", miejscowosc as \"KONTR_MIEJSCOWOSC\", " +
                "kod as \"KONTR_KOD\", panstwo as \"KONTR_PANSTWO\", nip as \"KONTR_NIP\", podatnik as \"KONTR_NIP_\", regon as \"KONTR_REGON\", " +
                "nr_klienta as \"KONTR_NR_KLIENTA\", uwagi as \"KONTR_UWAGI\" from kontrahent " +
                "where (not @p0 or aktywny = 'T') and (@p2 or obsluga_id = @p1) order by kontr_id",
                aktywni_wszyscy, nr_obslugi, admin);
        }

        /// <summary>
        /// Podpowiedzi "kontr_id|skrot|nazwa" kontrahentów, których skrót zaczyna się od prefiksu.
        /// </summary>
        public string[] DajListeKontrahentow(string prefiks)
        {
            // ilike makes the prefix match case-insensitive, and % or _ in the prefix act as
            // wildcards; a NULL nazwa becomes "" so the row is still returned.
            return _polaczenie.ZwrocWiersze("select kontr_id || '|' || skrot || '|' || coalesce(nazwa, '') from kontrahent where skrot ilike @p0 || '%' order by skrot", prefiks);
        }

        public int[] QueryContractorIds()
        {
            // Returns every contractor id in ascending order through the Liczby helper.
            return Liczby("select kontr_id from kontrahent order by kontr_id");
        }

        public string ZwrocKontrahentKraj(int kontr_id)
        {
            return (string)_polaczenie.ZwrocWartosc("select panstwo from kontrahent where kontr_id = @p0", kontr_id);
        }

        public string ZwrocKontrahentNIP(int kontr_id)
        {
            return (string)_polaczenie.ZwrocWartosc("select nip from kontrahent where kontr_id = @p0", kontr_id);
        }

        public string ZwrocKontrahentAktywny(int kontr_id)
        {
            // Convert.ToString turns a missing contractor or a NULL flag into "".
            return Convert.ToString(_polaczenie.ZwrocWartosc("select aktywny from kontrahent where kontr_id = @p0", kontr_id));
        }

        /// <summary>
        /// Kontrahenci rodzaju: 'D' dostawcy, 'S' swoi, 'O' odbiorcy, 'W' wszyscy; według kraju.
        /// </summary>
        public DataTable ZaladujKontrahentowRodzajKraj(string rodzaj)
        {
            // 'W' disables the rodzaj condition; any other code must match rodzaj exactly.
            return _polaczenie.ZwrocTabele(
                "select kontr_id, skrot, nazwa, rodzaj, panstwo from kontrahent where @p0 = 'W' or rodzaj = @p0 order by panstwo, skrot", rodzaj);
        }

        public DataTable ZwrocDostawcow(bool tylko_zagraniczni)
        {
            // With the flag set, rows whose panstwo is NULL are also excluded, because <> on NULL
            // is not true.
            return _polaczenie.ZwrocTabele(
                "select kontr_id, skrot, nazwa, panstwo, nr_waluty from kontrahent where rodzaj = 'D' and (not @p0 or panstwo <> 'PL') order by skrot",
                tylko_zagraniczni);
        }

        public DcKontrOdbiorca ZwrocDaneOdbiorcy(int kontrId)
        {
            // Only the first recipient row is used; a contractor without one gives null.
            DataTable odbiorca = _polaczenie.ZwrocTabele("select * from kontrahent_odbiorca where kontr_id = @p0", kontrId);
            if (odbiorca.Rows.Count == 0)
                return null;
            DataRow o = odbiorca.Rows[0];
            // DBNull.ToString() is "", so NULL address fields come back as empty strings.
            return new DcKontrOdbiorca
            {
                Nazwa = o["nazwa"].ToString(),
                Ulica = o["ulica"].ToString(),
                KodPocztowy = o["kod"].ToString(),
                Miejscowosc = o["miejscowosc"].ToString(),
                Panstwo = o["panstwo"].ToString(),
            };
        }

        #endregion

        #region Zapis i historia

        /// <summary>
        /// Zapisuje nowego kontrahenta z jego rabatami i odbiorcą; pola trafiają też do historii.
        /// </summary>
        public char ZapiszKontrahenta(ContractorInsertParameterDto[] values, string skrot, Dictionary<int, string> rabaty,
            int[] brak_bezpiecznika, string[] min_marza, int uzytid, DcKontrOdbiorca odbiorca, out int kontr_id)
        {
            // Set first so the out value is defined even when the insert is skipped.
            kontr_id = -1;
            // skrot is @p0 and the DTO values follow as @p1, @p2 and so on, in array order. For
            // example, FieldId 1 "ACME" and FieldId 20 "3" build insert into kontrahent (skrot,
            // nazwa, filia_id) values (@p0, @p1, nullif(@p2, '')::int). FieldId must be 1–27,
            // because index 0 of Pola is null. A taken skrot inserts nothing and returns no id.
            object nowy = _polaczenie.ZwrocWartosc(
                "insert into kontrahent (skrot" + string.Concat(values.Select(v => ", " + Pola[v.FieldId])) + ") values (@p0" +
                string.Concat(values.Select((v, i) => ", " + Wartosc(Pola[v.FieldId], i + 1))) + ") on conflict (skrot) do nothing returning kontr_id",
                new object[] { skrot }.Concat(values.Select(v => v.Value)).ToArray());
            // A null result means the skrot already exists, and nothing else is written.
            if (nowy == null)
                return 'N';
            kontr_id = (int)nowy;
            // Every inserted field, skrot first, is logged with a null old value.
            ZapiszHistorie(kontr_id, uzytid, new[] { Tuple.Create("skrot", (string)null, skrot) }
                .Concat(values.Select(v => Tuple.Create(Pola[v.FieldId], (string)null, v.Value))));
            // Discounts are handed to SVRabaty with the new id, and only after the contractor row
            // exists.
            new SVRabaty().ZapiszRabatyKontrahenta(kontr_id, rabaty, brak_bezpiecznika, min_marza);
            // The recipient is written only when one is given.
            ZapiszOdbiorce(kontr_id, odbiorca);
            return 'T';
        }

        /// <summary>
        /// Zmienia skrót i podane pola kontrahenta; przy f_hist "T" zmienione wartości trafiają do historii.
        /// Z sprawdzaj_skrot skrót zajęty przez innego kontrahenta daje 'N'.
        /// </summary>
        public char AktualizujKontrahenta(int kontr_id, List<ContractorUpdateParameterDto> lista_update, string skrot, string stary_skrot,
            bool sprawdzaj_skrot, int record_update, int uzyt_id, string f_hist, DcKontrOdbiorca odbiorca)
        {
            // The uniqueness check runs only when requested and the abbreviation actually changes.
            if (sprawdzaj_skrot && skrot != stary_skrot
                && _polaczenie.ZwrocWartosc("select 1 from kontrahent where skrot = @p0 and kontr_id <> @p1", skrot, kontr_id) != null)
                return 'N';
            // The snapshot taken before the update serves both as the existence check and as the
            // source of old values for the history.
            DataTable przed = ZaladujKontrahenta(kontr_id);
            if (przed.Rows.Count == 0)
                return 'N';
            // @p0 is the id, @p1 the new skrot, and DTO values start at @p2, so the column list
            // and the parameter indexes stay aligned.
            _polaczenie.WykonajPolecenie(
                "update kontrahent set skrot = @p1" + string.Concat(lista_update.Select((v, i) => ", " + Pola[v.FieldId] + " = " + Wartosc(Pola[v.FieldId], i + 2))) +
                " where kontr_id = @p0",
                new object[] { kontr_id, skrot }.Concat(lista_update.Select(v => v.Value)).ToArray());
            // Old values come from DataRow.ToString, so NULL reads as "" and numbers in .NET text
            // form. Entries whose old text equals the new value, with null new treated as "", are
            // dropped; for example, filia_id 3 sent again as "3" is not logged.
            if (f_hist == "T")
                ZapiszHistorie(kontr_id, uzyt_id, new[] { Tuple.Create("skrot", przed.Rows[0]["skrot"].ToString(), skrot) }
                    .Concat(lista_update.Select(v => Tuple.Create(Pola[v.FieldId], przed.Rows[0][Pola[v.FieldId]].ToString(), v.Value)))
                    .Where(z => z.Item2 != (z.Item3 ?? "")));
            // The recipient is upserted after the main update and regardless of f_hist.
            ZapiszOdbiorce(kontr_id, odbiorca);
            return 'T';
        }

        public bool UsunKontrahenta(int kontr_id)
        {
            // False when no row was deleted.
            return _polaczenie.WykonajPolecenie("delete from kontrahent where kontr_id = @p0", kontr_id) > 0;
        }

        /// <summary>
        /// Kopiuje kontrahenta (skrót z dopiskiem numeru kopii) z jego rabatami; -1 gdy nie ma źródła.
        /// </summary>
        public int KopiujKontrahenta(int kontr_id, int uzyt_id)
        {
            // The next serial value is taken once in the CTE and used both as the new key and in
            // the skrot suffix. jsonb_populate_record overlays just those two fields on the source
            // row, so every other column is copied. For example, "ACME" copied under id 812
            // becomes "ACME_812"; skrot is cut to 30 characters before the suffix. A missing
            // source inserts nothing and yields null.
            object nowy = _polaczenie.ZwrocWartosc(
                "with n as (select nextval(pg_get_serial_sequence('kontrahent', 'kontr_id')) as id) " +
                "insert into kontrahent select (jsonb_populate_record(k, jsonb_build_object('kontr_id', n.id, 'skrot', left(k.skrot, 30) || '_' || n.id))).* " +
                "from kontrahent k, n where k.kontr_id = @p0 returning kontr_id", kontr_id);
            if (nowy == null)
                return -1;
            // nextval is evaluated per copied row, so each discount row gets a fresh id and the
            // new kontr_id.
            _polaczenie.WykonajPolecenie(
                "insert into kontrahent_rabat select (jsonb_populate_record(r, jsonb_build_object('id', nextval(pg_get_serial_sequence('kontrahent_rabat', 'id')), " +
                "'kontr_id', @p1))).* from kontrahent_rabat r where r.kontr_id = @p0", kontr_id, (int)nowy);
            return (int)nowy;
        }

        /// <summary>
        /// Stan kontrahenta na koniec dnia data: bieżące dane z cofniętymi zmianami zapisanymi później.
        /// </summary>
        public DataTable ZaladujDaneHistKontr(int kontr_id, DateTime data)
        {
            // The rebuild starts from the current row, so a missing contractor returns the empty
            // table.
            DataTable stan = ZaladujKontrahenta(kontr_id);
            if (stan.Rows.Count == 0)
                return stan;
            // Only changes from the day after data onward are undone, newest first, so the last
            // one applied is the oldest later change, whose old value held at the end of that day.
            // For example, with nazwa changed A→B on the 5th and B→C on the 7th, asking for the
            // 5th undoes only the 7th and shows B.
            foreach (DataRow zmiana in _polaczenie.ZwrocTabele(
                "select kolumna, wartosc_stara from kontrahent_hist where kontr_id = @p0 and data >= @p1::date + 1 order by data desc, hist_id desc",
                kontr_id, data).Rows)
            {
                // History column names are the kontrahent column names written through Pola, so
                // they resolve to columns of this table.
                DataColumn kolumna = stan.Columns[zmiana["kolumna"].ToString()];
                string stara = zmiana["wartosc_stara"] as string;
                // ?? binds tighter than ?:, so an empty old value becomes DBNull for non-text
                // columns, while for text columns a null old value becomes DBNull and "" stays "".
                stan.Rows[0][kolumna] = string.IsNullOrEmpty(stara) && kolumna.DataType != typeof(string)
                    ? DBNull.Value : (object)stara ?? DBNull.Value;
            }
            // Marks the rebuilt row as unchanged, so it does not appear as a pending modification.
            stan.AcceptChanges();
            return stan;
        }

        /// <summary>
        /// Historia zmian "data|login|kolumna|stara wartość|nowa wartość", od najnowszej.
        /// </summary>
        public string[] DajHistorieKontrahenta(int iKontr_id)
        {
            // A missing user shows an empty login, and equal timestamps are ordered by hist_id.
            return _polaczenie.ZwrocWiersze(
                "select to_char(h.data, 'YYYY-MM-DD HH24:MI:SS') || '|' || coalesce(u.login, '') || '|' || h.kolumna || '|' || " +
                "coalesce(h.wartosc_stara, '') || '|' || coalesce(h.wartosc_nowa, '') from kontrahent_hist h " +
                "left join uzytkownik u on u.uzyt_id = h.uzyt_id where h.kontr_id = @p0 order by h.data desc, h.hist_id desc", iKontr_id);
        }

        /// <summary>
        /// Usuwa historię kontrahenta do dnia iDataDo włącznie.
        /// </summary>
        public bool UsunZHistoriiKontrahenta(int iKontr_id, DateTime iDataDo)
        {
            // Comparing with the day after iDataDo removes the whole of that day; the result is
            // true whatever was deleted.
            _polaczenie.WykonajPolecenie("delete from kontrahent_hist where kontr_id = @p0 and data < @p1::date + 1", iKontr_id, iDataDo);
            return true;
        }

        public bool SprawdzCzyIstniejaDokumentyKontrahenta(int kontr_id)
        {
            return _polaczenie.ZwrocWartosc("select 1 from dokument where kontr_id = @p0 limit 1", kontr_id) != null;
        }

        private void ZapiszHistorie(int kontr_id, int uzyt_id, IEnumerable<Tuple<string, string, string>> zmiany)
        {
            // One insert per change; the old and new values may be null.
            foreach (Tuple<string, string, string> zmiana in zmiany)
                _polaczenie.WykonajPolecenie(
                    "insert into kontrahent_hist (kontr_id, uzyt_id, kolumna, wartosc_stara, wartosc_nowa) values (@p0, @p1, @p2, @p3, @p4)",
                    kontr_id, uzyt_id, zmiana.Item1, zmiana.Item2, zmiana.Item3);
        }

        private void ZapiszOdbiorce(int kontr_id, DcKontrOdbiorca odbiorca)
        {
            // A null recipient leaves any stored recipient untouched.
            if (odbiorca == null)
                return;
            // Upsert keyed on kontr_id, so each contractor keeps at most one recipient.
            _polaczenie.WykonajPolecenie(
                "insert into kontrahent_odbiorca (kontr_id, nazwa, ulica, kod, miejscowosc, panstwo) values (@p0, @p1, @p2, @p3, @p4, @p5) " +
                "on conflict (kontr_id) do update set nazwa = excluded.nazwa, ulica = excluded.ulica, kod = excluded.kod, " +
                "miejscowosc = excluded.miejscowosc, panstwo = excluded.panstwo",
                kontr_id, odbiorca.Nazwa, odbiorca.Ulica, odbiorca.KodPocztowy, odbiorca.Miejscowosc, odbiorca.Panstwo);
        }

        private static string Wartosc(string kolumna, int nr)
        {
            // For example, Wartosc("filia_id", 3) gives "nullif(@p3, '')::int" and
            // Wartosc("nazwa", 1) gives "@p1".
            return PolaLiczbowe.Contains(kolumna) ? "nullif(@p" + nr + ", '')::int" : "@p" + nr;
        }

        #endregion

        #region Identyfikatory i filie

        /// <summary>
        /// Kontrahenci o tym NIP-ie (porównywane same cyfry).
        /// </summary>
        public DataTable SprawdzNIP(string nip)
        {
            // The input is stripped the same way, so "123-456-78-90" matches a stored
            // "1234567890".
            return _polaczenie.ZwrocTabele("select * from kontrahent where " + NipCyfry + " = regexp_replace(@p0, '[^0-9]', '', 'g') order by kontr_id", nip);
        }

        public DataTable SprawdzFiks(string fiks)
        {
            return _polaczenie.ZwrocTabele("select * from kontrahent where fiks = @p0 order by kontr_id", fiks);
        }

        public int[] GetContractorsIdByNip(string nip, bool active)
        {
            // Same digit comparison as SprawdzNIP; active limits the result to aktywny 'T'.
            return Liczby("select kontr_id from kontrahent where " + NipCyfry + " = regexp_replace(@p0, '[^0-9]', '', 'g') and (not @p1 or aktywny = 'T') order by kontr_id",
                nip, active);
        }

        /// <summary>
        /// Najmniejszy wolny FIKS za największym liczbowym.
        /// </summary>
        public int GetFreeFiks()
        {
            // Only FIKS values of one to nine digits count. For example, '000123', '45' and 'A7'
            // give a maximum of 123 and return 124; no numeric FIKS gives 1.
            return Convert.ToInt32(_polaczenie.ZwrocWartosc("select coalesce(max(fiks::bigint), 0) + 1 from kontrahent where fiks ~ '^[0-9]{1,9}$'"));
        }

        /// <summary>
        /// Kolejny numer Motonet: sześć cyfr, o jeden większy od największego zapisanego.
        /// </summary>
        public string WyznaczNrMotonet()
        {
            // Only six-digit numbers count, and D6 pads the result: a maximum of "004211" gives
            // "004212".
            return Convert.ToInt32(_polaczenie.ZwrocWartosc("select coalesce(max(nr_motonet::int), 0) + 1 from kontrahent where nr_motonet ~ '^[0-9]{6}$'")).ToString("D6");
        }

        /// <summary>
        /// Numer Motonet ma sześć cyfr.
        /// </summary>
        public bool SprawdzNumerMotonet(string motonet)
        {
            // Null gives false; any other value must be exactly six ASCII digits.
            return motonet != null && System.Text.RegularExpressions.Regex.IsMatch(motonet, "^[0-9]{6}$");
        }

        /// <summary>
        /// Kontrahenci, do których odsyła kolumna kontr_mpf, z liczbą odsyłających.
        /// </summary>
        public DataTable SprawdzKontrahentaMPF()
        {
            // Self-join: each row is a contractor that others point to through kontr_mpf, with the
            // number pointing to it, most referenced first.
            return _polaczenie.ZwrocTabele(
                "select m.kontr_id, m.skrot, m.nazwa, count(*) as odsylajacych from kontrahent k join kontrahent m on m.kontr_id = k.kontr_mpf " +
                "group by m.kontr_id, m.skrot, m.nazwa order by count(*) desc");
        }

        /// <summary>
        /// Kontrahent MPF (ten, do którego odsyła najwięcej kontrahentów) albo -1.
        /// </summary>
        public int ZwrocKontrahentaMpf()
        {
            // Uses the same grouping as SprawdzKontrahentaMPF and keeps the top kontr_mpf; the
            // outer coalesce gives -1 when no contractor has one.
            return Convert.ToInt32(_polaczenie.ZwrocWartosc(
                "select coalesce((select kontr_mpf from kontrahent where kontr_mpf is not null group by kontr_mpf order by count(*) desc limit 1), -1)"));
        }

        /// <summary>
        /// Numery id kontrahentów o NIP-ie podanym jako liczba.
        /// </summary>
        public string[] ZwrocFilieKontrahentaNIP(decimal kontr_id)
        {
            // The digits-only NIP is compared numerically with the decimal argument, so leading
            // zeros do not matter ("0123" equals 123); rows with no NIP digits are excluded before
            // the cast.
            return _polaczenie.ZwrocWiersze("select kontr_id::text from kontrahent where " + NipCyfry + " <> '' and " + NipCyfry + "::numeric = @p0 order by kontr_id", kontr_id);
        }

        /// <summary>
        /// Numery id kontrahentów o FIKS-ie podanym jako liczba.
        /// </summary>
        public string[] ZwrocFilieKontrahentaFIKS(decimal kontr_id)
        {
            // Same numeric comparison as for NIP, applied to the digits of fiks.
            return _polaczenie.ZwrocWiersze("select kontr_id::text from kontrahent where " + FiksCyfry + " <> '' and " + FiksCyfry + "::numeric = @p0 order by kontr_id", kontr_id);
        }

        /// <summary>
        /// Id głównej filii (kontrahenta bez centrali) o podanym FIKS-ie albo "".
        /// </summary>
        public string ZwrocKontrahentaGlownaFilia(string fiks)
        {
            // min over no rows is NULL, which Convert.ToString turns into "".
            return Convert.ToString(_polaczenie.ZwrocWartosc("select min(kontr_id) from kontrahent where fiks = @p0 and kontr_centrala is null", fiks));
        }

        /// <summary>
        /// Filie (kontrahenci o skrócie zaczynającym się od value) z informacją, czy mają dokumenty.
        /// </summary>
        public KontrahentFilie[] ZwrocWszystkieFilie(string value)
        {
            // ma_dokumenty is computed per contractor with exists, so it is true when at least one
            // document references it.
            return _polaczenie.ZwrocTabele(
                "select k.kontr_id, k.skrot, k.nazwa, exists (select 1 from dokument d where d.kontr_id = k.kontr_id) as ma_dokumenty " +
                "from kontrahent k where k.skrot ilike @p0 || '%' order by k.skrot", value).Rows.Cast<DataRow>()
                .Select(w => new KontrahentFilie { KontrId = (int)w["kontr_id"], Skrot = w["skrot"].ToString(), Nazwa = w["nazwa"].ToString(), MaDokumenty = (bool)w["ma_dokumenty"] })
                .ToArray();
        }

        public bool AddSubContrahent(int contrahentId, int subContrahentId)
        {
            // The kontr_id <> @p0 guard stops a contractor from becoming its own central; a
            // missing sub-contractor also gives false.
            return _polaczenie.WykonajPolecenie("update kontrahent set kontr_centrala = @p0 where kontr_id = @p1 and kontr_id <> @p0", contrahentId, subContrahentId) > 0;
        }

        public List<int> GetSubContrahents(int contrahentId)
        {
            return Liczby("select kontr_id from kontrahent where kontr_centrala = @p0 order by kontr_id", contrahentId).ToList();
        }

        /// <summary>
        /// Centrala kontrahenta (dla centrali - on sam), -1 gdy go nie ma.
        /// </summary>
        public int GetCentral(int kontr_id)
        {
            // A contractor without a central maps to itself, so 15 with central 3 gives 3 and 3
            // itself gives 3; an unknown id gives -1.
            return Convert.ToInt32(_polaczenie.ZwrocWartosc("select coalesce((select coalesce(kontr_centrala, kontr_id) from kontrahent where kontr_id = @p0), -1)", kontr_id));
        }

        /// <summary>
        /// Nadaje podanym kontrahentom FIKS i zwraca tych, których zmieniono.
        /// </summary>
        public List<int> UpdateSubContrahentsFiks(int[] ids, string newFiks)
        {
            // The id array is bound to any(), and only ids that exist come back.
            return Liczby("update kontrahent set fiks = @p1 where kontr_id = any(@p0) returning kontr_id", ids, newFiks).ToList();
        }

        public bool DeleteSubContrahents(int centralId)
        {
            // Detaches every branch of the central; the result is true even when none were linked.
            _polaczenie.WykonajPolecenie("update kontrahent set kontr_centrala = null where kontr_centrala = @p0", centralId);
            return true;
        }

        public bool DeleteSubContrahent(int subContrahent)
        {
            // False when the contractor is unknown or has no central.
            return _polaczenie.WykonajPolecenie("update kontrahent set kontr_centrala = null where kontr_id = @p0 and kontr_centrala is not null", subContrahent) > 0;
        }

        #endregion

        #region Blokady, rabaty, MotoProfit, słowniki

        /// <summary>
        /// Kontrahenci zablokowani do edycji, z użytkownikiem, który ich edytuje.
        /// </summary>
        public DataTable ZaladujZablokowanychKontrahentow()
        {
            // A missing user leaves login NULL, but the lock row is still listed.
            return _polaczenie.ZwrocTabele(
                "select b.kontr_id, k.skrot, k.nazwa, b.uzyt_id, u.login, b.data from blokada_kontrahenta b join kontrahent k on k.kontr_id = b.kontr_id " +
                "left join uzytkownik u on u.uzyt_id = b.uzyt_id order by b.data");
        }

        public void OdblokujKontrahenta(int kontr_id)
        {
            // Releasing the edit lock is handled by SVSprzedaz.
            new SVSprzedaz().ZwolnijKontrahentaDoEdycji(kontr_id);
        }

        public bool CzyBlokadaKontrahenta(int kontr_id)
        {
            return _polaczenie.ZwrocWartosc("select 1 from kontrahent where kontr_id = @p0 and blokada = 'T'", kontr_id) != null;
        }

        /// <summary>
        /// Zmienia profil rabatowy kontrahenta, zapisując zmianę w historii.
        /// </summary>
        public void ZmienProfilRabatKontr(int kontr_id, int nr_profilu, int uzyt_id, int old_prof)
        {
            _polaczenie.WykonajPolecenie("update kontrahent set nr_profilu = @p1 where kontr_id = @p0", kontr_id, nr_profilu);
            // The old profile logged is the value the caller passes, not one read from the
            // database.
            ZapiszHistorie(kontr_id, uzyt_id, new[] { Tuple.Create("nr_profilu", old_prof.ToString(), nr_profilu.ToString()) });
        }

        public DataTable ReturnContractorDiscountProfile(bool allContractors)
        {
            // With allContractors false, only contractors with a discount profile are returned.
            return _polaczenie.ZwrocTabele("select kontr_id, skrot, nazwa, nr_profilu from kontrahent where @p0 or nr_profilu is not null order by kontr_id", allContractors);
        }

        /// <summary>
        /// Minimalne marże kontrahenta w bazach rabatowych.
        /// </summary>
        public CLKontrGrupaMarza[] ZaladujKontrGrupaMarza(int kontr_id)
        {
            // The left join keeps discounts whose base has no name row, and their name comes back
            // as "".
            return _polaczenie.ZwrocTabele(
                "select r.baza, b.nazwa, r.min_marza from kontrahent_rabat r left join baza_rabatowa b on b.baza = r.baza " +
                "where r.kontr_id = @p0 and r.min_marza is not null order by r.baza", kontr_id).Rows.Cast<DataRow>()
                .Select(w => new CLKontrGrupaMarza { Baza = (int)w["baza"], Nazwa = w["nazwa"].ToString(), Marza = (decimal)w["min_marza"] }).ToArray();
        }

        public void SaveMotoProfit(string nip, DateTime dateFrom, string segment, decimal multiplier)
        {
            // The NIP is stored as digits only and the date without its time, matching the
            // stripped comparison and the data_od <= current_date test in AktualnyMotoProfit.
            _polaczenie.WykonajPolecenie("insert into motoprofit (nip, data_od, segment, mnoznik) values (regexp_replace(@p0, '[^0-9]', '', 'g'), @p1, @p2, @p3)",
                nip, dateFrom.Date, segment, multiplier);
        }

        /// <summary>
        /// Mnożnik MotoProfit obowiązujący dziś dla NIP-u kontrahenta; null gdy go nie ma.
        /// </summary>
        public decimal? ZwrocMotoProfitMnoznik(int kontr_id)
        {
            // The query returns no row when no entry is valid today, which comes back as null.
            return (decimal?)_polaczenie.ZwrocWartosc(AktualnyMotoProfit("mnoznik"), kontr_id);
        }

        public string ZwrocMotoProfitSegment(int kontr_id)
        {
            return (string)_polaczenie.ZwrocWartosc(AktualnyMotoProfit("segment"), kontr_id);
        }

        private static string AktualnyMotoProfit(string kolumna)
        {
            // The latest entry with data_od not after today wins, and ties go to the highest id;
            // for example, entries from the 1st and the 10th, read on the 5th, give the 1st.
            return "select m." + kolumna + " from motoprofit m join kontrahent k on " + NipCyfry.Replace("nip", "k.nip") + " = m.nip " +
                "where k.kontr_id = @p0 and m.data_od <= current_date order by m.data_od desc, m.id desc limit 1";
        }

        public DataTable ZaladujSlownikSposobPlatnosci()
        {
            return _polaczenie.ZwrocTabele("select * from sposob_platnosci order by sposob_plat_id");
        }

        public DataTable ZaladujSlownikObsluga()
        {
            return _polaczenie.ZwrocTabele("select * from obsluga order by obsluga_id");
        }

        public List<string> ZaladujSlownikFaktor()
        {
            return _polaczenie.ZwrocWiersze("select nazwa from faktor order by nazwa").ToList();
        }

        /// <summary>
        /// Statusy spółek "numer|nazwa"; odwrocony zamienia nazwy kolejnych numerów miejscami.
        /// </summary>
        public string[] ZwrocStatusySpolek(bool odwrocony)
        {
            // Reversing pairs each nr with the name of (max + min − nr), so numbers 1–4 swap 1↔4
            // and 2↔3. The inner join drops a row whose mirror number does not exist.
            return _polaczenie.ZwrocWiersze("select s.nr || '|' || n.nazwa from status_spolki s join status_spolki n on n.nr = case when @p0 then " +
                "(select max(nr) + min(nr) from status_spolki) - s.nr else s.nr end order by s.nr", odwrocony);
        }

        public string[] ZwrocNumeryPesel(int kontrId)
        {
            return _polaczenie.ZwrocWiersze("select pesel from kontrahent_pesel where kontr_id = @p0 order by pesel", kontrId);
        }

        /// <summary>
        /// Zastępuje numery PESEL kontrahenta podanymi.
        /// </summary>
        public bool ZapiszNumeryPesel(int kontrId, string[] numeryPesel, int uzytId)
        {
            // Delete then insert replaces the whole set, so an empty array clears every PESEL; the
            // result is always true.
            _polaczenie.WykonajPolecenie("delete from kontrahent_pesel where kontr_id = @p0", kontrId);
            foreach (string pesel in numeryPesel)
                _polaczenie.WykonajPolecenie("insert into kontrahent_pesel (kontr_id, pesel, uzyt_id) values (@p0, @p1, @p2)", kontrId, pesel, uzytId);
            return true;
        }

        #endregion

        #region Wierzytelności, oferta, rezerwacje

        /// <summary>
        /// Przeterminowanie najstarszej niezapłaconej wierzytelności kontrahenta (albo wszystkich o tym NIP-ie,
        /// gdy kontr_id = -1) w dniach: "+n" po terminie, "-n" przed terminem; null gdy nie ma wierzytelności.
        /// Wierzytelności z WZ liczą się tylko z wz_jako_wierzytelnosc; wz_kwota to ich niezapłacona suma.
        /// </summary>
        public string ZwrocAktualnePrzeterminowanie(int kontr_id, string nip, bool wz_jako_wierzytelnosc, int filia, out decimal wz_kwota)
        {
            // dni is today minus the oldest due date among unpaid claims; WZ claims count there
            // only when the flag (@p2) is set, but wz_kwota always sums unpaid WZ claims. With
            // kontr_id -1, every contractor with the same NIP digits is included, and filia -1
            // means all branches. A null nip is sent as "".
            DataRow stan = _polaczenie.ZwrocTabele(
                "select current_date - min(w.termin_platnosci) filter (where w.wz = 'N' or @p2) as dni, " +
                "coalesce(sum(w.kwota - w.zaplacono) filter (where w.wz = 'T'), 0) as wz_kwota from wierzytelnosc w join kontrahent k on k.kontr_id = w.kontr_id " +
                "where w.kwota > w.zaplacono and (k.kontr_id = @p0 or (@p0 = -1 and " + NipCyfry.Replace("nip", "k.nip") + " = regexp_replace(@p1, '[^0-9]', '', 'g'))) " +
                "and (@p3 = -1 or w.filia_id = @p3)", kontr_id, nip ?? "", wz_jako_wierzytelnosc, filia).Rows[0];
            // coalesce makes the WZ sum 0 when there are none, so the cast never meets NULL.
            wz_kwota = (decimal)stan["wz_kwota"];
            // The format puts a sign on non-zero values: 10 days overdue gives "+10", due in 3
            // days gives "-3", and due today gives "0". No qualifying claim leaves min NULL and
            // returns null.
            return stan["dni"] is DBNull ? null : ((int)stan["dni"]).ToString("+0;-0;0");
        }

        /// <summary>
        /// Przenosi pozycję oczekującą do innego kontrahenta (dołączając ją do jego pozycji z tym samym indeksem),
        /// z przelicz_cene w walucie nr_waluty; zwraca cenę pozycji u nowego kontrahenta, -1 gdy pozycji nie ma.
        /// </summary>
        public decimal ZmienKontrahentaOczek(int poz_id, int kontr_id_new, int nr_waluty, int uzyt_id, bool przelicz_cene)
        {
            // p reads the position and converts its price by old rate over new rate to 2 decimals:
            // 100 at rate 4.00 moved to rate 1.00 gives 400.00. If the new contractor already has
            // a waiting position with the same indeks, its quantity grows by this one's, the
            // source is deleted, and that existing (unconverted) price is returned. Otherwise the
            // row itself is moved with the converted price and currency. All sub-statements share
            // one snapshot and decide through istniejaca's returned rows; -1 means poz_id was not
            // found.
            return Convert.ToDecimal(_polaczenie.ZwrocWartosc(
                "with p as (select o.*, case when @p4 then round(o.cena * (select kurs from waluta where nr_waluty = o.nr_waluty) / " +
                "(select kurs from waluta where nr_waluty = @p2), 2) else o.cena end as nowa_cena, case when @p4 then @p2 else o.nr_waluty end as nowa_waluta " +
                "from pozycja_oczekujaca o where o.poz_id = @p0), " +
                "istniejaca as (update pozycja_oczekujaca o set ilosc = o.ilosc + p.ilosc, uzyt_id = @p3 from p " +
                "where o.kontr_id = @p1 and o.indeks = p.indeks and o.poz_id <> p.poz_id returning o.poz_id, o.cena), " +
                "usunieta as (delete from pozycja_oczekujaca where poz_id = @p0 and exists (select 1 from istniejaca)), " +
                "przeniesiona as (update pozycja_oczekujaca o set kontr_id = @p1, cena = p.nowa_cena, nr_waluty = p.nowa_waluta, uzyt_id = @p3 from p " +
                "where o.poz_id = p.poz_id and not exists (select 1 from istniejaca) returning o.cena) " +
                "select coalesce((select min(cena) from istniejaca), (select cena from przeniesiona), -1)",
                poz_id, kontr_id_new, nr_waluty, uzyt_id, przelicz_cene));
        }

        /// <summary>
        /// Zaległe (po terminie) rezerwacje kontrahenta: "indeks|blokada|zlecenia|specyfikacja|termin".
        /// </summary>
        public string[] RaportRezerwacjiZaleglych(int kontrId)
        {
            // Only reservations whose deadline is before today count, ordered by deadline and then
            // indeks.
            return _polaczenie.ZwrocWiersze("select indeks || '|' || ilosc_blokady || '|' || ilosc_zlecenia || '|' || ilosc_specyfikacji || '|' || termin from rezerwacja " +
                "where kontr_id = @p0 and termin < current_date order by termin, indeks", kontrId);
        }

        #endregion

        #region EDI

        public DataTable ZwrocEdiKontrahenta(int kontrId)
        {
            return _polaczenie.ZwrocTabele("select * from edi_kontrahent where kontr_id = @p0", kontrId);
        }

        /// <summary>
        /// Zapisuje ustawienia EDI kontrahenta i zwraca ich numer; -1 gdy nie ma kontrahenta.
        /// </summary>
        public int ZapiszEdiKontrahenta(int kontrId, string skrot, string nazwa, string ediId, string ediIdType, string miejscowosc, string kod,
            string ulicaNr, string panstwo, string nip, bool aktywny, string ediIdNasze, string ediIdTypeNasze, string dodatkoweDane, string wymianaTyp,
            string login, string haslo, string apiId, string kodUmowy, string host)
        {
            // The order of this array is also the order of the parameters, so kontr_id is @p0 and
            // each later column is @p1, @p2 and so on.
            string[] kolumny = { "kontr_id", "skrot", "nazwa", "edi_id", "edi_id_type", "miejscowosc", "kod", "ulica_nr", "panstwo", "nip", "aktywny",
                "edi_id_nasze", "edi_id_type_nasze", "dodatkowe_dane", "wymiana_typ", "login", "haslo", "api_id", "kod_umowy", "host" };
            // The insert selects values only when the contractor exists, so an unknown kontrId
            // writes nothing and gives -1. On conflict every column except kontr_id is
            // overwritten, and the id comes back from both the insert and the update path; aktywny
            // is stored as 'T' or 'N'.
            return Convert.ToInt32(_polaczenie.ZwrocWartosc(
                "with zapis as (insert into edi_kontrahent (" + string.Join(", ", kolumny) + ") select " +
                string.Join(", ", kolumny.Select((k, i) => "@p" + i)) + " where exists (select 1 from kontrahent where kontr_id = @p0) on conflict (kontr_id) do update set " +
                string.Join(", ", kolumny.Skip(1).Select(k => k + " = excluded." + k)) + " returning id) select coalesce((select id from zapis), -1)",
                kontrId, skrot, nazwa, ediId, ediIdType, miejscowosc, kod, ulicaNr, panstwo, nip, aktywny ? "T" : "N", ediIdNasze, ediIdTypeNasze,
                dodatkoweDane, wymianaTyp, login, haslo, apiId, kodUmowy, host));
        }

        public DataTable DajKontrahentowEdi()
        {
            // Only active EDI setups are returned, each with the contractor's own skrot under a
            // separate name.
            return _polaczenie.ZwrocTabele("select e.*, k.skrot as skrot_kontrahenta from edi_kontrahent e join kontrahent k on k.kontr_id = e.kontr_id where e.aktywny = 'T' order by e.kontr_id");
        }

        public int ZapiszEdiTransmisja(string unb_0020, string dialekt, DateTime dataUtworzenia, DateTime dataTransmisji, int nadawcaId, int odbiorcaId,
            string kontekst, string transmisja, string status, int powiazana, int dokId, int uzytkownikId)
        {
            // Returns the id of the new transmission row.
            return (int)_polaczenie.ZwrocWartosc(
                "insert into edi_transmisja (unb_0020, dialekt, data_utworzenia, data_transmisji, nadawca_id, odbiorca_id, kontekst, transmisja, status, powiazana, dok_id, uzyt_id) " +
                "values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11) returning transmisja_id",
                unb_0020, dialekt, dataUtworzenia, dataTransmisji, nadawcaId, odbiorcaId, kontekst, transmisja, status, powiazana, dokId, uzytkownikId);
        }

        /// <summary>
        /// Transmisje EDI spełniające podane warunki; -1 i pusty tekst nie zawężają.
        /// </summary>
        public DataTable ZwrocEdiTransmisje(int transmisjaId, string unb_0020, int nadawcaId, int odbiorcaId, string kontekst, string status, int powiazana, int dokid)
        {
            // Each condition is off when its argument is -1 or null/empty, so all defaults return
            // every transmission.
            return _polaczenie.ZwrocTabele(
                "select * from edi_transmisja where (@p0 = -1 or transmisja_id = @p0) and (coalesce(@p1, '') = '' or unb_0020 = @p1) " +
                "and (@p2 = -1 or nadawca_id = @p2) and (@p3 = -1 or odbiorca_id = @p3) and (coalesce(@p4, '') = '' or kontekst = @p4) " +
                "and (coalesce(@p5, '') = '' or status = @p5) and (@p6 = -1 or powiazana = @p6) and (@p7 = -1 or dok_id = @p7) order by transmisja_id",
                transmisjaId, unb_0020, nadawcaId, odbiorcaId, kontekst, status, powiazana, dokid);
        }

        public DataTable ZwrocEdiMapowanieJednostekMiar(int kontrId)
        {
            return _polaczenie.ZwrocTabele("select * from edi_jednostka where kontr_id = @p0 order by id_jednostki", kontrId);
        }

        public void ZapiszEdiMapowanieJednostekMiar(int kontrId, int idJednostki, string nazwa)
        {
            // Upsert on the contractor and unit pair, so saving again only replaces the name.
            _polaczenie.WykonajPolecenie("insert into edi_jednostka (kontr_id, id_jednostki, nazwa) values (@p0, @p1, @p2) " +
                "on conflict (kontr_id, id_jednostki) do update set nazwa = excluded.nazwa", kontrId, idJednostki, nazwa);
        }

        #endregion

        #region PNA

        public DataTable ZwrocListeMiejscowosciDlaKodu(string kodPna)
        {
            return _polaczenie.ZwrocTabele("select distinct miejscowosc from pna where kod = @p0 order by 1", kodPna);
        }

        public DataTable ZwrocListeKodowDlaMiejscowosci(string miejscowosc)
        {
            // ilike makes the town match case-insensitive, and % or _ act as wildcards.
            return _polaczenie.ZwrocTabele("select distinct kod from pna where miejscowosc ilike @p0 order by 1", miejscowosc);
        }

        /// <summary>
        /// Strona PNA od rekordu odNumeru (od 0); kolumna i kierunek sortowania spoza listy dają sortowanie po kodzie rosnąco.
        /// </summary>
        public DataTable ZwrocStronePna(int odNumeru, int rozmiar, string kolumnaSortowania, string kierunekSortowania, string filtr)
        {
            // The sort column is pasted into SQL, so only names listed in KolumnyPna are accepted.
            string kolumna = KolumnyPna.Contains(kolumnaSortowania) ? kolumnaSortowania : "kod";
            // Only "desc", in any case, gives a descending sort; everything else is ascending.
            string kierunek = string.Equals(kierunekSortowania, "desc", StringComparison.OrdinalIgnoreCase) ? " desc" : "";
            // The extra sort keys give a stable order, so offset paging neither repeats nor skips
            // rows; the filter searches all five fields joined by spaces.
            return _polaczenie.ZwrocTabele(
                "select * from pna where coalesce(@p2, '') = '' or concat_ws(' ', kod, miejscowosc, gmina, powiat, wojewodztwo) ilike '%' || @p2 || '%' " +
                "order by " + kolumna + kierunek + ", kod, miejscowosc, gmina offset @p0 limit @p1", odNumeru, rozmiar, filtr);
        }

        public DataTable ZwrocWojewodztwa()
        {
            return _polaczenie.ZwrocTabele("select distinct wojewodztwo from pna where wojewodztwo is not null order by 1");
        }

        public bool SprawdzUnikalnoscPna(string kod, string miejscowosc, string gmina)
        {
            // "is not distinct from" lets a NULL gmina match a stored NULL; true means no such row
            // exists yet.
            return _polaczenie.ZwrocWartosc("select 1 from pna where kod = @p0 and miejscowosc = @p1 and gmina is not distinct from @p2", kod, miejscowosc, gmina) == null;
        }

        public bool ZapiszNowyPna(string kod, string miejscowosc, string gmina, string powiat, string wojewodztwo)
        {
            // The uniqueness check runs first, so a duplicate returns false without inserting.
            return SprawdzUnikalnoscPna(kod, miejscowosc, gmina) && _polaczenie.WykonajPolecenie(
                "insert into pna (kod, miejscowosc, gmina, powiat, wojewodztwo) values (@p0, @p1, @p2, @p3, @p4)", kod, miejscowosc, gmina, powiat, wojewodztwo) > 0;
        }

        public bool AktualizujIstnejacyPna(string staryPna, string staraMiejscowosc, string staraGmina, string nowyPna, string nowaMiejscowosc,
            string nowaGmina, string nowyPowiat, string noweWojewodztwo)
        {
            // The old row is located the same NULL-aware way; false when no row matched.
            return _polaczenie.WykonajPolecenie(
                "update pna set kod = @p3, miejscowosc = @p4, gmina = @p5, powiat = @p6, wojewodztwo = @p7 " +
                "where kod = @p0 and miejscowosc = @p1 and gmina is not distinct from @p2",
                staryPna, staraMiejscowosc, staraGmina, nowyPna, nowaMiejscowosc, nowaGmina, nowyPowiat, noweWojewodztwo) > 0;
        }

        /// <summary>
        /// Czy kod z miejscowością ma jakiś kontrahent.
        /// </summary>
        public bool SprawdzWykorzystaniePna(string kod, string miejscowosc)
        {
            return _polaczenie.ZwrocWartosc("select 1 from kontrahent where kod = @p0 and miejscowosc = @p1 limit 1", kod, miejscowosc) != null;
        }

        public bool UsunPna(string kod, string miejscowosc, string gmina)
        {
            // A NULL gmina matches NULL the same way as in the uniqueness check.
            return _polaczenie.WykonajPolecenie("delete from pna where kod = @p0 and miejscowosc = @p1 and gmina is not distinct from @p2", kod, miejscowosc, gmina) > 0;
        }

        /// <summary>
        /// 0 - para jest w PNA, 1 - kodu nie ma w PNA, 2 - kod jest, ale bez tej miejscowości,
        /// 3 - w miejscowości wpisano kod pocztowy.
        /// </summary>
        public int SprawdzPoprawnoscKodMiejscowosc(string kod, string miejscowosc)
        {
            // The order of the cases matters: a town that looks like a postal code ("12-345" or
            // "12345") gives 3 before anything else. Then a matching pair, with the town compared
            // case-insensitively, gives 0, the code alone gives 2, and otherwise 1. A null town is
            // sent as "".
            return Convert.ToInt32(_polaczenie.ZwrocWartosc(
                "select case when @p1 ~ '^[0-9]{2}-?[0-9]{3}$' then 3 when exists (select 1 from pna where kod = @p0 and miejscowosc ilike @p1) then 0 " +
                "when exists (select 1 from pna where kod = @p0) then 2 else 1 end", kod, miejscowosc ?? ""));
        }

        #endregion

        private int[] Liczby(string sql, params object[] parametry)
        {
            // Converts the first column of every row to int, keeping the query's order.
            return _polaczenie.ZwrocTabele(sql, parametry).Rows.Cast<DataRow>().Select(w => Convert.ToInt32(w[0])).ToArray();
        }

        #region WSMotoKlient: blokada i limit kupiecki
        /// <summary>Powód blokady kontrahenta dla zamówień i cen online ("" gdy brak): nieaktywny albo zablokowany.</summary>
        public string ZwrocBlokadeKontrahentaPH(DataRow dr, ref bool blokowac)
        {
            // Inactivity is checked first, so a contractor both inactive and blocked reports
            // "Kontrahent nieaktywny".
            string b = dr["aktywny"].ToString() != "T" ? "Kontrahent nieaktywny" : dr["blokada"].ToString() == "T" ? "Kontrahent zablokowany" : "";
            // The ref flag is true exactly when a reason was found.
            blokowac = b != "";
            return b;
        }

        /// <summary>Limit kupiecki kontrahenta (limit_kupiecki) i jego wykorzystanie: niezapłacona część wierzytelności.</summary>
        public bool ZwrocLimityKupieckie(DataRow dr, out decimal limit, out decimal wykorzystany)
        {
            // The contractor in dr must exist, because the first row is read without a check; the
            // usage is the unpaid remainder of all its claims, 0 when there are none.
            DataRow w = _polaczenie.ZwrocTabele("select limit_kupiecki, coalesce((select sum(kwota - zaplacono) from wierzytelnosc where kontr_id = @p0), 0) as w " +
                "from kontrahent where kontr_id = @p0", Convert.ToInt32(dr["kontr_id"])).Rows[0];
            limit = (decimal)w[0];
            wykorzystany = (decimal)w[1];
            // Always true; the values are passed back through the out parameters.
            return true;
        }
        #endregion
    }
}
