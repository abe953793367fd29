/*
 * Builds the header and Podmiot1 parts of a JPK file from its JpkRoot metadata, the query and the
 * company record. JpkFaExportQueryHandler calls Utworz and Podmiot for every JPK_FA variant.
 */
using System;
using ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Abstractions;
using ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Xml;
using SelroTro.Ogolne.Integracje.Accounting.Jpk;

namespace ProfiBiznesRynkowy.Integracje.Exports.Accounting.Jpk.Queries.Handlers
{
    /// <summary>
    /// Nagłówek i podmiot wspólne dla plików JPK_FA i JPK_MAG.
    /// </summary>
    public static class JpkNaglowek
    {
        /// <summary>
        /// Wartosc is the code up to its first space, so "JPK_FA (3)" gives "JPK_FA", while
        /// KodSystemowy keeps the full string.
        /// </summary>
        public static KodFormularza Kod(JpkRoot jpk) =>
            new KodFormularza { KodSystemowy = jpk.Kod, WersjaSchemy = jpk.Wersja, Wartosc = jpk.Kod.Split(' ')[0] };

        /// <summary>
        /// DataOd and DataDo drop the time of day, and DataWytworzeniaJPK takes the local clock at
        /// the moment of the call. A null waluta leaves DomyslnyKodWaluty out of the XML.
        /// </summary>
        public static Naglowek Utworz(JpkRoot jpk, JpkQuery query, FirmaJpk firma, string waluta) => new Naglowek
        {
            KodFormularza = Kod(jpk), WariantFormularza = jpk.Wariant, DataWytworzeniaJPK = DateTime.Now,
            DataOd = query.DateFrom.Date, DataDo = query.DateTo.Date, DomyslnyKodWaluty = waluta, KodUrzedu = firma.KodUrzedu
        };

        /// <summary>
        /// Poczta is filled with the same Miejscowosc value as the town.
        /// </summary>
        public static Podmiot1 Podmiot(FirmaJpk f) => new Podmiot1
        {
            IdentyfikatorPodmiotu = new Identyfikator { NIP = f.Nip, PelnaNazwa = f.Nazwa },
            AdresPodmiotu = new Adres { Ulica = f.Ulica, NrDomu = f.NrDomu, Miejscowosc = f.Miejscowosc, KodPocztowy = f.KodPocztowy, Poczta = f.Miejscowosc }
        };
    }
}
