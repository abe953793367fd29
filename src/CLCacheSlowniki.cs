using System.Collections.Generic;

namespace SelroTro.ProfiBiznesWS
{
    using SelroTro.MotoDB;

    /// <summary>
    /// The cl cache slowniki.
    /// </summary>
    public class CLCacheSlowniki
    {
        /// <summary>
        /// Gets or sets the przeliczniki.
        /// </summary>
        private Dictionary<string, decimal> przeliczniki;

        /// <summary>
        /// Gets or sets the kursy_export_id.
        /// </summary>
        private Dictionary<decimal, decimal> kursyExportowe;

        /// <summary>
        /// Gets or sets the kursy_detal_id.
        /// </summary>
        private Dictionary<decimal, decimal> kursyDetaliczne;

        /// <summary>
        /// Gets the przeliczniki.
        /// </summary>
        public Dictionary<string, decimal> Przeliczniki
        {
            get
            {
                return this.przeliczniki;
            }
        }

        /// <summary>
        /// Gets the kursy exportowe.
        /// </summary>
        public Dictionary<decimal, decimal> KursyExportowe
        {
            get
            {
                return this.kursyExportowe;
            }
        }

        /// <summary>
        /// Gets the kursy detaliczne.
        /// </summary>
        public Dictionary<decimal, decimal> KursyDetaliczne
        {
            get
            {
                return this.kursyDetaliczne;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CLCacheSlowniki"/> class.
        /// </summary>
        public CLCacheSlowniki()
        {
            this.przeliczniki = new Dictionary<string, decimal>();
            this.kursyExportowe = new Dictionary<decimal, decimal>();
            this.kursyDetaliczne = new Dictionary<decimal, decimal>();

            // The dictionaries are loaded once, in the constructor, so every value stays as it was
            // when the instance was built until a new instance is made.
            this.ZaladujSlowniki();
        }

        /// <summary>
        /// The zaladuj slowniki.
        /// </summary>
        private void ZaladujSlowniki()
        {
            var svc = new SVCeny();

            // These assignments replace the empty dictionaries made above, so the properties
            // return whatever SVCeny returns, including null if it returns null.
            this.przeliczniki = svc.ZwrocPrzelicznikiPrefiks();
            this.kursyExportowe = svc.ZwrocKursyExportoweDlaWalutySl();
            this.kursyDetaliczne = svc.ZwrocKursyDetaliczneDlaWalutySl();
        }
    }
}
