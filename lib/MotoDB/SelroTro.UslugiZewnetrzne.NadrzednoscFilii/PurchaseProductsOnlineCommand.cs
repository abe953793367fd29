using System.Collections.Generic;

namespace SelroTro.UslugiZewnetrzne.NadrzednoscFilii
{
    /// <summary>Zamówienie online: wiersze "nr_motonet|ilosc", przekazanie braków do filii nadrzędnej, źródło (PB, GP), uwagi, odbiór osobisty, adres IP, ceny wierszy (null: cena kontrahenta).</summary>
    public class PurchaseProductsOnlineCommand
    {
        public PurchaseProductsOnlineCommand(string fiks, string nrMotonet, List<string> lista, bool doNadrzednej, string zrodlo, string uwagi, bool odbiorOsobisty,
            string adresIp, List<decimal> ceny)
        {
            Fiks = fiks; NrMotonet = nrMotonet; Lista = lista; DoNadrzednej = doNadrzednej; Zrodlo = zrodlo; Uwagi = uwagi; OdbiorOsobisty = odbiorOsobisty;
            AdresIp = adresIp; Ceny = ceny;
        }

        public string Fiks { get; }
        public string NrMotonet { get; }
        public List<string> Lista { get; }
        public bool DoNadrzednej { get; }
        public string Zrodlo { get; }
        public string Uwagi { get; }
        public bool OdbiorOsobisty { get; }
        public string AdresIp { get; }
        public List<decimal> Ceny { get; }
    }
}
