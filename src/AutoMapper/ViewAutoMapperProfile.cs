/*
 * Declares the AutoMapper conversions between card-index and RPD data objects and the tree-row
 * view models, in both directions, so row data can move from business DTOs into the tree grids and
 * back. The constructor sets up every map, and AutoMapper runs it when the profile is added to a
 * configuration.
 */
using AutoMapper;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.ViewLayer.Interfaces.ViewModels;

namespace Sage.PL.FK.Api.ViewLayer.AutoMapper;

public class ViewAutoMapperProfile: Profile
{
    public ViewAutoMapperProfile()
    {
        // NoteLabel is not filled from the DTO, so the row keeps its own value.
        CreateMap<AccountsMarkersCardIndexDTO, AccountsMarkersTreeRow>()
            .ForMember(dest => dest.NoteLabel, opt => opt.Ignore());

        CreateMap<AccountsMarkersTreeRow, AccountsMarkersCardIndexDTO>();

        CreateMap<AccountsMarkersTreeRow, Sage.PL.FK.Api.Interfaces.Args.AccountMarkersAvailabilityArgs>();

        CreateMap<AccountsMarkersTreeRow, AccountWithArrangementsDTO>()
            .ForMember(dest => dest.MarkersExist, opt => opt.Ignore());

        // ReverseMap also builds the row-from-DTO map. YearId is ignored only on the DTO side, so
        // a DTO made from a row has no year set.
        CreateMap<AccountsMarkersRPDRow, Sage.PL.FK.Api.Interfaces.DTO.AccountMarkersRPDDTO>()
            .ForMember(dest => dest.YearId, opt => opt.Ignore())
            .ReverseMap();

        // The twelve values are passed by position, so their order must match the row
        // constructor's parameters.
        CreateMap<AccountingTurnoversCardIndexDTO, AccountingTurnoversTreeRow>()
            .ConstructUsing(dto => new AccountingTurnoversTreeRow(
                dto.DebitOpeningBalance_OneSided,
                dto.DebitOpeningBalance_TwoSided,
                dto.CreditOpeningBalance_OneSided,
                dto.CreditOpeningBalance_TwoSided,

                dto.DebitAmountYTD_WithOneSidedBO,
                dto.DebitAmountYTD_WithTwoSidedBO,
                dto.CreditAmountYTD_WithOneSidedBO,
                dto.CreditAmountYTD_WithTwoSidedBO,

                dto.DebitBalance_OneSided,
                dto.DebitBalance_TwoSided,
                dto.CreditBalance_OneSided,
                dto.CreditBalance_TwoSided));

        // Only the name and sort keys go back to the DTO. Every turnover amount on the DTO is left
        // unmapped.
        CreateMap<AccountingTurnoversTreeRow, AccountingTurnoversCardIndexDTO>()
            .ForMember(dest => dest.AccountName, o => o.MapFrom(src => src.AccountName))
            .ForMember(dest => dest.Sort0, o => o.MapFrom(src => src.Sort0))
            .ForMember(dest => dest.Sort1, o => o.MapFrom(src => src.Sort1))
            .ForMember(dest => dest.Sort2, o => o.MapFrom(src => src.Sort2))
            .ForMember(dest => dest.Sort3, o => o.MapFrom(src => src.Sort3))
            .ForMember(dest => dest.Sort4, o => o.MapFrom(src => src.Sort4))
            .ForMember(dest => dest.Sort5, o => o.MapFrom(src => src.Sort5))
            .ForAllOtherMembers(opt => opt.Ignore());
    }
}
