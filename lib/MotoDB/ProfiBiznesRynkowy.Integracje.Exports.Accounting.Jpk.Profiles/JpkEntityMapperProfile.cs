using AutoMapper;

namespace ProfiBiznesRynkowy.Integracje.Exports.Accounting.Jpk.Profiles
{
    /// <summary>
    /// Profil AutoMappera dokumentów magazynowych JPK_MAG: pusty, fabryki i handlery budują obiekty ręcznie.
    /// </summary>
    public class JpkEntityMapperProfile : Profile
    {
    }
}
