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
        /// <summary>
        /// AutoMapper maps are one-way, so both directions are registered here; the profile is
        /// added once to the static Mapper shared process-wide.
        /// </summary>
        public codBgtOriginProfile()
        {
            // Properties are matched by name; unmatched members are left unmapped.
            // 資料庫取出來要轉到前端的用.Domain.Model.dto
            CreateMap<codBgtOrigin, codBgtOriginDTO>();
            //前端轉到資料庫的用
            CreateMap<codBgtOriginDTO, codBgtOrigin>();
        }
    }
}
