using AutoMapper;
using codBgtOriginT.Domain;
using codBgtOriginT.Domain.DTOs;

namespace codBgtOriginT.Interface.AutoMapperProfile
{
    /// <summary>
    /// Registers mappings in both directions so records and transfer objects convert either way.
    /// </summary>
    public class codBgtOriginProfile : Profile
    {
        protected override void Configure()
        {
            // Properties are matched by name; unmatched members are left unmapped.
            Mapper.CreateMap<codBgtOrigin, codBgtOriginDTO>();
            Mapper.CreateMap<codBgtOriginDTO, codBgtOrigin>();
        }
    }
}
