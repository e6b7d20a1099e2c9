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
			// Every map is created through the static Mapper, so this runs once at startup before
			// any mapping takes place.
			ScheduleMapping();
			LeaveMapping();
			SchoolScheduleMapping();
			ReplacementMapping();
			AvailabilityMapping();
			FreizeitMapping();
            WorkedHoursMapping();
			TimeRegistrationMapping();
		}

		/// <summary>
		/// Schedules the mapping.
		/// </summary>
		private static void ScheduleMapping()
		{
			// Period is mapped on its own so that types holding a Period can map it through
			// AutoMapper.
			Mapper.CreateMap<XEmployee.Period, Entities.Period>();
			Mapper.CreateMap<XSchedule.Shift, Entities.Schedule.Shift>();
		}

		/// <summary>
		/// Leaves the mapping.
		/// </summary>
		private static void LeaveMapping()
		{
			Mapper.CreateMap<XLeaveBalance.LeaveBalanceTask, CurrentLeaveBalanceTask>();
			Mapper.CreateMap<XLeaveBalance.LeaveBalanceMutation, LeaveBalanceMutation>();
			Mapper.CreateMap<XLeaveBalance.LeaveBalanceMutationType, LeaveBalanceMutationType>();
			Mapper.CreateMap<XLeaveRequest.LeaveRequestDetail, LeaveRequestDetail>();
			// ReverseMap lets a request state chosen in the app be sent back to the service.
			Mapper.CreateMap<XLeaveRequest.RequestState, RequestState>()
				.ReverseMap();
		}

		/// <summary>
		/// School schedule mapping
		/// </summary>
		private static void SchoolScheduleMapping()
		{
			// ConvertUsing replaces member mapping entirely, so a property added to Pattern or to
			// the contract is copied only if set here.
			Mapper.CreateMap<XSchoolSchedule.EmployeeSchoolSchedule, Pattern>().ConvertUsing(source =>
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
				// Flattens each day's shifts into one list that copies the day onto every shift; a
				// day with no shifts adds nothing and is lost when mapping back.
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



			Mapper.CreateMap<Pattern, XSchoolSchedule.EmployeeSchoolSchedule>().ConvertUsing(source =>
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
				// Grouping by Day turns the flat list back into one SchoolScheduleDay per distinct
				// day, in the order each day first appears, so Monday 08:00 and Monday 13:00 come
				// out as one Monday with two shifts.
				var shiftByDay = source.SchoolShifts.ToLookup(s => s.Day);
				// A pattern with no shifts yields an empty SchoolDays list, so a day with no
				// shifts is never sent even if it came in that way.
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
		private static void ReplacementMapping()
		{
			Mapper.CreateMap<XReplacement.ReplacementResponseState, ReplacementResponseState>();
			Mapper.CreateMap<XReplacement.ReplacementState, ReplacementRequestState>();
			Mapper.CreateMap<XReplacement.EmployeeReplacementShiftDetail, EligibleReplacementShift>()
				.ForMember(dest => dest.ReplacementId, opt => opt.MapFrom(src => src.Id))
				.ForMember(dest => dest.Department, opt => opt.MapFrom(src => src.DepartmentName))
				.ForMember(dest => dest.ShopDescriptionWorkedFor, opt => opt.MapFrom(src => src.ShopName))
				.ForMember(dest => dest.StartTime, opt => opt.MapFrom(src => (src.Date + src.StartTime)))
				.ForMember(dest => dest.EndTime, opt => opt.MapFrom(src => (src.Date + src.EndTime)))
				.ForMember(dest => dest.RequestState, opt => opt.MapFrom(src => src.State))
				.ForMember(dest => dest.RequesterEmployeeName, opt => opt.MapFrom(src => src.EmployeeName));

			//For posting it is only necessary to map the submitted replacement response
			//for all others ignore as unnecessary 
			var replacementMapping = Mapper.CreateMap<EligibleReplacementShift, XReplacement.EmployeeReplacementShiftDetail>();
			// Ignore every member first so that only the Id mapped on the next line is sent back;
			// any other destination member stays at its default unless given its own ForMember
			// after this call.
			replacementMapping.ForAllMembers(m => m.Ignore());
			replacementMapping.ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.ReplacementId));
		}

		/// <summary>
		/// Availability mapping
		/// </summary>
		private static void AvailabilityMapping()
		{
			Mapper.CreateMap<XAvailability.EmployeeAvailability, Availability>()
				.ForMember(dest => dest.Start, opt => opt.MapFrom(src => src.StartTime))
				.ForMember(dest => dest.End, opt => opt.MapFrom(src => src.EndTime))
				.ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.EmployeeAvailabilityId));

			// Reverse of the map above, so availability edited in the app can be sent back with
			// its Id.
			Mapper.CreateMap<Availability, XAvailability.EmployeeAvailability>()
				.ForMember(dest => dest.StartTime, opt => opt.MapFrom(src => src.Start))
				.ForMember(dest => dest.EndTime, opt => opt.MapFrom(src => src.End))
				.ForMember(dest => dest.EmployeeAvailabilityId, opt => opt.MapFrom(src => src.Id));
		}

		/// <summary>
		/// Freizeit mapping
		/// </summary>
		private static void FreizeitMapping()
		{
			Mapper.CreateMap<XFreizeit.EmployeeFreizeit, Freizeit>()
				.ForMember(dest => dest.Start, opt => opt.MapFrom(src => src.StartTime))
				.ForMember(dest => dest.End, opt => opt.MapFrom(src => src.EndTime));

			// Reverse of the map above, so time off entered in the app can be sent back.
			Mapper.CreateMap<Freizeit, XFreizeit.EmployeeFreizeit>()
				.ForMember(dest => dest.StartTime, opt => opt.MapFrom(src => src.Start))
				.ForMember(dest => dest.EndTime, opt => opt.MapFrom(src => src.End));
		}

		/// <summary>
		/// Worked Hours On Day mapping
		/// </summary>
		private static void WorkedHoursMapping()
		{
			Mapper.CreateMap<XWorkedHours.EmployeeWorkedHoursOnDay, WorkedHoursOnDay>();
		}

		/// <summary>
		/// Time registration mapping
		/// </summary>
		private static void TimeRegistrationMapping()
		{
			Mapper.CreateMap<XTimeRegistration.ClockStatus, ClockStatus>();
			Mapper.CreateMap<XTimeRegistration.EmployeeClockTimeStatus, EmployeeClockTimeStatus>();
		}
	}
}
