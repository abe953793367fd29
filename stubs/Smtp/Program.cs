// Stand-in for the mail server (an outside host, smtp.poczta.example:587) that WSProfiKomis sends its consignment error mails to: listens on
// 127.0.0.1:<port>, speaks enough SMTP (EHLO/HELO, AUTH PLAIN/LOGIN taking any login, MAIL, RCPT, DATA, QUIT) and appends each message,
// its MAIL and RCPT lines and then its data, to <file>, ending it with a line ".". Usage: SmtpStandIn <port> <file>
using System.Net;
using System.Net.Sockets;

var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
listener.Start();
var zapis = new object();
while (true)
{
    var klient = listener.AcceptTcpClient();
    _ = Task.Run(() =>
    {
        using var k = klient;
        var r = new StreamReader(k.GetStream());
        var w = new StreamWriter(k.GetStream()) { AutoFlush = true, NewLine = "\r\n" };
        var wiadomosc = new List<string>();
        w.WriteLine("220 smtp stand-in");
        for (string? x; (x = r.ReadLine()) != null;)
        {
            var s = x.Split(' ');
            switch (s[0].ToUpperInvariant())
            {
                case "EHLO": w.WriteLine("250-stand-in"); w.WriteLine("250 AUTH PLAIN LOGIN"); break;
                case "AUTH":
                    for (int i = (s[1].ToUpperInvariant() == "LOGIN" ? 2 : 1) - (s.Length - 2); i > 0; i--) { w.WriteLine("334 "); r.ReadLine(); }
                    w.WriteLine("235 ok");
                    break;
                case "DATA":
                    w.WriteLine("354 go on");
                    while ((x = r.ReadLine()) != null && x != ".") wiadomosc.Add(x);
                    lock (zapis) File.AppendAllLines(args[1], wiadomosc.Append("."));
                    wiadomosc.Clear();
                    w.WriteLine("250 ok");
                    break;
                case "QUIT": w.WriteLine("221 bye"); return;
                default:
                    if (s[0].ToUpperInvariant() is "MAIL" or "RCPT") wiadomosc.Add(x);
                    w.WriteLine("250 ok");
                    break;
            }
        }
    });
}
