/*
 * Reads the number of print copies and the print footer from ustawienia.
 */
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Dto.Prints;

namespace SelroTro.MotoDB.Prints
{
    public class SVPrintSettings
    {
        /// <summary>Ustawienia wydruk_kopie i wydruk_stopka.</summary>
        public PrintsSettingsDTO GetSettings()
        {
            // Sorting by name puts wydruk_kopie before wydruk_stopka, so both settings must exist
            // for w[0] to be copies and w[1] the footer.
            string[] w = new SimpleConnectionHandler().ZwrocWiersze("select wartosc from ustawienia where nazwa in ('wydruk_kopie', 'wydruk_stopka') order by nazwa");
            return new PrintsSettingsDTO { Copies = int.Parse(w[0]), Footer = w[1] };
        }
    }
}
