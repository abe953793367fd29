using System;
using SelroTro.MotoDB.Import;
using SelroTro.MotoDB.Import.Log;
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

        /// <summary>Wynik programu synchronizacji dla zlecenia: status 'T' zsynchronizowane, 'B' błąd (blad: komunikat); false gdy nie ma zlecenia.</summary>
        public ImportLogResponse ImportLog(Log log) => new ImportLogResponse { Success = _polaczenie.WykonajPolecenie(
            "update optima_kolejka set status = case when @p1 then 'T' else 'B' end, blad = @p2 where id = @p0", log.Id, log.Success, log.Message) > 0 };
    }
}
