/*
 * Builds the one AutoMapper configuration that converts between the Web API contract types and the
 * mobile model entities. RegisterMappings hands a single configuration expression to each private
 * helper in turn, and each helper adds the maps for one feature area. Most maps match members by
 * name, some rename members with ForMember, and the school schedule maps are written out by hand
 * with ConvertUsing. RegisterMappings must run before any mapping through the static Mapper.
 */
using DalvoLio.WMS.Publication.Mobile.Model.Entities.Availability;
using System.Linq;
using XEmployee = DalvoLio.WMS.Publication.WebApi.Contract;
using XSchedule= DalvoLio.WMS.Publication.WebApi.Contract.Schedule;
using XLeaveBalance= DalvoLio.WMS.Publication.WebApi.Contract.LeaveBalance;
using XLeaveRequest= DalvoLio.WMS.Publication.WebApi.Contract.LeaveRequest;
using XSchoolSchedule= DalvoLio.WMS.Publication.WebApi.Contract.SchoolSchedule;
using XReplacement = DalvoLio.WMS.Publication.WebApi.Contract.Replacement;
using XAvailability = DalvoLio.WMS.Publication.WebApi.Contract.Availability;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.Freizeit;
using XTimeRegistration= DalvoLio.WMS.Publication.WebApi.Contract.TimeRegistration;
using XFreizeit = DalvoLio.WMS.Publication.WebApi.Contract.Freizeit;
using XWorkedHours = DalvoLio.WMS.Publication.WebApi.Contract.WorkedHours;


using AutoMapper;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.Schedule;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.Leave;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.SchoolSchedule;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.WorkedHours;
using DalvoLio.WMS.Publication.Mobile.Model.Entities.TimeRegistration;
using System.Linq.Expressions;

namespace DalvoLio.WMS.Publication.Mobile.Model
{
	/// <summary>
	/// The AutoMapper configuration
	/// </summary>
	public static class AutoMapperConfig
	{
		/// <summary>
		/// Registers the mappings.
		/// </summary>
		public static void RegisterMappings()
		{
			// Mapper.Initialize builds the static, process-wide configuration from everything
			// registered inside this lambda, so every helper has to be called from here and not
			// afterwards.
			Mapper.Initialize(cfg =>
			{
			// Setting this before the helpers run makes destination member names be matched as
			// whole names rather than split into PascalCase parts, which affects every map below
			// that relies on name matching.
			cfg.DestinationMemberNamingConvention = new WholeNameNamingConvention();
			ScheduleMapping(cfg);
			LeaveMapping(cfg);
			SchoolScheduleMapping(cfg);
			ReplacementMapping(cfg);
			AvailabilityMapping(cfg);
			FreizeitMapping(cfg);
            WorkedHoursMapping(cfg);
			TimeRegistrationMapping(cfg);
			});
		}

		/// <summary>
		/// Schedules the mapping.
		/// </summary>
		private static void ScheduleMapping(IMapperConfigurationExpression cfg)
		{
			// Both maps copy members whose names match; neither has custom member rules.
			cfg.CreateMap<XEmployee.Period, Entities.Period>();
			cfg.CreateMap<XSchedule.Shift, Entities.Schedule.Shift>();
		}

		/// <summary>
		/// Leaves the mapping.
		/// </summary>
		private static void LeaveMapping(IMapperConfigurationExpression cfg)
		{
			// These maps run one way only, from contract to entity, except RequestState.
			cfg.CreateMap<XLeaveBalance.LeaveBalanceTask, CurrentLeaveBalanceTask>();
			cfg.CreateMap<XLeaveBalance.LeaveBalanceMutation, LeaveBalanceMutation>();
			cfg.CreateMap<XLeaveBalance.LeaveBalanceMutationType, LeaveBalanceMutationType>();
			cfg.CreateMap<XLeaveRequest.LeaveRequestDetail, LeaveRequestDetail>();
			// ReverseMap also registers entity-to-contract for RequestState, so the state can be
			// sent back to the API.
			cfg.CreateMap<XLeaveRequest.RequestState, RequestState>()
				.ReverseMap();
		}

		/// <summary>
		/// School schedule mapping
		/// </summary>
		private static void SchoolScheduleMapping(IMapperConfigurationExpression cfg)
		{
			// The contract nests shifts under school days, while the entity holds one flat list in
			// which each shift carries its own day; the destination argument is ignored and a new
			// Pattern is always built.
			cfg.CreateMap<XSchoolSchedule.EmployeeSchoolSchedule, Pattern>().ConvertUsing((source, destination) =>
			{
				var pattern = new Pattern()
				{
					StartDate = source.StartDate,
					EndDate = source.EndDate,
					StartWeek = source.StartWeek,
					EndWeek = source.EndWeek,
					StartYear = source.StartYear,
					EndYear = source.EndYear
				};
				// Flattening example: a Monday with two shifts and a Wednesday with one give three
				// Shift entries, two with Day Monday and one with Day Wednesday.
				var shifts = source.SchoolDays
					.SelectMany(schoolDay => schoolDay.Shifts, (schoolDay, shift) => new Entities.SchoolSchedule.Shift()
					{
						Day = schoolDay.Day,
						Start = shift.Start,
						End = shift.End
					})
					.ToList();
				pattern.SchoolShifts = shifts;
				return pattern;
			});

			//Back to API Contracts



			cfg.CreateMap<Pattern, XSchoolSchedule.EmployeeSchoolSchedule>().ConvertUsing((source, destination) =>
			{
				var employeeSchoolSchedule = new XSchoolSchedule.EmployeeSchoolSchedule()
				{
					StartDate = source.StartDate,
					EndDate = source.EndDate,
					StartWeek = source.StartWeek,
					EndWeek = source.EndWeek,
					StartYear = source.StartYear,
					EndYear = source.EndYear
				};
				// ToLookup groups shifts with equal Day values, and groups follow the order in
				// which each day first appears; a day that had no shifts in the contract produces
				// no flat entries, so it does not come back after a round trip.
				var shiftByDay = source.SchoolShifts.ToLookup(s => s.Day);
				var days = shiftByDay.Select(day => new XSchoolSchedule.SchoolScheduleDay()
				{
					Day = day.Key,
					Shifts = day
						.Select(s => new XSchoolSchedule.SchoolShift() { Start = s.Start, End = s.End })
						.ToList()
				})
				.ToList();
				employeeSchoolSchedule.SchoolDays = days;
				return employeeSchoolSchedule;
			});
		}

