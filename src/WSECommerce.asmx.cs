using SelroTro.ProfiBiznesWS.Responses;
using SelroTro.MotoDB.Kontrahent.Commands;
using SelroTro.MotoDB.Extensions;
using SelroTro.MotoCls.Models.Contractor;
using PBR.ECommerce.Token;

namespace SelroTro.ProfiBiznesWS
{
    using System;
    using System.Web.Services;
    using SelroTro.MotoDB;
    using SelroTro.MotoDB.Cls;

    /// <summary>
    ///     Web Service dedykowany oprogramowaniu ECommerce.
    /// </summary>
    [WebService(Namespace = "http://ws.example/")]
    public class WSECommerce
    {
        /// <summary>
        /// The error_contact_with_admin.
        /// </summary>
        private const string ERROR_CONTACT_WITH_ADMIN = "Nastapil wewnetrzny wyjatek, aby dowiedziec sie wiecej skontaktuj się z administratorem serwer-a";

        /// <summary>
        ///     The get token.
        /// </summary>
        /// <param name="login">
        ///     The login.
        /// </param>
        /// <param name="pass">
        ///     The pass.
        /// </param>
        /// <returns>
        ///     The <see cref="Response" />.
        /// </returns>
        [WebMethod(Description = "Zwraca token uwierzytelnienia")]
        public Response GetToken(string login, string pass)
        {
            try
            {
                // Whitespace-only credentials are rejected before TokenManager is called.
                if (string.IsNullOrWhiteSpace(login) || string.IsNullOrWhiteSpace(pass))
                {
                    return new Response(false, "AUTHERROR", "Dane uwierzytelnienia są puste !", null);
                }

                // A null token means the credentials were not accepted.
                var tokenValue = TokenManager.CreateToken(login, pass);
                if (tokenValue == null)
                {
                    return new Response(false, "AUTHERROR", "Nie można uwierzytelnić!", null);
                }

                var response = Response.GetSuccessResponse();
                response.DataObject = tokenValue;

                return response;
            }
            catch (Exception ex)
            {
                // The caller gets only a generic message; the exception detail goes to the log.
                var svLog = new SVLog();
                svLog.ZapiszBlad("GetToken", "WSECommerce", ex);
                return Response.GetFailResponse(ERROR_CONTACT_WITH_ADMIN);
            }
        }

        /// <summary>
        ///     Sprawdza czy kantrahent istnieje, jesli tak zwraca go (DataObject = Contractor) , w innym przypadku zwraca
        ///     odpowiednia odpowiedz z odpowiednia ifnormacja. Parametry fiks i nr_motonet sa wymagane i nie moga byc puste.
        /// </summary>
        /// <param name="token">
        ///     The token.
        /// </param>
        /// <param name="fiks">
        ///     The fiks.
        /// </param>
        /// <param name="nr_motonet">
        ///     The nr_motonet.
        /// </param>
        /// <returns>
        ///     The <see cref="Response" />.
        /// </returns>
        [WebMethod(
            Description =
                "Sprawdza czy kantrahent istnieje, jesli tak zwraca go (DataObject = Contractor) , w innym przypadku zwraca odpowiednia odpowiedz z odpowiednia ifnormacja. Parametry fiks i nr_motonet sa wymagane i nie moga byc puste.")]
        public Response GetContractor(string token, string fiks, string nr_motonet)
        {
            try
            {
                // CheckAuth returns null when the token is valid and an AUTHERROR response
                // otherwise, so a non-null result ends the call.
                var authResult = this.CheckAuth(token);

                if (authResult != null)
                {
                    return authResult;
                }

                // Both numbers are required; the lookup is not run with only one of them.
                if (string.IsNullOrWhiteSpace(fiks) || string.IsNullOrWhiteSpace(nr_motonet))
                {
                    return new Response(false, "ERROR", "Nieprawidłowy numer fiks lub motonet", null);
                }

                var commands = new ContractorECommerceDBCommands();
                // The mode must be set before any query on the commands object.
                commands.SetMode(ContractorECommerceDBCommandsMode.ECOMERCE);
                var contractor = commands.GetContractor(fiks, nr_motonet);

                if (contractor != null)
                {
                    var res = Response.GetSuccessResponse();
                    res.DataObject = contractor;
                    return res;
                }

                // Not found is reported as success with status NOTFOUND, so callers must check the
                // status, not only the flag.
                return new Response(true, "NOTFOUND", "Nie znaleziono kontrahenta", null);
            }
            catch (Exception ex)
            {
                var svLog = new SVLog();
                svLog.ZapiszBlad("GetContractor", "WSECommerce", ex);
                return Response.GetFailResponse(ERROR_CONTACT_WITH_ADMIN);
            }
        }

