/*
 * Data access for users, their client sessions, permissions and branches (filia), built as
 * parameterised SQL sent through one IConnectionHandler. Insert and update methods build their
 * column lists from the fixed order in PolaUzytkownika or PolaFilii, taking as many names as the
 * caller supplies values, and map each placeholder @pN to an argument position. Sessions work as a
 * pair: ZapiszSprawdzLogowanieUzytkownika replaces a user's row in logowanie_uzytkownika, and
 * CzyUzytkownikUbity lets the older client find that its guid is gone. Multi-step changes
 * (permission copy, session swap, branch assignment) run through WykonajWTransakcji, using the
 * handler it passes in.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelroTro.MotoDB.DanePodmiotu;
using SelroTro.MotoDB.DanePodmiotu.Models;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Użytkownicy, ich sesje, role i filie. Statusy zapisu: 'T' zapisano, 'N' nie zapisano
    /// (login lub skrót zajęty albo brak rekordu). Hasło przechowywane jest jako md5.
    /// </summary>
    public class SVUzytkownik
    {
        /// <summary>
        /// Kolejne pola ListaInsert / ListaUpdate użytkownika.
        /// </summary>
        private static readonly string[] PolaUzytkownika =
        {
            "imie", "nazwisko", "typ", "aktywny", "win_login", "sprzedawca", "handlowiec", "magazynier",
            "obsluga_kontrahentow", "obsluga_artykulow", "product_manager"
        };

        /// <summary>
        /// Kolejne pola lista_insert / lista_update filii (z rzutowaniem wartości tekstowej).
        /// </summary>
        private static readonly string[] PolaFilii =
        {
            "nazwa", "ulica", "kod_pocztowy", "miejscowosc", "nip", "centrala", "filia_nadrzedna"
        };

        /// <summary>
        /// Shared select list for the user reads below; it leaves out haslo, so these queries never
        /// return the stored md5 hash.
        /// </summary>
        private const string KolumnyUzytkownika =
            "uzyt_id, login, win_login, imie, nazwisko, typ, aktywny, kod_kreskowy, sprzedawca, handlowiec, magazynier, " +
            "obsluga_kontrahentow, obsluga_artykulow, product_manager";

        /// <summary>
        /// Each SVUzytkownik creates its own SimpleConnectionHandler, and every method below goes
        /// through it.
        /// </summary>
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>
        /// Aktywny użytkownik o podanym loginie i haśle albo o podanym loginie Windows.
        /// </summary>
        public DataTable ZwrocDaneUzytkownika(string login, string winLogin, string haslo)
        {
            // @p0 is login, @p1 winLogin and @p2 haslo. The Windows branch applies only when
            // winLogin is non-empty; coalesce turns null into '', so a null winLogin never
            // matches. Otherwise login and the md5 of haslo must both match. Inactive users are
            // excluded in both cases.
            return _polaczenie.ZwrocTabele(
                "select " + KolumnyUzytkownika + " from uzytkownik where aktywny = 'T' " +
                "and ((login = @p0 and haslo = md5(@p2)) or (coalesce(@p1, '') <> '' and win_login = @p1))",
                login, winLogin, haslo);
        }

        public string[] ZwrocSlownikUzytkownikow()
        {
            // The condition "true" lists every user, active or not.
            return Slownik("true");
        }

        public DataTable ZwrocUzytkownikow(char typ, bool tylko_aktywni)
        {
            // typ is sent as a one-character string. With tylko_aktywni false, "not @p1" is true,
            // so inactive users are returned too.
            return _polaczenie.ZwrocTabele(
                "select " + KolumnyUzytkownika + " from uzytkownik where typ = @p0 and (not @p1 or aktywny = 'T') order by uzyt_id",
                typ.ToString(), tylko_aktywni);
        }

        public DataTable ZwrocUzytkownika(int uzyt_id)
        {
            return _polaczenie.ZwrocTabele("select " + KolumnyUzytkownika + " from uzytkownik where uzyt_id = @p0", uzyt_id);
        }

        public char ZapiszUzytkownika(string[] ListaInsert, string login, string haslo, out int uzyt_id)
        {
            // Values map to PolaUzytkownika by position. With ListaInsert = {imie, nazwisko}, the
            // statement inserts login, haslo, imie and nazwisko from @p0, md5(@p1), @p2 and @p3.
            // If the login is already taken, on conflict do nothing returns no row, so id is null
            // and the method reports 'N' with uzyt_id -1.
            string[] pola = PolaUzytkownika.Take(ListaInsert.Length).ToArray();
            object id = _polaczenie.ZwrocWartosc(
                "insert into uzytkownik (login, haslo" + string.Concat(pola.Select(p => ", " + p)) + ") values (@p0, md5(@p1)" +
                string.Concat(pola.Select((p, i) => ", @p" + (i + 2))) + ") on conflict (login) do nothing returning uzyt_id",
                new object[] { login, haslo }.Concat(ListaInsert).ToArray());
            uzyt_id = id == null ? -1 : Convert.ToInt32(id);
            return id == null ? 'N' : 'T';
        }

        /// <summary>
        /// Zmienia pola użytkownika; z sprawdzLoginHaslo także login i hasło, o ile login nie należy
        /// do innego użytkownika.
        /// </summary>
        public char AktualizujUzytkownika(string[] ListaUpdate, int uzyt_id, string login, string haslo, bool sprawdzLoginHaslo)
        {
            // Placeholders 0–3 are fixed (uzyt_id, login, haslo, flag), so list values start at
            // @p4. Three values give "imie = @p4, nazwisko = @p5, typ = @p6". login and the md5 of
            // haslo are added to the set list only when sprawdzLoginHaslo is true.
            string zmiany = string.Join(", ", PolaUzytkownika.Take(ListaUpdate.Length).Select((p, i) => p + " = @p" + (i + 4))
                .Concat(sprawdzLoginHaslo ? new[] { "login = @p1", "haslo = md5(@p2)" } : new string[0]));
            // With no values and no login change there is nothing to set, so 'N' is returned
            // without a database call.
            if (zmiany == "")
                return 'N';
            // The exists guard applies only when @p3 is true: if another user already has the new
            // login, no row is updated and the result is 'N'. An unknown uzyt_id also gives 'N'.
            int zmienione = _polaczenie.WykonajPolecenie(
                "update uzytkownik set " + zmiany + " where uzyt_id = @p0 " +
                "and not (@p3 and exists (select 1 from uzytkownik where login = @p1 and uzyt_id <> @p0))",
                new object[] { uzyt_id, login, haslo, sprawdzLoginHaslo }.Concat(ListaUpdate).ToArray());
            return zmienione > 0 ? 'T' : 'N';
        }

        public bool UsunUzytkownika(int uzyt_id)
        {
            return _polaczenie.WykonajPolecenie("delete from uzytkownik where uzyt_id = @p0", uzyt_id) > 0;
        }

        public bool ZmienHasloUzytkownika(int uzyt_id, string noweHaslo)
        {
            // Stores the md5 of the new password, as on insert; returns false when no user has
            // this id.
            return _polaczenie.WykonajPolecenie("update uzytkownik set haslo = md5(@p1) where uzyt_id = @p0", uzyt_id, noweHaslo) > 0;
        }

        /// <summary>
        /// Zastępuje uprawnienia użytkownika uzyt_id_do w filii filiaIdDo uprawnieniami
        /// użytkownika uzyt_id_z w filii filiaIdZ.
        /// </summary>
        public bool KopiujUprawnienia(int uzyt_id_z, int uzyt_id_do, int filiaIdZ, int filiaIdDo)
        {
            // The source codes are read before the target is cleared. If source and target are the
            // same user and branch, the same codes are reinserted instead of lost. All statements
            // use p, the handler supplied by WykonajWTransakcji.
            return _polaczenie.WykonajWTransakcji(p =>
            {
                DataTable kody = p.ZwrocTabele("select kod from uprawnienie_uzytkownika where uzyt_id = @p0 and filia_id = @p1", uzyt_id_z, filiaIdZ);
                p.WykonajPolecenie("delete from uprawnienie_uzytkownika where uzyt_id = @p0 and filia_id = @p1", uzyt_id_do, filiaIdDo);
                foreach (DataRow kod in kody.Rows)
                    p.WykonajPolecenie("insert into uprawnienie_uzytkownika (uzyt_id, filia_id, kod) values (@p0, @p1, @p2)", uzyt_id_do, filiaIdDo, kod["kod"]);
                return true;
            });
        }

        /// <summary>
        /// Nadaje użytkownikowi kod EAN-13 z puli wewnętrznej (prefiks 29) i zwraca go.
        /// </summary>
        public string GenerujKodKreskowy(int uzytId)
        {
            // The code has twelve digits: "29", then the id zero-padded to ten. The digits get
            // weights 1,3,1,3…, and the check digit brings the sum to a multiple of ten. For
            // uzytId 5, "290000000005" sums to 2·1 + 9·3 + 5·3 = 44, so the check digit is (10 −
            // 4) % 10 = 6 and the code is "2900000000056".
            string kod = "29" + uzytId.ToString("D10");
            int suma = kod.Select((c, i) => (c - '0') * (i % 2 == 0 ? 1 : 3)).Sum();
            kod += (10 - suma % 10) % 10;
            // Returns null instead of the code when no user row was updated.
            return _polaczenie.WykonajPolecenie("update uzytkownik set kod_kreskowy = @p1 where uzyt_id = @p0", uzytId, kod) > 0 ? kod : null;
        }

        public DataTable ZwrocSprzedawce()
        {
            // Active salespeople, sorted by surname and then first name.
            return _polaczenie.ZwrocTabele("select " + KolumnyUzytkownika + " from uzytkownik where sprzedawca = 'T' and aktywny = 'T' order by nazwisko, imie");
        }

        /// <summary>
        /// Product managerowie prefiksu (właściciela lub grupy).
        /// </summary>
        public string[] DajProductManagerow(string prefiks)
        {
            // Matches product_manager against the prefix text, with no filter on activity.
            return Slownik("product_manager = @p0", prefiks);
        }

        public string[] ZwrocHandlowcow()
        {
            return Slownik("handlowiec = 'T' and aktywny = 'T'");
        }

        public string[] ZwrocPracownikowMagazynu(bool tylkoAktywni)
        {
            // As in ZwrocUzytkownikow, tylkoAktywni false makes "not @p0" true, so inactive
            // warehouse staff are kept.
            return Slownik("magazynier = 'T' and (not @p0 or aktywny = 'T')", tylkoAktywni);
        }

        public bool SprawdzObslugeKontrahetow(int uzyt_id)
        {
            // True only if the user exists and has obsluga_kontrahentow 'T'; an unknown id gives
            // false.
            return _polaczenie.ZwrocWartosc("select 1 from uzytkownik where uzyt_id = @p0 and obsluga_kontrahentow = 'T'", uzyt_id) != null;
        }

        public bool SprawdzObslugeArtykulow(int uzyt_id)
        {
            return _polaczenie.ZwrocWartosc("select 1 from uzytkownik where uzyt_id = @p0 and obsluga_artykulow = 'T'", uzyt_id) != null;
        }

        /// <summary>
        /// Rejestruje sesję klienta (jedna na użytkownika) i zwraca sesje, które zastąpiła; ich
        /// klienci widzą się potem w CzyUzytkownikUbity jako ubici.
        /// </summary>
        public DataTable ZapiszSprawdzLogowanieUzytkownika(int uzyt_id, string uzytkownik, string nazwaKomp, string guid)
        {
            // Deleting with returning * both frees the user's slot and captures the sessions being
            // replaced. The new row, with this client's guid, is inserted after that. The returned
            // table is empty when the user had no session.
            return _polaczenie.WykonajWTransakcji(p =>
            {
                DataTable poprzednie = p.ZwrocTabele("delete from logowanie_uzytkownika where uzyt_id = @p0 returning *", uzyt_id);
                p.WykonajPolecenie("insert into logowanie_uzytkownika (uzyt_id, uzytkownik, nazwa_komp, guid) values (@p0, @p1, @p2, @p3)",
                    uzyt_id, uzytkownik, nazwaKomp, guid);
                return poprzednie;
            });
        }

        public void UsunLogowanieUzytkownika(int uzyt_id)
        {
            _polaczenie.WykonajPolecenie("delete from logowanie_uzytkownika where uzyt_id = @p0", uzyt_id);
        }

        /// <summary>
        /// Sesja jest ubita, gdy jej wpisu już nie ma.
        /// </summary>
        public bool CzyUzytkownikUbity(int uzyt_id, string guid)
        {
            // Reads as "killed": true once the pair (uzyt_id, guid) is no longer stored, whether a
            // newer login replaced it or UsunLogowanieUzytkownika removed it.
            return _polaczenie.ZwrocWartosc("select 1 from logowanie_uzytkownika where uzyt_id = @p0 and guid = @p1", uzyt_id, guid) == null;
        }

        public int PoliczZalogowanychUzytkownikow()
        {
            // count(*) always yields one row, so the conversion always gets a number, 0 when there
            // are no sessions.
            return Convert.ToInt32(_polaczenie.ZwrocWartosc("select count(*) from logowanie_uzytkownika"));
        }

        /// <summary>
        /// Użytkownicy zajmujący sesję klienta.
        /// </summary>
        public DataTable ZaladujZablokowanychUzytkownikow()
        {
            // Each session row joined with its user's login and name, ordered by l.data.
            return _polaczenie.ZwrocTabele(
                "select l.*, u.login, u.imie, u.nazwisko from logowanie_uzytkownika l join uzytkownik u on u.uzyt_id = l.uzyt_id order by l.data");
        }

        public DataTable ZwrocWszystkieFilie()
        {
            return _polaczenie.ZwrocTabele(new Queries().ZwrocFilie);
        }

        public char ZapiszFilie(List<string> lista_insert, string skrot)
        {
            // @p0 is skrot, and list values follow from @p1 in PolaFilii order; filia_nadrzedna
            // goes through WartoscFilii. With seven values it is the seventh, "nullif(@p7,
            // '')::int". A taken skrot returns no filia_id, giving 'N'.
            string[] pola = PolaFilii.Take(lista_insert.Count).ToArray();
            return _polaczenie.ZwrocWartosc(
                "insert into filia (skrot" + string.Concat(pola.Select(p => ", " + p)) + ") values (@p0" +
                string.Concat(pola.Select((p, i) => ", " + WartoscFilii(p, i + 1))) + ") on conflict (skrot) do nothing returning filia_id",
                new object[] { skrot }.Concat(lista_insert).ToArray()) == null ? 'N' : 'T';
        }

        public char AktualizujFilie(int filia_id, List<string> lista_update, string skrot)
        {
            // Here @p0 is filia_id and @p1 is skrot, so values start at @p2, and a full list sets
            // filia_nadrzedna = nullif(@p8, '')::int. skrot is always rewritten; if another branch
            // already uses it, nothing is updated and the result is 'N'.
            string zmiany = string.Concat(PolaFilii.Take(lista_update.Count).Select((p, i) => ", " + p + " = " + WartoscFilii(p, i + 2)));
            return _polaczenie.WykonajPolecenie(
                "update filia set skrot = @p1" + zmiany + " where filia_id = @p0 " +
                "and not exists (select 1 from filia where skrot = @p1 and filia_id <> @p0)",
                new object[] { filia_id, skrot }.Concat(lista_update).ToArray()) > 0 ? 'T' : 'N';
        }

        public void UsunFilie(int filia_id)
        {
            _polaczenie.WykonajPolecenie("delete from filia where filia_id = @p0", filia_id);
        }

        public int ZwrocIloscMagazynowZFilii(int filiaID)
        {
            return Convert.ToInt32(_polaczenie.ZwrocWartosc("select count(*) from magazyn where filia_id = @p0", filiaID));
        }

        public List<FiliaDto> ZwrocFiliePodrzedne(int filiaId)
        {
            // Returns direct children only, each row mapped through DanePodmiotuDB.ZWiersza.
            return _polaczenie.ZwrocTabele("select * from filia where filia_nadrzedna = @p0 order by filia_id", filiaId)
                .Rows.Cast<DataRow>().Select(DanePodmiotuDB.ZWiersza).ToList();
        }

        public void PrzypiszKontrTechDoFilii(int filiaId, int kontrId)
        {
            _polaczenie.WykonajPolecenie("update filia set kontr_tech_id = @p1 where filia_id = @p0", filiaId, kontrId);
        }

        public int[] ZwrocKontrahentowTechnicznych()
        {
            // Distinct non-null kontr_tech_id values across all branches, in ascending order.
            return _polaczenie.ZwrocTabele("select distinct kontr_tech_id from filia where kontr_tech_id is not null order by 1")
                .Rows.Cast<DataRow>().Select(w => Convert.ToInt32(w[0])).ToArray();
        }

        /// <summary>
        /// Filie użytkownika (administrator widzi wszystkie) ze znacznikiem domyślnej.
        /// </summary>
        public DataTable ZwrocFilieDlaUzytkownika(int uzyt_id, bool admin)
        {
            // The left join keeps every branch. For admin, @p1 is true and all branches come back,
            // with domyslna 'N' where the user has no link. Otherwise only linked branches pass
            // uf.uzyt_id is not null.
            return _polaczenie.ZwrocTabele(
                "select f.*, coalesce(uf.domyslna, 'N') as domyslna from filia f " +
                "left join uzytkownik_filia uf on uf.filia_id = f.filia_id and uf.uzyt_id = @p0 " +
                "where @p1 or uf.uzyt_id is not null order by f.filia_id", uzyt_id, admin);
        }

        /// <summary>
        /// Zastępuje filie użytkownika podanymi (identyfikatory filii), domyslna_id jako domyślną.
        /// </summary>
        public bool ZapiszFilieDlaUzytkownika(string[] lista, int uzyt_id, int domyslna_id)
        {
            // Old links are removed first, then each id in lista is inserted. Only the id equal to
            // domyslna_id gets 'T', so no branch is default if domyslna_id is not in lista. An
            // empty lista leaves the user with no branches, and a non-numeric entry makes
            // int.Parse throw.
            return _polaczenie.WykonajWTransakcji(p =>
            {
                p.WykonajPolecenie("delete from uzytkownik_filia where uzyt_id = @p0", uzyt_id);
                foreach (int filia_id in lista.Select(int.Parse))
                    p.WykonajPolecenie("insert into uzytkownik_filia (uzyt_id, filia_id, domyslna) values (@p0, @p1, @p2)",
                        uzyt_id, filia_id, filia_id == domyslna_id ? "T" : "N");
                return true;
            });
        }

        public string ZwrocWersjeBazyDanych()
        {
            return new SVInne().OdczytajWartoscUstawienia("wersja_bazy");
        }

        public string GetKSeFLink()
        {
            return new SVInne().OdczytajWartoscUstawienia("ksef_link");
        }

        /// <summary>
        /// Użytkownicy spełniający warunek jako "uzyt_id|imię nazwisko".
        /// </summary>
        private string[] Slownik(string warunek, params object[] parametry)
        {
            // warunek is pasted into the SQL text; only its values go as parameters. trim drops
            // the space when a name part is null, so id 7 with no imie and nazwisko "Nowak" gives
            // "7|Nowak".
            return _polaczenie.ZwrocWiersze(
                "select uzyt_id || '|' || trim(coalesce(imie, '') || ' ' || coalesce(nazwisko, '')) from uzytkownik where " + warunek + " order by uzyt_id",
                parametry);
        }

        private static string WartoscFilii(string pole, int nr)
        {
            // Only filia_nadrzedna gets the cast: an empty string becomes null and any other value
            // an int. Other fields pass the parameter unchanged.
            return pole == "filia_nadrzedna" ? "nullif(@p" + nr + ", '')::int" : "@p" + nr;
        }

        /// <summary>Filia komisowa o numerach klienta fiks i motonet (filia.komis_fiks, komis_motonet): jej skrót, id i filia źródłowa.</summary>
        public bool CzyFiliaKomis(string fiks, string motonet, out string prefiks, out int filiaKomisId, out int filiaZrodloId)
        {
            // The row is read as one '|'-separated string, skrot|filia_id|komis_zrodlo_id. With no
            // matching branch, the fallback "|0|0" gives prefiks "" and both ids 0, so the result
            // is false.
            string[] f = (_polaczenie.ZwrocWiersze("select skrot, filia_id, komis_zrodlo_id from filia where komis_fiks = @p0 and komis_motonet = @p1 " +
                "and komis_zrodlo_id is not null", fiks, motonet).FirstOrDefault() ?? "|0|0").Split('|');
            prefiks = f[0];
            filiaKomisId = int.Parse(f[1]);
            filiaZrodloId = int.Parse(f[2]);
            return filiaKomisId != 0;
        }

        #region WSMotoKlient: użytkownik po loginie
        /// <summary>Numer użytkownika o loginie; 0 gdy go nie ma.</summary>
        public int ZwrocIDUzytkownika(string login)
        {
            // The cast unboxes the scalar; when no user has the login the value is null, so the
            // result is 0.
            return (int?)_polaczenie.ZwrocWartosc("select uzyt_id from uzytkownik where login = @p0", login) ?? 0;
        }
        #endregion
    }
}
