/*
 * Wraps SVPrintTemplates: reads templates by passing "%" to Zwroc, and treats an update as
 * successful only when Update returns a count above zero.
 */
using SelroTro.MotoDB.Prints;
using SelroTro.Ogolne.Dto.Prints;

namespace ProfiBiznesRynkowy.PrintTemplates.Logic.DBCommand
{
    public class DocumentPrintTemplateCommands
    {
        public PrintTemplateDTO[] GetPrintDocumentTemplates() => new SVPrintTemplates().Zwroc("%");

        /// <summary>false: nie ma rodzaju.</summary>
        public bool UpdateDocumentPrintTemplate(PrintTemplateDTO t) => new SVPrintTemplates().Update(t) > 0;
    }
}
