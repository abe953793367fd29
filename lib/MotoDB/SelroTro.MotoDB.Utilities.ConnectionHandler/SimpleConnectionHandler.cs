/*
 * Runs positional-parameter SQL on PostgreSQL through Npgsql. Every public query method funnels
 * into Wykonaj, which binds the arguments as @p0, @p1, … and then takes one of two paths. It
 * either uses the connection given at construction and never closes it, or it opens one from the
 * MotoDB connection string and disposes it afterwards. WykonajWTransakcji passes its callback a
 * second handler tied to one open connection and transaction, so all of that callback's calls
 * share them and commit together.
 */
using System;
using System.Configuration;
using System.Data;
using Npgsql;

namespace SelroTro.MotoDB.Utilities.ConnectionHandler
{
    /// <summary>
    /// Połączenie z PostgreSQL według connection stringu "MotoDB" z Web.config; każde wywołanie
    /// otwiera własne połączenie, chyba że działa wewnątrz transakcji.
    /// </summary>
    public class SimpleConnectionHandler : IConnectionHandler
    {
        /// <summary>
        /// Null after the parameterless constructor, so every call then opens and disposes a
        /// connection of its own.
        /// </summary>
        private readonly NpgsqlConnection _polaczenie;
        /// <summary>
        /// Set only for handlers created inside WykonajWTransakcji; otherwise commands run without
        /// an explicit transaction.
        /// </summary>
        private readonly NpgsqlTransaction _transakcja;

        public SimpleConnectionHandler()
        {
        }

        /// <summary>
        /// Zapytania na podanym, otwartym połączeniu (np. z SVDBManager.OpenConnection), którego nie zamyka.
        /// </summary>
        public SimpleConnectionHandler(IDbConnection polaczenie) : this((NpgsqlConnection)polaczenie, null)
        {
        }

        private SimpleConnectionHandler(NpgsqlConnection polaczenie, NpgsqlTransaction transakcja)
        {
            _polaczenie = polaczenie;
            _transakcja = transakcja;
        }

        public DataTable ZwrocTabele(string sql, params object[] parametry)
        {
            return Wykonaj(sql, parametry, polecenie =>
            {
                DataTable tabela = new DataTable("Tabela");
                new NpgsqlDataAdapter(polecenie).Fill(tabela);
                return tabela;
            });
        }

        public string[] ZwrocWiersze(string sql, params object[] parametry)
        {
            DataTable tabela = ZwrocTabele(sql, parametry);
            string[] wiersze = new string[tabela.Rows.Count];
            // Fields are joined with '|', and DBNull prints as empty, so a row (1, null, 'x')
            // gives '1||x'.
            for (int i = 0; i < wiersze.Length; i++)
                wiersze[i] = string.Join("|", tabela.Rows[i].ItemArray);
            return wiersze;
        }

        public object ZwrocWartosc(string sql, params object[] parametry)
        {
            object wartosc = Wykonaj(sql, parametry, polecenie => polecenie.ExecuteScalar());
            // A SQL NULL is mapped to null, which matches the null ExecuteScalar gives when the
            // query returns no rows.
            return wartosc == DBNull.Value ? null : wartosc;
        }

        public int WykonajPolecenie(string sql, params object[] parametry)
        {
            return Wykonaj(sql, parametry, polecenie => polecenie.ExecuteNonQuery());
        }

        public T WykonajWTransakcji<T>(Func<IConnectionHandler, T> praca)
        {
            using (NpgsqlConnection polaczenie = Otworz())
            using (NpgsqlTransaction transakcja = polaczenie.BeginTransaction())
            {
                T wynik = praca(new SimpleConnectionHandler(polaczenie, transakcja));
                // Reached only if the callback returns normally. An exception skips Commit, and
                // disposing the uncommitted transaction rolls all the work back.
                transakcja.Commit();
                return wynik;
            }
        }

        internal static NpgsqlConnection Otworz()
        {
            NpgsqlConnection polaczenie = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["MotoDB"].ConnectionString);
            polaczenie.Open();
            return polaczenie;
        }

        private T Wykonaj<T>(string sql, object[] parametry, Func<NpgsqlCommand, T> akcja)
        {
            NpgsqlConnection polaczenie = _polaczenie ?? Otworz();
            try
            {
                using (NpgsqlCommand polecenie = new NpgsqlCommand(sql, polaczenie, _transakcja))
                {
                    for (int i = 0; i < parametry.Length; i++)
                        polecenie.Parameters.AddWithValue("p" + i, parametry[i] ?? DBNull.Value);
                    return akcja(polecenie);
                }
            }
            finally
            {
                // Disposes only a connection opened here; a connection passed to the constructor
                // stays open for its owner.
                if (_polaczenie == null)
                    polaczenie.Dispose();
            }
        }
    }
}
