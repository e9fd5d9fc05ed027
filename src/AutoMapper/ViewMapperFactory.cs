using AutoMapper;
using Sage.PL.FK.Api.Interfaces.Factories;

namespace Sage.PL.FK.Api.ViewLayer.AutoMapper
{
    /// <summary>
    /// Fabryka mapera warstwy widoku: jeden maper z mapami <see cref="ViewAutoMapperProfile"/>
    /// </summary>
    public class ViewMapperFactory : IFactory<IMapper>
    {
        private readonly IMapper mapper = new MapperConfiguration(cfg => cfg.AddProfile<ViewAutoMapperProfile>()).CreateMapper();

        public IMapper Get() => this.mapper;
    }
}
