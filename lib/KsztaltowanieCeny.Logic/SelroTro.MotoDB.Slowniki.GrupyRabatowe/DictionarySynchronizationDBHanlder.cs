using System.Data;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Abstractions;

namespace SelroTro.MotoDB.Slowniki.GrupyRabatowe
{
    /// <summary>
    /// Synchronizacja słownika kształtowania cen z grupami rabatowymi i profilami: słownik jest zsynchronizowany,
    /// gdy każda grupa i każda jego pozycja ma wartość w każdym profilu.
    /// </summary>
    public class DictionarySynchronizationDBHanlder : ISynchronized
    {
        private readonly DictionaryDiscoutGroupHandler _slownik;
        private readonly DictionaryDiscoutGroupSource _zrodlo;

        public DictionarySynchronizationDBHanlder(DictionaryDiscoutGroupHandler slownik, IConnectionHandler polaczenie, DictionaryDiscoutGroupSource zrodlo)
        {
            _slownik = slownik;
            _zrodlo = zrodlo;
        }

        public bool IsSynchronized()
        {
            return _zrodlo.GetMissing().Rows.Count == 0;
        }

        /// <summary>
        /// Dopisuje brakujące wartości (wartość grupy w profilu z slow_rab, inaczej 0).
        /// </summary>
        public void Synchronize()
        {
            foreach (DataRow brak in _zrodlo.GetMissing().Rows.Cast<DataRow>())
                _slownik.Edit(DictionaryDiscoutGroupSource.Jednostka(brak));
        }
    }
}
