using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SelroTro.MotoCls.Models.Contractor;

namespace SelroTro.MotoDB.Extensions
{
    /// <summary>Sprawdzenie danych kontrahenta sklepu; pusty tekst oznacza poprawne dane.</summary>
    public static class ContractorExtensions
    {
        /// <summary>Podany kod kraju musi mieć trzy wielkie litery (ISO 3166-1 alpha-3).</summary>
        public static string ValidateForUpdate(this Contractor c) => Kraj(c.CommonAddress) ?? Kraj(c.InvoiceAddress) ?? "";

        /// <summary>Wymagane Name, ShortName, Email i oba adresy z Name, City, PostCode, CountryCode.</summary>
        public static string ValidateForCreate(this Contractor c)
        {
            var braki = new[] { ("Name", c.Name), ("ShortName", c.ShortName), ("Email", c.Email) }
                .Concat(Adres("CommonAddress", c.CommonAddress)).Concat(Adres("InvoiceAddress", c.InvoiceAddress))
                .Where(p => string.IsNullOrWhiteSpace(p.Item2)).Select(p => p.Item1).ToList();
            return braki.Count > 0 ? "Brak wymaganych pol: " + string.Join(", ", braki) : c.ValidateForUpdate();
        }

        private static IEnumerable<(string, string)> Adres(string n, ContractorAddress a) => a == null ? new[] { (n, (string)null) }
            : new[] { (n + ".Name", a.Name), (n + ".City", a.City), (n + ".PostCode", a.PostCode), (n + ".CountryCode", a.CountryCode) };

        private static string Kraj(ContractorAddress a) =>
            a?.CountryCode == null || Regex.IsMatch(a.CountryCode, "^[A-Z]{3}$") ? null : "Nieprawidlowy kod kraju: " + a.CountryCode;
    }
}
