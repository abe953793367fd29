// Stand-in for a supplier's delivery-confirmation server (an outside server): listens on 127.0.0.1:<port>, appends the body of
// every request it receives as one line to <file> and answers 200.
// Usage: ConfirmDeliveryStandIn <port> <file>
using System.Net;

var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{args[0]}/");
listener.Start();
while (true)
{
    var context = listener.GetContext();
    using (var reader = new StreamReader(context.Request.InputStream))
        File.AppendAllText(args[1], reader.ReadToEnd().ReplaceLineEndings(" ") + "\n");
    context.Response.StatusCode = 200;
    context.Response.Close();
}
