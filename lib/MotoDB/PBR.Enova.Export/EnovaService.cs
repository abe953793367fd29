using System;
using System.Collections.Concurrent;
using System.Text;
using RabbitMQ.Client;
using RabbitMQ.Client.Events;

namespace PBR.Enova.Export
{
    /// <summary>
    /// Wymiana danych z systemem księgowym enova przez brokera wiadomości (RabbitMQ).
    /// </summary>
    public class EnovaService
    {
        private static readonly TimeSpan CzasOdpowiedzi = TimeSpan.FromSeconds(10);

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
