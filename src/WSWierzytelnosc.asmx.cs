/*
 * Exposes receivable and repayment operations as ASMX web methods that pass their arguments
 * unchanged to a new SVWierzytelnosc instance on each call. Every method first calls
 * SprawdzAutoryzacje. When that fails, it returns a fixed value of the method's type instead of
 * reaching the service layer: null, false, 0, -1, a space character, an empty string or an empty
 * list. Void methods simply return. No state is kept between calls, so callers need to know each
 * method's value for a refused call.
 */
using SelroTro.ProfiBiznesWS;
using System;
using System.Collections.Generic;
using System.Web.Services;
using System.Data;
using SelroTro.MotoDB;
using SelroTro.Ogolne.Models;
using SelroTro.Raporty.Models;

namespace SelroTro.ProfiBiznesWS
{
    /// <summary>
    /// Summary description for WSWierzytelnosc
    /// </summary>
    [WebService(Namespace = "http://services.example/")]
    public class WSWierzytelnosc : WSBazowy
    {
        /// <summary>
        /// All sixteen paging, sorting and filter arguments are passed positionally, so their order
        /// must match SVWierzytelnosc.ZwrocWierzytelnosciStrona exactly. Note that dataOd and
        /// dataDo travel as strings, not DateTime.
        /// </summary>
        [WebMethod]
        public string[] ZwrocWierzytelnosciStrona(int wierz_id, string poleSort, string wart_sort, bool dol_gora, char typ, int ile, int kontr_id, char splacona, bool przeterminowane, int[] filia_id, bool splacone_czesciowe, int sposob_plat, bool ostatnia, string filtr, string dataOd, string dataDo)
        {
            if (!SprawdzAutoryzacje()) return null;
            SVWierzytelnosc svw = new SVWierzytelnosc();
            return svw.ZwrocWierzytelnosciStrona(wierz_id, poleSort, wart_sort, dol_gora, typ, ile, kontr_id, splacona, przeterminowane, filia_id, splacone_czesciowe, sposob_plat, ostatnia, filtr, dataOd, dataDo);
        }

        [WebMethod]
        public DataTable ZwrocListeSplatWierzytelnosci(int wierz_id)
        { if (!SprawdzAutoryzacje()) return null; SVWierzytelnosc svw = new SVWierzytelnosc(); return svw.ZwrocListeSplatWierzytelnosci(wierz_id); }

        [WebMethod]
        public DataTable ZwrocListeSplatWierzytelnosciCala(int[] listaWierzId)
        { if (!SprawdzAutoryzacje()) return null; SVWierzytelnosc svw = new SVWierzytelnosc(); return svw.ZwrocListeSplatWierzytelnosciCala(listaWierzId); }

        /// <summary>
        /// A refused call returns -1 instead of an amount, so callers must check for it before
        /// using the overpayment.
        /// </summary>
        [WebMethod]
        public decimal ZwrocNadplateKontrahenta(int KontrId)
        { if (!SprawdzAutoryzacje()) return -1; SVWierzytelnosc svw = new SVWierzytelnosc(); return svw.ZwrocNadplateKontrahenta(KontrId); }

        /// <summary>
        /// A refused call returns 0 as the receivable id.
        /// </summary>
        [WebMethod]
        public int ZwrocWierzIdDlaDokumentu(string dokument)
        { if (!SprawdzAutoryzacje()) return 0; SVWierzytelnosc svw = new SVWierzytelnosc(); return svw.ZwrocWierzIdDlaDokumentu(dokument); }

        [WebMethod]
        public bool ZapiszSplate(int wierz_id, decimal wart, decimal wartPLN, DateTime data, bool splata_calkowita, char import, int uzyt_id, int nrSposobPlatnosci)
        { if (!SprawdzAutoryzacje()) return false; SVWierzytelnosc svw = new SVWierzytelnosc(); return svw.ZapiszSplate(wierz_id, wart, wartPLN, data, splata_calkowita, import, uzyt_id, nrSposobPlatnosci); }

