/*
 * Returns the contest summary values, one entry per contractor.
 */
using PBR.Contest.Repository;

namespace PBR.Contenst.Domain.Messages
{
    public class GetContestSummaryResponse
    {
        public ContrahentSummaryValue[] ContrahentSummaryValues { get; set; }
    }
}
