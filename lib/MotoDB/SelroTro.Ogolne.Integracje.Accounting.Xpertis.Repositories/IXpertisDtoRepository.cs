using System;
using System.Collections.Generic;

namespace SelroTro.Ogolne.Integracje.Accounting.Xpertis.Repositories
{
    /// <summary>
    /// Dokumenty dnia do Xpertis w danej wersji eksportu.
    /// </summary>
    public interface IXpertisDtoRepository
    {
        List<XpertisDto> Pobierz(DateTime data, XpertisExportType typ);
    }
}
