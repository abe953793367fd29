/*
 * Header of a contractor's PH returns protocol, with its creator, creation date and settlement
 * flag.
 */
using System;

namespace SelroTro.Ogolne.Dto.ZwrotyPH
{
    /// <summary>
    /// Protokół zwrotów PH kontrahenta.
    /// </summary>
    public class ProtocolReturnPHDto
    {
        public int Id { get; set; }

        public int ContractorId { get; set; }

        public int UserId { get; set; }

        public DateTime CreateDate { get; set; }

        public bool IsSettled { get; set; }
    }
}
