// Stand-in for the publication web API's storage: the employees and their data, held in memory, seeded
// from the JSON data file (days counted from Monday of the current ISO week) and changed by the app's calls.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;
using DalvoLio.WMS.Publication.WebApi.Contract.Availability;
using DalvoLio.WMS.Publication.WebApi.Contract.Freizeit;
using DalvoLio.WMS.Publication.WebApi.Contract.LeaveBalance;
using DalvoLio.WMS.Publication.WebApi.Contract.LeaveRequest;
using DalvoLio.WMS.Publication.WebApi.Contract.Replacement;
using DalvoLio.WMS.Publication.WebApi.Contract.SchoolSchedule;
using DalvoLio.WMS.Publication.WebApi.Contract.TimeRegistration;
using Shift = DalvoLio.WMS.Publication.WebApi.Contract.Schedule.Shift;

namespace PublicationServer
{
    /// <summary>
    /// Everything the server knows. Callers lock on the store around each request.
    /// The data file names shops, departments and tasks by id, and per employee: subscriptions, features, the
    /// replacement task and hours limit, lead days for leave and Freizeit, and lists whose "day" counts from Monday
    /// of the current ISO week (-7 is last Monday), times as "HH:mm" and periods as "HH:mm-HH:mm".
    /// </summary>
    public class Store
    {
        public string ClientCode { get; set; }
        public int TokenMinutes { get; set; } = 60;
        public Dictionary<long, string> Shops { get; set; } = new();
        public Dictionary<long, string> Departments { get; set; } = new();
        public Dictionary<long, string> Tasks { get; set; } = new();
        public List<Employee> Employees { get; set; } = new();
        [JsonIgnore] public List<Replacement> Replacements { get; } = new();
        private long _lastId;

        public long NextId() => ++_lastId;

        public Employee Find(long employeeId) => Employees.SingleOrDefault(e => e.Id == employeeId);

        /// <summary>Monday of the current ISO week: day 0 of the data file.</summary>
        public static DateTime WeekStart => ISOWeek.ToDateTime(ISOWeek.GetYear(Today), ISOWeek.GetWeekOfYear(Today), DayOfWeek.Monday);

        /// <summary>Today without a kind, as every date the server sends.</summary>
        public static DateTime Today => DateTime.SpecifyKind(DateTime.Today, DateTimeKind.Unspecified);

