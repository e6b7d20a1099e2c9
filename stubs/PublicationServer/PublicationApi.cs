// Stand-in for the publication web API: every route that the app's clients call, with the business rules the app
// expects, working on the in-memory Store.
using System.Globalization;
using System.Text.Json;
using DalvoLio.WMS.Publication.WebApi.Contract;
using DalvoLio.WMS.Publication.WebApi.Contract.Availability;
using DalvoLio.WMS.Publication.WebApi.Contract.Freizeit;
using DalvoLio.WMS.Publication.WebApi.Contract.LeaveBalance;
using DalvoLio.WMS.Publication.WebApi.Contract.LeaveRequest;
using DalvoLio.WMS.Publication.WebApi.Contract.Replacement;
using DalvoLio.WMS.Publication.WebApi.Contract.Schedule;
using DalvoLio.WMS.Publication.WebApi.Contract.SchoolSchedule;
using DalvoLio.WMS.Publication.WebApi.Contract.TimeRegistration;
using DalvoLio.WMS.Publication.WebApi.Contract.WorkedHours;
using static PublicationServer.PublicationServerApp;
using Employee = PublicationServer.Store.Employee;

namespace PublicationServer
{
    public static class PublicationApi
    {
        private const int OverlappingSchoolShiftWithinDay = 7;
        private const int OverlappingAvailabilitiesWithinDay = 8;
        private const int DateFromLaterThanDateUntil = 10005;
        private const double HoursPerLeaveDay = 8;

