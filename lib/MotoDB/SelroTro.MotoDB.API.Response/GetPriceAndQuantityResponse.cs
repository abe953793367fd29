using System.Collections.Generic;

namespace SelroTro.MotoDB.API.Response
{
    /// <summary>Odpowiedź GetPriceAndQuantity: pozycje, symbol waluty kontrahenta albo błąd (AuthError, ClientInactive).</summary>
    public class GetPriceAndQuantityResponse
    {
        public List<PriceAndQuantityItem> Items { get; set; }
        public string Currency { get; set; }
        public string Error { get; set; }
    }
}