		/// <summary>
		/// Replacement mapping
		/// </summary>
		private static void ReplacementMapping(IMapperConfigurationExpression cfg)
		{
			// Contract ReplacementState maps to the entity type ReplacementRequestState even
			// though the names differ.
			cfg.CreateMap<XReplacement.ReplacementResponseState, ReplacementResponseState>();
			cfg.CreateMap<XReplacement.ReplacementState, ReplacementRequestState>();
			// Members with different names are paired explicitly; the start and end members
			// combine the shift date with the start or end time using the + operator.
			cfg.CreateMap<XReplacement.EmployeeReplacementShiftDetail, EligibleReplacementShift>()
				.ForMember(dest => dest.ReplacementId, opt => opt.MapFrom(src => src.Id))
				.ForMember(dest => dest.Department, opt => opt.MapFrom(src => src.DepartmentName))
				.ForMember(dest => dest.ShopDescriptionWorkedFor, opt => opt.MapFrom(src => src.ShopName))
				.ForMember(dest => dest.StartTime, opt => opt.MapFrom(src => (src.Date + src.StartTime)))
				.ForMember(dest => dest.EndTime, opt => opt.MapFrom(src => (src.Date + src.EndTime)))
				.ForMember(dest => dest.RequestState, opt => opt.MapFrom(src => src.State))
				.ForMember(dest => dest.RequesterEmployeeName, opt => opt.MapFrom(src => src.EmployeeName));

			//For posting it is only necessary to map the submitted replacement response
			//for all others ignore as unnecessary 
			var replacementMapping = cfg.CreateMap<EligibleReplacementShift, XReplacement.EmployeeReplacementShiftDetail>();
			// Only the Id mapped on the next line is sent back; every other destination member is
			// ignored after it and stays at its default unless given its own ForMember before that
			// call.
			replacementMapping.ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.ReplacementId));
			replacementMapping.ForAllOtherMembers(m => m.Ignore());
		}

		/// <summary>
		/// Availability mapping
		/// </summary>
		private static void AvailabilityMapping(IMapperConfigurationExpression cfg)
		{
			// Times and the identifier are renamed in both directions; all other members are
			// matched by name.
			cfg.CreateMap<XAvailability.EmployeeAvailability, Availability>()
				.ForMember(dest => dest.Start, opt => opt.MapFrom(src => src.StartTime))
				.ForMember(dest => dest.End, opt => opt.MapFrom(src => src.EndTime))
				.ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.EmployeeAvailabilityId));

			cfg.CreateMap<Availability, XAvailability.EmployeeAvailability>()
				.ForMember(dest => dest.StartTime, opt => opt.MapFrom(src => src.Start))
				.ForMember(dest => dest.EndTime, opt => opt.MapFrom(src => src.End))
				.ForMember(dest => dest.EmployeeAvailabilityId, opt => opt.MapFrom(src => src.Id));
		}

		/// <summary>
		/// Freizeit mapping
		/// </summary>
		private static void FreizeitMapping(IMapperConfigurationExpression cfg)
		{
			// Only Start and End are renamed in either direction; every other member relies on
			// name matching.
			cfg.CreateMap<XFreizeit.EmployeeFreizeit, Freizeit>()
				.ForMember(dest => dest.Start, opt => opt.MapFrom(src => src.StartTime))
				.ForMember(dest => dest.End, opt => opt.MapFrom(src => src.EndTime));

			cfg.CreateMap<Freizeit, XFreizeit.EmployeeFreizeit>()
				.ForMember(dest => dest.StartTime, opt => opt.MapFrom(src => src.Start))
				.ForMember(dest => dest.EndTime, opt => opt.MapFrom(src => src.End));
		}

		/// <summary>
		/// Worked Hours On Day mapping
		/// </summary>
		private static void WorkedHoursMapping(IMapperConfigurationExpression cfg)
		{
			// A name-matched map in one direction only, from contract to entity.
			cfg.CreateMap<XWorkedHours.EmployeeWorkedHoursOnDay, WorkedHoursOnDay>();
		}

		/// <summary>
		/// Time registration mapping
		/// </summary>
		private static void TimeRegistrationMapping(IMapperConfigurationExpression cfg)
		{
			// ClockStatus is mapped separately so that EmployeeClockTimeStatus, mapped next, can
			// convert any members of that type by name.
			cfg.CreateMap<XTimeRegistration.ClockStatus, ClockStatus>();
			cfg.CreateMap<XTimeRegistration.EmployeeClockTimeStatus, EmployeeClockTimeStatus>();
		}
	}
}