        public static void Map(RouteGroupBuilder api, Store store, ILogger log)
        {
            api.MapGet("/AuthServer/connect/authorize", (HttpRequest rq) => Call(rq, store, null, null, e => new { access_token = IssueToken(rq, store, e) }));

            api.MapGet("/is-feature-applicable/{featureName}", (HttpRequest rq, string featureName) => Call(rq, store, null, null, e => e.HasFeature(featureName)));

            api.MapPost("/user/{employeeId:long}/v2/version", (HttpRequest rq, long employeeId) => Call<JsonElement>(rq, store, employeeId, null, (e, info) =>
            {
                e.DeviceInfos.Add(info.Clone());
                log.LogInformation("Employee {Id} runs {Info}", e.Id, info.GetRawText());
                return Results.Ok();
            }));

            #region Schedule and replacements

            api.MapGet("/schedule/shops/{shopId:long}/employees/{employeeId:long}", (HttpRequest rq, long shopId, long employeeId) => Call(rq, store, employeeId, shopId, e =>
            {
                var weeks = e.Shifts.Select(s => MondayOf(s.StartTime)).Distinct().OrderBy(w => w).ToList();
                return new AvailableSchedules
                {
                    HistoricPeriods = weeks.Where(w => w < Store.WeekStart).Select(PeriodOf).ToList(),
                    CurrentPeriod = weeks.Contains(Store.WeekStart) ? PeriodOf(Store.WeekStart) : null,
                    FuturePeriods = weeks.Where(w => w > Store.WeekStart).Select(PeriodOf).ToList()
                };
            }));

            api.MapGet("/schedule/employees/{employeeId:long}/{year:int}/{week:int}/{published:bool}", (HttpRequest rq, long employeeId, short year, short week) => Call(rq, store, employeeId, null, e =>
                new EmployeeSchedule { Shifts = e.Shifts.Where(InWeek(year, week)).OrderBy(s => s.StartTime).ToList() }));

            api.MapGet("/replacement/{shopId:long}/{employeeId:long}/{year:int}/{week:int}", (HttpRequest rq, long shopId, long employeeId, short year, short week) => Call(rq, store, employeeId, shopId, e =>
                ReplacementOf(store, e, year, week)));

            api.MapPost("/replacement/{shopId:long}/{employeeId:long}/{year:int}/{week:int}", (HttpRequest rq, long shopId, long employeeId, short year, short week) => Call<EmployeeReplacementShift>(rq, store, employeeId, shopId, (e, asked) =>
            {
                var shift = e.Shifts.SingleOrDefault(s => !s.IsPause && s.StartTime == asked.Date.Date + asked.StartTime && s.EndTime == asked.Date.Date + asked.EndTime
                    && s.TaskId == asked.TaskId && s.DepartmentOrganizationLinkIdWorkedFor == asked.DepartmentOrganizationLinkId);
                if (shift == null)
                    return Message(404, "This shift is not in your schedule.");
                if (shift.ShopOrganizationLinkIdWorkedFor != e.ShopId || shift.TaskId != e.ReplacementTaskId || (shift.StartTime - DateTime.Now).TotalHours <= e.ReplacementRequestHours)
                    return Message(400, "This shift cannot be handed over.");
                if (store.Replacements.Any(r => r.Shift == shift))
                    return Message(400, "A replacement for this shift was asked for already.");
                store.Replacements.Add(new Store.Replacement { Id = store.NextId(), Requester = e, Shift = shift, Reason = asked.Reason, State = ReplacementState.Requested });
                return Results.Ok();
            }));

            api.MapPost("/replacement/{shopId:long}/{employeeId:long}/{year:int}/{week:int}/accept/{accept:bool}", (HttpRequest rq, long shopId, long employeeId, short year, short week, bool accept) => Call<EmployeeReplacementShiftDetail>(rq, store, employeeId, shopId, (e, answered) =>
            {
                var replacement = store.Replacements.SingleOrDefault(r => r.Id == answered.Id && r.State == ReplacementState.Requested && IsEligible(e, r));
                if (replacement == null)
                    return Message(400, "This shift is no longer open for replacement.");
                if (accept)
                {
                    replacement.State = ReplacementState.Pending;
                    replacement.AcceptedBy = e.Id;
                }
                else
                    replacement.RefusedBy.Add(e.Id);
                return ReplacementOf(store, e, year, week);
            }));

            #endregion

            #region Calendar

            api.MapGet("/calendar/activate/{employeeId:long}", (HttpRequest rq, long employeeId) => Call(rq, store, employeeId, null, e => (e.CalendarId = Guid.NewGuid()).Value));

            api.MapDelete("/calendar/revoke/{employeeId:long}", (HttpRequest rq, long employeeId) => Call(rq, store, employeeId, null, e =>
            {
                e.CalendarId = null;
                return Results.Ok();
            }));

            api.MapPost("/calendar/instructions/{employeeId:long}/send", (HttpRequest rq, long employeeId) => Call<string>(rq, store, employeeId, null, (e, language) =>
            {
                e.CalendarInstructions.Add(language);
                log.LogInformation("Calendar instructions ({Language}) mailed to employee {Id}", language, e.Id);
                return Results.Ok();
            }));

            #endregion

            #region Leave

            api.MapGet("/leaveBalanceIncludingDays/{shopId:long}/{employeeId:long}", (HttpRequest rq, long shopId, long employeeId) => Call(rq, store, employeeId, shopId, e =>
            {
                // The balance stands on Monday; leave asked or granted from then on and what builds up until the year's
                // end give the indicative balance (requested leave counts negative). No leave kept: no balance.
                if (e.LeaveTasks.Count == 0)
                    return Results.NoContent();
                var basedOn = Store.WeekStart;
                var tillDate = new DateTime(basedOn.Year, 12, 31);
                var requested = e.LeaveRequests.Where(r => r.State != RequestState.Disapproved && r.DateUntil >= basedOn).Aggregate(TimeSpan.Zero, (sum, r) => sum + LeaveDuration(r, e.LeaveInDays));
                var buildUp = e.LeaveBuildUpPerWeek * (tillDate - basedOn).Days / 7;
                return new EmployeeLeaveBalance
                {
                    BasedOn = basedOn,
                    CurrentLeaveBalanceTasks = e.LeaveTasks,
                    IndicativeLeaveBalance = new IndicativeLeaveBalance
                    {
                        IsDays = e.LeaveInDays,
                        Requested = -requested,
                        ToBuildUp = TimeSpan.FromMinutes(Math.Round((e.LeaveInDays ? TimeSpan.FromDays(buildUp) : TimeSpan.FromHours(buildUp)).TotalMinutes)),
                        TillDate = tillDate
                    }
                };
            }));

            api.MapGet("/leaveRequest/{shopId:long}/{employeeId:long}", (HttpRequest rq, long shopId, long employeeId) => Call(rq, store, employeeId, shopId, LeaveRequestsOf));

            api.MapPost("/leaveRequest/{shopId:long}/{employeeId:long}", (HttpRequest rq, long shopId, long employeeId) => Call<LeaveRequestRegistration>(rq, store, employeeId, shopId, (e, asked) =>
            {
                var allDay = asked.DurationType == DurationType.AllDay;
                var from = allDay ? asked.DateFrom.Date : asked.DateFrom;
                var until = allDay ? asked.DateUntil.Date : asked.DateUntil;
                if (allDay ? from > until : from >= until)
                    return Error(400, DateFromLaterThanDateUntil);
                if (from.Date < e.EarliestLeaveRequestDate)
                    return Message(400, string.Format(CultureInfo.InvariantCulture, "Leave can be asked for from {0:yyyy-MM-dd} on.", e.EarliestLeaveRequestDate));
                e.LeaveRequests.Add(new LeaveRequestDetail { MutationId = store.NextId(), DateFrom = from, DateUntil = until, DurationType = asked.DurationType, State = RequestState.Pending, EmployeeRemarks = asked.EmployeeRemarks });
                return LeaveRequestsOf(e);
            }));

            api.MapDelete("/leaveRequest/{shopId:long}/{employeeId:long}/{mutationId:long}", (HttpRequest rq, long shopId, long employeeId, long mutationId) => Call(rq, store, employeeId, shopId, e =>
            {
                var request = e.LeaveRequests.SingleOrDefault(r => r.MutationId == mutationId);
                if (request == null)
                    return Message(404, "This leave request does not exist.");
                if (!IsMutatable(request))
                    return Message(400, "This leave request can no longer be withdrawn.");
                e.LeaveRequests.Remove(request);
                return LeaveRequestsOf(e);
            }));

            #endregion

            #region School schedule

            api.MapGet("/schoolSchedule/{employeeId:long}", (HttpRequest rq, long employeeId) => Call(rq, store, employeeId, null, SchoolSchedulesOf));

            api.MapPost("/schoolSchedule/{employeeId:long}", (HttpRequest rq, long employeeId) => Call<EmployeeSchoolSchedule>(rq, store, employeeId, null, (e, schedule) =>
            {
                if (schedule.EndDate < schedule.StartDate || schedule.SchoolDays == null || schedule.SchoolDays.Any(d => d.Shifts == null))
                    return Results.BadRequest();
                var overlaps = schedule.SchoolDays.GroupBy(d => d.Day).Any(day => Overlap(day.SelectMany(d => d.Shifts).Select(s => (s.Start, s.End))));
                if (overlaps)
                    return Error(400, OverlappingSchoolShiftWithinDay);
                e.SchoolSchedules.Add(schedule);
                return SchoolSchedulesOf(e);
            }));

            #endregion

            #region Availability

            api.MapGet("/availability/{employeeId:long}", (HttpRequest rq, long employeeId) => Call(rq, store, employeeId, null, AvailabilityOf));

            api.MapPost("/availability/{employeeId:long}", (HttpRequest rq, long employeeId) => Call<EmployeeAvailability>(rq, store, employeeId, null, (e, added) =>
            {
                added.EmployeeAvailabilityId = store.NextId();
                return SaveAvailability(e, added, null);
            }));

            api.MapPut("/availability/{employeeId:long}", (HttpRequest rq, long employeeId) => Call<EmployeeAvailability>(rq, store, employeeId, null, (e, changed) =>
            {
                var existing = e.Availability.SingleOrDefault(a => a.EmployeeAvailabilityId == changed.EmployeeAvailabilityId);
                return existing == null ? Message(404, "This availability does not exist.") : SaveAvailability(e, changed, existing);
            }));

            api.MapDelete("/availability/{employeeId:long}/{availabilityId:long}", (HttpRequest rq, long employeeId, long availabilityId) => Call(rq, store, employeeId, null, e =>
                e.Availability.RemoveAll(a => a.EmployeeAvailabilityId == availabilityId) == 0 ? Message(404, "This availability does not exist.") : AvailabilityOf(e)));

            #endregion

            #region Freizeit

            api.MapGet("/freizeit/{employeeId:long}", (HttpRequest rq, long employeeId) => Call(rq, store, employeeId, null, FreizeitOf));

            api.MapGet("/freizeit/{employeeId:long}/firstmutationdate", (HttpRequest rq, long employeeId) => Call(rq, store, employeeId, null, e => e.FirstFreizeitMutationDate));

            api.MapPost("/freizeit/{employeeId:long}", (HttpRequest rq, long employeeId) => Call<EmployeeFreizeit>(rq, store, employeeId, null, (e, added) =>
            {
                if (added.Date.Date < e.FirstFreizeitMutationDate)
                    return FreizeitTooEarly(e);
                e.Freizeit.Add(new EmployeeFreizeit { Id = store.NextId(), Date = added.Date.Date, StartTime = added.StartTime, EndTime = added.EndTime });
                return FreizeitOf(e);
            }));

            api.MapPut("/freizeit/{employeeId:long}", (HttpRequest rq, long employeeId) => Call<EmployeeFreizeit>(rq, store, employeeId, null, (e, changed) =>
            {
                var existing = e.Freizeit.SingleOrDefault(f => f.Id == changed.Id);
                if (existing == null)
                    return Message(404, "This free time does not exist.");
                if (existing.Date < e.FirstFreizeitMutationDate || changed.Date.Date < e.FirstFreizeitMutationDate)
                    return FreizeitTooEarly(e);
                existing.Date = changed.Date.Date;
                existing.StartTime = changed.StartTime;
                existing.EndTime = changed.EndTime;
                return FreizeitOf(e);
            }));

            api.MapDelete("/freizeit/{employeeId:long}/{freizeitId:long}", (HttpRequest rq, long employeeId, long freizeitId) => Call(rq, store, employeeId, null, e =>
            {
                var existing = e.Freizeit.SingleOrDefault(f => f.Id == freizeitId);
                if (existing == null)
                    return Message(404, "This free time does not exist.");
                if (existing.Date < e.FirstFreizeitMutationDate)
                    return FreizeitTooEarly(e);
                e.Freizeit.Remove(existing);
                return FreizeitOf(e);
            }));

            #endregion

            #region Worked hours and time registration

            api.MapGet("/workedhours/shops/{shopId:long}/employees/{employeeId:long}", (HttpRequest rq, long shopId, long employeeId) => Call(rq, store, employeeId, shopId, e =>
                new AvailableWorkedHoursPeriods { Periods = WorkedShifts(e).Select(s => MondayOf(s.StartTime)).Distinct().OrderBy(w => w).Select(PeriodOf).ToList() }));

            api.MapGet("/workedhours/employees/{employeeId:long}/{year:int}/{week:int}", (HttpRequest rq, long employeeId, short year, short week) => Call(rq, store, employeeId, null, e =>
                new EmployeeWorkedHours
                {
                    // A day's worked hours are its finished shifts less the pauses within them.
                    WorkedHoursPerDay = WorkedShifts(e).Where(InWeek(year, week)).GroupBy(s => s.StartTime.Date).OrderBy(d => d.Key).Select(day => new EmployeeWorkedHoursOnDay
                    {
                        StartTime = day.Min(s => s.StartTime),
                        WorkedHours = day.Aggregate(TimeSpan.Zero, (sum, s) => sum + (s.EndTime - s.StartTime)
                            - e.Shifts.Where(p => p.IsPause && p.StartTime >= s.StartTime && p.EndTime <= s.EndTime).Aggregate(TimeSpan.Zero, (pauses, p) => pauses + (p.EndTime - p.StartTime)))
                    }).ToList()
                }));

            api.MapGet("/timeregistration/{employeeId:long}/status", (HttpRequest rq, long employeeId) => Call(rq, store, employeeId, null, e => e.Clock));

            api.MapPost("/timeregistration/{employeeId:long}/clockin", (HttpRequest rq, long employeeId) => Call(rq, store, employeeId, null, e =>
                e.Clock.Status == ClockStatus.ClockedIn ? Message(400, "You are clocked in already.") : Clock(e, ClockStatus.ClockedIn)));

            api.MapPost("/timeregistration/{employeeId:long}/pause", (HttpRequest rq, long employeeId) => Call(rq, store, employeeId, null, e =>
                e.Clock.Status != ClockStatus.ClockedIn ? Message(400, "Only a clocked in employee can pause.") : Clock(e, ClockStatus.OnBreak)));

            api.MapPost("/timeregistration/{employeeId:long}/clockout", (HttpRequest rq, long employeeId) => Call(rq, store, employeeId, null, e =>
                e.Clock.Status == ClockStatus.ClockedOut ? Message(400, "You are not clocked in.") : Clock(e, ClockStatus.ClockedOut)));

            #endregion
        }

