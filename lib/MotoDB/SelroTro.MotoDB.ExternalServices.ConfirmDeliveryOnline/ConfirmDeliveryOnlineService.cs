using System.Data;
using System.Net;
using SelroTro.MotoDB.ExternalServices.Abstracts;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB.ExternalServices.ConfirmDeliveryOnline
{
    /// <summary>
    /// Potwierdzanie dostaw online: adresy dostawcy (JSON tablica URL-i, ["http://…"]) zapisane wierszami dla dostawcy i filii,
    /// i wysyłka na nie potwierdzenia zeskanowanej dostawy (JSON: dokmag_id, numer, nr_fak_dostawcy, pozycje z ilością i zeskanowano).
    /// </summary>
    public class ConfirmDeliveryOnlineService : IConfirmDeliveryOnlineService
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        public string GetEndpoints(int contractorId, int branchId)
        {
            return (string)_polaczenie.ZwrocWartosc("select coalesce(json_agg(url), '[]')::text from dostawca_potwierdzenie where kontr_id = @p0 and filia_id = @p1",
                contractorId, branchId);
        }

        public void SaveEndpoints(string json, int contractorId, int branchId)
        {
            _polaczenie.WykonajPolecenie("with d as (delete from dostawca_potwierdzenie where kontr_id = @p1 and filia_id = @p2) " +
                "insert into dostawca_potwierdzenie (kontr_id, filia_id, url) select @p1, @p2, json_array_elements_text(@p0::json)", json, contractorId, branchId);
        }

        /// <summary>
        /// Wysyła potwierdzenie dostawy (POST JSON) na adresy jej dostawcy w jej filii.
        /// </summary>
        public void ConfirmDelivery(int deliveryId)
        {
            DataTable adresy = _polaczenie.ZwrocTabele("select e.url, json_build_object('dokmag_id', d.dokmag_id, 'numer', d.numer, 'nr_fak_dostawcy', d.nr_fak_dostawcy, " +
                "'pozycje', (select json_agg(json_build_object('pozmag_id', s.pozmag_id, 'prefiks', s.prefiks, 'indeks', s.indeks, 'ilosc', s.ilosc, " +
                "'zeskanowano', s.zeskanowano) order by s.pozmag_id) from dostawa_skan s where s.dokmag_id = d.dokmag_id))::text " +
                "from dokument_magazynowy d join dostawca_potwierdzenie e on e.kontr_id = d.kontr_id and e.filia_id = d.filia_id where d.dokmag_id = @p0", deliveryId);
            foreach (DataRow adres in adresy.Rows)
                using (WebClient klient = new WebClient { Encoding = System.Text.Encoding.UTF8 })
                {
                    klient.Headers[HttpRequestHeader.ContentType] = "application/json";
                    klient.UploadString((string)adres[0], (string)adres[1]);
                }
        }
    }
}
