/*
 * Supplies report selection lists. Each call runs one query through its own connection handler and
 * maps the result rows to simple objects.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Models.Reports;

namespace SelroTro.MotoDB.Reports.Helpers
{
    /// <summary>
    /// Listy wyboru raportów.
    /// </summary>
    public class UserInterfaceDataSource
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>Aktywni użytkownicy obsługujący kontrahentów (obsluga_kontrahentow 'T').</summary>
        public List<CustomerStaff> GetCustomerStaff()
        {
            // concat_ws skips nulls, so a user with neither name gives '', which nullif turns into
            // null so that the login is used instead. Rows sort by that display name, then by id.
            return _polaczenie.ZwrocTabele("select uzyt_id, coalesce(nullif(concat_ws(' ', imie, nazwisko), ''), login) from uzytkownik where aktywny = 'T' and obsluga_kontrahentow = 'T' order by 2, 1")
                .Rows.Cast<DataRow>().Select(w => new CustomerStaff { Id = (int)w[0], Name = (string)w[1] }).ToList();
        }
    }
}
