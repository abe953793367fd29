/*
 * Plain settable record of one document: its numeric id, its number text and its kind string.
 */
namespace SelroTro.Ogolne.Models.Inventory
{
    /// <summary>Otwarty dokument remanentu (+R/-R) filii.</summary>
    public class UnclosedPartialInventoryDocuments
    {
        public int DocumentId { get; set; }
        public string Number { get; set; }
        public string Kind { get; set; }
    }
}
