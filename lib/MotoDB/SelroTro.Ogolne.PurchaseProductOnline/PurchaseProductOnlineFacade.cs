/*
 * Builds a PurchaseProductsOnlineCommand from the caller's order data and runs it through a fresh
 * PurchaseProductsOnlineCommandHandler, returning the handler's string list unchanged. On every
 * call the handler gets the passed logger, an ExternalPurchaseSelroTroService made from the mapper
 * and a new IPv4Provider, so no state is kept between orders.
 */
using System.Collections.Generic;
using AutoMapper;
using PBR.Integrations.BaseLinker.Enties;
using SelroTro.MotoDB.Online;
using SelroTro.UslugiZewnetrzne.NadrzednoscFilii;
using SelroTro.UslugiZewnetrzne.NadrzednoscFilii.Services;

namespace SelroTro.Ogolne.PurchaseProductOnline
{
    /// <summary>Zamówienie online klienta (ZamowTowaryPH…): jak PurchaseProductsOnlineCommandHandler, z przekazaniem braków do filii nadrzędnej.</summary>
    public class PurchaseProductOnlineFacade
    {
        public List<string> PurchaseproductOnline(IMapper mapper, IWebServiceLogger log, string fiks, string motonet, List<string> lista, string adresIp, OutsideOrderData dane, int uzytId)
        {
            // Forwards with empty remarks and odbiorOsobisty false; note that uzytId comes before
            // lista in the longer overload's parameter order.
            return PurchaseproductOnlineWithComments(mapper, log, fiks, motonet, uzytId, lista, adresIp, "", false, dane);
        }

        public List<string> PurchaseproductOnlineWithComments(IMapper mapper, IWebServiceLogger log, string fiks, string motonet, int uzytId, List<string> lista, string adresIp,
            string uwagi, bool odbiorOsobisty, OutsideOrderData dane)
        {
            return new PurchaseProductsOnlineCommandHandler(log, new ExternalPurchaseSelroTroService(mapper), new IPv4Provider())
                .Handle(new PurchaseProductsOnlineCommand(fiks, motonet, lista, true, "", uwagi, odbiorOsobisty, adresIp, null), dane, uzytId);
        }
    }
}
