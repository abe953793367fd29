/*
 * Reads base prices through one handler. A missing row and a null price both become 0, so callers
 * cannot tell "no article" from "no price". The position list does the same in SQL with coalesce.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Dto.CenaBazowa;

namespace SelroTro.MotoDB.BasePrice
{
    /// <summary>
    /// Odczyt cen bazowych artykułów i pozycji dostaw; brak ceny to 0.
    /// </summary>
    public class BasePriceQueryRepository
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        public decimal GetBasePrice(int articleId)
        {
            // When the lookup yields null, the nullable cast and ?? turn it into 0.
            return (decimal?)_polaczenie.ZwrocWartosc("select cena_bazowa from artykul where art_id = @p0", articleId) ?? 0;
        }

        /// <summary>
        /// Cena bazowa artykułu z jego ostatniej pozycji dostawy (PZD), która ją ma.
        /// </summary>
        public decimal GetBasePriceFromDeliveryNoteArticle(int articleId)
        {
            // The newest position is chosen by document date, with the highest position id
            // breaking ties on the same date. Example: 10 on an older PZD and 12 on a newer one
            // give 12. A newer PZD position with a null price is skipped.
            return (decimal?)_polaczenie.ZwrocWartosc("select p.cena_bazowa from dokmag_pozycja p join dokument_magazynowy d using (dokmag_id) " +
                "where p.art_id = @p0 and d.rodzaj = 'PZD' and p.cena_bazowa is not null order by d.data desc, p.pozmag_id desc limit 1", articleId) ?? 0;
        }

        public IEnumerable<DeliveryPositionBasePriceDto> GetAllBasePriceFromDeliveryNote(int deliveryNoteId)
        {
            // The Select is lazy, so rows are mapped from the already loaded table when the caller
            // enumerates the result.
            return _polaczenie.ZwrocTabele("select pozmag_id, art_id, coalesce(cena_bazowa, 0) as cena from dokmag_pozycja where dokmag_id = @p0 order by pozmag_id",
                deliveryNoteId).Rows.Cast<DataRow>().Select(w => new DeliveryPositionBasePriceDto
                { PositionId = (int)w["pozmag_id"], ArticleId = (int)w["art_id"], BasePrice = (decimal)w["cena"] });
        }
    }
}
