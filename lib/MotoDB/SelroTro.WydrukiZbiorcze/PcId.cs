using System.Data;
using System.IO;

namespace SelroTro.WydrukiZbiorcze
{
    /// <summary>
    /// Identyfikatory wydruków zbiorczych stanowisk (plik IdentyfWydrZbiorczych.xml w katalogu aplikacji).
    /// </summary>
    public static class PcId
    {
        /// <summary>
        /// Elementy &lt;Pc&gt; (pc: nazwa stanowiska, jak stacja zleceń wydruku; id: jego identyfikator) jako tabela "Pc".
        /// </summary>
        public static DataTable ZwrocIdentyfikatory(string xml)
        {
            DataTable tabela = new DataTable("Pc");
            tabela.Columns.Add("pc");
            tabela.Columns.Add("id", typeof(int));
            DataSet plik = new DataSet("IdentyfWydrZbiorczych");
            plik.Tables.Add(tabela);
            plik.ReadXml(new StringReader(xml), XmlReadMode.IgnoreSchema);
            plik.Tables.Remove(tabela);
            return tabela;
        }
    }
}