        private static DateTime MondayOf(DateTime date) => date.Date.AddDays(-(((int)date.DayOfWeek + 6) % 7));

        private static Period PeriodOf(DateTime monday) => new Period
        {
            WeekNumber = (byte)ISOWeek.GetWeekOfYear(monday),
            Year = (short)ISOWeek.GetYear(monday),
            DateFrom = monday,
            DateUntil = monday.AddDays(6)
        };

        private static Func<Shift, bool> InWeek(short year, short week)
        {
            var monday = ISOWeek.ToDateTime(year, week, DayOfWeek.Monday);
            return s => s.StartTime >= monday && s.StartTime < monday.AddDays(7);
        }

        private static DateTime Now()
        {
            var now = DateTime.Now;
            return new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
        }

        /// <summary>Half-open intervals: one ending when the next starts does not overlap it.</summary>
        private static bool Overlap(IEnumerable<(TimeSpan Start, TimeSpan End)> periods)
        {
            var sorted = periods.OrderBy(p => p.Start).ToList();
            return sorted.Zip(sorted.Skip(1), (a, b) => b.Start < a.End).Any(o => o);
        }

        #region Replacement rules

        /// <summary>
        /// A colleague's open request is offered to employees of the same shop whose replacement task is the shift's,
        /// until the shift starts; one who accepted keeps seeing it, one who refused no longer does.
        /// </summary>
        private static bool IsEligible(Employee e, Store.Replacement r) =>
            r.Requester != e && r.Requester.ShopId == e.ShopId && r.Shift.TaskId == e.ReplacementTaskId && !r.RefusedBy.Contains(e.Id)
            && (r.State == ReplacementState.Requested && r.Shift.StartTime > DateTime.Now || r.AcceptedBy == e.Id);

