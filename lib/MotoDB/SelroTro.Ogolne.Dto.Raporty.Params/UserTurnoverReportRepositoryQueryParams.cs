using System;

namespace SelroTro.Ogolne.Dto.Raporty.Params
{
    /// <summary>
    /// Parametry raportu obrotów pracowników (0 - wszystkie filie / wszyscy wystawiający).
    /// </summary>
    public class UserTurnoverReportRepositoryQueryParams
    {
        public DateTime DateFrom { get; set; }

        public DateTime DateTo { get; set; }

        public int BranchId { get; set; }

        public int UserId { get; set; }
    }
}
