/*
 * Contract for logging web-service calls: requests with orders or raw text, responses, paired
 * request and response lists, and errors with their exception.
 */
using System;
using System.Collections.Generic;
using SelroTro.MotoDB.Cls;

namespace SelroTro.MotoDB.Online
{
    /// <summary>
    /// Logowanie metod webserwisu.
    /// </summary>
    public interface IWebServiceLogger
    {
        void ZapiszPytanieWsLog(List<CLZamowienie> lista_zam, int kontr_id, string metoda, string nr_przekierowanego, string guid, string zrodlo);

        void ZapiszPytanieWsLog(string pytanie, string odpowiedz, int kontr_id, string metoda, string nr_przekierowanego, string guid);

        void ZapiszOdpowiedzWsLog(List<CLZamowienie> lista_zam);

        /// <summary>
        /// Takes the request and response texts as lists instead of single strings.
        /// </summary>
        void ZapiszPytOdpWsLog(List<string> pytanie, List<string> odpowiedz, int kontr_id, string metoda, string nr_przekierowanego, string guid);

        void ZapiszWLoguBlad(string funkcja, string opis, Exception ex);
    }
}
