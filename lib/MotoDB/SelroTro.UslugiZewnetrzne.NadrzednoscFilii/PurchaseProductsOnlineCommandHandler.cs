/*
 * Places a contractor's online order as one reservation in the main warehouse of the contractor's
 * branch, then reports per line what was reserved. The steps run in this order: authorise the
 * contractor, parse and log the lines, fill in stock and prices, reserve each known article,
 * optionally pass the shortfall to the parent branch through _nadrzedna, drop an empty
 * reservation, and build and log the reply. One generated GUID ties the log entries, the
 * reservation and the first reply line together.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using PBR.Integrations.BaseLinker.Enties;
using SelroTro.MotoDB;
using SelroTro.MotoDB.Cls;
using SelroTro.MotoDB.Online;
using SelroTro.UslugiZewnetrzne.NadrzednoscFilii.Services;

namespace SelroTro.UslugiZewnetrzne.NadrzednoscFilii
{
    /// <summary>
    /// Zamówienie online jako RZ kontrahenta (GUID w external_id) w głównym magazynie jego filii; braki (przy DoNadrzednej) zamawia w filii nadrzędnej.
    /// Odpowiedź: GUID, potem "nr_motonet|ilosc|zarezerwowano|z_filii_nadrzednej|cena" na wiersz.
    /// </summary>
    public class PurchaseProductsOnlineCommandHandler
    {
        private readonly IWebServiceLogger _log;
        private readonly ExternalPurchaseSelroTroService _nadrzedna;

        public PurchaseProductsOnlineCommandHandler(IWebServiceLogger log, ExternalPurchaseSelroTroService nadrzedna, IPv4Provider ip)
        {
            _log = log;
            _nadrzedna = nadrzedna;
        }

        public List<string> Handle(PurchaseProductsOnlineCommand c, OutsideOrderData dane, int uzytId)
        {
            var svk = new SVKontrahent();
            DataRow k = svk.ZwrocKontrahenta(c.Fiks, c.NrMotonet);
            bool blok = false;
            string b = k == null ? "Błąd autoryzacji użytkownika. Fiks: " + c.Fiks + " Nr kontrahenta: " + c.NrMotonet : svk.ZwrocBlokadeKontrahentaPH(k, ref blok);
            // Any non-empty text means refusal and comes back as the only element; an empty string
            // lets the order continue.
            if (b != "")
                return new List<string> { b };
            var inv = CultureInfo.InvariantCulture;
            string guid = Guid.NewGuid().ToString();
            // A filia_id that is not a boxed int, such as DBNull, yields branch 0.
            int kontr = Convert.ToInt32(k["kontr_id"]), filia = k["filia_id"] as int? ?? 0, waluta = Convert.ToInt32(k["nr_waluty"]);
            // Each line is "number|quantity" with '.' as the decimal point, so "X1|2.5" gives
            // Ilosc 2.5; Lp keeps the line's position, which is used to index c.Ceny.
            var lista = c.Lista.Select((w, i) => new CLZamowienie { WierszPytanie = w, NrMotonet = w.Split('|')[0], Ilosc = decimal.Parse(w.Split('|')[1], inv), Lp = i }).ToList();
            _log.ZapiszPytanieWsLog(lista, kontr, "ZamowTowary" + c.Zrodlo, "", guid, c.Zrodlo);
            new PrzygotowanieListyStanCen().PrzygotujListeStanCeny(lista, k);
            var sp = new SVSprzedaz();
            int mag = new SVMagazyn().ZwrocGlownyMagazynFilii(filia), rez = sp.UtworzNowaRezerwacje(filia, kontr, 'N', uzytId, 1, waluta, mag, 0, ' ', c.OdbiorOsobisty);
            sp.OznaczRezerwacjeOnline(rez, guid, c.Uwagi);
            foreach (var z in lista.Where(z => z.ArtId > 0))
            {
                // Prices supplied in the command take precedence over the looked-up Cena; the
                // chosen price is then rewritten with two decimals, so 12.5 becomes "12.50".
                decimal cena = c.Ceny?[z.Lp] ?? decimal.Parse(z.Cena, inv);
                z.Cena = cena.ToString("0.00", inv);
                // The confirmed quantity is the third field of the first returned row, or 0 when
                // no row comes back.
                z.Potwierdzono = decimal.Parse(sp.RezerwacjaArtykuluNaMagazynie(z.ArtId, mag, z.Ilosc, true, false, kontr, cena, cena, rez, waluta, 0, c.Ceny == null ? 'N' : 'T',
                    uzytId, ' ', null, filia, c.Uwagi, 0, false, true, cena, false, -1, false).FirstOrDefault()?.Split('|')[2] ?? "0", inv);
            }
            // Lines that were never reserved, including unknown articles, count as shortages
            // whenever Ilosc exceeds Potwierdzono.
            var braki = lista.Where(z => z.Ilosc > z.Potwierdzono).ToList();
            if (c.DoNadrzednej && braki.Count > 0)
            {
                string[] o = _nadrzedna.Zamow(filia, braki.Select(z => z.NrMotonet + "|" + CLZamowienie.L(z.Ilosc - z.Potwierdzono)).ToList());
                // Replies are matched to shortages by position; the third and fourth fields are
                // added, so a reply whose third and fourth fields are 2 and 1 gives 3.
                for (int i = 0; i < o.Length && i < braki.Count; i++)
                    braki[i].ZNadrzednej = decimal.Parse(o[i].Split('|')[2], inv) + decimal.Parse(o[i].Split('|')[3], inv);
            }
            sp.UsunRZ_JezeliPusta(rez);
            var ret = new List<string> { guid };
            // AddRange enumerates the Select immediately, so every WierszOdpowiedz is filled
            // before the response is logged on the next line.
            ret.AddRange(lista.Select(z => z.WierszOdpowiedz = string.Join("|", z.NrMotonet, CLZamowienie.L(z.Ilosc), CLZamowienie.L(z.Potwierdzono), CLZamowienie.L(z.ZNadrzednej), z.Cena)));
            _log.ZapiszOdpowiedzWsLog(lista);
            return ret;
        }
    }
}
