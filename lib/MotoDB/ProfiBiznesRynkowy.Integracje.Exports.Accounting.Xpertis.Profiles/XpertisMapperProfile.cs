using AutoMapper;

namespace ProfiBiznesRynkowy.Integracje.Exports.Accounting.Xpertis.Profiles
{
    /// <summary>
    /// Profil AutoMappera eksportu Xpertis: pusty, dokumenty są mapowane z wierszy SQL (MapowanieWierszy).
    /// </summary>
    public class XpertisMapperProfile : Profile
    {
    }
}
