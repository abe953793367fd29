using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Historia zmian rekordów tabel ze słownika historia_tabela (numer tabeli, tabela historii, kolumna klucza);
    /// tabela historii trzyma zmiany pole po polu: klucz, data, uzyt_id, kolumna, wartosc_stara, wartosc_nowa.
    /// </summary>
    public class SVHistoria
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>
        /// Zapisy zmian rekordu (data, użytkownik i zmienione kolumny).
        /// </summary>
        public DataTable ZaladujHistorie(int nr_tabeli, int klucz)
        {
            return Historia(nr_tabeli, null, klucz, "h.data, h.uzyt_id, u.login, string_agg(h.kolumna, ', ' order by h.kolumna) as kolumny",
                " group by h.data, h.uzyt_id, u.login order by h.data");
        }

        /// <summary>
        /// Tabele z historią: "nr_tabeli|nazwa|h_tabela".
        /// </summary>
        public List<string> ZaladujSlownikHistoriaTabele()
        {
            return _polaczenie.ZwrocTabele("select nr_tabeli || '|' || nazwa || '|' || h_tabela from historia_tabela order by nr_tabeli")
                .Rows.Cast<DataRow>().Select(w => w[0].ToString()).ToList();
        }

        /// <summary>
        /// Zmiany rekordu pole po polu; null, gdy h_tabela nie jest tabelą historii numeru tabeli.
        /// </summary>
        public DataTable ZaladujHistoriaSzczegoly(int nr_tabeli, int klucz, string h_tabela)
        {
            return Historia(nr_tabeli, h_tabela, klucz, "h.*, u.login", " order by h.data, h.kolumna");
        }

        /// <summary>
        /// Zapytanie o rekord @p0 w tabeli historii, którą słownik daje numerowi tabeli (i nazwie h_tabela, gdy podana); null, gdy jej nie zna.
        /// </summary>
        private DataTable Historia(int nr_tabeli, string h_tabela, int klucz, string kolumny, string reszta)
        {
            DataRow t = _polaczenie.ZwrocTabele("select h_tabela, klucz from historia_tabela where nr_tabeli = @p0 and h_tabela = coalesce(@p1, h_tabela)",
                nr_tabeli, h_tabela).Rows.Cast<DataRow>().FirstOrDefault();
            return t == null ? null : _polaczenie.ZwrocTabele($"select {kolumny} from {t[0]} h left join uzytkownik u on u.uzyt_id = h.uzyt_id where h.{t[1]} = @p0{reszta}", klucz);
        }
    }
}
