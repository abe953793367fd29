using System;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB.OptiSync
{
    /// <summary>Zlecenia dla programu synchronizacji z CDN Optima: wiersze kolejki optima_kolejka (rodzaj K, D, C, R).</summary>
    public class OptiSyncService
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>Kontrahenci do dodania/zmiany; nieznane numery są pomijane.</summary>
        public void AddContrahent(int[] contrahentsId)
        {
            _polaczenie.WykonajPolecenie("insert into optima_kolejka (rodzaj, obiekt_id) select 'K', kontr_id from kontrahent where kontr_id = any(@p0)", contrahentsId);
        }

        /// <summary>Dokumenty z typami (n-ty typ n-tego dokumentu).</summary>
        public void AddDocument(int[] documentsId, char[] documentsType)
        {
            _polaczenie.WykonajPolecenie("insert into optima_kolejka (rodzaj, obiekt_id, typ_dok) select 'D', i, t from unnest(@p0, string_to_array(@p1, null)) u(i, t)", documentsId, new string(documentsType));
        }

        public void AddCashRaport(int[] raportId)
        {
            _polaczenie.WykonajPolecenie("insert into optima_kolejka (rodzaj, obiekt_id) select 'C', unnest(@p0)", raportId);
        }

        /// <summary>Raport z dnia.</summary>
        public void AddRegularRaport(DateTime dateTime)
        {
            _polaczenie.WykonajPolecenie("insert into optima_kolejka (rodzaj, data) values ('R', @p0)", dateTime.Date);
        }
    }
}
