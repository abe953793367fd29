using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    public class SVSprzedaz
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>
        /// Blokuje kontrahenta do edycji dla użytkownika; "" gdy się udało (także gdy już ją miał),
        /// inaczej opis użytkownika, który go edytuje.
        /// </summary>
        public string ZablokujKontrahentaDoEdycji(int kontr_id, int uzyt_id)
        {
            _polaczenie.WykonajPolecenie("insert into blokada_kontrahenta (kontr_id, uzyt_id) values (@p0, @p1) on conflict (kontr_id) do nothing", kontr_id, uzyt_id);
            return Blokujacy(kontr_id, uzyt_id);
        }

        public void ZwolnijKontrahentaDoEdycji(int kontr_id)
        {
            _polaczenie.WykonajPolecenie("delete from blokada_kontrahenta where kontr_id = @p0", kontr_id);
        }

        /// <summary>
        /// "" gdy kontrahenta nikt nie edytuje, inaczej opis użytkownika, który go edytuje.
        /// </summary>
        public string SprawdzBlokadeKontrahentaDoEdycji(int kontr_id)
        {
            return Blokujacy(kontr_id, -1);
        }

        private string Blokujacy(int kontr_id, int pomijany_uzyt_id)
        {
            return System.Convert.ToString(_polaczenie.ZwrocWartosc(
                "select coalesce(u.login || ' (' || trim(coalesce(u.imie, '') || ' ' || coalesce(u.nazwisko, '')) || ')', b.uzyt_id::text) " +
                "from blokada_kontrahenta b left join uzytkownik u on u.uzyt_id = b.uzyt_id where b.kontr_id = @p0 and b.uzyt_id <> @p1",
                kontr_id, pomijany_uzyt_id));
        }
    }
}