        private static EmployeeReplacement ReplacementOf(Store store, Employee e, short year, short week)
        {
            var inWeek = InWeek(year, week);
            return new EmployeeReplacement
            {
                ReplacementTaskId = e.ReplacementTaskId,
                ReplacementRequestHours = e.ReplacementRequestHours,
                RequestedShifts = store.Replacements.Where(r => r.Requester == e && inWeek(r.Shift)).Select(r => new EmployeeRequestedReplacementShift
                {
                    Id = r.Id,
                    Date = r.Shift.StartTime.Date,
                    StartTime = r.Shift.StartTime.TimeOfDay,
                    EndTime = r.Shift.EndTime.TimeOfDay,
                    TaskId = r.Shift.TaskId,
                    DepartmentOrganizationLinkId = r.Shift.DepartmentOrganizationLinkIdWorkedFor,
                    Reason = r.Reason,
                    State = r.State,
                    RejectionReason = r.RejectionReason
                }).ToList(),
                EligibleShifts = store.Replacements.Where(r => inWeek(r.Shift) && IsEligible(e, r)).Select(r => new EmployeeReplacementShiftDetail
                {
                    Id = r.Id,
                    Year = year,
                    Week = week,
                    Date = r.Shift.StartTime.Date,
                    StartTime = r.Shift.StartTime.TimeOfDay,
                    EndTime = r.Shift.EndTime.TimeOfDay,
                    TaskId = r.Shift.TaskId,
                    TaskDescription = r.Shift.TaskDescription,
                    DepartmentOrganizationLinkId = r.Shift.DepartmentOrganizationLinkIdWorkedFor,
                    DepartmentName = r.Shift.Department,
                    ShopName = r.Shift.ShopDescriptionWorkedFor,
                    EmployeeName = r.Requester.Name,
                    Reason = r.Reason,
                    State = r.State,
                    ResponseState = r.AcceptedBy == e.Id ? ReplacementResponseState.Accepted : ReplacementResponseState.NotResponded
                }).ToList()
            };
        }

