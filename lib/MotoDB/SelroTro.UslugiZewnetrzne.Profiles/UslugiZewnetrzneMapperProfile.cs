using AutoMapper;

namespace SelroTro.UslugiZewnetrzne.Profiles
{
    /// <summary>Profil AutoMappera usług zewnętrznych (bez map: odpowiedzi są wierszami tekstu).</summary>
    public class UslugiZewnetrzneMapperProfile : Profile
    {
    }
}