        /// <summary>
        /// A refused call yields a single space character instead of the status char from the
        /// service.
        /// </summary>
        [WebMethod]
        public char ZapiszSplateImport(int wierz_id, decimal wart, decimal wartPLN, DateTime data, bool splata_calkowita, char import, int uzyt_id)
        { if (!SprawdzAutoryzacje()) return ' '; SVWierzytelnosc svw = new SVWierzytelnosc(); return svw.ZapiszSplateImport(wierz_id, wart, wartPLN, data, splata_calkowita, import, uzyt_id); }

        /// <summary>
        /// Like the other void methods here, this returns silently on a refused call and changes
        /// nothing.
        /// </summary>
        [WebMethod]
        public void AktualizujNadplateKontrahenta(int KontrId, decimal nadplata, char typ)
        { if (!SprawdzAutoryzacje()) return; SVWierzytelnosc svw = new SVWierzytelnosc(); svw.AktualizujNadplateKontrahenta(KontrId, nadplata, typ); }

        [WebMethod]
        public void ZapiszNadplateKontrahenta(int KontrId, decimal Wplacono)
        { if (!SprawdzAutoryzacje()) return; SVWierzytelnosc svw = new SVWierzytelnosc(); svw.ZapiszNadplateKontrahenta(KontrId, Wplacono); }

        [WebMethod]
        public bool UsunSplate(int splata_id, int wierz_id, char splacona_wierz, int uzyt_id)
        { if (!SprawdzAutoryzacje()) return false; SVWierzytelnosc svw = new SVWierzytelnosc(); return svw.UsunSplate(splata_id, wierz_id, splacona_wierz, uzyt_id); }

        [WebMethod]
        public bool UsunSplatyWierzytelnosci(int wierz_id)
        {
            if (!SprawdzAutoryzacje()) return false;
            SVWierzytelnosc svw = new SVWierzytelnosc();
            return svw.UsunSplatyWierzytelnosci(wierz_id);
        }

        [WebMethod]
        public bool UsunSplatyWierzytelnosciNew(int wierz_id)
        {
            if (!SprawdzAutoryzacje()) return false;
            SVWierzytelnosc svw = new SVWierzytelnosc();
            return svw.UsunSplatyWierzytelnosciNew(wierz_id);
        }

        [WebMethod]
        public string ZwrocInformacjeRozliczenie(int doksp_id)
        { if (!SprawdzAutoryzacje()) return null; SVWierzytelnosc svw = new SVWierzytelnosc(); return svw.ZwrocInformacjeRozliczenie(doksp_id); }

        [WebMethod]
        public bool ZapiszNumerPrzewozowy(int[] lista_wierz, string numer)
        {
            if (!SprawdzAutoryzacje()) return false;
            SVWierzytelnosc svw = new SVWierzytelnosc();
            return svw.ZapiszNumerPrzewozowy(lista_wierz, numer);
        }

        /// <summary>
        /// An out parameter must be assigned on every path, so wierz_id is set to -1 before the
        /// authorization check. On success it is passed by ref to SVWierzytelnosc, which can
        /// overwrite it.
        /// </summary>
        [WebMethod]
        public string ZaladujNumerPrzewozowy(int doksp_id, out int wierz_id)
        {
            wierz_id = -1;
            if (!SprawdzAutoryzacje()) return null;
            SVWierzytelnosc svw = new SVWierzytelnosc();
            return svw.ZaladujNumerPrzewozowy(doksp_id, ref wierz_id);
        }

        [WebMethod]
        public string SprawdzCzySplacone(string nr_dok)
        {
            // Unlike most string methods here, a refused call returns an empty string, not null.
            if (!SprawdzAutoryzacje()) return "";
            SVWierzytelnosc svw = new SVWierzytelnosc();
            return svw.SprawdzCzySplacone(nr_dok);
        }

        [WebMethod]
        public List<RaportDebt> RaportDebt(RaportDebtDetalis raportDebtDetalis)
        {
            // A refused call returns an empty list rather than null, so callers can enumerate the
            // result without a null check.
            if (!SprawdzAutoryzacje()) return new List<RaportDebt>();

            SVWierzytelnosc svWierzytelnosc = new SVWierzytelnosc();
            return svWierzytelnosc.RaportDebt(raportDebtDetalis);
        }
    }
}