        public static Store Load(string path)
        {
            var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, Converters = { new JsonStringEnumConverter() } };
            var store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path), options);
            foreach (var employee in store.Employees)
                employee.Seed(store);
            return store;
        }

        private static TimeSpan Time(string hhmm) => TimeSpan.ParseExact(hhmm, @"hh\:mm", CultureInfo.InvariantCulture);

        public class SeedShift
        {
            public int Day { get; set; }
            public string Start { get; set; }
            public string End { get; set; }
            public long Task { get; set; }
            public long Department { get; set; }
            public long? Shop { get; set; }
            public string[] Pauses { get; set; } = Array.Empty<string>();
            public Replacement Replacement { get; set; }
        }

        public class SeedMutation
        {
            public LeaveBalanceMutationType Type { get; set; }
            public double Amount { get; set; }
        }

        public class SeedLeaveTask
        {
            public string Description { get; set; }
            public bool IsDays { get; set; }
            public double OldBalance { get; set; }
            public SeedMutation[] Mutations { get; set; } = Array.Empty<SeedMutation>();
        }

        public class SeedLeaveRequest
        {
            public int From { get; set; }
            public int Until { get; set; }
            public string Start { get; set; }
            public string End { get; set; }
            public RequestState State { get; set; }
            public string Remarks { get; set; }
            public string ManagerRemarks { get; set; }
        }

        public class SeedPeriod
        {
            public int Day { get; set; }
            public DayOfWeek Weekday { get; set; }
            public string Start { get; set; }
            public string End { get; set; }
        }

        public class SeedSchoolSchedule
        {
            public int FromWeek { get; set; }
            public int UntilWeek { get; set; }
            public Dictionary<DayOfWeek, string[]> Days { get; set; }
        }

        public class Employee
        {
            public long Id { get; set; }
            public string Name { get; set; }
            public long ShopId { get; set; }
            public List<string> Subscriptions { get; set; } = new();
            public List<string> Features { get; set; } = new();
            public bool RefuseRenewal { get; set; }
            public long ReplacementTaskId { get; set; }
            public int ReplacementRequestHours { get; set; } = 48;
            public int LeaveLeadDays { get; set; }
            public bool LeaveInDays { get; set; }
            public double LeaveBuildUpPerWeek { get; set; }
            public int FreizeitLeadDays { get; set; }

            [JsonPropertyName("shifts")] public List<SeedShift> SeedShifts { get; set; } = new();
            [JsonPropertyName("leaveTasks")] public List<SeedLeaveTask> SeedLeaveTasks { get; set; } = new();
            [JsonPropertyName("leaveRequests")] public List<SeedLeaveRequest> SeedLeaveRequests { get; set; } = new();
            [JsonPropertyName("availability")] public List<SeedPeriod> SeedAvailability { get; set; } = new();
            [JsonPropertyName("freizeit")] public List<SeedPeriod> SeedFreizeit { get; set; } = new();
            [JsonPropertyName("schoolSchedules")] public List<SeedSchoolSchedule> SeedSchoolSchedules { get; set; } = new();

            [JsonIgnore] public List<Shift> Shifts { get; } = new();
            [JsonIgnore] public List<LeaveBalanceTask> LeaveTasks { get; private set; }
            [JsonIgnore] public List<LeaveRequestDetail> LeaveRequests { get; } = new();
            [JsonIgnore] public List<EmployeeAvailability> Availability { get; private set; }
            [JsonIgnore] public List<EmployeeFreizeit> Freizeit { get; private set; }
            [JsonIgnore] public List<EmployeeSchoolSchedule> SchoolSchedules { get; private set; }
            [JsonIgnore] public EmployeeClockTimeStatus Clock { get; } = new EmployeeClockTimeStatus { Status = ClockStatus.ClockedOut };
            [JsonIgnore] public Guid? CalendarId { get; set; }
            [JsonIgnore] public List<string> CalendarInstructions { get; } = new();
            [JsonIgnore] public List<JsonElement> DeviceInfos { get; } = new();

            public bool HasFeature(string name) => Features.Contains(name, StringComparer.OrdinalIgnoreCase);

            /// <summary>The first day whose Freizeit may still be added, changed or removed.</summary>
            public DateTime FirstFreizeitMutationDate => Today.AddDays(FreizeitLeadDays);

            public DateTime EarliestLeaveRequestDate => Today.AddDays(LeaveLeadDays);

            internal void Seed(Store store)
            {
                var monday = WeekStart;
                foreach (var seed in SeedShifts)
                {
                    var date = monday.AddDays(seed.Day);
                    var shopId = seed.Shop ?? ShopId;
                    Shift Make(string start, string end, bool isPause) => new Shift
                    {
                        StartTime = date + Time(start),
                        EndTime = date + Time(end),
                        IsPause = isPause,
                        TaskId = seed.Task,
                        TaskDescription = store.Tasks.GetValueOrDefault(seed.Task),
                        DepartmentOrganizationLinkIdWorkedFor = seed.Department,
                        Department = store.Departments.GetValueOrDefault(seed.Department),
                        ShopOrganizationLinkIdWorkedFor = shopId,
                        ShopDescriptionWorkedFor = store.Shops.GetValueOrDefault(shopId)
                    };
                    var shift = Make(seed.Start, seed.End, false);
                    Shifts.Add(shift);
                    Shifts.AddRange(seed.Pauses.Select(p => p.Split('-')).Select(p => Make(p[0], p[1], true)));
                    if (seed.Replacement != null)
                    {
                        seed.Replacement.Id = store.NextId();
                        seed.Replacement.Requester = this;
                        seed.Replacement.Shift = shift;
                        store.Replacements.Add(seed.Replacement);
                    }
                }

                LeaveTasks = SeedLeaveTasks.Select(t =>
                {
                    TimeSpan Amount(double amount) => t.IsDays ? TimeSpan.FromDays(amount) : TimeSpan.FromHours(amount);
                    var mutations = t.Mutations.Select(m => new LeaveBalanceMutation { MutationType = m.Type, Mutation = Amount(m.Amount) }).ToList();
                    return new LeaveBalanceTask
                    {
                        Description = t.Description,
                        IsDays = t.IsDays,
                        OldBalance = Amount(t.OldBalance),
                        Mutations = mutations,
                        TotalDuration = mutations.Aggregate(Amount(t.OldBalance), (total, m) => total + m.Mutation)
                    };
                }).ToList();

                foreach (var r in SeedLeaveRequests)
                {
                    var allDay = r.Start == null;
                    LeaveRequests.Add(new LeaveRequestDetail
                    {
                        MutationId = store.NextId(),
                        DateFrom = monday.AddDays(r.From) + (allDay ? TimeSpan.Zero : Time(r.Start)),
                        DateUntil = monday.AddDays(r.Until) + (allDay ? TimeSpan.Zero : Time(r.End)),
                        DurationType = allDay ? DurationType.AllDay : DurationType.ActiveTime,
                        State = r.State,
                        EmployeeRemarks = r.Remarks,
                        ManagerRemarks = r.ManagerRemarks
                    });
                }

                Availability = SeedAvailability.Select(a => new EmployeeAvailability
                {
                    EmployeeAvailabilityId = store.NextId(),
                    Day = a.Weekday,
                    StartTime = Time(a.Start),
                    EndTime = Time(a.End)
                }).ToList();

                Freizeit = SeedFreizeit.Select(f => new EmployeeFreizeit
                {
                    Id = store.NextId(),
                    Date = monday.AddDays(f.Day),
                    StartTime = Time(f.Start),
                    EndTime = Time(f.End)
                }).ToList();

                SchoolSchedules = SeedSchoolSchedules.Select(s => new EmployeeSchoolSchedule
                {
                    StartDate = monday.AddDays(7 * s.FromWeek),
                    EndDate = monday.AddDays(7 * s.UntilWeek + 6),
                    StartWeek = (short)ISOWeek.GetWeekOfYear(monday.AddDays(7 * s.FromWeek)),
                    StartYear = (short)ISOWeek.GetYear(monday.AddDays(7 * s.FromWeek)),
                    EndWeek = (short)ISOWeek.GetWeekOfYear(monday.AddDays(7 * s.UntilWeek)),
                    EndYear = (short)ISOWeek.GetYear(monday.AddDays(7 * s.UntilWeek)),
                    SchoolDays = s.Days.Select(d => new SchoolScheduleDay
                    {
                        Day = d.Key,
                        Shifts = d.Value.Select(p => p.Split('-')).Select(p => new SchoolShift { Start = Time(p[0]), End = Time(p[1]) }).ToList()
                    }).ToList()
                }).ToList();
            }
        }

        /// <summary>
        /// A shift that its employee asked to hand off, and how colleagues answered.
        /// </summary>
        public class Replacement
        {
            [JsonIgnore] public long Id { get; set; }
            [JsonIgnore] public Employee Requester { get; set; }
            [JsonIgnore] public Shift Shift { get; set; }
            public string Reason { get; set; }
            public ReplacementState State { get; set; }
            public string RejectionReason { get; set; }
            [JsonIgnore] public long? AcceptedBy { get; set; }
            [JsonIgnore] public HashSet<long> RefusedBy { get; } = new();
        }
    }
}
