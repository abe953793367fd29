using AutoMapper;

namespace ProfiBiznesRynkowy.Integracje.Exports.Accounting.Jpk.Profiles
{
    /// <summary>
    /// Profil AutoMappera faktur i zamówień JPK: pusty, fabryki i handlery budują obiekty ręcznie.
    /// </summary>
    public class JpkMapperProfile : Profile
    {
    }
}
