using System.Net;

namespace SelroTro.MotoDB.Online
{
    /// <summary>
    /// Adres klienta w postaci IPv4: adres IPv4 zapisany jako IPv6 (::ffff:a.b.c.d) i pętla ::1
    /// zamieniane są na IPv4, inne adresy zostają bez zmian.
    /// </summary>
    public class IPv4Provider : IInternetProtocolProvider
    {
        public string GetAddress(string address)
        {
            IPAddress ip;
            if (!IPAddress.TryParse(address, out ip))
                return address;
            if (IPAddress.IPv6Loopback.Equals(ip))
                return IPAddress.Loopback.ToString();
            return ip.IsIPv4MappedToIPv6 ? ip.MapToIPv4().ToString() : address;
        }
    }
}
