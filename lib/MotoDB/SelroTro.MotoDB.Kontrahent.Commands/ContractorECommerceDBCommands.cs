/*
 * Reads and writes shop contractors in kontrahent through one handler, mapping the fixed column
 * list Pola to Contractor fields by position. Wczytaj builds every single-contractor read and
 * Wartosci every parameter array, so both depend on the order of Pola. The condition stored by
 * SetMode is appended to reads, counts, updates and id lookups, and it stays in force for later
 * calls on the instance. It is not applied to branch, lock or address methods.
 */
using System.Linq;
using SelroTro.MotoCls.Models.Contractor;
using SelroTro.MotoCls.Models.Entities;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB.Kontrahent.Commands
{
    /// <summary>
    /// Kontrahenci sklepu w tabeli kontrahent: adres wspólny w adres_nazwa, miejscowosc, kod, panstwo, adres faktury w fakt_*.
    /// </summary>
    public class ContractorECommerceDBCommands
    {
        private static readonly string[] Pola = { "nazwa", "skrot", "email", "nip", "adres_nazwa", "miejscowosc", "kod", "panstwo", "fakt_nazwa", "fakt_miejscowosc", "fakt_kod", "fakt_panstwo" };
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();
        /// <summary>
        /// Empty by default, so every row matches; ECOMERCE adds rodzaj = 'O'. It is concatenated
        /// into SQL and is only ever one of these two fixed texts.
        /// </summary>
        private string _warunek = "";

        public void SetMode(ContractorECommerceDBCommandsMode mode)
        {
            _warunek = mode == ContractorECommerceDBCommandsMode.ECOMERCE ? " and rodzaj = 'O'" : "";
        }

        public Contractor GetContractor(string fiks, string nr_motonet) => Wczytaj("fiks = @p0 and nr_motonet = @p1", fiks, nr_motonet);

        /// <summary>Pierwszy kontrahent o tym NIP (porównanie samych cyfr).</summary>
        public Contractor GetContractorNip(string nip) => Wczytaj("regexp_replace(nip, '[^0-9]', '', 'g') = regexp_replace(@p0, '[^0-9]', '', 'g')", nip);

        /// <summary>
        /// id, fiks and Motonet must all match, so a correct id with a wrong number gives false.
        /// </summary>
        public bool CheckContractorExists(int id, string fiks, string motonet) =>
            (long)_polaczenie.ZwrocWartosc("select count(*) from kontrahent where kontr_id = @p0 and fiks = @p1 and nr_motonet = @p2" + _warunek, id, fiks, motonet) > 0;

        /// <summary>Zmienia pola różne od null; zwraca liczbę zmienionych kontrahentów.</summary>
        public int UpdateContractor(Contractor c) => _polaczenie.WykonajPolecenie(
            "update kontrahent set " + string.Join(", ", Pola.Select((k, i) => $"{k} = coalesce(@p{i + 3}, {k})")) +
            " where kontr_id = @p0 and fiks = @p1 and nr_motonet = @p2" + _warunek, Wartosci(c, c.Id, c.FiksNumber, c.MotonetNumber));

        /// <summary>Zakłada kontrahenta z wolnym numerem fiks i Motonet i zwraca go z nadanymi numerami.</summary>
        public Contractor CreateNewContractor(Contractor c)
        {
            var sv = new SVKontrahent();
            // Free numbers are fetched before the insert and bound as @p0 and @p1, with the twelve
            // Pola values as @p2 to @p13; Range yields 14 names. The new kontr_id goes to Wczytaj,
            // so in ECOMERCE mode the result is null unless the new row has rodzaj 'O'.
            return Wczytaj("kontr_id = @p0", _polaczenie.ZwrocWartosc("insert into kontrahent (fiks, nr_motonet, " + string.Join(", ", Pola) + ") values (" +
                string.Join(", ", Enumerable.Range(0, Pola.Length + 2).Select(i => "@p" + i)) + ") returning kontr_id",
                Wartosci(c, sv.GetFreeFiks().ToString(), sv.WyznaczNrMotonet())));
        }

        /// <summary>
        /// A null address leaves its four values null, so an update keeps the old columns and an
        /// insert stores nulls.
        /// </summary>
        private static object[] Wartosci(Contractor c, params object[] klucz) => klucz.Concat(new object[] { c.Name, c.ShortName, c.Email, c.NIP,
            c.CommonAddress?.Name, c.CommonAddress?.City, c.CommonAddress?.PostCode, c.CommonAddress?.CountryCode,
            c.InvoiceAddress?.Name, c.InvoiceAddress?.City, c.InvoiceAddress?.PostCode, c.InvoiceAddress?.CountryCode }).ToArray();

        private Contractor Wczytaj(string warunek, params object[] p)
        {
            var t = _polaczenie.ZwrocTabele("select kontr_id, fiks, nr_motonet, " + string.Join(", ", Pola) + " from kontrahent where " + warunek + _warunek + " order by kontr_id limit 1", p);
            if (t.Rows.Count == 0)
                return null;
            // The "as string" cast makes non-text columns null, which is why kontr_id is read
            // separately as an int.
            var w = t.Rows[0].ItemArray.Select(o => o as string).ToArray();
            // Both addresses are always created, even when every column is null. Street is never
            // set here.
            return new Contractor { Id = (int)t.Rows[0][0], FiksNumber = w[1], MotonetNumber = w[2], Name = w[3], ShortName = w[4], Email = w[5], NIP = w[6],
                CommonAddress = new ContractorAddress { Name = w[7], City = w[8], PostCode = w[9], CountryCode = w[10] },
                InvoiceAddress = new ContractorAddress { Name = w[11], City = w[12], PostCode = w[13], CountryCode = w[14] } };
        }

        #region WSInne: kontrahenci zamówień BaseLinkera (filia i waluta rezerwacji, blokada, adresy: wspólny, do faktury fakt_*, dalsze w kontrahent_adres)
        /// <summary>
        /// Same digit-only match as GetContractorNip, but it returns all matches. coalesce gives an
        /// empty array, not null, when nothing matches.
        /// </summary>
        public int[] GetContractorIdsByNip(string nip) => Idy("regexp_replace(nip, '[^0-9]', '', 'g') = regexp_replace(@p0, '[^0-9]', '', 'g')", nip);
        public int[] GetContractorIdsByShortName(string skrot) => Idy("lower(skrot) = lower(@p0)", skrot);
        public Contractor GetContractor(int id) => Wczytaj("kontr_id = @p0", id);
        /// <summary>
        /// A null contractor gives null. A null filia_id becomes 0. First throws when the row no
        /// longer exists.
        /// </summary>
        public ContractorExtendedInfo GetContractorExtendedInfo(Contractor c) => c == null ? null : _polaczenie.ZwrocTabele("select coalesce(filia_id, 0), nr_waluty from kontrahent " +
            "where kontr_id = @p0", c.Id).Select().Select(w => new ContractorExtendedInfo { Contractor = c, BranchId = (int)w[0], CurrencyId = (int)w[1] }).First();
        public ContractorExtendedInfo CreateNewContractorExtended(Contractor c) => GetContractorExtendedInfo(CreateNewContractor(c));

        public ContractorLockInfo GetContractorLockInfo(int id)
        {
            // ZwrocBlokadeKontrahentaPH sets b through ref. Initializers run in order, so Locked
            // sees the value set while Message is computed. An unknown id gives null.
            bool b = false;
            return _polaczenie.ZwrocTabele("select aktywny, blokada from kontrahent where kontr_id = @p0", id).Select()
                .Select(w => new ContractorLockInfo { Message = new SVKontrahent().ZwrocBlokadeKontrahentaPH(w, ref b), Locked = b }).FirstOrDefault();
        }

        public int UpdateContractorAddress(AddressBase a, int kontr_id, AddressType t)
        {
            // Invoice targets fakt_nazwa, fakt_ulica and so on. Common targets adres_nazwa but
            // plain ulica, miejscowosc, kod and panstwo. Returns the number of rows updated.
            string f = t == AddressType.Invoice ? "fakt_" : "";
            return _polaczenie.WykonajPolecenie($"update kontrahent set {(f == "" ? "adres_" : f)}nazwa = @p1, {f}ulica = @p2, {f}miejscowosc = @p3, {f}kod = @p4, {f}panstwo = @p5 " +
                "where kontr_id = @p0", kontr_id, a.Name, a.Street, a.City, a.PostCode, a.CountryCode);
        }

        public AddressBase CreateNewAddress(AddressBase a, int kontr_id, AddressType t)
        {
            // A positional insert: the table columns must follow the order default id, contractor,
            // type, then the five address fields. The type is stored as the enum's int (Common 0,
            // Invoice 1). The object passed in is modified and returned.
            a.Id = (int)_polaczenie.ZwrocWartosc("insert into kontrahent_adres values (default, @p0, @p1, @p2, @p3, @p4, @p5, @p6) returning adres_id", kontr_id, (int)t,
                a.Name, a.Street, a.City, a.PostCode, a.CountryCode);
            return a;
        }

        /// <summary>
        /// Runs one read per number, and a number may come from a sales or a warehouse document.
        /// Numbers with no contractor are dropped, and repeated numbers give repeated contractors.
        /// </summary>
        public Contractor[] GetContractorsByDocumentNumbers(string[] numery) => numery.Select(n => Wczytaj("kontr_id in (select kontr_id from dokument where nr_dokumentu = @p0 " +
            "union select kontr_id from dokument_magazynowy where numer = @p0)", n)).Where(c => c != null).ToArray();
        private int[] Idy(string warunek, string p) => (int[])_polaczenie.ZwrocWartosc("select coalesce(array_agg(kontr_id), '{}') from kontrahent where " + warunek + _warunek, p);
        #endregion
    }
}
