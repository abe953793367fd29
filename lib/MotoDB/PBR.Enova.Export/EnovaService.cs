using System;
using System.Collections.Concurrent;
using System.Text;
using RabbitMQ.Client;
using RabbitMQ.Client.Events;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace PBR.Enova.Export
{
    /// <summary>
    /// Wymiana danych z systemem księgowym enova: przez brokera wiadomości (RabbitMQ) oraz rekordy tej bazy jako JSON, które enova pobiera.
    /// </summary>
    public class EnovaService
    {
        private static readonly TimeSpan CzasOdpowiedzi = TimeSpan.FromSeconds(10);

        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>Kontrahent o numerze FIKS jako JSON; "" gdy go nie ma.</summary>
        public string GetEnovaContractor(string fiks)
        {
            return (string)_polaczenie.ZwrocWartosc("select json_build_object('Id', kontr_id, 'Fiks', fiks, 'Code', skrot, 'Name', nazwa, 'Nip', nip, 'Regon', regon, 'Street', " +
                "concat_ws(' ', ulica, ulica_nr), 'City', miejscowosc, 'PostCode', kod, 'Country', panstwo)::text from kontrahent where fiks = @p0 order by kontr_id limit 1", fiks);
        }

        /// <summary>
        /// Dokument magazynowy o numerze (albo WZ-ki dokumentu sprzedaży "typ numer", np. "FA FA/1/2025") z pozycjami jako JSON, przy minus
        /// z ilościami ujemnymi; "" gdy go nie ma.
        /// </summary>
        public string EnovaWarehouseDocument(string numer, bool minus)
        {
            return (string)_polaczenie.ZwrocWartosc("select json_build_object('Number', @p0, 'Type', min(d.rodzaj), 'Date', min(d.data), 'Warehouse', min(d.nr_mag), " +
                "'Contractor', min(k.fiks), 'SupplierInvoice', min(d.nr_fak_dostawcy), 'Items', json_agg(json_build_object('Article', a.prefiks || '.' || a.indeks, 'Name', " +
                "a.nazwa, 'Quantity', case when @p1 then -p.ilosc else p.ilosc end, 'Price', p.cena, 'Vat', p.nr_stawki) order by p.pozmag_id))::text from dokument_magazynowy d " +
                "left join dokument s on s.dok_id = d.doksp_id left join kontrahent k on k.kontr_id = d.kontr_id join dokmag_pozycja p using (dokmag_id) join artykul a " +
                "using (art_id) where @p0 in (d.numer, s.typ || ' ' || s.nr_dokumentu) having count(*) > 0", numer, minus);
        }

        /// <summary>Wystawiona korekta sprzedaży "typ numer" (np. "FK FK/1/2025") z pozycjami (zmianą ilości) jako JSON; "" gdy jej nie ma.</summary>
        public string EnovaWarehouseCorrectionDocument(string numer)
        {
            return (string)_polaczenie.ZwrocWartosc("select json_build_object('Number', @p0, 'Type', min(d.typ), 'Date', min(d.data), 'Warehouse', min(d.nr_mag), 'Contractor', " +
                "min(k.fiks), 'Corrected', min(o.nr_dokumentu), 'Items', json_agg(json_build_object('Article', a.prefiks || '.' || a.indeks, 'Name', a.nazwa, 'Quantity', p.ilosc, " +
                "'Price', p.cena, 'Vat', p.nr_stawki) order by p.poz_id))::text from dokument d join dokument o on o.dok_id = d.dok_id_korygowany left join kontrahent k on " +
                "k.kontr_id = d.kontr_id join dokument_pozycja p on p.dok_id = d.dok_id join artykul a using (art_id) where d.typ || ' ' || d.nr_dokumentu = @p0 " +
                "and d.w_przygotowaniu = 'N' having count(*) > 0", numer);
        }

        public string EnovaPZ(string numer)
        {
            return EnovaWarehouseDocument(numer, false);
        }

        /// <summary>
        /// Pyta enovę o FIKS kontrahenta: wysyła {"ContractorId": id} do kolejki getFiksAddress z kolejką
        /// odpowiedzi i numerem korelacji, a odpowiedzią jest sam FIKS; "" gdy enova go nie zna albo nie
        /// odpowie w czasie.
        /// </summary>
        public string FetchContractorFiks(int contractorId, string getFiksAddress, string url, int port, string virtualHost, string username, string password)
        {
            ConnectionFactory fabryka = new ConnectionFactory { HostName = url, Port = port, VirtualHost = virtualHost, UserName = username, Password = password };
            using (IConnection polaczenie = fabryka.CreateConnection())
            using (IModel kanal = polaczenie.CreateModel())
            {
                string kolejkaOdpowiedzi = kanal.QueueDeclare().QueueName;
                IBasicProperties wlasciwosci = kanal.CreateBasicProperties();
                wlasciwosci.CorrelationId = Guid.NewGuid().ToString();
                wlasciwosci.ReplyTo = kolejkaOdpowiedzi;

                BlockingCollection<string> odpowiedzi = new BlockingCollection<string>();
                EventingBasicConsumer odbiorca = new EventingBasicConsumer(kanal);
                odbiorca.Received += (nadawca, wiadomosc) =>
                {
                    if (wiadomosc.BasicProperties.CorrelationId == wlasciwosci.CorrelationId)
                        odpowiedzi.Add(Encoding.UTF8.GetString(wiadomosc.Body.ToArray()));
                };
                kanal.BasicConsume(kolejkaOdpowiedzi, true, odbiorca);
                kanal.BasicPublish("", getFiksAddress, wlasciwosci, Encoding.UTF8.GetBytes("{\"ContractorId\":" + contractorId + "}"));

                string fiks;
                return odpowiedzi.TryTake(out fiks, CzasOdpowiedzi) ? fiks : "";
            }
        }
    }
}
