using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelroTro.MotoDB.InboundManagement.Models;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB.InboundManagement
{
    /// <summary>
    /// Historia przyjęć pozycji dostaw (przyjecie_historia) i pozycje dostaw przyjęte już na stan.
    /// </summary>
    public class InboundService
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        private const string Historia = "select przyj_id, numer_dokumentu, pozmag_id, art_id, ilosc, potwierdzone, uzyt_id from przyjecie_historia ";

        /// <summary>
        /// Zapisuje wpis historii; zwraca jego id.
        /// </summary>
        public int SaveInHistory(InboundSupply p)
        {
            return (int)_polaczenie.ZwrocWartosc("insert into przyjecie_historia (numer_dokumentu, pozmag_id, art_id, ilosc, potwierdzone, uzyt_id) " +
                "values (@p0, @p1, @p2, @p3, @p4, @p5) returning przyj_id", p.DocumentNumber, p.PositionId, p.ArticleId, p.Quantity, p.Confirmed ? "T" : "N", p.UserId);
        }

        /// <summary>
        /// Zmienia ilość, potwierdzenie i użytkownika wpisu Id.
        /// </summary>
        public void UpdateHistory(InboundSupply d)
        {
            _polaczenie.WykonajPolecenie("update przyjecie_historia set ilosc = @p1, potwierdzone = @p2, uzyt_id = @p3, czas = now() where przyj_id = @p0",
                d.Id, d.Quantity, d.Confirmed ? "T" : "N", d.UserId);
        }

        /// <summary>
        /// Te z pozycji PZD, które przyjęto już (w części) na PZ, z ilością przyjętą.
        /// </summary>
        public List<DocumentPosition> GetOnStockPositions(List<int> positions)
        {
            return _polaczenie.ZwrocTabele("select * from (select p.pozmag_id, p.art_id, p.ilosc, (select coalesce(sum(z.ilosc), 0) from dokmag_pozycja z " +
                "join dokument_magazynowy r using (dokmag_id) where z.pozmag_id_zrodlo = p.pozmag_id and r.rodzaj = 'PZ' and r.status <> 'A') as przyjeto " +
                "from dokmag_pozycja p where p.pozmag_id = any(@p0)) x where przyjeto > 0 order by pozmag_id", positions.ToArray()).Rows.Cast<DataRow>()
                .Select(w => new DocumentPosition { PositionId = (int)w[0], ArticleId = (int)w[1], Quantity = (decimal)w[2], OnStock = (decimal)w[3] }).ToList();
        }

        /// <summary>
        /// Czy dokument ma wpisy historii i wszystkie są potwierdzone.
        /// </summary>
        public bool IsDocumentConfirmed(string documentNumber)
        {
            return (bool)_polaczenie.ZwrocWartosc("select coalesce(bool_and(potwierdzone = 'T'), false) from przyjecie_historia where numer_dokumentu = @p0", documentNumber);
        }

        /// <summary>
        /// Ostatni wpis historii pozycji doc.PositionId albo null.
        /// </summary>
        public InboundSupply GetSinglePostionByPositionID(InboundSupply doc)
        {
            return Wpisy("where pozmag_id = @p0 order by przyj_id desc limit 1", doc.PositionId).FirstOrDefault();
        }

        /// <summary>
        /// Wpisy historii pozycji (PositionId) podanych.
        /// </summary>
        public List<InboundSupply> LoadInboundSupplies(List<InboundSupply> positions)
        {
            return Wpisy("where pozmag_id = any(@p0) order by przyj_id", positions.Select(p => p.PositionId).ToArray());
        }

        private List<InboundSupply> Wpisy(string warunek, object parametr)
        {
            return _polaczenie.ZwrocTabele(Historia + warunek, parametr).Rows.Cast<DataRow>().Select(w => new InboundSupply
            {
                Id = (int)w[0], DocumentNumber = (string)w[1], PositionId = (int)w[2], ArticleId = (int)w[3], Quantity = (decimal)w[4],
                Confirmed = (string)w[5] == "T", UserId = (int)w[6]
            }).ToList();
        }
    }
}
