using AutoMapper;
using codBgtOriginT.Domain;
using codBgtOriginT.Domain.DTOs;

namespace codBgtOriginT.Interface.AutoMapperProfile
{
    public class codBgtOriginProfile : Profile
    {
        /// <summary>
        /// AutoMapper maps are one-way, so both directions are registered here, on the static
        /// Mapper shared process-wide.
        /// </summary>
        protected override void Configure()
        {
            // 資料庫取出來要轉到前端的用.Domain.Model.dto
            Mapper.CreateMap<codBgtOrigin, codBgtOriginDTO>();
            //前端轉到資料庫的用
            Mapper.CreateMap<codBgtOriginDTO, codBgtOrigin>();
        }
    }
}
