/*
 * Converts lists of database-layer documents into the web API's models: invoices into Faktura,
 * goods issues into WydanieMagazynowe and corrections into Korekta. Each overload builds the
 * header object first, then appends one line object per entry in input order, and returns the
 * result as an array.
 */
using SelroTro.MotoDB.WSAPI.Models;
using SelroTro.MotoDB.WSAPI.Models.InvoicesCorrection;
using System.Collections.Generic;

namespace SelroTro.ProfiBiznesWS.WSAPIModels
{
    public static class WSAPIMapper
    {
        internal static Faktura[] MapToWSAPIModel(IList<Invioce> list)
        {
            List<Faktura> listFaktury = new List<Faktura>();
            // An empty list gives an empty array; a null list or null Entries throws once
            // enumeration starts.
            foreach (var fv in list)
            {
                // This constructor creates Pozycje, which the Add below needs, and also runs one
                // payment-method dictionary query per invoice.
                Faktura f = new Faktura(fv);
                foreach (var v in fv.Entries)
                {
                    f.Pozycje.Add(new FakturaPozycja(v));
                }
                listFaktury.Add(f);
            }

            return listFaktury.ToArray();
        }

        internal static WydanieMagazynowe[] MapToWSAPIModel(IList<GoodsIssue> list)
        {
            List<WydanieMagazynowe> listaWydan = new List<WydanieMagazynowe>();
            foreach (var wydanie in list)
            {
                // The constructor used here sets Pozycje to an empty list, so lines can be added
                // at once.
                WydanieMagazynowe WM = new WydanieMagazynowe(wydanie);
                foreach (var pozycja in wydanie.Entries)
                {
                    WM.Pozycje.Add(new WydanieMagazynowePozycja(pozycja));
                }
                listaWydan.Add(WM);
            }
            return listaWydan.ToArray();
        }

        internal static Korekta[] MapToWSAPIModel(IList<InvoiceCorrection> list)
        {
            List<Korekta> listaKorekt = new List<Korekta>();
            foreach (var korekta in list)
            {
                Korekta k = new Korekta(korekta);
                foreach (var pozycja in korekta.Entries)
                {
                    k.Pozycje.Add(new KorektaPozycja(pozycja));
                }
                listaKorekt.Add(k);
            }
            return listaKorekt.ToArray();
        }

    }

    
}
