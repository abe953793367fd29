/*
 * Wraps the import rows, each naming an article, category and attribute.
 */
namespace PBR.Articles.AttributesAndCategories.API.Commands.Import
{
    public class ImportCommand { public System.Collections.Generic.List<ImportRequest> Data; public ImportCommand(System.Collections.Generic.List<ImportRequest> d) => Data = d; }
}