        /// <summary>
        ///     Sprawdza czy kantrahent istnieje, jesli tak zwraca go (DataObject = Contractor), w innym przypadku zwraca
        ///     odpowiednia odpowiedz z odpowiednia informacja. Parametr nip jest wymagany i nie może byc pusty.
        /// </summary>
        /// <param name="token">
        ///     The token.
        /// </param>
        /// <param name="nip">
        ///     The nip.
        /// </param>
        /// <returns>
        ///     The <see cref="Response" />.
        /// </returns>
        [WebMethod(
            Description =
                "Sprawdza czy kantrahent istnieje, jesli tak zwraca go (DataObject = Contractor), w innym przypadku zwraca odpowiednia odpowiedz z odpowiednia informacja. Parametr nip jest wymagany i nie może byc pusty.")]
        public Response GetContractorByNip(string token, string nip)
        {
            try
            {
                var authResult = this.CheckAuth(token);

                if (authResult != null)
                {
                    return authResult;
                }

                if (string.IsNullOrWhiteSpace(nip))
                {
                    return new Response(false, "ERROR", "Nieprawidłowy numer NIP", null);
                }

                var commands = new ContractorECommerceDBCommands();
                commands.SetMode(ContractorECommerceDBCommandsMode.ECOMERCE);
                var contractor = commands.GetContractorNip(nip);

                if (contractor != null)
                {
                    var res = Response.GetSuccessResponse();
                    res.DataObject = contractor;
                    return res;
                }

                return new Response(true, "NOTFOUND", "Nie znaleziono kontrahenta", null);
            }
            catch (Exception ex)
            {
                var svLog = new SVLog();
                // The log records this call under the name "GetContractor", not
                // "GetContractorByNip".
                svLog.ZapiszBlad("GetContractor", "WSECommerce", ex);
                return Response.GetFailResponse(ERROR_CONTACT_WITH_ADMIN);
            }
        }

        /// <summary>
        ///      Na podstawie numerow fiks i motonet, wykonuje operacje aktualizacji danych kontrahenta jesli taki istnieje.
        ///      Pola z wartosciami null sa pomijane.
        /// </summary>
        /// <param name="token">
        ///     The token.
        /// </param>
        /// <param name="contractorData">
        ///     The contractor data.
        /// </param>
        /// <returns>
        ///     The <see cref="Response" />.
        /// </returns>
        [WebMethod(
            Description =
                "Na podstawie numerow fiks i motonet, wykonuje operacje aktualizacji danych kontrahenta jesli taki istnieje. Pola z wartosciami null sa pomijane.")]
        public Response UpdateContractorData(string token, Contractor contractorData)
        {
            try
            {
                var authResult = this.CheckAuth(token);

                if (authResult != null)
                {
                    return authResult;
                }

                // A null contractorData throws here and lands in the catch as the generic error.
                var validationResult = contractorData.ValidateForUpdate();
                if (!string.IsNullOrWhiteSpace(validationResult))
                {
                    return Response.GetFailResponse(validationResult);
                }

                var commands = new ContractorECommerceDBCommands();
                commands.SetMode(ContractorECommerceDBCommandsMode.ECOMERCE);

                // Existence is checked by Id together with the fiks and motonet numbers before the
                // update runs.
                var isContractorExists = commands.CheckContractorExists(contractorData.Id, contractorData.FiksNumber, contractorData.MotonetNumber);
                if (!isContractorExists)
                {
                    var svLog = new SVLog();
                    // A missing contractor is logged as an error even though the caller gets a
                    // success response with NOTFOUND.
                    svLog.ZapiszBlad("UpdateContractorData", $"WSECommerce- nie znaleziono kontrahenta -Id:{contractorData.Id}, fiks:{contractorData.FiksNumber}, motonet:{contractorData.MotonetNumber}" , null);
                    return new Response(true, "NOTFOUND", "Nie znaleziono kontrahenta", null);
                }

                var rez = commands.UpdateContractor(contractorData);

                // Success only when exactly one row changed; 0 or several rows are reported as
                // failure with the count.
                if (rez == 1)
                {
                    return Response.GetSuccessResponse();
                }

                return Response.GetFailResponse($"Wystapil problem z aktualizacja danych, liczba zmienionych kontrahentow :{rez}");

            }
            catch (Exception ex)
            {
                var svLog = new SVLog();
                svLog.ZapiszBlad("UpdateContractorData", "WSECommerce", ex);
                return Response.GetFailResponse(ERROR_CONTACT_WITH_ADMIN);
            }

        }

