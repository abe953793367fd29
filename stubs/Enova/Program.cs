// Stand-in for the enova accounting system (an outside program): listens on a RabbitMQ queue for
// {"ContractorId": n} requests and answers each, on its ReplyTo queue with the same CorrelationId,
// with the contractor's FIKS from its own list (kontrahenci.csv: "id;fiks" lines), or "" for an
// unknown contractor.
// Usage: EnovaStandIn <queue> [host] [port] [virtualHost] [user] [password]
using System.Text;
using System.Text.Json;
using RabbitMQ.Client;
using RabbitMQ.Client.Events;

var kolejka = args[0];
var kontrahenci = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "kontrahenci.csv"))
    .Select(l => l.Split(';')).Where(p => p.Length == 2).ToDictionary(p => int.Parse(p[0]), p => p[1]);
var fabryka = new ConnectionFactory
{
    HostName = args.ElementAtOrDefault(1) ?? "127.0.0.1",
    Port = int.Parse(args.ElementAtOrDefault(2) ?? "5672"),
    VirtualHost = args.ElementAtOrDefault(3) ?? "/",
    UserName = args.ElementAtOrDefault(4) ?? "guest",
    Password = args.ElementAtOrDefault(5) ?? "guest",
};
using var polaczenie = fabryka.CreateConnection();
using var kanal = polaczenie.CreateModel();
kanal.QueueDeclare(kolejka, durable: false, exclusive: false, autoDelete: false);
var odbiorca = new EventingBasicConsumer(kanal);
odbiorca.Received += (_, wiadomosc) =>
{
    var id = JsonDocument.Parse(wiadomosc.Body.ToArray()).RootElement.GetProperty("ContractorId").GetInt32();
    var odpowiedz = kanal.CreateBasicProperties();
    odpowiedz.CorrelationId = wiadomosc.BasicProperties.CorrelationId;
    kanal.BasicPublish("", wiadomosc.BasicProperties.ReplyTo, odpowiedz, Encoding.UTF8.GetBytes(kontrahenci.GetValueOrDefault(id, "")));
};
kanal.BasicConsume(kolejka, autoAck: true, odbiorca);
Console.WriteLine($"enova stand-in on queue {kolejka}, {kontrahenci.Count} contractors");
new ManualResetEventSlim().Wait();
