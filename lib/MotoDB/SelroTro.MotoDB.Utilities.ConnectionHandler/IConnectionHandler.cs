using System;
using System.Data;

namespace SelroTro.MotoDB.Utilities.ConnectionHandler
{
    /// <summary>
    /// Jedyna droga warstwy biznesowej do bazy danych. Wartości przekazywane są zawsze jako
    /// parametry: w SQL-u @p0, @p1, … w kolejności argumentów.
    /// </summary>
    public interface IConnectionHandler
    {
        /// <summary>
        /// Wynik zapytania jako tabela (nazwa tabeli "Tabela", żeby dała się serializować).
        /// </summary>
        DataTable ZwrocTabele(string sql, params object[] parametry);

        /// <summary>
        /// Wiersze wyniku jako tekst "kolumna|kolumna|…" (przy jednej kolumnie - jej wartość).
        /// </summary>
        string[] ZwrocWiersze(string sql, params object[] parametry);

        /// <summary>
        /// Pierwsza kolumna pierwszego wiersza wyniku albo null.
        /// </summary>
        object ZwrocWartosc(string sql, params object[] parametry);

        /// <summary>
        /// Wykonuje polecenie i zwraca liczbę zmienionych wierszy.
        /// </summary>
        int WykonajPolecenie(string sql, params object[] parametry);

        /// <summary>
        /// Wykonuje kilka poleceń w jednej transakcji: zatwierdza po powrocie z pracy, wycofuje po wyjątku.
        /// </summary>
        T WykonajWTransakcji<T>(Func<IConnectionHandler, T> praca);
    }
}