        /// <summary>
        ///      Zaklada kartoteke kontrahenta na podstawie przekazanych danych i przydziela odpowiednie wlasciwosci identyfikacyjne. 
        ///      Zwraca informacje o wlasnie zalozonej kartotece. 
        ///      Pola 
        ///          CommonAddress*, 
        ///          InvoiceAddress*, 
        ///          Name*, 
        ///          ShortName*, 
        ///          Email* 
        ///     sa wymagane. 
        ///     
        ///     W polach adreswoych wymagane sa pola:
        ///         Name*,
        ///         City*,
        ///         PostCode*,
        ///         CountryCode* (ISO_3166-1 alpha_3)
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="newContractorData">
        /// The new contractor data.
        /// </param>
        /// <returns>
        /// The <see cref="Response"/>.
        /// </returns>
        [WebMethod(
             Description =
                "Zaklada kartoteke kontrahenta na podstawie przekazanych danych i przydziela odpowiednie wlasciwosci identyfikacyjne. \nZwraca informacje o wlasnie zalozonej kartotece. \nPola \nCommonAddress*, \nInvoiceAddress*, \nName*, \nShortName*, \nEmail* sa wymagane. \n\nW polach adreswoych wymagane sa pola: \nName*, \nCity*, \nPostCode*, \nCountryCode* (ISO_3166-1 alpha_3)")]

        public Response CreateContractor(string token, Contractor newContractorData)
        {
            try
            {
                var authResult = this.CheckAuth(token);

                if (authResult != null)
                {
                    return authResult;
                }

                var validationResult = newContractorData.ValidateForCreate();
                if (!string.IsNullOrWhiteSpace(validationResult))
                {
                    // A validation failure comes back with status ERROR here, while
                    // UpdateContractorData uses GetFailResponse for the same case.
                    return new Response(false, "ERROR", validationResult, null);
                }

                var comm = new ContractorECommerceDBCommands();
                comm.SetMode(ContractorECommerceDBCommandsMode.ECOMERCE);

                // The returned contractor, with its assigned identifiers, goes back as DataObject.
                var rezContr = comm.CreateNewContractor(newContractorData);
                var resp = Response.GetSuccessResponse();
                resp.DataObject = rezContr;
                return resp;
            }
            catch (Exception ex)
            {
                var svLog = new SVLog();
                svLog.ZapiszBlad("CreateContractor", "WSECommerce", ex);
                return Response.GetFailResponse(ERROR_CONTACT_WITH_ADMIN);
            }
        }

        /// <summary>
        /// The check auth.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <returns>
        /// The <see cref="Response"/>.
        /// </returns>
        private Response CheckAuth(string token)
        {
            // Returns null only when the token decodes, has not expired and names a known user.
            try
            {
                if (string.IsNullOrWhiteSpace(token))
                {
                    return new Response(false, "AUTHERROR", "Token Autoryzujacy jest pusty!", null);
                }

                var tokenDecoded = TokenManager.DecodeToken(token);
                if (tokenDecoded == null)
                {
                    return new Response(false, "AUTHERROR", "Token Autoryzujacy jest nieprawidlowy!", null);
                }

                // An expired token and an unknown user give the same message.
                if (TokenManager.IsTokenExpired(tokenDecoded.ExpirationDateUtc) || !TokenManager.IsKnownUser(tokenDecoded.UserName))
                {
                    return new Response(false, "AUTHERROR", "Token nieważny!", null);
                }

                return null;
            }
            catch (Exception ex)
            {
                var svLog = new SVLog();
                svLog.ZapiszBlad("CheckAuth", "WSEcommerce", ex);
                // Unlike the public methods, this returns the exception message itself to the
                // caller.
                return new Response(false, "AUTHERROR", ex.Message, null);
            }
        }
    }
}
