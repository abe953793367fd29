/*
 * Reads and saves the modyfikator_ceny setting.
 */
using System;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB.KsztaltowanieCeny.Services
{
    /// <summary>Domyślna zmiana cen w procentach (ustawienie modyfikator_ceny, domyślnie 0).</summary>
    public class SettingsSource
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>
        /// A missing row reads as 0; the stored text must parse as numeric.
        /// </summary>
        public decimal GetPriceModifier() => Convert.ToDecimal(_polaczenie.ZwrocWartosc("select coalesce((select wartosc::numeric from ustawienia where nazwa = 'modyfikator_ceny'), 0)"));

        /// <summary>
        /// Invariant culture writes 12.5, not 12,5, so the ::numeric read in GetPriceModifier can
        /// parse it.
        /// </summary>
        public void SavePriceModifier(decimal newValue) => new SVInne().ZapiszWartoscUstawienia("modyfikator_ceny", newValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }
}
