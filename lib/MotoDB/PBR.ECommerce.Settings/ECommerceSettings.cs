/*
 * Reads and writes e-commerce settings as keys of one JSON object. Within these methods the typed
 * properties act only as a type map: Typ looks up the property named like the setting key and
 * converts values to its type, so a key without a matching property fails. SaveSettings merges a
 * whole JSON object and keeps keys it doesn't mention.
 */
using System;
using System.Globalization;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace PBR.ECommerce.Settings
{
    /// <summary>Ustawienia (JSON w ustawieniu ecommerce).</summary>
    public class ECommerceSettings
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();
        public string BaseLinkerToken { get; set; }
        public bool BaseLinkerRunning { get; set; }
        public bool AutomaticOrdering { get; set; }
        public int DiscountProfile { get; set; }
        private object Typ(string nazwa, object v) => Convert.ChangeType(v, GetType().GetProperty(nazwa).PropertyType, CultureInfo.InvariantCulture);

        public string GetDiscountProfileNames() => (string)_polaczenie.ZwrocWartosc("select coalesce(json_object_agg(nr_prof, nazwa), '{}')::text from profil_rabatowy");

        public void SaveSettings(string json) => _polaczenie.WykonajPolecenie("update ustawienia set wartosc = wartosc::jsonb || @p0::jsonb where nazwa = 'ecommerce'", json);

        public void SetSetting(string nazwa, object value) => _polaczenie.WykonajPolecenie("update ustawienia set wartosc = jsonb_set(wartosc::jsonb, array[@p0], to_jsonb(@p1)) where nazwa = 'ecommerce'", nazwa, Typ(nazwa, value));

        /// <summary>
        /// The -&gt;&gt; operator yields text, which Typ parses invariantly, for example "true"
        /// into a bool or "3" into an int for DiscountProfile.
        /// </summary>
        public object GetSetting(string nazwa) => Typ(nazwa, _polaczenie.ZwrocWartosc("select wartosc::jsonb ->> @p0 from ustawienia where nazwa = 'ecommerce'", nazwa));
    }
}
