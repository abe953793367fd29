/*
 * Provides data access for the settings table and assorted checks on warehouses, documents,
 * payment methods, branches and database health. Each method sends one SQL statement through the
 * private connection handler, passing its arguments in the order of their @p placeholders, and
 * converts the scalar, rows or table that comes back. The settings table is a name/value store:
 * names are lowercased on write and the lookup lowercases its argument, so the two setting methods
 * form a matching pair. The logo methods are built on that pair and keep images there as Base64
 * text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    public class SVInne
    {
        /// <summary>
        /// Every query of this class goes through this handler, and each SVInne instance creates
        /// its own.
        /// </summary>
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>
        /// Wartość ustawienia o podanej nazwie (bez względu na wielkość liter) z tabeli ustawienia; "" gdy go nie ma.
        /// </summary>
        public string OdczytajWartoscUstawienia(string nazwa)
        {
            // Only the argument is lowercased, not the stored column, so a lookup for "Logo_Firmy"
            // finds a row saved as "logo_firmy"; ZapiszWartoscUstawienia always stores lowercase
            // names, so its rows are found. Convert.ToString turns a missing row or a NULL value
            // into "".
            return Convert.ToString(_polaczenie.ZwrocWartosc("select wartosc from ustawienia where nazwa = lower(@p0)", nazwa));
        }

        #region WSTerminal: obsługa terminali
        /// <summary>Czy magazyn jest obsługiwany terminalami (magazyn.terminal 'T').</summary>
        public bool SprawdzObslugeTerminali(int nrMagazynu)
        {
            // The query yields a row only when the warehouse exists and its terminal flag is
            // exactly 'T', so a missing warehouse and any other flag value both give false.
            return _polaczenie.ZwrocWartosc("select 1 from magazyn where nr_mag = @p0 and terminal = 'T'", nrMagazynu) != null;
        }
        #endregion

        #region WSMotoKlient: test usługi
        /// <summary>Test połączenia z bazą: nazwa bazy, czas serwera bazy, wersja schematu (ustawienia wersja_bazy).</summary>
        public string[] TestWS() => (string[])_polaczenie.ZwrocWartosc("select array[current_database(), to_char(now(), 'YYYY-MM-DD HH24:MI:SS'), " +
            "(select wartosc from ustawienia where nazwa = 'wersja_bazy')]");
        #endregion

        #region WSInne: dokumenty HTML, e-commerce
        /// <summary>
        /// Comparing dok_id as text lets the string identifier match whatever type the key column
        /// has; the "as string" cast gives null both for no row and for a NULL html value.
        /// </summary>
        public string GetHtml(string documentId) => _polaczenie.ZwrocWartosc("select html from dokument where dok_id::text = @p0", documentId) as string;

        /// <summary>
        /// Uses the same text comparison as GetHtml, so an unknown id gives null instead of a
        /// number.
        /// </summary>
        public string GetDocumentNumber(string documentId) => _polaczenie.ZwrocWartosc("select nr_dokumentu from dokument where dok_id::text = @p0", documentId) as string;

        /// <summary>
        /// Containment on the jsonb value is true only when both flags in the literal are present
        /// and set to true; other keys in the stored JSON do not matter.
        /// </summary>
        public bool SprawdzAutomatyczneZamawianieBL() => (bool)_polaczenie.ZwrocWartosc("select wartosc::jsonb @> '{\"AutomaticOrdering\": true, \"BaseLinkerRunning\": true}' from ustawienia where nazwa = 'ecommerce'");

        /// <summary>
        /// The list holds one fixed service name when the ecommerce setting has a non-empty token,
        /// and is empty when the setting or the token is missing or blank.
        /// </summary>
        public List<string> ReturnEksternalServicesConfig() => new List<string>(_polaczenie.ZwrocWiersze("select 'BaseLinker' from ustawienia where nazwa = 'ecommerce' and wartosc::jsonb ->> 'BaseLinkerToken' <> ''"));
        #endregion

        #region WSInne: ustawienia, diagnostyka, sposoby płatności, loga, filie
        /// <summary>
        /// Reads the application's configured connection string named MotoDB; the handler is not
        /// involved.
        /// </summary>
        public string ZwrocPolaczenie() => System.Configuration.ConfigurationManager.ConnectionStrings["MotoDB"].ConnectionString;
        /// <summary>Zapisuje ustawienie pod nazwą małymi literami.</summary>
        public int ZapiszWartoscUstawienia(string pole, string wartosc) => _polaczenie.WykonajPolecenie("insert into ustawienia values (lower(@p0), @p1) " +
            "on conflict (nazwa) do update set wartosc = excluded.wartosc", pole, wartosc);
        /// <summary>
        /// localtimestamp is the database server's local time without a time zone, not the web
        /// server's clock.
        /// </summary>
        public DateTime ZwrocAktualnaDate() => (DateTime)_polaczenie.ZwrocWartosc("select localtimestamp");
        /// <summary>System komputera o adresie IP wołającego (system_operacyjny); null, gdy go tam nie ma.</summary>
        public Ogolne.Models.OperatingSystems CheckIfUserInTableOperationSystem() => _polaczenie.ZwrocTabele("select komputer, nazwa from system_operacyjny where komputer = @p0",
            System.Web.HttpContext.Current.Request.UserHostAddress).Select().Select(r => new Ogolne.Models.OperatingSystems { ComputerName = (string)r[0], Name = (string)r[1] }).FirstOrDefault();
        /// <summary>
        /// Both views are refreshed in one command string, in the order written.
        /// </summary>
        public void OdswiezWidokiRODO() => _polaczenie.WykonajPolecenie("refresh materialized view rodo_opt_in; refresh materialized view rodo_opt_out");
        /// <summary>Dokumenty sprzedaży i magazynowe bez pozycji: "rodzaj numer".</summary>
        public List<string> TestDokumentowBezPozycji() => _polaczenie.ZwrocWiersze("select typ || ' ' || coalesce(nr_dokumentu, dok_id::text) from dokument d where not exists " +
            "(select from dokument_pozycja where dok_id = d.dok_id) union all select rodzaj || ' ' || coalesce(numer, dokmag_id::text) from dokument_magazynowy m " +
            "where not exists (select from dokmag_pozycja where dokmag_id = m.dokmag_id)").ToList();
        /// <summary>Wpisy ws_log o GUID zamówienia pozycji: "data|metoda|pytanie|odpowiedz".</summary>
        public string[] ZwrocLogZamowieniaPozycji(int poz_id) => _polaczenie.ZwrocWiersze("select w.data, w.metoda, w.pytanie, w.odpowiedz from ws_log w join zamowienie z on z.guid = w.guid " +
            "join zamowienie_pozycja p on p.zam_id = z.zam_id where p.poz_id = @p0 order by w.log_id", poz_id);
        /// <summary>Tylko ten sposób ma gotowka 'T'.</summary>
        public void UstawPlatnoscGotowka(int nr_sposobu_platnosci) => _polaczenie.WykonajPolecenie("update sposob_platnosci set gotowka = case when sposob_plat_id = @p0 then 'T' else 'N' end", nr_sposobu_platnosci);
        /// <summary>Tylko ten sposób ma karta_platnicza 'T'.</summary>
        public void UstawPlatnoscPolcard(int nr_sposobu_platnosci) => _polaczenie.WykonajPolecenie("update sposob_platnosci set karta_platnicza = case when sposob_plat_id = @p0 then 'T' else 'N' end", nr_sposobu_platnosci);
        /// <summary>
        /// The new id is one more than the current maximum, so ids 1, 2 and 5 give 6, and an empty
        /// table gives 1. Only the id and the name are inserted here; EdytujSposobPlatnosci then
        /// writes every other column under that id.
        /// </summary>
        public void ZapiszNowySposobPlatnosci(string nazwa, bool zadluzajacy, bool posrednik, int odroczenie, bool kasa, bool wydruk_eko, bool faktura, bool paragon, string rozliczenia, bool korekta_fa, bool korekta_pg, bool natychmiast) =>
            EdytujSposobPlatnosci((int)_polaczenie.ZwrocWartosc("insert into sposob_platnosci (sposob_plat_id, nazwa) select coalesce(max(sposob_plat_id), 0) + 1, @p0 from sposob_platnosci returning sposob_plat_id", nazwa),
                nazwa, zadluzajacy, posrednik, odroczenie, kasa, wydruk_eko, faktura, paragon, rozliczenia, korekta_fa, korekta_pg, natychmiast);
        public void EdytujSposobPlatnosci(int nr, string nazwa, bool zadluzajacy, bool posrednik, int odroczenie, bool kasa, bool wydruk_eko, bool faktura, bool paragon, string rozliczenia, bool korekta_fa, bool korekta_pg, bool natychmiast) =>
            _polaczenie.WykonajPolecenie("update sposob_platnosci set (nazwa, zadluzajacy, posrednik, dni, kasa, wydruk_eko, faktura, paragon, rozliczenia, korekta_fa, korekta_pg, natychmiast) = " +
                "(@p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12) where sposob_plat_id = @p0", nr, nazwa, zadluzajacy, posrednik, odroczenie, kasa, wydruk_eko, faktura, paragon, rozliczenia, korekta_fa, korekta_pg, natychmiast);
        /// <summary>Loga są ustawieniami logo_firmy, logo_wydrukow, logo_krd w Base64; null się nie zapisuje (false).</summary>
        public byte[] ZwrocLogoFirmy() => Convert.FromBase64String(OdczytajWartoscUstawienia("logo_firmy"));
        /// <summary>
        /// All three save methods share ZapiszLogo, so they behave the same on null.
        /// </summary>
        public bool ZapiszLogoFirmy(byte[] logo) => ZapiszLogo("logo_firmy", logo);
        /// <summary>
        /// Unlike the other two logo getters, this returns the stored Base64 text as is, without
        /// decoding it to bytes.
        /// </summary>
        public string ZwrocLogoWydrukow() => OdczytajWartoscUstawienia("logo_wydrukow");
        public bool ZapiszLogoWydrukow(byte[] logo) => ZapiszLogo("logo_wydrukow", logo);
        public byte[] ZwrocLogoKrd() => Convert.FromBase64String(OdczytajWartoscUstawienia("logo_krd"));
        public bool ZapiszLogoKrd(byte[] logo) => ZapiszLogo("logo_krd", logo);
        /// <summary>
        /// A null array returns false before any database call; otherwise the Base64 text is
        /// upserted and the result is true when the statement affected a row.
        /// </summary>
        private bool ZapiszLogo(string nazwa, byte[] logo) => logo != null && ZapiszWartoscUstawienia(nazwa, Convert.ToBase64String(logo)) > 0;
        /// <summary>Czy lokalizacje magazynu są już w nowym WMS (wms_locations).</summary>
        public bool SprawdzCzyLokalizacjePrzeniesione(int nrMagazynu) => _polaczenie.ZwrocWartosc("select 1 from wms_locations where nr_mag = @p0 limit 1", nrMagazynu) != null;
        /// <summary>
        /// True as soon as any branch has a parent, meaning the branch hierarchy is in use.
        /// </summary>
        public bool CzyUzywanaNadrzednosc() => _polaczenie.ZwrocWartosc("select 1 from filia where filia_nadrzedna is not null limit 1") != null;
        /// <summary>
        /// True when at least one branch names filiaId as its parent.
        /// </summary>
        public bool CzyFiliaJestNadrzedna(int filiaId) => _polaczenie.ZwrocWartosc("select 1 from filia where filia_nadrzedna = @p0 limit 1", filiaId) != null;
        #endregion
    }
}
