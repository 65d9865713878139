// Stand-in for SQL Server / SMO (not Microsoft's library), written for this project: SQL Server
// Agent jobs and schedules, kept in the server's state.xml. There is no Agent: a started job's
// steps are not run, the start is recorded and the job is Idle again at once; a schedule's next run
// is worked out from its frequency when msdb's sysjobschedules is read.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SqlServer.Management.Smo.Agent
{
    /// <summary>The Agent of a server.</summary>
    public class JobServer
    {
        private readonly Server _server;

        internal JobServer(Server server)
        {
            _server = server;
        }

        internal Server Server
        {
            get { return _server; }
        }

        /// <summary>The jobs of the server.</summary>
        public List<Job> Jobs
        {
            get
            {
                List<Job> jobs = new List<Job>();
                foreach (XElement job in Store.Load(_server.Name).Elements("job"))
                {
                    jobs.Add(new Job(this, job));
                }
                return jobs;
            }
        }
    }

    /// <summary>An Agent job.</summary>
    public class Job
    {
        private readonly JobServer _jobServer;
        private Guid _id;

        /// <summary>Binds a new job; Create() records it.</summary>
        public Job(JobServer jobServer, string name)
        {
            _jobServer = jobServer;
            Name = name;
        }

        internal Job(JobServer jobServer, XElement state)
        {
            _jobServer = jobServer;
            Name = (string)state.Attribute("name");
            _id = (Guid)state.Attribute("id");
            Category = (string)state.Attribute("category");
            OwnerLoginName = (string)state.Attribute("owner");
        }

        internal string ServerName
        {
            get { return _jobServer.Server.Name; }
        }

        /// <summary>The job name.</summary>
        public string Name { get; private set; }

        /// <summary>The job's category.</summary>
        public string Category { get; set; }

        /// <summary>The owning login.</summary>
        public string OwnerLoginName { get; set; }

        /// <summary>The job's id (set by Create()).</summary>
        public Guid JobID
        {
            get { return _id; }
        }

        /// <summary>Always Idle: jobs finish at once.</summary>
        public JobExecutionStatus CurrentRunStatus
        {
            get { return JobExecutionStatus.Idle; }
        }

        /// <summary>The job's schedules.</summary>
        public List<JobSchedule> JobSchedules
        {
            get
            {
                List<JobSchedule> schedules = new List<JobSchedule>();
                XElement job = State(Store.Load(ServerName));
                if (job != null)
                {
                    foreach (XElement schedule in job.Elements("schedule"))
                    {
                        schedules.Add(new JobSchedule(this, schedule));
                    }
                }
                return schedules;
            }
        }

        /// <summary>Records the job.</summary>
        public void Create()
        {
            Store.Update(ServerName, state =>
            {
                if (state.Elements("job").Any(j => (string)j.Attribute("name") == Name))
                {
                    throw new InvalidOperationException("The job '" + Name + "' already exists.");
                }
                _id = Guid.NewGuid();
                state.Add(new XElement("job", new XAttribute("id", _id), new XAttribute("name", Name)));
                Save(state);
            });
        }

        /// <summary>Records the server the job runs on.</summary>
        public void ApplyToTargetServer(string serverName)
        {
            Change(job => job.SetAttributeValue("targetServer", serverName));
        }

        /// <summary>Keeps the changed category and owner.</summary>
        public void Alter()
        {
            Change(job => Save(job.Parent));
        }

        /// <summary>Removes the job and its schedules.</summary>
        public void Drop()
        {
            Change(job => job.Remove());
        }

        /// <summary>Records a start at the given step; the steps are not run.</summary>
        public void Start(string jobStepName)
        {
            Change(job => job.Add(new XElement("run", new XAttribute("step", jobStepName ?? ""),
                new XAttribute("started", DateTime.Now.ToString("s", CultureInfo.InvariantCulture)))));
        }

        internal XElement State(XElement server)
        {
            return server.Elements("job").FirstOrDefault(j => (Guid)j.Attribute("id") == _id);
        }

        internal void Change(Action<XElement> change)
        {
            Store.Update(ServerName, state =>
            {
                XElement job = State(state);
                if (job == null)
                {
                    throw new InvalidOperationException("The job '" + Name + "' does not exist.");
                }
                change(job);
            });
        }

        private void Save(XElement server)
        {
            XElement job = State(server);
            job.SetAttributeValue("category", Category);
            job.SetAttributeValue("owner", OwnerLoginName);
        }
    }

    /// <summary>A schedule of a job.</summary>
    public class JobSchedule
    {
        private readonly Job _job;

        /// <summary>Binds a new schedule; Create() records it.</summary>
        public JobSchedule(Job job, string name)
        {
            _job = job;
            Name = name;
            IsEnabled = true;
            FrequencyTypes = FrequencyTypes.OneTime;
            FrequencySubDayTypes = FrequencySubDayTypes.Once;
            ActiveStartDate = DateTime.Today;
            ActiveEndDate = new DateTime(9999, 12, 31);
            ActiveEndTimeOfDay = new TimeSpan(23, 59, 59);
        }

        internal JobSchedule(Job job, XElement state)
        {
            _job = job;
            Name = (string)state.Attribute("name");
            IsEnabled = (bool)state.Attribute("enabled");
            FrequencyTypes = (FrequencyTypes)(int)state.Attribute("type");
            FrequencyInterval = (int)state.Attribute("interval");
            FrequencyRecurrenceFactor = (int)state.Attribute("recurrence");
            FrequencyRelativeIntervals = (FrequencyRelativeIntervals)(int)state.Attribute("relative");
            FrequencySubDayTypes = (FrequencySubDayTypes)(int)state.Attribute("subDayType");
            FrequencySubDayInterval = (int)state.Attribute("subDayInterval");
            ActiveStartDate = (DateTime)state.Attribute("startDate");
            ActiveEndDate = (DateTime)state.Attribute("endDate");
            ActiveStartTimeOfDay = (TimeSpan)state.Attribute("startTime");
            ActiveEndTimeOfDay = (TimeSpan)state.Attribute("endTime");
        }

        /// <summary>The schedule name.</summary>
        public string Name { get; private set; }

        /// <summary>True when the schedule is on (msdb sp_update_jobschedule @enabled also sets it).</summary>
        public bool IsEnabled { get; set; }

        /// <summary>How often it runs.</summary>
        public FrequencyTypes FrequencyTypes { get; set; }

        /// <summary>Days between runs, day of month or week-day flags, after FrequencyTypes.</summary>
        public int FrequencyInterval { get; set; }

        /// <summary>Weeks or months between runs.</summary>
        public int FrequencyRecurrenceFactor { get; set; }

        /// <summary>Week of the month of a relative monthly schedule.</summary>
        public FrequencyRelativeIntervals FrequencyRelativeIntervals { get; set; }

        /// <summary>Unit of the repeat inside a day.</summary>
        public FrequencySubDayTypes FrequencySubDayTypes { get; set; }

        /// <summary>Repeat inside a day, in FrequencySubDayTypes units.</summary>
        public int FrequencySubDayInterval { get; set; }

        /// <summary>First day.</summary>
        public DateTime ActiveStartDate { get; set; }

        /// <summary>Last day.</summary>
        public DateTime ActiveEndDate { get; set; }

        /// <summary>Start time of day.</summary>
        public TimeSpan ActiveStartTimeOfDay { get; set; }

        /// <summary>End time of day.</summary>
        public TimeSpan ActiveEndTimeOfDay { get; set; }

        /// <summary>Records the schedule on its job.</summary>
        public void Create()
        {
            _job.Change(job =>
            {
                if (Store.Named(job, "schedule", Name) != null)
                {
                    throw new InvalidOperationException("The schedule '" + Name + "' already exists.");
                }
                XElement schedule = new XElement("schedule", new XAttribute("name", Name));
                job.Add(schedule);
                Save(schedule);
            });
        }

        /// <summary>Keeps the changed properties.</summary>
        public void Alter()
        {
            _job.Change(job => Save(Existing(job)));
        }

        /// <summary>Removes the schedule.</summary>
        public void Drop()
        {
            _job.Change(job => Existing(job).Remove());
        }

        /// <summary>The first run after the given time (msdb's next_run_date / next_run_time), or null when none is left.</summary>
        internal DateTime? NextRun(DateTime after)
        {
            TimeSpan step = FrequencySubDayTypes == FrequencySubDayTypes.Hour ? TimeSpan.FromHours(Math.Max(1, FrequencySubDayInterval))
                : FrequencySubDayTypes == FrequencySubDayTypes.Minute ? TimeSpan.FromMinutes(Math.Max(1, FrequencySubDayInterval)) : TimeSpan.Zero;
            DateTime last = ActiveEndDate.Date < after.Date.AddYears(10) ? ActiveEndDate.Date : after.Date.AddYears(10);
            for (DateTime day = after.Date > ActiveStartDate.Date ? after.Date : ActiveStartDate.Date; day <= last; day = day.AddDays(1))
            {
                if (!RunsOn(day))
                {
                    continue;
                }
                for (TimeSpan time = ActiveStartTimeOfDay; time <= ActiveEndTimeOfDay && time.TotalDays < 1; time += step)
                {
                    if (day + time > after)
                    {
                        return day + time;
                    }
                    if (step == TimeSpan.Zero)
                    {
                        break;
                    }
                }
            }
            return null;
        }

        /// <summary>True when the schedule runs on the day (freq_type, freq_interval, freq_relative_interval, freq_recurrence_factor).</summary>
        private bool RunsOn(DateTime day)
        {
            DateTime start = ActiveStartDate.Date;
            int every = Math.Max(1, FrequencyRecurrenceFactor);
            int months = (day.Year - start.Year) * 12 + day.Month - start.Month;
            switch (FrequencyTypes)
            {
                case FrequencyTypes.OneTime:
                    return day == start;
                case FrequencyTypes.Daily:
                    return (day - start).Days % Math.Max(1, FrequencyInterval) == 0;
                case FrequencyTypes.Weekly:
                    return (FrequencyInterval & (1 << (int)day.DayOfWeek)) != 0
                        && ((day.AddDays(-(int)day.DayOfWeek) - start.AddDays(-(int)start.DayOfWeek)).Days / 7) % every == 0;
                case FrequencyTypes.Monthly:
                    return day.Day == FrequencyInterval && months % every == 0;
                case FrequencyTypes.MonthlyRelative:
                    // freq_interval 1-7: Sunday-Saturday, 8: day, 9: weekday, 10: weekend day; the first to fourth or last of them.
                    List<DateTime> days = Enumerable.Range(1, DateTime.DaysInMonth(day.Year, day.Month)).Select(d => new DateTime(day.Year, day.Month, d))
                        .Where(d => FrequencyInterval <= 7 ? (int)d.DayOfWeek == FrequencyInterval - 1 : FrequencyInterval == 8
                            || (FrequencyInterval == 9) == (d.DayOfWeek != DayOfWeek.Saturday && d.DayOfWeek != DayOfWeek.Sunday)).ToList();
                    int n = FrequencyRelativeIntervals == FrequencyRelativeIntervals.Last ? days.Count - 1 : (int)Math.Log((int)FrequencyRelativeIntervals, 2);
                    return months % every == 0 && FrequencyRelativeIntervals != FrequencyRelativeIntervals.Unused && n < days.Count && days[n] == day;
                default:
                    return false;
            }
        }

        private XElement Existing(XElement job)
        {
            XElement schedule = Store.Named(job, "schedule", Name);
            if (schedule == null)
            {
                throw new InvalidOperationException("The schedule '" + Name + "' does not exist.");
            }
            return schedule;
        }

        private void Save(XElement schedule)
        {
            schedule.SetAttributeValue("enabled", IsEnabled);
            schedule.SetAttributeValue("type", (int)FrequencyTypes);
            schedule.SetAttributeValue("interval", FrequencyInterval);
            schedule.SetAttributeValue("recurrence", FrequencyRecurrenceFactor);
            schedule.SetAttributeValue("relative", (int)FrequencyRelativeIntervals);
            schedule.SetAttributeValue("subDayType", (int)FrequencySubDayTypes);
            schedule.SetAttributeValue("subDayInterval", FrequencySubDayInterval);
            schedule.SetAttributeValue("startDate", ActiveStartDate);
            schedule.SetAttributeValue("endDate", ActiveEndDate);
            schedule.SetAttributeValue("startTime", ActiveStartTimeOfDay);
            schedule.SetAttributeValue("endTime", ActiveEndTimeOfDay);
        }
    }
}
