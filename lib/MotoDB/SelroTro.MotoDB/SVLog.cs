/*
 * Records errors in log_bledow, web-service requests and responses in ws_log, and program log-ins
 * and log-outs in log_pb, each call sending one statement through the handler field. A web-service
 * order call is logged in two steps. ZapiszPytanieWsLog inserts the request, takes the new log_id
 * returned by the insert and stamps it on every order line. ZapiszOdpowiedzWsLog later writes the
 * response into that same row. Log-in and log-out are paired the same way through the log_id that
 * ZapiszZalogowanieDoPB returns. PotwierdzZamowienie finds order rows by GUID, marks them
 * confirmed and returns their stored responses.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelroTro.MotoDB.Cls;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Log błędów (log_bledow) i log zapytań web serwisów (ws_log).
    /// </summary>
    public class SVLog
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>
        /// Zapisz blad w Logu
        /// </summary>
        public void ZapiszBlad(string funkcja, string opis, Exception ex)
        {
            // A null exception is allowed: message and stack text then both go in as null, and
            // only funkcja and opis are filled. For a real exception, ToString carries the message
            // plus the stack trace, so stos holds the full text.
            ZapiszBlad(funkcja, opis, ex?.Message, ex?.ToString());
        }

        public void ZapiszBlad(string funkcja, string opis, string message, string stackTrace)
        {
            _polaczenie.WykonajPolecenie(
                "insert into log_bledow (funkcja, opis, komunikat, stos) values (@p0, @p1, @p2, @p3)",
                funkcja, opis, message, stackTrace);
        }

        /// <summary>
        /// Zapisuje pytanie do web serwisu; przy liście zamówienia pytaniem są jej wiersze, a numer
        /// wpisu trafia do każdej pozycji, żeby ZapiszOdpowiedzWsLog dopisał do niego odpowiedź.
        /// </summary>
        public void ZapiszPytanieWsLog(List<CLZamowienie> lista_zam, string pytanie, string odpowiedz, string metoda, int kontr_id, string adres_ip, string nr_przekierowanego, string guid, string uwagi, string zrodlo = "")
        {
            // A given order list overrides the pytanie argument: each line's WierszPytanie becomes
            // one line of the stored request, so three lines give "a\nb\nc". An empty list stores
            // an empty string.
            if (lista_zam != null)
                pytanie = string.Join("\n", lista_zam.Select(z => z.WierszPytanie));
            int log_id = Zapisz(pytanie, odpowiedz, metoda, kontr_id, adres_ip, nr_przekierowanego, guid, uwagi, zrodlo);
            // Every line gets the same log_id, and ZapiszOdpowiedzWsLog reads it from the first
            // line, so this must run before the response is written.
            if (lista_zam != null)
                lista_zam.ForEach(z => z.LogId = log_id);
        }

        public void ZapiszOdpowiedzWsLog(List<CLZamowienie> lista_zam)
        {
            // With no lines there is no LogId to address, so nothing is written.
            if (lista_zam == null || lista_zam.Count == 0)
                return;
            // The response lines are joined with newlines, and PotwierdzZamowienie later splits
            // them back at the same character.
            _polaczenie.WykonajPolecenie(
                "update ws_log set odpowiedz = @p0, data_odpowiedzi = now() where log_id = @p1",
                string.Join("\n", lista_zam.Select(z => z.WierszOdpowiedz)), lista_zam[0].LogId);
        }

        public void ZapiszPytOdpWsLog(List<string> pytanie, List<string> odpowiedz, string metoda, int kontr_id, string adres_ip, string nr_przekierowanego, string guid, string uwagi)
        {
            // Null lists are stored as empty strings rather than null, and zrodlo is always empty
            // on this path.
            Zapisz(string.Join("\n", pytanie ?? new List<string>()), string.Join("\n", odpowiedz ?? new List<string>()),
                metoda, kontr_id, adres_ip, nr_przekierowanego, guid, uwagi, "");
        }

        /// <summary>
        /// Zapisuje zalogowanie do programu i zwraca numer wpisu, który zamyka ZapiszWylogowanieZPB.
        /// </summary>
        public int ZapiszZalogowanieDoPB(int idUzytk, string Uzytkownik, string Wersja, string NazwaKomp, string systemOperacyjny)
        {
            // The insert returns the generated log_id as an int; the caller must keep it and later
            // pass it to ZapiszWylogowanieZPB.
            return Convert.ToInt32(_polaczenie.ZwrocWartosc(
                "insert into log_pb (uzyt_id, uzytkownik, wersja, nazwa_komp, system_operacyjny) values (@p0, @p1, @p2, @p3, @p4) returning log_id",
                idUzytk, Uzytkownik, Wersja, NazwaKomp, systemOperacyjny));
        }

        public void ZapiszWylogowanieZPB(int log_id)
        {
            _polaczenie.WykonajPolecenie("update log_pb set data_wylogowania = now() where log_id = @p0", log_id);
        }

        /// <summary>
        /// Zalogowania użytkownika od dnia data_od do dnia data_do włącznie.
        /// </summary>
        public DataTable ZwrocListeLogowaniaDoPB(int uzyt_id, DateTime data_od, DateTime data_do)
        {
            // The login timestamp and both bounds are cast to date, so the time of day in data_od
            // and data_do is ignored and the whole last day counts. For example, day 1 to day 3
            // still returns a login at 23:59 on day 3.
            return _polaczenie.ZwrocTabele(
                "select * from log_pb where uzyt_id = @p0 and data_zalogowania::date between @p1::date and @p2::date order by log_id",
                uzyt_id, data_od, data_do);
        }

        private int Zapisz(string pytanie, string odpowiedz, string metoda, int kontr_id, string adres_ip, string nr_przekierowanego, string guid, string uwagi, string zrodlo)
        {
            return Convert.ToInt32(_polaczenie.ZwrocWartosc(
                "insert into ws_log (pytanie, odpowiedz, metoda, kontr_id, adres_ip, nr_przekierowanego, guid, uwagi, zrodlo) " +
                "values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8) returning log_id",
                pytanie, odpowiedz, metoda, kontr_id, adres_ip, nr_przekierowanego, guid, uwagi, zrodlo));
        }

        #region WSMotoKlient: potwierdzenie zamówienia
        /// <summary>Oznacza zamówienie o GUID jako potwierdzone i zwraca wiersze jego odpowiedzi (pusto: nieznany GUID).</summary>
        public List<string> PotwierdzZamowienie(string guid)
        {
            // Only rows whose metoda starts with "Zamow" are touched. If several rows share the
            // GUID, all of them are stamped and their responses are flattened into one list. An
            // unknown GUID gives an empty list.
            return _polaczenie.ZwrocWiersze("update ws_log set potwierdzone = now() where guid = @p0 and metoda like 'Zamow%' returning odpowiedz", guid)
                .SelectMany(o => o.Split('\n')).ToList();
        }
        #endregion
    }
}
