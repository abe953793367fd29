/*
 * Adds a list of positions to the inherited header fields, so one object holds the whole document.
 */
using System.Collections.Generic;

namespace Prints.DTO
{
    public class Document : DocumentHeader
    {
        public List<DocumentPosition> Positions { get; set; }
    }
}
