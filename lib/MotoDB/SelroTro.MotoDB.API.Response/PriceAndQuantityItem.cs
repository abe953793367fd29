/*
 * One article in the price-and-quantity response. XmlType fixes the XML type name as
 * PriceAndQuantityItem, and prices and VAT are held as text while Quantity stays numeric.
 */
using System.Xml.Serialization;

namespace SelroTro.MotoDB.API.Response
{
    /// <summary>Stan i ceny artykułu dla API PBR; Quantity -1: nieznany numer Motonet.</summary>
    [XmlType("PriceAndQuantityItem")]
    public class PriceAndQuantityItem
    {
        public string MotonetNumber { get; set; }
        public string Prefix { get; set; }
        public string Index { get; set; }
        public string Name { get; set; }
        public string Price { get; set; }
        public string RetailPrice { get; set; }
        public string Vat { get; set; }
        public decimal Quantity { get; set; }
    }
}