        #endregion

        #region Leave rules

        /// <summary>A pending request that has not begun may still be withdrawn.</summary>
        private static bool IsMutatable(LeaveRequestDetail r) => r.State == RequestState.Pending && r.DateFrom.Date >= DateTime.Today;

        /// <summary>A whole day counts the weekdays it spans; a timed request its hours.</summary>
        private static TimeSpan LeaveDuration(LeaveRequestDetail r, bool inDays)
        {
            var hours = r.DurationType == DurationType.AllDay
                ? HoursPerLeaveDay * Enumerable.Range(0, (r.DateUntil.Date - r.DateFrom.Date).Days + 1).Count(d => r.DateFrom.AddDays(d).DayOfWeek is not (DayOfWeek.Saturday or DayOfWeek.Sunday))
                : (r.DateUntil - r.DateFrom).TotalHours;
            return inDays ? TimeSpan.FromDays(hours / HoursPerLeaveDay) : TimeSpan.FromHours(hours);
        }

        private static EmployeeLeaveRequest LeaveRequestsOf(Employee e)
        {
            e.LeaveRequests.ForEach(r => r.IsMutatable = IsMutatable(r));
            return new EmployeeLeaveRequest { LeaveRequestDetails = e.LeaveRequests.OrderBy(r => r.DateFrom).ToList(), EarliestLeaveRequestDate = e.EarliestLeaveRequestDate };
        }

