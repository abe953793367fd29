/*
 * Writes base prices with single UPDATE statements on a shared handler: per article, per delivery
 * position, or copied in bulk from a delivery's positions to their articles. No method reports how
 * many rows changed.
 */
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Dto.CenaBazowa;

namespace SelroTro.MotoDB.BasePrice
{
    /// <summary>
    /// Zapis cen bazowych: artykułu (artykul.cena_bazowa) i pozycji dostawy (dokmag_pozycja.cena_bazowa).
    /// </summary>
    public class BasePriceCommandRepository
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        public void SetArticleBasePrice(int articleId, decimal basePrice)
        {
            // @p0 is the article id and @p1 the price. An unknown id updates nothing and raises no
            // error.
            _polaczenie.WykonajPolecenie("update artykul set cena_bazowa = @p1 where art_id = @p0", articleId, basePrice);
        }

        public void SetDeliveryNotePositionBasePrice(DeliveryPositionBasePriceDto deliveryPositionBasePriceDto)
        {
            _polaczenie.WykonajPolecenie("update dokmag_pozycja set cena_bazowa = @p1 where pozmag_id = @p0",
                deliveryPositionBasePriceDto.PositionId, deliveryPositionBasePriceDto.BasePrice);
        }

        /// <summary>
        /// Artykuły dostawy dostają ceny bazowe jej pozycji (pozycje bez ceny bazowej pomija).
        /// </summary>
        public void SetArticleBasePriceFromDeliveryNotePosition(int deliveryNoteId)
        {
            // Positions with a null cena_bazowa are filtered out, so their articles keep the
            // current price. Articles that are not on delivery @p0 are untouched.
            _polaczenie.WykonajPolecenie("update artykul a set cena_bazowa = p.cena_bazowa from dokmag_pozycja p " +
                "where p.dokmag_id = @p0 and p.art_id = a.art_id and p.cena_bazowa is not null", deliveryNoteId);
        }
    }
}
