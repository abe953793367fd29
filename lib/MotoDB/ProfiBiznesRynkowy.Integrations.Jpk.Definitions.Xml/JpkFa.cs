/*
 * Common body of all JPK_FA variants, serialized in property order. Every variant passes schema
 * version 1-0 to JpkRoot, and each subclass supplies its own code, variant and etd namespace.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Xml
{
    /// <summary>Treść JPK_FA wspólna dla wersji (1)–(4); StawkiPodatku tylko do (2).</summary>
    public abstract class JpkFa : JpkRoot
    {
        protected JpkFa(string kod, int wariant, string etd) : base(kod, "1-0", wariant, etd)
        {
        }

        public Naglowek Naglowek { get; set; }
        public Podmiot1 Podmiot1 { get; set; }
        /// <summary>
        /// Written as repeated Faktura elements without a wrapper; Wiersze are written the same way
        /// as repeated FakturaWiersz elements.
        /// </summary>
        [XmlElement("Faktura")] public List<Faktura> Faktury { get; set; }
        public FakturaCtrl FakturaCtrl { get; set; }
        public StawkiPodatku StawkiPodatku { get; set; }
        [XmlElement("FakturaWiersz")] public List<FakturaWiersz> Wiersze { get; set; }
        public FakturaWierszCtrl FakturaWierszCtrl { get; set; }
    }
}