        #endregion

        #region Other answers

        private static EmployeeSchoolSchedules SchoolSchedulesOf(Employee e) => new EmployeeSchoolSchedules { SchoolSchedules = e.SchoolSchedules.OrderBy(s => s.StartDate).ToList() };

        private static List<EmployeeAvailability> AvailabilityOf(Employee e) =>
            e.Availability.OrderBy(a => ((int)a.Day + 6) % 7).ThenBy(a => a.StartTime).ToList();

        /// <summary>Availability may not overlap another entry of its day.</summary>
        private static object SaveAvailability(Employee e, EmployeeAvailability entry, EmployeeAvailability existing)
        {
            var day = e.Availability.Where(a => a != existing && a.Day == entry.Day).Select(a => (a.StartTime, a.EndTime)).Append((entry.StartTime, entry.EndTime));
            if (Overlap(day))
                return Error(400, OverlappingAvailabilitiesWithinDay);
            if (existing != null)
                e.Availability.Remove(existing);
            e.Availability.Add(entry);
            return AvailabilityOf(e);
        }

        private static List<EmployeeFreizeit> FreizeitOf(Employee e)
        {
            e.Freizeit.ForEach(f => f.CanBeMaintained = f.Date >= e.FirstFreizeitMutationDate);
            return e.Freizeit.OrderBy(f => f.Date).ThenBy(f => f.StartTime).ToList();
        }

        private static IResult FreizeitTooEarly(Employee e) =>
            Message(400, string.Format(CultureInfo.InvariantCulture, "Free time can be changed from {0:yyyy-MM-dd} on.", e.FirstFreizeitMutationDate));

        private static IEnumerable<Shift> WorkedShifts(Employee e) => e.Shifts.Where(s => !s.IsPause && s.EndTime <= DateTime.Now);

        private static EmployeeClockTimeStatus Clock(Employee e, ClockStatus status)
        {
            e.Clock.Status = status;
            e.Clock.StatusSince = status == ClockStatus.ClockedOut ? null : Now();
            return e.Clock;
        }

        #endregion
    }
}
