/*
 * Loads every branch of the entity with SQL text taken from the injected Queries and maps each row
 * to FiliaDto. The query is not fixed here, only the column names the mapper reads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelroTro.MotoDB.DanePodmiotu.Models;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB.DanePodmiotu
{
    /// <summary>
    /// Dane podmiotu: jego filie, w tym centrala.
    /// </summary>
    public class DanePodmiotuDB
    {
        private readonly Queries _zapytania;

        public DanePodmiotuDB(Queries zapytania)
        {
            _zapytania = zapytania;
        }

        public List<FiliaDto> ZwrocDane()
        {
            // Creates a new handler on each call. Every row must carry all the columns ZWiersza
            // reads.
            return new SimpleConnectionHandler().ZwrocTabele(_zapytania.ZwrocFilie).Rows.Cast<DataRow>().Select(ZWiersza).ToList();
        }

        internal static FiliaDto ZWiersza(DataRow filia)
        {
            // ToString turns DBNull into "", so missing text columns give empty strings and never
            // null. Convert.ToInt32 accepts any numeric id type but throws on DBNull.
            return new FiliaDto
            {
                FiliaId = Convert.ToInt32(filia["filia_id"]),
                Skrot = filia["skrot"].ToString(),
                Nazwa = filia["nazwa"].ToString(),
                Ulica = filia["ulica"].ToString(),
                KodPocztowy = filia["kod_pocztowy"].ToString(),
                Miejscowosc = filia["miejscowosc"].ToString(),
                Nip = filia["nip"].ToString(),
                Centrala = filia["centrala"].ToString(),
            };
        }
    }
}
