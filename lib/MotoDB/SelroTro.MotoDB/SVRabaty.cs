/*
 * Keeps discount data in four tables. kontrahent_rabat holds a client's own discount per base,
 * baza_rabatowa is the group dictionary, profil_rabatowy holds profiles, and slow_rab holds group
 * values inside profiles. Client discounts travel as "rabat|priorytet" strings keyed by base
 * number; the private Zapisz parses one such string and upserts one row, and both the replace and
 * the import paths go through it. Group and profile edits enforce unique names inside the SQL and
 * report success only when exactly one row is affected. Deleting a group first asks
 * SprawdzPodpiecieGrupyRabatowej whether anything still refers to it.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Indywidualne rabaty kontrahenta w bazach rabatowych (rabaty przychodzą jako baza → "rabat|priorytet"),
    /// słownik grup rabatowych (bazy rabatowe), profile rabatowe i wartości rabatów grup w profilach (slow_rab).
    /// </summary>
    public class SVRabaty
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>
        /// Rabaty kontrahenta; baza wybiera zwracane pole: 0 - wszystkie ("baza|rabat|nazwa|s_indeks|zeruj|…"), 1 - nazwa,
        /// 2 - s_indeks, 3 - rabat, 4 - zeruj, 5 - czas, 6 - offer_date, 7 - id, 8 - od, 9 - do,
        /// 10 - kurs, 11 - indeks_oryg, 12 - priorytet; inna wartość - null.
        /// </summary>
        public List<string> ZwrocRabatyKontrahenta(int kontr_id, int baza, bool zerowac_ujemne)
        {
            if (baza < 0 || baza > 12)
                return null;
            // Negative discounts are shown as 0.00 only when zerowac_ujemne is set. Base names
            // come from a left join, so a base missing from the dictionary gives an empty name.
            // For baza 0 the row's fields are joined in the order baza, rabat, nazwa, s_indeks,
            // zeruj and then the rest. Any other baza is used as a column index into the select,
            // and DBNull becomes an empty string.
            return _polaczenie.ZwrocTabele(
                "select r.baza, b.nazwa, r.s_indeks, case when @p1 and r.rabat < 0 then 0.00 else r.rabat end as rabat, r.zeruj, r.czas, " +
                "r.offer_date, r.id, r.data_od, r.data_do, r.kurs, r.indeks_oryg, r.priorytet " +
                "from kontrahent_rabat r left join baza_rabatowa b on b.baza = r.baza where r.kontr_id = @p0 order by r.baza",
                kontr_id, zerowac_ujemne).Rows.Cast<DataRow>()
                .Select(r => baza == 0 ? string.Join("|", new[] { 0, 3, 1, 2, 4, 5, 6, 7, 8, 9, 10, 11, 12 }.Select(i => r[i])) : r[baza].ToString()).ToList();
        }

        /// <summary>
        /// Zastępuje rabaty kontrahenta podanymi, z bazami bez bezpiecznika i minimalnymi marżami ("baza|min_marza").
        /// </summary>
        public bool ZapiszRabatyKontrahenta(int kontr_id, Dictionary<int, string> rabaty, int[] brak_bezpiecznika, string[] min_marza)
        {
            // Each margin string is split at '|' and its first part is parsed as the base number.
            // A string without '|', a non-numeric base or a repeated base throws before anything
            // is deleted.
            Dictionary<int, string> marze = (min_marza ?? new string[0]).Select(m => m.Split('|')).ToDictionary(m => int.Parse(m[0]), m => m[1]);
            // Every current discount of the client is removed first, so any base absent from all
            // three inputs has no row afterwards.
            _polaczenie.WykonajPolecenie("delete from kontrahent_rabat where kontr_id = @p0", kontr_id);
            // The union visits every base named in any of the inputs, each one once. A base that
            // appears only in brak_bezpiecznika or min_marza still gets a row, with an empty
            // discount.
            foreach (int baza in rabaty.Keys.Union(brak_bezpiecznika ?? new int[0]).Union(marze.Keys))
            {
                string marza;
                marze.TryGetValue(baza, out marza);
                // bezpiecznik is 'N' for bases listed in brak_bezpiecznika and 'T' otherwise;
                // marza stays null when the base has no margin entry.
                Zapisz(kontr_id, baza, rabaty.ContainsKey(baza) ? rabaty[baza] : null, brak_bezpiecznika?.Contains(baza) == true ? "N" : "T", marza);
            }
            return true;
        }

        /// <summary>
        /// Dopisuje lub zmienia rabaty podanych baz, pozostałe zostają.
        /// </summary>
        public bool ImportujRabatyKontrahenta(int kontr_id, Dictionary<int, string> rabaty)
        {
            // Nothing is deleted here. On conflict only rabat, priorytet and czas change, so an
            // existing bezpiecznik and min_marza survive the import.
            foreach (KeyValuePair<int, string> rabat in rabaty)
                Zapisz(kontr_id, rabat.Key, rabat.Value, "T", null);
            return true;
        }

        public void UsunRabatyIndywidualne(int kontr_id)
        {
            _polaczenie.WykonajPolecenie("delete from kontrahent_rabat where kontr_id = @p0", kontr_id);
        }

        private void Zapisz(int kontr_id, int baza, string rabatPriorytet, string bezpiecznik, string min_marza)
        {
            // A null value becomes "|", which gives an empty discount and an empty priority. A
            // string without '|' has no rabat[1] and throws. For example, "12,5|3" gives discount
            // 12.5 and priority 3.
            string[] rabat = (rabatPriorytet ?? "|").Split('|');
            // Empty parts become null, and a comma decimal separator is turned into a dot before
            // the numeric cast. A missing priority is stored as 0. For an existing client and
            // base, only rabat, priorytet and czas are replaced.
            _polaczenie.WykonajPolecenie(
                "insert into kontrahent_rabat (kontr_id, baza, rabat, priorytet, bezpiecznik, min_marza) " +
                "values (@p0, @p1, replace(nullif(@p2, ''), ',', '.')::numeric, coalesce(nullif(@p3, '')::int, 0), @p4, replace(nullif(@p5, ''), ',', '.')::numeric) " +
                "on conflict (kontr_id, baza) do update set rabat = excluded.rabat, priorytet = excluded.priorytet, czas = now()",
                kontr_id, baza, rabat[0], rabat[1], bezpiecznik, min_marza);
        }

        #region Grupy rabatowe

        /// <summary>
        /// Słownik grup rabatowych: "nr_grupy|nazwa".
        /// </summary>
        public List<string> ZwrocGrupyRabatowe()
        {
            return _polaczenie.ZwrocWiersze("select baza || '|' || nazwa from baza_rabatowa order by baza").ToList();
        }

        /// <summary>
        /// Zapisuje nową grupę (oznaczoną jako nowa), jeśli nie ma grupy o tej nazwie.
        /// </summary>
        public bool ZapiszGrupeRabatowa(string nazwaGrupy)
        {
            // The new group number is one above the current highest, or 1 in an empty table. The
            // insert runs only when no group already has that name, so a duplicate name returns
            // false.
            return _polaczenie.WykonajPolecenie(
                "insert into baza_rabatowa (baza, nazwa, nowa) select (select coalesce(max(baza), 0) + 1 from baza_rabatowa), @p0, 'T' " +
                "where not exists (select 1 from baza_rabatowa where nazwa = @p0)", nazwaGrupy) == 1;
        }

        public bool EdytujGrupeRabatowa(int nrGrupy, string nazwaGrupy)
        {
            // Renaming to a name that another group uses changes nothing and returns false.
            // Renaming a group to its own current name still succeeds.
            return _polaczenie.WykonajPolecenie(
                "update baza_rabatowa set nazwa = @p1 where baza = @p0 and not exists (select 1 from baza_rabatowa where nazwa = @p1 and baza <> @p0)",
                nrGrupy, nazwaGrupy) == 1;
        }

        public bool EdytujGrupeRabatowa(int nrGrupy, char prawoEdycji)
        {
            // Returns false when no group has that number.
            return _polaczenie.WykonajPolecenie("update baza_rabatowa set prawo_edycji = @p1 where baza = @p0", nrGrupy, prawoEdycji.ToString()) == 1;
        }

        /// <summary>
        /// 'T' - grupa usunięta; 'N' - grupa ma podpięcia (SprawdzPodpiecieGrupyRabatowej) albo jej nie ma.
        /// </summary>
        public char UsunGrupeRabatowa(int nrGrupy)
        {
            // Any non-empty report of links blocks the delete.
            if (SprawdzPodpiecieGrupyRabatowej(nrGrupy) != "")
                return 'N';
            return _polaczenie.WykonajPolecenie("delete from baza_rabatowa where baza = @p0", nrGrupy) == 1 ? 'T' : 'N';
        }

        /// <summary>
        /// Podpięcia grupy: "parametry_profili;" gdy profile mają dla niej niezerowy rabat, potem "kontrahenci:skrót,…;"
        /// (rabaty kontrahentów), "KC:nazwa,…;" (pozycje słownika kształtowania cen) i "FMM:skrót,…;" (kontrola
        /// minimalnej marży kontrahentów); "" gdy grupa nie ma podpięć.
        /// </summary>
        public string SprawdzPodpiecieGrupyRabatowej(int nrGrupy)
        {
            // concat skips null parts, and each section's subquery is null when it finds nothing,
            // so only the sections that apply appear. For example, a group used only by two
            // clients gives "kontrahenci:ABC,XYZ;". The profile section appears only when some
            // slow_rab value for the group is non-zero. The KC section names each entry by its
            // most specific level: price range first, then rotation, then subgroup, then the group
            // itself.
            return (string)_polaczenie.ZwrocWartosc(
                "select concat((select 'parametry_profili;' where exists (select 1 from slow_rab where nr_grupy_rabatowej = @p0 and wartosc <> 0)), " +
                "(select 'kontrahenci:' || string_agg(k.skrot, ',' order by k.skrot) || ';' from kontrahent_rabat r join kontrahent k on k.kontr_id = r.kontr_id where r.baza = @p0), " +
                "(select 'KC:' || string_agg(distinct coalesce(pc.nazwa, r.nazwa, p.nazwa, b.nazwa), ',') || ';' from slowniki_grupy_rabatowe s join baza_rabatowa b on b.baza = s.nr_grupy " +
                "left join podgrupa_rabatowa p on p.id = s.id_podgrupy left join rotacja r on r.rot_id = s.id_rotacji left join przedzial_cenowy pc on pc.id = s.id_przedzialu where s.nr_grupy = @p0), " +
                "(select 'FMM:' || string_agg(distinct k.skrot, ',') || ';' from kontrahent_grupa_rabatowa g join kontrahent k on k.kontr_id = g.kontr_id where g.nr_grupy = @p0 and g.min_marza is not null))",
                nrGrupy);
        }

        public int CountNewDiscountGroups()
        {
            // Counts groups still carrying the new-group flag that ZapiszGrupeRabatowa sets.
            return System.Convert.ToInt32(_polaczenie.ZwrocWartosc("select count(*) from baza_rabatowa where nowa = 'T'"));
        }

        /// <summary>
        /// Zdejmuje ze wszystkich grup znacznik nowej grupy.
        /// </summary>
        public void UpdateAllNewDiscountGroups()
        {
            _polaczenie.WykonajPolecenie("update baza_rabatowa set nowa = 'N' where nowa = 'T'");
        }

        /// <summary>
        /// Minimalna marża grupy rabatowej.
        /// </summary>
        public bool EdytujMinMarzeNaGrupie(int nr_grupy, decimal marza)
        {
            // Returns false when no group has that number.
            return _polaczenie.WykonajPolecenie("update baza_rabatowa set min_marza = @p1 where baza = @p0", nr_grupy, marza) == 1;
        }

        /// <summary>
        /// Minimalna marża grupy w słowniku kształtowania cen (pozycja samej grupy, we wszystkich profilach).
        /// </summary>
        public bool s_EdytujMinMarzeNaGrupie(int nr_grupy, decimal marza)
        {
            // Changes only each profile's entry with all three sub-level ids equal to 0. Returns
            // true when at least one profile had such an entry.
            return _polaczenie.WykonajPolecenie(
                "update slowniki_grupy_rabatowe set min_marza = @p1 where nr_grupy = @p0 and id_podgrupy = 0 and id_rotacji = 0 and id_przedzialu = 0",
                nr_grupy, marza) > 0;
        }

        public DataTable ZwrocGrupyRabatoweKsztaltowanieCeny()
        {
            return _polaczenie.ZwrocTabele("select baza, nazwa, prawo_edycji, min_marza, nowa from baza_rabatowa order by baza");
        }

        public DataTable ZwrocPrzedzialyCenoweKsztaltowanieCeny()
        {
            return _polaczenie.ZwrocTabele("select id, nazwa from przedzial_cenowy order by id");
        }

        public DataTable ZwrocRotacjeKsztaltowanieCeny()
        {
            return _polaczenie.ZwrocTabele("select rot_id, nazwa from rotacja order by rot_id");
        }

        #endregion

        #region Profile rabatowe

        /// <summary>
        /// Profile "nr_prof|nazwa", uporządkowane według nazwy (indeks "nazwa") albo numeru, malejąco gdy odwrocony.
        /// </summary>
        public string[] ZwrocProfileRabatowe(bool odwrocony, string indeks)
        {
            // The sort key is the name when indeks is "nazwa"; otherwise it is the number padded
            // to 10 digits, so text order matches numeric order ("0000000002" sorts before
            // "0000000010"). When odwrocony, the first order term is null for every row and the
            // descending second term decides. Otherwise the ascending first term decides.
            return _polaczenie.ZwrocWiersze(
                "select nr_prof || '|' || nazwa from profil_rabatowy, lateral (select case when @p1 = 'nazwa' then nazwa else lpad(nr_prof::text, 10, '0') end as klucz) k " +
                "order by case when @p0 then null else k.klucz end, k.klucz desc", odwrocony, indeks ?? "");
        }

        /// <summary>
        /// Profile "nr_prof|nazwa|znacznik".
        /// </summary>
        public string[] ZwrocProfileRabatoweZeZnacznikiem()
        {
            return _polaczenie.ZwrocWiersze("select nr_prof || '|' || nazwa || '|' || coalesce(znacznik, '') from profil_rabatowy order by nr_prof");
        }

        /// <summary>
        /// Profile ze znacznikiem, których używa koszyk: "nr_prof|nazwa|znacznik".
        /// </summary>
        public string[] ZwrocProfileRabatoweDlaKoszyka()
        {
            // Profiles whose znacznik is null or empty are left out.
            return _polaczenie.ZwrocWiersze("select nr_prof || '|' || nazwa || '|' || znacznik from profil_rabatowy where coalesce(znacznik, '') <> '' order by nr_prof");
        }

        public string ZwrocZnacznik(string nazwa)
        {
            return (string)_polaczenie.ZwrocWartosc("select znacznik from profil_rabatowy where nazwa = @p0", nazwa);
        }

        public bool DodajProfilRabatowy(string nazwa, string znacznik)
        {
            // A name already in use makes the insert do nothing, and the method returns false.
            return _polaczenie.WykonajPolecenie("insert into profil_rabatowy (nazwa, znacznik) values (@p0, @p1) on conflict (nazwa) do nothing", nazwa, znacznik) == 1;
        }

        public bool EdytujProfilRabatowy(int nrProfRab, string nazwa, string znacznik)
        {
            // The same name rule as for groups applies: a name taken by another profile returns
            // false and changes nothing.
            return _polaczenie.WykonajPolecenie(
                "update profil_rabatowy set nazwa = @p1, znacznik = @p2 where nr_prof = @p0 and not exists (select 1 from profil_rabatowy where nazwa = @p1 and nr_prof <> @p0)",
                nrProfRab, nazwa, znacznik) == 1;
        }

        /// <summary>
        /// Usuwa profil razem z jego wartościami rabatów (slow_rab).
        /// </summary>
        public bool UsunProfilRabatowy(int nrProfRab)
        {
            return _polaczenie.WykonajPolecenie("delete from profil_rabatowy where nr_prof = @p0", nrProfRab) == 1;
        }

        #endregion

        #region Wartości rabatów (slow_rab)

        /// <summary>
        /// Wartości rabatów "nr_grupy|nr_profilu|wartosc" wszystkich profili.
        /// </summary>
        public string[] ZwrocWartoscRabatowDlaProfili()
        {
            return ZwrocWartoscRabatowDlaProfili(-1);
        }

        /// <summary>
        /// Wartości rabatów "nr_grupy|nr_profilu|wartosc" profilu (-1 - wszystkich profili).
        /// </summary>
        public string[] ZwrocWartoscRabatowDlaProfili(int nrProf)
        {
            // Passing -1 turns off the profile filter. Rows are ordered by profile and then by
            // group.
            return _polaczenie.ZwrocWiersze(
                "select nr_grupy_rabatowej || '|' || nr_profilu || '|' || wartosc from slow_rab where @p0 = -1 or nr_profilu = @p0 order by nr_profilu, nr_grupy_rabatowej",
                nrProf);
        }

        public int ZwrocWartoscRabatu(int nr_grupy_rabatowej, int nr_profilu)
        {
            return System.Convert.ToInt32(_polaczenie.ZwrocWartosc(
                "select wartosc from slow_rab where nr_grupy_rabatowej = @p0 and nr_profilu = @p1", nr_grupy_rabatowej, nr_profilu));
        }

        public bool EdytujWartoscRabatu(int nrGrupy, int nrProfilu, decimal wartosc)
        {
            // An existing value for the group and profile pair is overwritten, and the upsert
            // reports one row either way, so true means the statement ran.
            return _polaczenie.WykonajPolecenie(
                "insert into slow_rab (nr_grupy_rabatowej, nr_profilu, wartosc) values (@p0, @p1, @p2) " +
                "on conflict (nr_grupy_rabatowej, nr_profilu) do update set wartosc = excluded.wartosc", nrGrupy, nrProfilu, wartosc) == 1;
        }

        /// <summary>
        /// Zapisuje w profilu wartości rabatów z listy "nr_grupy|wartosc" i zwraca wartości profilu po zapisie.
        /// </summary>
        public string[] ZapiszRabatyDoProfilu(int prof_id, string[] lista)
        {
            // All entries are written inside one transaction, through the connection that
            // WykonajWTransakcji hands in. Each "nr_grupy|wartosc" entry is split in SQL, with a
            // comma changed to a dot, so "7|12,5" sets group 7 to 12.5. The count of written
            // entries is discarded.
            _polaczenie.WykonajWTransakcji(polaczenie => lista.Count(pozycja => polaczenie.WykonajPolecenie(
                "insert into slow_rab (nr_grupy_rabatowej, nr_profilu, wartosc) values (split_part(@p1, '|', 1)::int, @p0, replace(split_part(@p1, '|', 2), ',', '.')::numeric) " +
                "on conflict (nr_grupy_rabatowej, nr_profilu) do update set wartosc = excluded.wartosc", prof_id, pozycja) == 1));
            // The result is read after the transaction has finished and holds only this profile's
            // values.
            return ZwrocWartoscRabatowDlaProfili(prof_id);
        }

        #endregion
    }
}
