/*
 * Manages delivery routes (trasa), delivery slots (dostawa), which contractor takes which slot on
 * which route (kontrahent_dostawa), and contractor codes per route (trasa_kod). Reads return
 * DataTables with aliased column names, string arrays or DeliveryDTO lists. Writes are single SQL
 * statements, and their affected-row count becomes the bool or int result. Existence and
 * uniqueness checks run inside each statement (insert … select, not exists, on conflict), so a
 * failed check shows up as false or 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ProfiBiznesRynkowy.Dostawy.DTO;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Trasy (trasa), dostawy (dostawa: dzień 1-7 ISO, 0 codziennie), dostawy kontrahentów na trasach (kontrahent_dostawa)
    /// i kody kontrahentów na trasach (trasa_kod).
    /// </summary>
    public class SVTrasyDostawy
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        public DataTable ZwrocSlownikDostaw()
        {
            // Column aliases dost_id and dost_name are the names callers read.
            return _polaczenie.ZwrocTabele("select dost_id, nazwa as dost_name from dostawa order by nazwa, dost_id");
        }

        public DataTable ZwrocSlownikTras()
        {
            // Routes are ordered by priority and then by symbol, the same order as
            // ZwrocTabeleTrasa.
            return _polaczenie.ZwrocTabele("select tr_id, nazwa as tr_name, symbol as tr_sign from trasa order by priorytet, symbol");
        }

        /// <summary>
        /// Dostawy kontrahenta z trasą; kontrdost_paymentdays: dni jego sposobu płatności, kontrdost_specadd: komentarz.
        /// </summary>
        public DataTable ZwrocDostawyKontrahenta(int kontr_id)
        {
            // The left join on trasa keeps deliveries that have no route, with a null tr_name.
            // Payment days come from the contractor's payment method and are null when the
            // contractor has none. Rows are sorted by weekday and then by hour.
            return _polaczenie.ZwrocTabele("select k.dost_id, k.tr_id, t.nazwa as tr_name, d.nazwa as dost_name, s.dni as kontrdost_paymentdays, " +
                "k.komentarz as kontrdost_specadd from kontrahent_dostawa k join dostawa d on d.dost_id = k.dost_id left join trasa t on t.tr_id = k.tr_id " +
                "join kontrahent c on c.kontr_id = k.kontr_id left join sposob_platnosci s on s.sposob_plat_id = c.sposob_plat_id " +
                "where k.kontr_id = @p0 order by d.dzien, d.godzina", kontr_id);
        }

        /// <summary>
        /// Dostawy kontrahentów na trasie: trasdost_id to kontr_id, trasdost_name skrót kontrahenta, trasdost_specadd komentarz.
        /// </summary>
        public DataTable ZwrocDostawyKontrahentowDlaTrasy(int trId)
        {
            // Unlike the per-contractor query, this uses an inner join on trasa, since the route
            // is given. Rows are grouped by contractor short name and then by weekday and hour.
            return _polaczenie.ZwrocTabele("select k.kontr_id as trasdost_id, t.nazwa as tr_name, k.dost_id, d.nazwa as dost_name, c.skrot as trasdost_name, " +
                "s.dni as kontrdost_paymentdays, k.komentarz as trasdost_specadd from kontrahent_dostawa k join dostawa d on d.dost_id = k.dost_id " +
                "join trasa t on t.tr_id = k.tr_id join kontrahent c on c.kontr_id = k.kontr_id left join sposob_platnosci s on s.sposob_plat_id = c.sposob_plat_id " +
                "where k.tr_id = @p0 order by c.skrot, d.dzien, d.godzina", trId);
        }

        /// <summary>
        /// Kody kontrahentów na trasach z listy "tr_id|kontr_id|kod" (pusty kod kasuje); nic nie zapisuje, gdy któraś pozycja
        /// nie wskazuje istniejącej trasy i kontrahenta.
        /// </summary>
        public bool AktualizujTrasaKodKontrahenci(string[] lista, int uzytId)
        {
            // The CTE splits each "tr_id|kontr_id|kod" entry and keeps it only if both ids name
            // existing rows; the ids are compared as text, so they must be plain decimals without
            // leading zeros. A missing third part gives an empty kod. The insert runs only when
            // every entry survived. For example, ["3|17|A1", "9|17|B"] with no route 9 leaves one
            // row against a cardinality of 2, so nothing is written and the result is false.
            // select * relies on the CTE's column order matching (tr_id, kontr_id, kod). Existing
            // pairs get the new kod and user, and data is set to now().
            return _polaczenie.WykonajPolecenie("with x as (select t.tr_id, c.kontr_id, split_part(e, '|', 3) from unnest(@p0::text[]) e " +
                "join trasa t on t.tr_id::text = split_part(e, '|', 1) join kontrahent c on c.kontr_id::text = split_part(e, '|', 2)) " +
                "insert into trasa_kod (tr_id, kontr_id, kod, uzyt_id) select *, @p1 from x where (select count(*) from x) = cardinality(@p0::text[]) " +
                "on conflict (tr_id, kontr_id) do update set kod = excluded.kod, uzyt_id = excluded.uzyt_id, data = now()", lista, uzytId) > 0;
        }

        /// <summary>
        /// false gdy nie ma trasy albo kontrahent ma już tę dostawę.
        /// </summary>
        public bool ZapiszDostaweKontrahenta(int kontr_id, int tr_id, int dost_id, string komentarz)
        {
            // Selecting from trasa makes the insert produce no row when route @p1 does not exist,
            // which returns false.
            return _polaczenie.WykonajPolecenie("insert into kontrahent_dostawa (kontr_id, tr_id, dost_id, komentarz) select @p0, tr_id, @p2, @p3 from trasa " +
                "where tr_id = @p1 on conflict do nothing", kontr_id, tr_id, dost_id, komentarz) > 0;
        }

        public bool AktualizujDostaweKontrahenta(int kontr_id, int tr_id, int dost_id, string komentarz)
        {
            // The row is keyed by contractor and delivery; only the route and comment change. The
            // result is false when the pair does not exist or the new route is missing.
            return _polaczenie.WykonajPolecenie("update kontrahent_dostawa set tr_id = @p1, komentarz = @p3 where kontr_id = @p0 and dost_id = @p2 " +
                "and exists (select 1 from trasa where tr_id = @p1)", kontr_id, tr_id, dost_id, komentarz) > 0;
        }

        public bool UsunDostaweKontrahenta(int kontr_id, int dost_id)
        {
            // Returns false when the contractor has no such delivery.
            return _polaczenie.WykonajPolecenie("delete from kontrahent_dostawa where kontr_id = @p0 and dost_id = @p1", kontr_id, dost_id) > 0;
        }

        public DataTable ZwrocTabeleTrasa()
        {
            // Returns the full route table for editing, in the same order as ZwrocSlownikTras.
            return _polaczenie.ZwrocTabele("select tr_id, symbol, nazwa, opis, priorytet, przewoznik from trasa order by priorytet, symbol");
        }

        /// <summary>
        /// Priorytet to liczba (pusty: brak); false gdy symbol jest zajęty.
        /// </summary>
        public bool ZapiszTrasa(string symbol, string nazwa, string opis, string priorytet, string przewoznik)
        {
            // nullif turns an empty priority into NULL, and "5" becomes 5; text that is not a
            // number makes the cast fail.
            return _polaczenie.WykonajPolecenie("insert into trasa (symbol, nazwa, opis, priorytet, przewoznik) values (@p0, @p1, @p2, nullif(@p3, '')::int, @p4) " +
                "on conflict do nothing", symbol, nazwa, opis, priorytet, przewoznik) > 0;
        }

        public bool EdytujTrasa(int idTrasa, string symbol, string nazwa, string opis, string priorytet, string przewoznik)
        {
            // Returns false when another route already uses the symbol or when idTrasa does not
            // exist. Keeping the route's own symbol is allowed.
            return _polaczenie.WykonajPolecenie("update trasa set symbol = @p1, nazwa = @p2, opis = @p3, priorytet = nullif(@p4, '')::int, przewoznik = @p5 " +
                "where tr_id = @p0 and not exists (select 1 from trasa where symbol = @p1 and tr_id <> @p0)", idTrasa, symbol, nazwa, opis, priorytet, przewoznik) > 0;
        }

        public DataTable ZwrocTabelaDostawa()
        {
            // Hours are formatted as 24-hour "HH:MI", for example 07:30, which is the format
            // ZapiszDostawa and EdytujDostawa accept.
            return _polaczenie.ZwrocTabele("select dost_id, nazwa, to_char(godzina, 'HH24:MI') as godzina, dzien, opis, rodzaj, symbol from dostawa order by dzien, godzina, dost_id");
        }

        /// <summary>
        /// Id nowej dostawy (godzina "HH:mm"); 0 gdy symbol jest zajęty.
        /// </summary>
        public int ZapiszDostawa(string nazwa, string godzina, int dzien, string opis, char rodzaj, string symbol)
        {
            // When the conflict skips the insert, returning produces no row, so no id comes back;
            // Convert.ToInt32 turns a null into 0.
            return Convert.ToInt32(_polaczenie.ZwrocWartosc("insert into dostawa (nazwa, godzina, dzien, opis, rodzaj, symbol) values (@p0, @p1::time, @p2, @p3, @p4, @p5) " +
                "on conflict do nothing returning dost_id", nazwa, godzina, dzien, opis, rodzaj, symbol));
        }

        public bool EdytujDostawa(int idDostawa, string nazwa, string godzina, int dzien, string opis, char rodzaj, string symbol)
        {
            // Returns false when another delivery already has the symbol or the id is unknown;
            // godzina must be castable to time.
            return _polaczenie.WykonajPolecenie("update dostawa set nazwa = @p1, godzina = @p2::time, dzien = @p3, opis = @p4, rodzaj = @p5, symbol = @p6 " +
                "where dost_id = @p0 and not exists (select 1 from dostawa where symbol = @p6 and dost_id <> @p0)", idDostawa, nazwa, godzina, dzien, opis, rodzaj, symbol) > 0;
        }

        /// <summary>
        /// Usuwa dostawę razem z dostawami kontrahentów i szablonów; liczba usuniętych (0: nie ma takiej).
        /// </summary>
        public int UsunDostawe(int dost_id)
        {
            // This statement only targets the dostawa row, so the result is 0 or 1.
            return _polaczenie.WykonajPolecenie("delete from dostawa where dost_id = @p0", dost_id);
        }

        /// <summary>
        /// Liczba usuniętych; 0 także gdy trasą jeżdżą jeszcze dostawy kontrahentów.
        /// </summary>
        public int UsunTrase(int tr_id)
        {
            // A route that is still used by any contractor delivery is left in place and 0 is
            // returned.
            return _polaczenie.WykonajPolecenie("delete from trasa where tr_id = @p0 and not exists (select 1 from kontrahent_dostawa where tr_id = @p0)", tr_id);
        }

        public string[] ZaladujKontrahentowDlaTrasy(int tr_id)
        {
            // Empty codes are skipped; they are the ones that an update with an empty kod leaves
            // behind.
            return Lista("select kod from trasa_kod where tr_id = @p0 and kod <> '' order by kod", tr_id);
        }

        /// <summary>
        /// Kody (na ich trasach) kontrahentów, którzy mają tę dostawę.
        /// </summary>
        public string[] ZaladujKontrahentowDlaDostawy(int dost_id)
        {
            // Looks up the code on the same route that the contractor's delivery uses; distinct
            // removes repeats when several rows share a code.
            return Lista("select distinct c.kod from kontrahent_dostawa k join trasa_kod c on c.tr_id = k.tr_id and c.kontr_id = k.kontr_id " +
                "where k.dost_id = @p0 and c.kod <> '' order by 1", dost_id);
        }

        public List<DeliveryDTO> ZwrocTrasyKontrahenta(int kontrahentId)
        {
            // Columns are read by position, so the select list order must match the mapping below.
            // A delivery without a route gets RouteId 0 and a null RouteName through the left
            // join.
            return _polaczenie.ZwrocTabele("select k.tr_id, t.nazwa as tr_name, k.dost_id, d.nazwa, to_char(d.godzina, 'HH24:MI'), d.dzien from kontrahent_dostawa k " +
                "join dostawa d on d.dost_id = k.dost_id left join trasa t on t.tr_id = k.tr_id where k.kontr_id = @p0 order by d.dzien, d.godzina", kontrahentId)
                .Rows.Cast<DataRow>().Select(r => new DeliveryDTO
                {
                    RouteId = r[0] as int? ?? 0,
                    RouteName = r[1] as string,
                    DeliveryId = (int)r[2],
                    DeliveryName = r[3] as string,
                    Hour = (string)r[4],
                    Day = (int)r[5],
                }).ToList();
        }

        private string[] Lista(string sql, params object[] parametry)
        {
            // Returns the first column of each row as a string, in query order.
            return _polaczenie.ZwrocTabele(sql, parametry).Rows.Cast<DataRow>().Select(r => r[0].ToString()).ToArray();
        }
    }
}
