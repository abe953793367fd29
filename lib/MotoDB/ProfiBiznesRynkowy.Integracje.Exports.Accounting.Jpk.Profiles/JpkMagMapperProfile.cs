using AutoMapper;

namespace ProfiBiznesRynkowy.Integracje.Exports.Accounting.Jpk.Profiles
{
    /// <summary>
    /// Profil AutoMappera JPK_MAG: pusty, fabryki i handlery budują obiekty ręcznie.
    /// </summary>
    public class JpkMagMapperProfile : Profile
    {
    }
}
