/*
 * Holds a start and end date pair describing a period.
 */
using System;

namespace PBR.Contenst.Domain.Messages
{
    public class DateTimePeriod
    {
        public DateTime startDate { get; set; }
        public DateTime endDate { get; set; }
    }
}
