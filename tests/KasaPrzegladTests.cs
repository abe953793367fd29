/*
 * Covers the WSKasa methods that browse, transfer, print and export cash documents. Kasy builds a
 * new branch with one main cash report and two internal registers, each with its own internal
 * report. Dok adds cash documents with a single line to them. Tests call the service with
 * hand-built XML bodies and compare the columns returned by Soap.Rows, or query the database
 * directly.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ProfiBiznesWS.Tests;

public class KasaPrzegladTests
{
    const string Service = "WSKasa", Ns = "http://ws.example/";

    static XElement Kasa(string method, string body) => Soap.Call(Service, Ns, method, body);
    static string Col(XElement t, string c) => string.Join(",", Soap.Rows(t).Select(r => r[c]));

    /// <summary>
    /// Returns the branch, a main report for register 1 in it, and the ids of internal reports for
    /// registers A and B, both under that main report.
    /// </summary>
    static (int f, int rap, int[] rw) Kasy()
    {
        int f = Id($"insert into filia (skrot) values ('{Soap.Unique("K")}') returning filia_id");
        int rap = Id($"insert into raport_kasowy (nr_kasy, filia_id) values (1, {f}) returning rap_id");
        return (f, rap, new[] { "A", "B" }.Select(n => Id($"with k as (insert into kasa_wew (nazwa, filia_id) values ('{n}', {f}) returning kasawew_id) " +
            $"insert into raport_kasowy_wew (kasawew_id, rap_gl_id) select kasawew_id, {rap} from k returning rapwew_id")).ToArray());
    }

    /// <summary>
    /// Adds a cash document with one line worth kwota. usun marks the line as deleted and doksp
    /// links it to another document. The filia_id defaults to 0 unless f is given.
    /// </summary>
    static int Dok(int rap, int rw, char rodzaj, int uzyt, decimal kwota, string usun = "N", string doksp = "null", int f = 0) =>
        Id($"with d as (insert into dokument_kasowy (rap_id, rapwew_id, rodzaj, uzyt_id, filia_id, data) values ({rap}, {rw}, '{rodzaj}', {uzyt}, {f}, '2001-02-03') returning dok_id) " +
           $"insert into dokument_kasowy_pozycja (dok_id, poz_nr, wartosc, usunieta, doksp_id) select dok_id, 1, {kwota}, '{usun}', {doksp} from d returning dok_id");

    [Fact]
    public void CashDocumentsAreBrowsedByReportRegisterAndIssuers()
    {
        var (_, rap, rw) = Kasy();
        int[] u = new[] { 1, 2 }.Select(_ => Id($"insert into uzytkownik (login) values ('{Soap.Unique("U")}') returning uzyt_id")).ToArray();
        // Two KP documents by user u[0], in A and B, and one KW by u[1] in B.
        int[] d = { Dok(rap, rw[0], 'P', u[0], 10), Dok(rap, rw[1], 'W', u[1], 4), Dok(rap, rw[1], 'P', u[0], 6) };
        string Przegladaj(int rapwew, string ids) => Col(Kasa("ZwrocDokumentyKasowe", $"<rap_id>{rap}</rap_id><kasawew_id>0</kasawew_id><rapwew_id>{rapwew}</rapwew_id>" +
            $"<wystawil_ids>{ids}</wystawil_ids><kasa_ids/>"), "dok_id");
        // With rapwew 0 and no issuers, all three documents come back in id order. Limiting to
        // report B and issuer u[0] leaves only d[2].
        Assert.Equal((string.Join(",", d), $"{d[2]}"), (Przegladaj(0, ""), Przegladaj(rw[1], $"<int>{u[0]}</int>")));
        // Report B holds documents by two different users, so two elements are expected.
        Assert.Equal(2, Kasa("GetUsersForGivenCashDocument", $"<reportId>{rap}</reportId><internalCashRegisterId>0</internalCashRegisterId><internalReportId>{rw[1]}</internalReportId>").Elements().Count());
    }

    [Fact]
    public void TransferMakesKwInSourceAndKpInTargetAndNeedsTwoOpenReports()
    {
        var (f, rap, rw) = Kasy();
        // Moves 12.5 from internal report rw[0] to report doc and returns the reply strings. An
        // empty first string means success.
        string[] Przesun(int doc) => Soap.Strings(Kasa("StworzDokumentPrzesunieciaKasowego", $"<rap_id>{rap}</rap_id><uzyt_id>1</uzyt_id><filia_id>{f}</filia_id>" +
            $"<rapwew_id_zr>{rw[0]}</rapwew_id_zr><rapwew_id_doc>{doc}</rapwew_id_doc><opis>B</opis><wartosc>12.5</wartosc><pc>PC1</pc>"));
        var ok = Przesun(rw[1]);
        Assert.Equal("", ok[0]);
        // Expects a W line in the source and then a P line in the target, both 12.50. Only the P
        // line carries ok[1] in dokid_old.
        Assert.Equal($"W{rw[0]}12.50 P{rw[1]}12.50{ok[1]}", Soap.Sql("select string_agg(rodzaj || rapwew_id || wartosc || coalesce(dokid_old::text, ''), ' ' order by dok_id) " +
            $"from dokument_kasowy join dokument_kasowy_pozycja using (dok_id) where rap_id = {rap}"));
        // Moving from rw[0] into itself must return an error message.
        Assert.NotEqual("", Przesun(rw[0])[0]);
    }

    [Fact]
    public void PrintRequestsAreQueuedForExistingDocumentsOnly()
    {
        var (f, rap, rw) = Kasy();
        int kp = Dok(rap, rw[0], 'P', 1, 5), kw = Dok(rap, rw[0], 'W', 1, 5);
        // rodzaj is sent as the numeric character code.
        string Drukuj(int dok, char r, string pdf) => Soap.Respond(Service, Ns, "WydrukujDokumentKasowy", $"<dok_id>{dok}</dok_id><rodzaj>{(int)r}</rodzaj><uzyt_id>1</uzyt_id>" +
            $"<stacja>S1</stacja><filia_id>{f}</filia_id><pdf>{pdf}</pdf>").Value;
        // Printing a KW document as a KP document is refused.
        Assert.Equal(("true", "true", "false"), (Drukuj(kp, 'P', "false"), Drukuj(kw, 'W', "true"), Drukuj(kw, 'P', "false")));
        // Only the two accepted requests are queued, each with its kind, its pdf flag as N or T,
        // and its document id.
        Assert.Equal($"KPN{kp} KWT{kw}", Soap.Sql($"select string_agg(rodzaj || pdf || dok_id, ' ' order by druk_id) from kolejka_wydruku where filia_id = {f}"));
    }

    [Fact]
    public void ExportSumsReportsAndDeletedPaymentsAreListed()
    {
        var (f, rap, rw) = Kasy();
        // A live KP line of 10, a deleted KP line of 7 and a KW line of 3.
        Dok(rap, rw[0], 'P', 1, 10); Dok(rap, rw[0], 'P', 1, 7, "T", "1", f); Dok(rap, rw[1], 'W', 1, 3, "N", "2", f);
        var eks = Soap.Rows(Kasa("ZwrocRaportyKasoweEksport", $"<rap_id>{rap}</rap_id><kasa_id>1</kasa_id><dataOd>{DateTime.Today:yyyy-MM-dd}</dataOd><dataDo>{DateTime.Today:yyyy-MM-dd}</dataDo>")).Single();
        // Income counts only the live line of 10, so the deleted 7 is left out.
        Assert.Equal(("10.00", "3.00"), (eks["przychod"], eks["rozchod"]));
        // The deleted line of 7 is what the report of deleted payments lists for the branch.
        Assert.Equal("7.00", Col(Kasa("RaportSkasowaneSplaty", $"<data_od>2001-02-03</data_od><data_do>2001-02-03</data_do><filia_id>{f}</filia_id>"), "wartosc"));
    }
}
