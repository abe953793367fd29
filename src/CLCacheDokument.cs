using System.Collections.Generic;

namespace SelroTro.ProfiBiznesWS
{
    /// <summary>
    /// The cl cache dokument.
    /// </summary>
    public class CLCacheDokument
    {
        /// <summary>
        /// Gets or sets the dokumenty id.
        /// </summary>
        private Dictionary<string, decimal> dokumentyID;

        /// <summary>
        /// Initializes a new instance of the <see cref="CLCacheDokument"/> class.
        /// </summary>
        public CLCacheDokument()
        {
            // Keys are accounting document numbers and values their ids; the map lives as long as
            // this instance.
            this.dokumentyID = new Dictionary<string, decimal>();
        }

        /// <summary>
        /// Adds the.
        /// </summary>
        /// <param name="nr_ksiegowy">
        /// The nr_ksiegowy value
        /// </param>
        /// <param name="id">
        /// The id value
        /// </param>
        public void Add(string nr_ksiegowy, decimal id)
        {
            // Indexer assignment makes a repeated number overwrite the earlier id instead of
            // throwing.
            this.dokumentyID[nr_ksiegowy] = id;
        }

        /// <summary>
        /// Gets the.
        /// </summary>
        /// <param name="nr_ksiegowy">
        /// The nr_ksiegowy value
        /// </param>
        /// <returns>
        /// The System.Decimal.
        /// </returns>
        public decimal Get(string nr_ksiegowy)
        {
            // An unknown number yields 0, so callers cannot tell "not cached" from an id of zero.
            var id = 0m;
            this.dokumentyID.TryGetValue(nr_ksiegowy, out id);
            return id;
        }

        /// <summary>
        /// The zapisz liste do cache.
        /// </summary>
        /// <param name="lista_id_dok">
        /// The lista_id_dok value
        /// </param>
        public void ZapiszListeDoCache(Dictionary<string, decimal> lista_id_dok)
        {
            // Crude size cap: once more than 100 entries are held, the whole cache is dropped
            // before the new batch goes in, so a batch larger than 100 is still stored whole.
            if (this.dokumentyID.Count > 100)
            {
                this.dokumentyID.Clear();
            }

            foreach (var s in lista_id_dok.Keys)
            {
                // Existing keys are overwritten by the incoming list.
                this.dokumentyID[s] = lista_id_dok[s];
            }
        }
    }
}
