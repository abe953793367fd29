/*
 * Carries the fiks and motonet number pair that every Authorize call takes.
 */
using System.Web;

namespace SelroTro.ProfiBiznesWS.Requests
{
    public class AuthRequest
    {
        public string Fiks { get; set; }
        public string Motonet { get; set; }

    }
}
