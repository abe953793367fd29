/*
 * Pairs a lookup Status with the client's minimum amount and reservation amount;
 * KwotaMinimalnaWartosc stays null unless the caller sets it.
 */
using System.Web;

namespace SelroTro.ProfiBiznesWS.WSAPIModels
{
    public class KwotaMinimalnaResponse
    {
        public Status status { get; set; }
        public KwotaMinimalna KwotaMinimalnaWartosc { get; set; }
    }

    public class KwotaMinimalna
    {
        public decimal KwotaMinimalnaKlienta { get; set; }
        public decimal KwotaRezerwacji { get; set; }
    }
}
