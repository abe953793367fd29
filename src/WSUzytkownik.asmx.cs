/*
 * Every web method except TestMB starts with SprawdzAutoryzacje and, when it returns false, ends
 * with a fixed value for its type. That value is null for tables, arrays, strings, FiliaDto and
 * int[]; false for bool; a space for char; -1 or 0 for int; and a plain return for void. Past the
 * check, most methods create a new SVUzytkownik or SVLog for the call and return its result
 * unchanged. ZwrocFiliePodrzedne turns its result into a JSON string, and ZwrocDaneOPodmiocie
 * picks one record from DanePodmiotuDB. The class holds no fields, so calls share no state here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Data;
using SelroTro.MotoDB;
using SelroTro.MotoDB.DanePodmiotu.Models;
using SelroTro.MotoDB.DanePodmiotu;

namespace SelroTro.ProfiBiznesWS
{
    [WebService(Namespace = "http://selrotro.example/")]
    public class WSUzytkownik : WSBazowy
    {
        /// <summary>
        /// The result of SprawdzAutoryzacje is discarded and nothing else runs, so the reply is
        /// identical whether or not the check passes; only effects inside that call can be seen.
        /// </summary>
        [WebMethod]
        public void TestMB()
        {
            SprawdzAutoryzacje();
        }

        #region Sprint 5209

        /// <summary>
        /// login, winLogin and haslo all go to ZwrocDaneUzytkownika as given, and that method
        /// decides which of them it uses.
        /// </summary>
        [WebMethod]
        public DataTable ZwrocDaneUzytkownika(string login, string winLogin, string haslo)
        {
            if (!SprawdzAutoryzacje())
                return null;
            SelroTro.MotoDB.SVUzytkownik sluzb = new SelroTro.MotoDB.SVUzytkownik();
            return sluzb.ZwrocDaneUzytkownika(login, winLogin, haslo);
        }

        #endregion
        #region Sprint 7258

        /// <summary>
        /// This returns 0 rather than -1 when the check fails, unlike the int methods later in this
        /// class; all other values come from ZapiszZalogowanieDoPB in SVLog.
        /// </summary>
        [WebMethod]
        public int ZapiszZalogowanieDoPB(int idUzytk, string Uzytkownik, string Wersja, string NazwaKomp, string systemOperacyjny)
        {
            if (!SprawdzAutoryzacje())
                return 0;
            SelroTro.MotoDB.SVLog sluzb = new SelroTro.MotoDB.SVLog();
            return sluzb.ZapiszZalogowanieDoPB(idUzytk, Uzytkownik, Wersja, NazwaKomp, systemOperacyjny);
        }

        /// <summary>
        /// It uses the same SVLog service as ZapiszZalogowanieDoPB; being void, the reply says
        /// nothing about success.
        /// </summary>
        [WebMethod]
        public void ZapiszWylogowanieZPB(int log_id)
        {
            if (!SprawdzAutoryzacje())
                return;
            SelroTro.MotoDB.SVLog sluzb = new SelroTro.MotoDB.SVLog();
            sluzb.ZapiszWylogowanieZPB(log_id);
        }

        #endregion

        [WebMethod]
        public string[] ZwrocSlownikUzytkownikow()
        {
            if (!SprawdzAutoryzacje())
                return null;
            SelroTro.MotoDB.SVUzytkownik sluzb = new SelroTro.MotoDB.SVUzytkownik();
            return sluzb.ZwrocSlownikUzytkownikow();
        }

        /// <summary>
        /// typ is a single char and tylko_aktywni a flag, and both pass unchanged to
        /// ZwrocUzytkownikow.
        /// </summary>
        [WebMethod]
        public DataTable ZwrocUzytkownikow(char typ, bool tylko_aktywni)
        {
            if (!SprawdzAutoryzacje())
                return null;
            SelroTro.MotoDB.SVUzytkownik sluzb = new SelroTro.MotoDB.SVUzytkownik();
            return sluzb.ZwrocUzytkownikow(typ, tylko_aktywni);
        }


        /// <summary>
        /// ASMX returns the out value to SOAP clients as an extra element of the response beside
        /// the char result.
        /// </summary>
        [WebMethod]
        public char ZapiszUzytkownika(string[] ListaInsert, string login, string haslo, out int uzyt_id)
        {
            // An out parameter must be assigned on every path before return, so uzyt_id is set
            // first. A rejected call gives ' ' with uzyt_id -1, and a passing call overwrites it
            // from ZapiszUzytkownika.
            uzyt_id = -1;
            if (!SprawdzAutoryzacje())
                return ' ';

            SelroTro.MotoDB.SVUzytkownik sluzb = new SelroTro.MotoDB.SVUzytkownik();
            return sluzb.ZapiszUzytkownika(ListaInsert, login, haslo, out uzyt_id);
        }


        /// <summary>
        /// sprawdzLoginHaslo is passed through, and the ' ' returned on a failed check matches
        /// ZapiszUzytkownika.
        /// </summary>
        [WebMethod]
        public char AktualizujUzytkownika(string[] ListaUpdate, int uzyt_id, string login, string haslo, bool sprawdzLoginHaslo)
        {
            if (!SprawdzAutoryzacje())
                return ' ';

            SelroTro.MotoDB.SVUzytkownik sluzb = new SelroTro.MotoDB.SVUzytkownik();
            return sluzb.AktualizujUzytkownika(ListaUpdate, uzyt_id, login, haslo, sprawdzLoginHaslo);
        }


        [WebMethod]
        public bool UsunUzytkownika(int uzyt_id)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SelroTro.MotoDB.SVUzytkownik sluzb = new SelroTro.MotoDB.SVUzytkownik();
            return sluzb.UsunUzytkownika(uzyt_id);
        }

        #region Sprint 2472

        /// <summary>
        /// Update new password for user 
        /// </summary>
        /// <param name="uzyt_id">user identification number</param>
        /// <returns> true if update was successful, else false</returns>
        [WebMethod]
        public Boolean ZmienHasloUzytkownika(int uzyt_id, string noweHaslo)
        {
            // false also comes back when the check fails, before any update is tried, and
            // noweHaslo goes on unchanged.
            if (!SprawdzAutoryzacje())
                return false;
            SelroTro.MotoDB.SVUzytkownik sluzb = new SelroTro.MotoDB.SVUzytkownik();
            return sluzb.ZmienHasloUzytkownika(uzyt_id, noweHaslo);
        }

        #endregion
        [WebMethod]
        public DataTable ZwrocUzytkownika(int uzyt_id)
        {
            if (!SprawdzAutoryzacje())
                return null;

            SelroTro.MotoDB.SVUzytkownik sluzb = new SelroTro.MotoDB.SVUzytkownik();
            return sluzb.ZwrocUzytkownika(uzyt_id);
        }

        #region Sprint 3243
        [WebMethod]
        public DataTable ZwrocSprzedawce()
        {
            if (!SprawdzAutoryzacje())
                return null;
            SelroTro.MotoDB.SVUzytkownik sluzb = new SelroTro.MotoDB.SVUzytkownik();
            return sluzb.ZwrocSprzedawce();
        }

        #endregion

        #region  Sprint 1545
        /// <summary>
        /// Sprawdza czy dany uzytkownik lub grupa uzytkownikow ma wlasczicla
        /// </summary>
        /// <param name="prefiks">wlasciciel lub grupa</param>
        [WebMethod]
        public string[] DajProductManagerow(string prefiks)
        {
            if (!SprawdzAutoryzacje())
                return null;
            SelroTro.MotoDB.SVUzytkownik sluzb = new SelroTro.MotoDB.SVUzytkownik();
            return sluzb.DajProductManagerow(prefiks);
        }
        #endregion

        #region Sprint 2368

        /// <summary>
        /// admin is forwarded together with uzyt_id; this method does not branch on it.
        /// </summary>
        [WebMethod]
        public DataTable ZwrocFilieDlaUzytkownika(int uzyt_id, Boolean admin)
        {
            if (!SprawdzAutoryzacje())
                return null;
            SelroTro.MotoDB.SVUzytkownik sluzb = new SelroTro.MotoDB.SVUzytkownik();
            return sluzb.ZwrocFilieDlaUzytkownika(uzyt_id, admin);
        }


        [WebMethod]
        public DataTable ZwrocWszystkieFilie()
        {
            if (!SprawdzAutoryzacje())
                return null;
            SelroTro.MotoDB.SVUzytkownik sluzb = new SelroTro.MotoDB.SVUzytkownik();
            return sluzb.ZwrocWszystkieFilie();
        }

        #endregion

        #region Sprint 2855
        /// <summary>
        /// A failed check gives -1, which stays distinct from a real count of zero.
        /// </summary>
        [WebMethod]
        public int ZwrocIloscMagazynowZFilii(int filiaID)
        {
            if (!SprawdzAutoryzacje())
                return -1;
            SelroTro.MotoDB.SVUzytkownik sluzb = new SelroTro.MotoDB.SVUzytkownik();
            return sluzb.ZwrocIloscMagazynowZFilii(filiaID);
        }
        #endregion

        #region sprint 3117
        /// <summary>
        /// lista and domyslna_id are passed together, and nothing here checks that domyslna_id
        /// appears in lista.
        /// </summary>
        [WebMethod]
        public bool ZapiszFilieDlaUzytkownika(string[] lista, int uzyt_id, int domyslna_id)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SelroTro.MotoDB.SVUzytkownik sluzb = new SelroTro.MotoDB.SVUzytkownik();
            return sluzb.ZapiszFilieDlaUzytkownika(lista, uzyt_id, domyslna_id);
        }
        #endregion

        #region Sprint 2415

        /// <summary>
        /// Zapisuje filie (magazyn) w bazie
        /// </summary>
        /// <param name="lista_insert"> dane filii</param>
        [WebMethod]
        public char ZapiszFilie(List<string> lista_insert, string skrot)
        {
            // ' ' marks a failed check; every other char comes from ZapiszFilie in SVUzytkownik.
            if (!SprawdzAutoryzacje())
                return ' ';
            SelroTro.MotoDB.SVUzytkownik svuser = new SelroTro.MotoDB.SVUzytkownik();
            return svuser.ZapiszFilie(lista_insert, skrot);
        }

        /// <summary>
        /// Aktualizuje dane filii (magazynu) w bazie
        /// </summary>
        /// <param name="lista_update"> dane filii</param>
        [WebMethod]
        public char AktualizujFilie(int filia_id, List<string> lista_update, string skrot)
        {
            // This follows the same char convention as ZapiszFilie, with filia_id passed first.
            if (!SprawdzAutoryzacje())
                return ' ';
            SelroTro.MotoDB.SVUzytkownik svuser = new SelroTro.MotoDB.SVUzytkownik();
            return svuser.AktualizujFilie(filia_id, lista_update, skrot);
        }

        [WebMethod]
        public void UsunFilie(int filia_id)
        {
            // The result is void, so the reply is the same whether the check failed or the call
            // ran.
            if (!SprawdzAutoryzacje())
                return;
            SelroTro.MotoDB.SVUzytkownik svuser = new SelroTro.MotoDB.SVUzytkownik();
            svuser.UsunFilie(filia_id);
        }

        #endregion

        #region sprint 3106
        [WebMethod]
        public DataTable ZapiszSprawdzLogowanieUzytkownika(int uzyt_id, string uzytkownik, string nazwaKomp, string guid)
        {
            // guid is passed as a string with no format check in this method.
            if (!SprawdzAutoryzacje())
                return null;
            SelroTro.MotoDB.SVUzytkownik svuser = new SelroTro.MotoDB.SVUzytkownik();
            return svuser.ZapiszSprawdzLogowanieUzytkownika(uzyt_id, uzytkownik, nazwaKomp, guid);
        }
        #endregion

        #region Sprint 3107

        [WebMethod]
        public void UsunLogowanieUzytkownika(int uzyt_id)
        {
            // A rejected call returns here, before any SVUzytkownik is created.
            if (!SprawdzAutoryzacje())
				return;
			SelroTro.MotoDB.SVUzytkownik svuser = new SelroTro.MotoDB.SVUzytkownik();
            svuser.UsunLogowanieUzytkownika(uzyt_id);
        }

        [WebMethod]
        public DataTable ZaladujZablokowanychUzytkownikow()
        {
            if (!SprawdzAutoryzacje())
                return null;	
			SelroTro.MotoDB.SVUzytkownik svuser = new SelroTro.MotoDB.SVUzytkownik();
            return svuser.ZaladujZablokowanychUzytkownikow();
        }

        #endregion

        #region Sprint 3140

        [WebMethod]
        public bool SprawdzObslugeKontrahetow(int uzyt_id)
        {
            // false on a failed check is the same value a negative answer would give, and
            // SprawdzObslugeArtykulow follows the same rule.
            if (!SprawdzAutoryzacje())
                return false;
            SelroTro.MotoDB.SVUzytkownik svuser = new SelroTro.MotoDB.SVUzytkownik();
            return svuser.SprawdzObslugeKontrahetow(uzyt_id);
        }

        [WebMethod]
        public bool SprawdzObslugeArtykulow(int uzyt_id)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SelroTro.MotoDB.SVUzytkownik svuser = new SelroTro.MotoDB.SVUzytkownik();
            return svuser.SprawdzObslugeArtykulow(uzyt_id);
        }
        #endregion

        #region Sprint 3141
        [WebMethod]
        public int PoliczZalogowanychUzytkownikow()
        {
            // -1 on a failed check keeps it apart from a real count of zero.
            if (!SprawdzAutoryzacje())
                return -1;
            SelroTro.MotoDB.SVUzytkownik svuser = new SelroTro.MotoDB.SVUzytkownik();
            return svuser.PoliczZalogowanychUzytkownikow();
        }
        #endregion

        #region Sprint 3144
        [WebMethod]
        public bool CzyUzytkownikUbity(int uzyt_id, string guid)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SelroTro.MotoDB.SVUzytkownik svuser = new SelroTro.MotoDB.SVUzytkownik();
            return svuser.CzyUzytkownikUbity(uzyt_id, guid);
        }
        #endregion

        #region Sprint 5424

        /// <summary>
        /// Four int ids are passed in the order uzyt_id_z, uzyt_id_do, filiaIdZ, filiaIdDo; because
        /// all are int, a swapped pair still compiles.
        /// </summary>
        [WebMethod]
        public bool KopiujUprawnienia(int uzyt_id_z, int uzyt_id_do, int filiaIdZ, int filiaIdDo)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SelroTro.MotoDB.SVUzytkownik svuser = new SelroTro.MotoDB.SVUzytkownik();
            return svuser.KopiujUprawnienia(uzyt_id_z, uzyt_id_do, filiaIdZ, filiaIdDo);
        }

        #endregion

        #region Sprint 5917

        [WebMethod]
        public String ZwrocWersjeBazyDanych()
        {
            if (!SprawdzAutoryzacje())
                return null;

            var serwis = new SVUzytkownik();
            return serwis.ZwrocWersjeBazyDanych();
        }

        #endregion

        #region Sprint 7281

        /// <summary>
        /// data_od and data_do are forwarded unchanged, and their order and range are not checked
        /// here.
        /// </summary>
        [WebMethod]
        public DataTable ZwrocListeLogowaniaDoPB(int uzyt_id, DateTime data_od, DateTime data_do)
        {
            if (!SprawdzAutoryzacje())
                return null;
            SelroTro.MotoDB.SVLog sluzb = new SelroTro.MotoDB.SVLog();
            return sluzb.ZwrocListeLogowaniaDoPB(uzyt_id, data_od, data_do);
        }

        #endregion

        #region Ticket 11495

        [WebMethod]
        public string[] ZwrocHandlowcow()
        {
            if (!SprawdzAutoryzacje())
                return null;
            return new SVUzytkownik().ZwrocHandlowcow();
        }

        #endregion

        #region 12234

        /// <summary>
        /// uzytId alone goes to GenerujKodKreskowy, and its string comes back as produced.
        /// </summary>
        [WebMethod]
        public string GenerujKodKreskowy(int uzytId)
        {
            if (!SprawdzAutoryzacje())
                return null;
            return new SVUzytkownik().GenerujKodKreskowy(uzytId);
        }

        #endregion

        #region Sprint 12786
        [WebMethod]
        public string[] ZwrocPracownikowMagazynu(bool tylkoAktywni)
        {
            if (!SprawdzAutoryzacje())
                return null;
            return new SVUzytkownik().ZwrocPracownikowMagazynu(tylkoAktywni);
        }
        #endregion

        [WebMethod]
        public string ZwrocFiliePodrzedne(int filiaId)
        {
            if (!SprawdzAutoryzacje())
                return null;

            // var hides the element type, so changing what ZwrocFiliePodrzedne returns changes the
            // JSON shape without any compile error here.
            var filie = new SVUzytkownik().ZwrocFiliePodrzedne(filiaId);

            // JavaScriptSerializer turns filie into JSON text, so SOAP clients receive a string
            // they must parse themselves. A null filie becomes the text null, and output longer
            // than the serializer's default maximum length throws.
            return new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(filie);
        }

        [WebMethod]
        public void PrzypiszKontrTechDoFilii(int filiaId, int kontrId)
        {
            if (!SprawdzAutoryzacje())
                return;
            // The method is void, so no confirmation reaches the client.
            new SVUzytkownik().PrzypiszKontrTechDoFilii(filiaId, kontrId);
        }

        [WebMethod]
        public int[] ZwrocKontrahentowTechnicznych()
        {
            if (!SprawdzAutoryzacje())
                return null;
            // This returns an int[] rather than a DataTable, and null again means the check
            // failed.
            return new SVUzytkownik().ZwrocKontrahentowTechnicznych();
        }

        [WebMethod]
        public FiliaDto ZwrocDaneOPodmiocie()
        {
            if (!SprawdzAutoryzacje())
                return null;

            // A new Queries instance goes into DanePodmiotuDB on every call, so nothing is cached
            // between requests in this method.
            DanePodmiotuDB DB = new DanePodmiotuDB(new Queries());
            var firma = DB.ZwrocDane();
            // FirstOrDefault returns the first record whose Centrala equals "T" exactly (ordinal,
            // case-sensitive), or null if none does; records with Centrala "N", "T", "T" give the
            // second one. A null collection from ZwrocDane would make FirstOrDefault throw
            // ArgumentNullException.
            return firma.FirstOrDefault(f => f.Centrala == "T");
        }

        [WebMethod]
        public string GetKSeFLink()
        {
            if (!SprawdzAutoryzacje())
                return null;

            // The string is returned as SVUzytkownik gives it; null also means the check failed.
            var svuser = new SVUzytkownik();
            return svuser.GetKSeFLink();
        }
    }
}
