/*
 * Generic mapper for one table: the subclass names the table, its key, a parent column and columns
 * paired by position with properties of T, and every insert, update, select and delete is built
 * from those lists. Parameters are numbered @p0 onwards in column order, and reads alias the key
 * to id.
 */
using System.Linq;
using SelroTro.MotoDB.Exports.Accounting.Jpk;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.KsztaltowanieCeny.Repository.Services.Branches
{
    /// <summary>Pozycje tabeli: kolumny na właściwości po kolei, klucz na ID.</summary>
    public abstract class Galaz<T> where T : new()
    {
        protected readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();
        private readonly string _tabela, _klucz, _rodzic;
        private readonly string[] _kolumny, _pola;
        protected Galaz(string tabela, string klucz, string rodzic, string kolumny, string pola)
        {
            _tabela = tabela; _klucz = klucz; _rodzic = rodzic; _kolumny = kolumny.Split(' '); _pola = (pola + " ID").Split(' ');
        }
        private string Lista(string wzor) => string.Join(", ", _kolumny.Select((k, i) => string.Format(wzor, k, i, _pola[i])));
        /// <summary>
        /// Every name in pola must be a public property of T; values go out in pola order, with ID
        /// last.
        /// </summary>
        private int Zapisz(string sql, T p) => _polaczenie.WykonajPolecenie(sql, _pola.Select(n => typeof(T).GetProperty(n).GetValue(p)).ToArray());
        public void CreateNew(T p) => Zapisz($"insert into {_tabela} ({Lista("{0}")}) values ({Lista("@p{1}")}) on conflict do nothing", p);
        public void EditPosition(T p) => Zapisz($"update {_tabela} set {Lista("{0} = @p{1}")} where {_klucz} = @p{_kolumny.Length}", p);
        public T[] GetAllPositions() => Wybierz("true");
        public T[] GetAllPositions(int idOfParent) => Wybierz(_rodzic + " = @p0", idOfParent);
        public T[] GetParentPosition() => Wybierz(_rodzic + " is null");
        public void RemovePositions(int[] ids) => _polaczenie.WykonajPolecenie($"delete from {_tabela} where {_klucz} = any(@p0)", ids);
        protected T[] Wybierz(string warunek, params object[] p) => MapowanieWierszy.Lista<T>(_polaczenie.ZwrocTabele($"select {_klucz} as id, {Lista("{0} as {2}")} from {_tabela} where {warunek} order by 1", p)).ToArray();
    }
}
