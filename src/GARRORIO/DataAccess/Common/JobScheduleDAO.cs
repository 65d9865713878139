/*
 * Reads and writes SQL Server Agent jobs and their one named schedule for two warehouse databases,
 * EDV and DM, through SMO. The EDV and DM entry points first query the matching database for the
 * agent job name, then look the job up by that name on the server's JobServer. Saving creates the
 * job and its category when absent, turns the IJobScheduleInfo into SMO schedule fields, commits
 * them with Alter and then runs a further SQL command. Loading reads those fields back into a new
 * JobScheduleInfo. The Save and Load helpers come in mirror pairs, so a value written one way must
 * be decoded the same way, for example the end-date sentinel. Save-side failures are wrapped in
 * FatalSystemException and load-side failures in SystemException.
 */
using GARRORIO.Common;
using GARRORIO.Common.Exceptions;
using GARRORIO.DataAccess.Common;
using GARRORIO.Domain.InfoClasses.JobSchedule;
using GARRORIO.Framework.Interface;
using GARRORIO.Interfaces.DataAccess;
using GARRORIO.Interfaces.Info.JobSchedule;
using System;
using System.Collections;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Smo.Agent;
using WeekDays = GARRORIO.Common.WeekDays;
using AgentWeekDays = Microsoft.SqlServer.Management.Smo.Agent.WeekDays;
using SystemException = GARRORIO.Common.Exceptions.SystemException;

namespace GARRORIO.DataAccess.Common
{
    /// <summary>
    /// Holds no fields, so one instance can serve any server; every call takes the ISQLServer and
    /// looks up the job name again.
    /// </summary>
    public class JobScheduleDAO : IJobScheduleDAO
    {
        #region Constructor

        public JobScheduleDAO()
        {
        }

        #endregion

        #region Properties

        #endregion

        #region Methods

        #region Public methods

        /// <summary>
        /// Resolves the EDV job name from the EDV database, then saves the schedule there.
        /// CreateNewEDV decides whether an existing job's schedule is rewritten; a job that does
        /// not exist yet always gets a schedule. Returns the agent job's GUID as a string.
        /// </summary>
        public string SaveEDVJobScheduleInfo(ISQLServer sqlServer, IJobScheduleInfo jobScheduleInfo, IDataWarehouseInfo dataWarehouseInfo)
        {
            string jobId = null;

            try
            {
                // The name lookup sits inside the try, so a failing query is also wrapped in the
                // EDV error below.
                string sqlAgentJobName = UpdateEDVJobName(sqlServer, dataWarehouseInfo);
                jobId = SaveJobScheduleInfo(sqlServer.DatabaseEDV, jobScheduleInfo, sqlAgentJobName, dataWarehouseInfo.CreateNewEDV);
            }
            catch (Exception ex)
            {
                throw new FatalSystemException("Kunne ikke lave datavarehusjobbet(EDV).", ex);
            }

            return jobId;
        }

        /// <summary>
        /// DM counterpart of SaveEDVJobScheduleInfo, using DatabaseDM and CreateNewDatamart.
        /// </summary>
        public string SaveDMJobScheduleInfo(ISQLServer sqlServer, IJobScheduleInfo jobScheduleInfo, IDataWarehouseInfo dataWarehouseInfo)
        {
            string jobId = null;

            try
            {
                string sqlAgentJobName = UpdateDMJobName(sqlServer, dataWarehouseInfo);
                jobId = SaveJobScheduleInfo(sqlServer.DatabaseDM, jobScheduleInfo, sqlAgentJobName, dataWarehouseInfo.CreateNewDatamart);
            }
            catch (Exception ex)
            {
                throw new FatalSystemException("Kunne ikke lave datavarehusjobbet(DM).", ex);
            }

            return jobId;
        }

        /// <summary>
        /// Substitutes a literal value for a placeholder token in a SQL text. Single quotes in the
        /// value are doubled first so it stays inside a quoted T-SQL string literal, e.g. ab'c
        /// becomes ab''c. Replace acts on every occurrence of the token, and a null value throws
        /// NullReferenceException.
        /// </summary>
        private string AddSQLParameter(string strSQL, string parameterName, string parameterValue)
        {

            parameterValue = parameterValue.Replace("'", "''");
            strSQL = strSQL.Replace(parameterName, parameterValue);

            return strSQL;
        }

        /// <summary>
        /// Core save path shared by EDV and DM. It finds the job by name, creates it when absent,
        /// optionally rewrites its schedule and commits with job.Alter(), then runs
        /// SQL_SYSTEM_DANSQLAGENTJOB with the job name filled in. Returns the job GUID as a string.
        /// </summary>
        private string SaveJobScheduleInfo(ISQLDatabase database, IJobScheduleInfo jobScheduleInfo, string jobName, bool DoCreateScheduling)
        {
            try
            {
                if (database != null)
                {
                    // create new SQL Agent job
                    Job job = GetJob(database, jobName);
                    // Captured before any creation, so the rollback below drops only a job this
                    // call made and never one that already existed.
                    bool isNewJob = (job == null);
                    if (job == null)
                    {
                        // A brand-new job has no schedule, so scheduling is forced no matter what
                        // the caller passed.
                        DoCreateScheduling = true;
                        // The new job gets the project category and is applied to the local
                        // server; see CreateNewJob.
                        job = CreateNewJob(database, jobName);
                    }

                    // create scheduing
                    try
                    {
                        if (DoCreateScheduling)
                        {
                            CreateScheduling(database, job, jobScheduleInfo);
                            // Commits the pending job changes to the server once the schedule is
                            // in place.
                            job.Alter();
                        }

                        // This command runs on every save, including when scheduling was skipped;
                        // its #JobNavn# placeholder is filled with quotes doubled.
                        string exec = Const.SQL_SYSTEM_DANSQLAGENTJOB;
                        exec = AddSQLParameter(exec, "#JobNavn#", jobName);
                        database.ExecuteImmediate(exec);

                        // JobID is a Guid, and its default ToString gives the hyphenated
                        // 36-character form.
                        return job.JobID.ToString();
                    }
                    catch (Exception ex)
                    {
                        // drop SQL Server job when it was created by this call
                        if (isNewJob)
                            job.Drop();
                        // The rethrown exception is caught by the outer handler and wrapped there.
                        throw ex;
                    }
                }
                else
                {
                    // A null database ends up here; the outer catch also catches this
                    // InvariantException and wraps it, so callers only see FatalSystemException.
                    throw new InvariantException("Der er ingen aktiv database");
                }
            }
            catch (Exception ex)
            {
                // SaveEDV and SaveDM wrap this once more, so the root error sits several
                // InnerException levels down.
                throw new FatalSystemException("Kunne ikke lave datavarehusjobbet.", ex);
            }
        }

        /// <summary>
        /// Resolves the EDV job name, then loads that job's schedule through the EDV database's
        /// server.
        /// </summary>
        public IJobScheduleInfo LoadEDVJobScheduleInfo(ISQLServer sqlServer, IDataWarehouseInfo dataWarehouseInfo)
        {
            string jobName = UpdateEDVJobName(sqlServer, dataWarehouseInfo);
            return LoadJobScheduleInfo(sqlServer.DatabaseEDV, jobName);
        }

        /// <summary>
        /// DM counterpart of LoadEDVJobScheduleInfo.
        /// </summary>
        public IJobScheduleInfo LoadDMJobScheduleInfo(ISQLServer sqlServer, IDataWarehouseInfo dataWarehouseInfo)
        {
            string jobName = UpdateDMJobName(sqlServer, dataWarehouseInfo);
            return LoadJobScheduleInfo(sqlServer.DatabaseDM, jobName);
        }

        /// <summary>
        /// Possible results: a null database returns a default JobScheduleInfo unchanged; a missing
        /// job gives Exists false; a job without the Datavarehus_schedulering schedule gives
        /// default values with JobId and Exists true; otherwise the decoded schedule with JobId and
        /// Exists true.
        /// </summary>
        private IJobScheduleInfo LoadJobScheduleInfo(ISQLDatabase database, string jobName)
        {
            IJobScheduleInfo jobScheduleInfo = new JobScheduleInfo();
            if (database != null)
            {
                Job job = GetJob(database, jobName);
                if (job != null)
                {
                    JobSchedule jobSchedule0 = GetJobSchedule(job);
                    if (jobSchedule0 != null)
                    {
                        jobScheduleInfo = LoadJobSchedule(jobSchedule0);
                    }
                    else
                    {
                        jobScheduleInfo = new JobScheduleInfo();
                    }
                    // Set after decoding because LoadJobSchedule builds and returns its own new
                    // info object.
                    jobScheduleInfo.JobId = job.JobID.ToString();
                    jobScheduleInfo.Exists = true;
                }
                else
                {
                    jobScheduleInfo = new JobScheduleInfo();
                    jobScheduleInfo.Exists = false;
                }
            }

            return jobScheduleInfo;
        }

        /// <summary>
        /// Returns the EDV job GUID as a string, or null when no job with the resolved name exists.
        /// A null DatabaseEDV throws instead of returning null.
        /// </summary>
        public string GetEDVJobId(ISQLServer sqlServer, IDataWarehouseInfo dataWarehouseInfo)
        {
            string sqlAgentJobName = UpdateEDVJobName(sqlServer, dataWarehouseInfo);

            if (sqlServer.DatabaseEDV != null)
            {
                Job job = GetJob(sqlServer.DatabaseEDV, sqlAgentJobName);
                if (job != null)
                {
                    return job.JobID.ToString();
                }
                return null;
            }
            else
            {
                throw new FatalSystemException("Der er ikke defineret et datavarehus at hente jobbet fra.");
            }
        }

        /// <summary>
        /// DM counterpart of GetEDVJobId.
        /// </summary>
        public string GetDMJobId(ISQLServer sqlServer, IDataWarehouseInfo dataWarehouseInfo)
        {
            string sqlAgentJobName = UpdateDMJobName(sqlServer, dataWarehouseInfo);

            if (sqlServer.DatabaseDM != null)
            {
                Job job = GetJob(sqlServer.DatabaseDM, sqlAgentJobName);
                if (job != null)
                {
                    return job.JobID.ToString();
                }

                return null;
            }
            else
            {
                throw new FatalSystemException("Der er ikke defineret et datavarehus at hente jobbet fra.");
            }
        }

        /// <summary>
        /// Starts the EDV job and then the DM job, each only when SMO reports it Idle; a job that
        /// is not idle is skipped without an error. The checks run in order, so when the DM job is
        /// missing the EDV job has already been started before the exception is thrown.
        /// </summary>
        public void RunJobNow(ISQLServer sqlServer, IDataWarehouseInfo dataWarehouseInfo)
        {
            string sqlAgentJobNameEDV = UpdateEDVJobName(sqlServer, dataWarehouseInfo);
            string sqlAgentJobNameDM = UpdateDMJobName(sqlServer, dataWarehouseInfo);

            if (sqlServer.DatabaseEDV != null && sqlServer.DatabaseDM != null)
            {
                Job job1 = GetJob(sqlServer.DatabaseEDV, sqlAgentJobNameEDV);
                Job job2 = GetJob(sqlServer.DatabaseDM, sqlAgentJobNameDM);

                if (job1 != null)
                {
                    // The Start argument names the job step to begin at, so the job must have a
                    // step with exactly that name.
                    if (job1.CurrentRunStatus == JobExecutionStatus.Idle)
                        job1.Start("Opdater datavarehus");
                }
                else
                {
                    throw new FatalSystemException("Der er ikke defineret et datavarehus-opdateringsjob.");
                }

                if (job2 != null)
                {
                    // Same rule for the DM job: the job must have a step with this exact name.
                    if (job2.CurrentRunStatus == JobExecutionStatus.Idle)
                        job2.Start("Vent på EDV");
                }
                else
                {
                    throw new FatalSystemException("Der er ikke defineret et datavarehus-opdateringsjob.");
                }
            }
            else
            {
                throw new FatalSystemException("Der er ikke defineret et datavarehus at hente jobbet fra.");
            }

        }

        public void ConfigJobServer(ISQLServer sqlServer)
        {
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Runs SQL_EDV_HENT_SQL_AGENT_JOB on the EDV database, casts the first element of the
        /// result to a Hashtable and reads its JobNavn entry as the agent job name.
        /// </summary>
        private string UpdateEDVJobName(ISQLServer sqlServer, IDataWarehouseInfo dataWarehouseInfo)
        {
            string select = Const.SQL_EDV_HENT_SQL_AGENT_JOB;

            Hashtable resultTable = (Hashtable)sqlServer.DatabaseEDV.ExecuteWithResults(select, 1)[0];
            string strResult = Functions.GetHashTableValueAsString(resultTable, "JobNavn");

            return strResult;
        }

        /// <summary>
        /// DM counterpart of UpdateEDVJobName, reading JobNavn from SQL_DM_HENT_SQL_AGENT_JOB.
        /// </summary>
        private string UpdateDMJobName(ISQLServer sqlServer, IDataWarehouseInfo dataWarehouseInfo)
        {
            string select = Const.SQL_DM_HENT_SQL_AGENT_JOB;

            Hashtable resultTable = (Hashtable)sqlServer.DatabaseDM.ExecuteWithResults(select, 1)[0];
            string strResult = Functions.GetHashTableValueAsString(resultTable, "JobNavn");
            return strResult;
        }

        /// <summary>
        /// Creates or updates the one schedule named Datavarehus_schedulering on the job. A new
        /// schedule is created first with default values and enabled through SQL if needed, then
        /// filled by SaveJobUpdateFrequency and committed with Alter.
        /// </summary>
        private void CreateScheduling(ISQLDatabase database, Job job, IJobScheduleInfo jobScheduleInfo)
        {
            try
            {
                // find the right job to schedule
                JobSchedule jobSchedule = this.GetJobSchedule(job);
                // Rollback flag: only a schedule made by this call is dropped on failure.
                bool isNewSchedule = (jobSchedule == null);

                // create new scheduling
                if (jobSchedule == null)
                {
                    jobSchedule = new JobSchedule(job, "Datavarehus_schedulering");
                    jobSchedule.Create();

                    // Enabling goes through SQL_ENABLE_JOBSCHEDULE with the job and schedule names
                    // filled in through AddSQLParameter, not through an SMO property.
                    if (!jobSchedule.IsEnabled)
                    {
                        // execute SQL to enable job scheduling
                        string exec = Const.SQL_ENABLE_JOBSCHEDULE;
                        exec = AddSQLParameter(exec, "#JobName#", job.Name);
                        exec = AddSQLParameter(exec, "#ScheduleName#", "Datavarehus_schedulering");
                        database.ExecuteImmediate(exec);
                    }
                }

                // set properties
                try
                {
                    this.SaveJobUpdateFrequency(jobScheduleInfo, jobSchedule);
                    jobSchedule.Alter();

                    // Checked again after Alter, so an existing schedule that was disabled is
                    // enabled on every save that reaches this point.
                    if (!jobSchedule.IsEnabled)
                    {
                        // execute SQL to enable job scheduling
                        string exec = Const.SQL_ENABLE_JOBSCHEDULE;
                        exec = AddSQLParameter(exec, "#JobName#", job.Name);
                        exec = AddSQLParameter(exec, "#ScheduleName#", "Datavarehus_schedulering");
                        database.ExecuteImmediate(exec);
                    }
                }
                catch (Exception ex)
                {
                    // drop scheduling when it was created by this call
                    if (isNewSchedule)
                        jobSchedule.Drop();
                    // A bare throw keeps the original stack; the outer catch then wraps the
                    // exception.
                    throw;
                }
            }
            catch (Exception ex)
            {
                throw new FatalSystemException("Kunne ikke oprette/opdatere jobschedulering.", ex);
            }
        }

        /// <summary>
        /// Dispatches on the chosen frequency. Daily, Monthly and Weekly set their own frequency
        /// fields and then the shared start and end values. Once sets OneTime and only its own date
        /// and time, skipping SaveCommonProperties. Any other value marks the type Unknown and
        /// leaves the rest of the schedule as it was.
        /// </summary>
        private void SaveJobUpdateFrequency(IJobScheduleInfo jobScheduleInfo, JobSchedule jobSchedule)
        {
            switch (jobScheduleInfo.UpdateFrequency.UpdateFrequency)
            {
                case JobScheduleUpdateFrequency.Daily:
                    SaveDailyFrequency(jobSchedule, jobScheduleInfo);
                    SaveCommonProperties(jobSchedule, jobScheduleInfo);
                    break;
                case JobScheduleUpdateFrequency.Monthly:
                    SaveMonthlyFrequency(jobSchedule, jobScheduleInfo);
                    SaveCommonProperties(jobSchedule, jobScheduleInfo);
                    break;
                case JobScheduleUpdateFrequency.Once:
                    // The frequency type is set here because SaveOnceProperties sets only dates
                    // and times.
                    jobSchedule.FrequencyTypes = FrequencyTypes.OneTime;
                    SaveOnceProperties(jobSchedule, jobScheduleInfo);
                    break;
                case JobScheduleUpdateFrequency.Weekly:
                    SaveWeeklyFrequency(jobSchedule, jobScheduleInfo);
                    SaveCommonProperties(jobSchedule, jobScheduleInfo);
                    break;
                default:
                    jobSchedule.FrequencyTypes = FrequencyTypes.Unknown;
                    break;
            }
        }

        /// <summary>
        /// For a daily SQL Agent schedule, FrequencyInterval is the day step, so
        /// UpdateFrequencyDays 3 means every third day.
        /// </summary>
        private void SaveDailyFrequency(JobSchedule jobSchedule, IJobScheduleInfo jobScheduleInfo)
        {
            try
            {
                jobSchedule.FrequencyTypes = FrequencyTypes.Daily;
                jobSchedule.FrequencyInterval = jobScheduleInfo.UpdateFrequency.ScheduleUccursDailyInfo.UpdateFrequencyDays;
            }
            catch (Exception ex)
            {
                throw new FatalSystemException("Kunne ikke sette daglig opdateringsfrekvens.", ex);
            }
        }

        /// <summary>
        /// Start date and start time both come from the single UpdateDateTime, e.g. a value at
        /// 14:30:15.500 gives midnight of that day and a time of day of 14:30:15. The end date is
        /// pushed to the DateTime.MaxValue day, so LoadCommonProperties reads it back as no end
        /// date.
        /// </summary>
        private void SaveOnceProperties(JobSchedule jobSchedule, IJobScheduleInfo jobScheduleInfo)
        {
            try
            {
                jobSchedule.FrequencySubDayTypes = FrequencySubDayTypes.Once;
                jobSchedule.ActiveStartDate = FormatDateToSchedule(jobScheduleInfo.UpdateFrequency.ScheduleUccursOnceInfo.UpdateDateTime);
                jobSchedule.ActiveStartTimeOfDay = FormatTimeToSchedule(jobScheduleInfo.UpdateFrequency.ScheduleUccursOnceInfo.UpdateDateTime);
                jobSchedule.ActiveEndDate = FormatDateToSchedule(DateTime.MaxValue);

            }
            catch (Exception ex)
            {
                throw new FatalSystemException("Kunne ikke saette Once dato/tidspunkt for jobopdateringen.", ex);
            }
        }

        /// <summary>
        /// Fills the start date, the daily time window and the end date for recurring schedules.
        /// </summary>
        private void SaveCommonProperties(JobSchedule jobSchedule, IJobScheduleInfo jobScheduleInfo)
        {
            try
            {

                jobSchedule.ActiveStartDate = FormatDateToSchedule(jobScheduleInfo.Duration.StartDate);

                // Occurs-each runs every N hours or minutes between a start and an end time of
                // day; e.g. StartEachFrequency 30 with Minute from 08:00 to 17:00 repeats every
                // half hour in that window. Otherwise the job runs once a day at StartTime.
                if (jobScheduleInfo.DailyFrequency.UseOccursEach)
                {
                    jobSchedule.FrequencySubDayInterval = jobScheduleInfo.DailyFrequency.StartEachFrequency;
                    switch (jobScheduleInfo.DailyFrequency.StartEachFrequencyType)
                    {
                        case JobScheduleDailyUpdateFrequency.Hour:
                            jobSchedule.FrequencySubDayTypes = FrequencySubDayTypes.Hour;
                            break;
                        case JobScheduleDailyUpdateFrequency.Minute:
                            jobSchedule.FrequencySubDayTypes = FrequencySubDayTypes.Minute;
                            break;
                        // Any other unit leaves the interval set and marks the sub-day type
                        // Unknown.
                        default:
                            jobSchedule.FrequencySubDayTypes = FrequencySubDayTypes.Unknown;
                            break;
                    }

                    jobSchedule.ActiveStartTimeOfDay = FormatTimeToSchedule(jobScheduleInfo.DailyFrequency.StartEachStartTime);
                    jobSchedule.ActiveEndTimeOfDay = FormatTimeToSchedule(jobScheduleInfo.DailyFrequency.StartEachEndTime);
                }
                else
                {
                    jobSchedule.ActiveStartTimeOfDay = FormatTimeToSchedule(jobScheduleInfo.DailyFrequency.StartTime);
                    jobSchedule.FrequencySubDayTypes = FrequencySubDayTypes.Once;
                }

                // Without an end date, the sentinel is midnight of the last representable day. The
                // load side compares against this exact value, so both sides must build it the
                // same way.
                if (jobScheduleInfo.Duration.UseEndDate)
                {
                    jobSchedule.ActiveEndDate = FormatDateToSchedule(jobScheduleInfo.Duration.EndDate);
                }
                else
                {
                    jobSchedule.ActiveEndDate = FormatDateToSchedule(DateTime.MaxValue);
                }

            }
            catch (Exception ex)
            {
                throw new FatalSystemException("Kunne ikke sette fællesdato/tidspunkt for jobopdateringen.", ex);
            }
        }

        /// <summary>
        /// Sets sub-day, start and end values in one pass and branches on Once itself, instead of
        /// relying on SaveJobUpdateFrequency to choose a separate path.
        /// </summary>
        private void SaveCommonPropertiesOLD(JobSchedule jobSchedule, IJobScheduleInfo jobScheduleInfo)
        {
            try
            {
                //if selceted "occurs each"
                if (jobScheduleInfo.DailyFrequency.UseOccursEach)
                {
                    SaveDailyFrequencyEach(jobSchedule, jobScheduleInfo);
                }
                else if (jobScheduleInfo.UpdateFrequency.UpdateFrequency == JobScheduleUpdateFrequency.Once)
                {
                    jobSchedule.FrequencySubDayTypes = FrequencySubDayTypes.Once;
                    jobSchedule.ActiveStartTimeOfDay = FormatTimeToSchedule(jobScheduleInfo.DailyFrequency.StartTime);
                }
                else
                {
                    jobSchedule.FrequencySubDayTypes = FrequencySubDayTypes.Once;
                }

                if (jobScheduleInfo.UpdateFrequency.UpdateFrequency == JobScheduleUpdateFrequency.Once)
                {
                    jobSchedule.ActiveStartDate = FormatDateToSchedule(jobScheduleInfo.UpdateFrequency.ScheduleUccursOnceInfo.UpdateDateTime);
                    jobSchedule.ActiveStartTimeOfDay = FormatTimeToSchedule(jobScheduleInfo.UpdateFrequency.ScheduleUccursOnceInfo.UpdateDateTime);
                }
                else
                {
                    jobSchedule.ActiveStartDate = FormatDateToSchedule(jobScheduleInfo.Duration.StartDate);
                    jobSchedule.ActiveStartTimeOfDay = FormatTimeToSchedule(jobScheduleInfo.DailyFrequency.StartTime);
                }

                if (jobScheduleInfo.Duration.UseEndDate)
                {
                    jobSchedule.ActiveEndDate = FormatDateToSchedule(jobScheduleInfo.Duration.EndDate);
                }
                else
                {
                    jobSchedule.ActiveEndDate = FormatDateToSchedule(DateTime.MaxValue);
                }
            }
            catch (Exception ex)
            {
                throw new FatalSystemException("Kunne ikke sette fællesdato/tidspunkt for jobopdateringen.", ex);
            }
        }

        /// <summary>
        /// Drops the time part, so any time on a day maps to that day's midnight. The result's Kind
        /// is Unspecified whatever the input's Kind.
        /// </summary>
        private DateTime FormatDateToSchedule(DateTime date)
        {
            return new DateTime(date.Year, date.Month, date.Day, 0, 0, 0);
        }

        /// <summary>
        /// Keeps only hours, minutes and seconds and cuts milliseconds, so 08:05:30.750 becomes
        /// 08:05:30.
        /// </summary>
        private TimeSpan FormatTimeToSchedule(DateTime time)
        {
            return new TimeSpan(time.Hour, time.Minute, time.Second);
        }

        /// <summary>
        /// Sets the repeating sub-day unit, interval and time window; within this class only
        /// SaveCommonPropertiesOLD calls it.
        /// </summary>
        private void SaveDailyFrequencyEach(JobSchedule jobSchedule, IJobScheduleInfo jobScheduleInfo)
        {
            try
            {
                switch (jobScheduleInfo.DailyFrequency.StartEachFrequencyType)
                {
                    case JobScheduleDailyUpdateFrequency.Hour:
                        jobSchedule.FrequencySubDayTypes = FrequencySubDayTypes.Hour;
                        break;
                    case JobScheduleDailyUpdateFrequency.Minute:
                        jobSchedule.FrequencySubDayTypes = FrequencySubDayTypes.Minute;
                        break;
                    default:
                        jobSchedule.FrequencySubDayTypes = FrequencySubDayTypes.Unknown;
                        break;
                }

                jobSchedule.FrequencySubDayInterval = jobScheduleInfo.DailyFrequency.StartEachFrequency;
                jobSchedule.ActiveStartTimeOfDay = FormatTimeToSchedule(jobScheduleInfo.DailyFrequency.StartEachStartTime);
                jobSchedule.ActiveEndTimeOfDay = FormatTimeToSchedule(jobScheduleInfo.DailyFrequency.StartEachEndTime);
            }
            catch (Exception ex)
            {
                throw new FatalSystemException("Kunne ikke sette den gentagne daglig frekvens.", ex);
            }
        }

        /// <summary>
        /// Supports two monthly forms. UseDay gives a fixed day number every N months, e.g.
        /// DayDayNumber 15 with DayMonthNumber 2 means the 15th of every second month. Otherwise
        /// the schedule is MonthlyRelative, such as a numbered weekday, and
        /// SaveMonthlyEveryFrequency fills it.
        /// </summary>
        private void SaveMonthlyFrequency(JobSchedule jobSchedule, IJobScheduleInfo jobScheduleInfo)
        {
            try
            {
                //if selceted "occurs day"
                if (jobScheduleInfo.UpdateFrequency.ScheduleUccursMonthlyInfo.UseDay)
                {
                    jobSchedule.FrequencyTypes = FrequencyTypes.Monthly;
                    jobSchedule.FrequencyInterval = jobScheduleInfo.UpdateFrequency.ScheduleUccursMonthlyInfo.DayDayNumber;
                    jobSchedule.FrequencyRecurrenceFactor = jobScheduleInfo.UpdateFrequency.ScheduleUccursMonthlyInfo.DayMonthNumber;
                }
                else
                {
                    jobSchedule.FrequencyTypes = FrequencyTypes.MonthlyRelative;
                    SaveMonthlyEveryFrequency(jobSchedule, jobScheduleInfo);
                }
            }
            catch (Exception ex)
            {
                throw new FatalSystemException("Kunne ikke sette månedlig opdateringsfrekvens.", ex);
            }
        }

        /// <summary>
        /// For MonthlyRelative, FrequencyRelativeIntervals picks which occurrence,
        /// FrequencyInterval picks the kind of day and FrequencyRecurrenceFactor is the month step.
        /// </summary>
        private static void SaveMonthlyEveryFrequency(JobSchedule jobSchedule, IJobScheduleInfo jobScheduleInfo)
        {
            try
            {
                jobSchedule.FrequencyRecurrenceFactor = jobScheduleInfo.UpdateFrequency.ScheduleUccursMonthlyInfo.EveryMonthNumber;

                switch (jobScheduleInfo.UpdateFrequency.ScheduleUccursMonthlyInfo.EveryDayInMonthIndex)
                {
                    case DayInMonthIndex.First:
                        jobSchedule.FrequencyRelativeIntervals = FrequencyRelativeIntervals.First;
                        break;
                    case DayInMonthIndex.Second:
                        jobSchedule.FrequencyRelativeIntervals = FrequencyRelativeIntervals.Second;
                        break;
                    case DayInMonthIndex.Third:
                        jobSchedule.FrequencyRelativeIntervals = FrequencyRelativeIntervals.Third;
                        break;
                    case DayInMonthIndex.Fourth:
                        jobSchedule.FrequencyRelativeIntervals = FrequencyRelativeIntervals.Fourth;
                        break;
                    case DayInMonthIndex.Last:
                        jobSchedule.FrequencyRelativeIntervals = FrequencyRelativeIntervals.Last;
                        break;
                    // An index that no case maps is stored as Unused.
                    default:
                        jobSchedule.FrequencyRelativeIntervals = FrequencyRelativeIntervals.Unused;
                        break;
                }


                // The day is stored as the integer of the project's JobScheduleFrequency member.
                // LoadMonthlyEveryFrequency decodes it with the same enum, so the two switches
                // must stay in step.
                switch (jobScheduleInfo.UpdateFrequency.ScheduleUccursMonthlyInfo.EveryWeekDay)
                {
                    case DayInMonth.Monday:
                        jobSchedule.FrequencyInterval = (int)JobScheduleFrequency.Monday;
                        break;
                    case DayInMonth.Tuesday:
                        jobSchedule.FrequencyInterval = (int)JobScheduleFrequency.Tuesday;
                        break;
                    case DayInMonth.Wednesday:
                        jobSchedule.FrequencyInterval = (int)JobScheduleFrequency.Wednesday;
                        break;
                    case DayInMonth.Thursday:
                        jobSchedule.FrequencyInterval = (int)JobScheduleFrequency.Thursday;
                        break;
                    case DayInMonth.Friday:
                        jobSchedule.FrequencyInterval = (int)JobScheduleFrequency.Friday;
                        break;
                    case DayInMonth.Saturday:
                        jobSchedule.FrequencyInterval = (int)JobScheduleFrequency.Saturday;
                        break;
                    case DayInMonth.Sunday:
                        jobSchedule.FrequencyInterval = (int)JobScheduleFrequency.Sunday;
                        break;
                    case DayInMonth.Day:
                        jobSchedule.FrequencyInterval = (int)JobScheduleFrequency.Day;
                        break;
                    case DayInMonth.Weekday:
                        jobSchedule.FrequencyInterval = (int)JobScheduleFrequency.Weekday;
                        break;
                    case DayInMonth.WeekendDay:
                        jobSchedule.FrequencyInterval = (int)JobScheduleFrequency.WeekendDay;
                        break;
                    default:
                        // should be unused anyway
                        jobSchedule.FrequencyInterval = 0;
                        break;
                }
            }
            catch (Exception ex)
            {
                throw new FatalSystemException("Kunne ikke sette den gentagne månedlig opdateringsfrekvens.", ex);
            }
        }

        /// <summary>
        /// Weekly schedules store the week step in FrequencyRecurrenceFactor and the days in
        /// FrequencyInterval, as a bit mask of SMO Agent WeekDays values combined with OR.
        /// </summary>
        private static void SaveWeeklyFrequency(JobSchedule jobSchedule, IJobScheduleInfo jobScheduleInfo)
        {
            try
            {
                jobSchedule.FrequencyTypes = FrequencyTypes.Weekly;
                jobSchedule.FrequencyRecurrenceFactor = jobScheduleInfo.UpdateFrequency.ScheduleUccursWeeklyInfo.WeeklyInterval;

                int jobFrequencyInterval;

                if (jobScheduleInfo.UpdateFrequency.ScheduleUccursWeeklyInfo.WeekDays.Count > 0)
                {
                    // Reset before the loop so bits from a previously saved schedule do not
                    // survive. Monday and Wednesday give 2 | 8 = 10, and a day listed twice sets
                    // the same bit again without changing the result.
                    jobSchedule.FrequencyInterval = 0;
                    // Only the entry values are read, cast to the project's WeekDays; the keys are
                    // ignored, and a value that matches no case adds no bit.
                    foreach (DictionaryEntry haDayEntry in jobScheduleInfo.UpdateFrequency.ScheduleUccursWeeklyInfo.WeekDays)
                    {
                        switch ((WeekDays)haDayEntry.Value)
                        {
                            case WeekDays.Tuesday:
                                jobFrequencyInterval = (int)AgentWeekDays.Tuesday;
                                jobSchedule.FrequencyInterval = jobSchedule.FrequencyInterval | jobFrequencyInterval;
                                break;
                            case WeekDays.Wednesday:
                                jobFrequencyInterval = (int)AgentWeekDays.Wednesday;
                                jobSchedule.FrequencyInterval = jobSchedule.FrequencyInterval | jobFrequencyInterval;
                                break;
                            case WeekDays.Thursday:
                                jobFrequencyInterval = (int)AgentWeekDays.Thursday;
                                jobSchedule.FrequencyInterval = jobSchedule.FrequencyInterval | jobFrequencyInterval;
                                break;
                            case WeekDays.Friday:
                                jobFrequencyInterval = (int)AgentWeekDays.Friday;
                                jobSchedule.FrequencyInterval = jobSchedule.FrequencyInterval | jobFrequencyInterval;
                                break;
                            case WeekDays.Saturday:
                                jobFrequencyInterval = (int)AgentWeekDays.Saturday;
                                jobSchedule.FrequencyInterval = jobSchedule.FrequencyInterval | jobFrequencyInterval;
                                break;
                            case WeekDays.Sunday:
                                jobFrequencyInterval = (int)AgentWeekDays.Sunday;
                                jobSchedule.FrequencyInterval = jobSchedule.FrequencyInterval | jobFrequencyInterval;
                                break;
                            case WeekDays.Monday:
                                jobFrequencyInterval = (int)AgentWeekDays.Monday;
                                jobSchedule.FrequencyInterval = jobSchedule.FrequencyInterval | jobFrequencyInterval;
                                break;
                        }
                    }
                }
                else
                {
                    // With no days chosen, the mask is 0.
                    jobSchedule.FrequencyInterval = 0;
                }
            }
            catch (Exception ex)
            {
                throw new FatalSystemException("Kunne ikke sette ugentlig opdateringsfrekvens.", ex);
            }
        }

        /// <summary>
        /// The category is added before the job is created, because DoCreateNewJob gives the job
        /// the category name "GARRORIO jobs" and that category has to exist on the server.
        /// </summary>
        private Job CreateNewJob(ISQLDatabase database, string jobName)
        {
            Job newJob = null;
            
            try
            {
                // create new category
                CreateCategory(database, "GARRORIO jobs");
                // create new job
                newJob = DoCreateNewJob(jobName, database);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return newJob;
        }

        /// <summary>
        /// Finds the schedule by its fixed name with an exact, case-sensitive match and ignores any
        /// other schedules on the job; null means none has that name.
        /// </summary>
        private JobSchedule GetJobSchedule(Job job)
        {
            foreach (JobSchedule js in job.JobSchedules)
            {
                if (js.Name == "Datavarehus_schedulering")
                    return js;
            }
            return null;
        }

        /// <summary>
        /// Builds the SMO Job on the JobServer of the server behind the database. The as cast
        /// yields null for any other object type; the failure that follows is wrapped with the job
        /// name.
        /// </summary>
        private Job DoCreateNewJob(string jobName, ISQLDatabase database)
        {
            try
            {
                // create sql-agent job
                Job newJob = new Job((database.Server.NativeSQLServerObject as Microsoft.SqlServer.Management.Smo.Server).JobServer, jobName);

                // Must match the category name CreateNewJob passes to CreateCategory.
                newJob.Category = "GARRORIO jobs";
                newJob.OwnerLoginName = "sa";
                
                // Create sends the job to the server, and ApplyToTargetServer then attaches it to
                // the local server so that server's agent runs it.
                newJob.Create();
                newJob.ApplyToTargetServer("(local)");

                return newJob;
            }
            catch (Exception ex)
            {
                throw new FatalSystemException("Kunne ikke lave et job med navn '" + jobName + "'.", ex);
            }
        }

        /// <summary>
        /// Runs SQL_EXEC_SP_ADD_CATEGORY with #categoryName# filled in by a plain string Replace;
        /// any failure is wrapped in FatalSystemException.
        /// </summary>
        private void CreateCategory(ISQLDatabase database, string categoryName)
        {
            try
            {
                // execute SQL to add the job category
                string exec = Const.SQL_EXEC_SP_ADD_CATEGORY.Replace("#categoryName#", categoryName);
                database.ExecuteImmediate(exec);
            }
            catch (Exception ex)
            {
                throw new FatalSystemException("Kunne ikke lave kategori.", ex);
            }
        }

        /// <summary>
        /// Scans every job on the server's agent in a linear search, matching the name exactly and
        /// case-sensitively; the first match wins, and null means no such job. Jobs belong to the
        /// server, so the database only serves as the route to it.
        /// </summary>
        private Job GetJob(ISQLDatabase database, string jobName)
        {
            foreach (Job j in (database.Server.NativeSQLServerObject as Microsoft.SqlServer.Management.Smo.Server).JobServer.Jobs)
            {
                if (j.Name == jobName)
                    return j;
            }
            return null;
        }

        /// <summary>
        /// Decodes an SMO schedule into a new JobScheduleInfo. The switch fills the frequency part
        /// and Level, then LoadCommonProperties adds the start, sub-day and end values for every
        /// type.
        /// </summary>
        private IJobScheduleInfo LoadJobSchedule(JobSchedule jobSchedule)
        {
            IJobScheduleInfo jobScheduleInfo = new JobScheduleInfo();

            switch (jobSchedule.FrequencyTypes)
            {
                case FrequencyTypes.Daily:
                    jobScheduleInfo = LoadDailyFrequency(jobSchedule, jobScheduleInfo);
                    jobScheduleInfo.Level = JobScheduleLevel.Week;
                    if (jobScheduleInfo.DailyFrequency.UseOccursEach)
                    {
                        jobScheduleInfo.Level = JobScheduleLevel.DayEvery;
                        if (jobScheduleInfo.DailyFrequency.StartEachFrequencyType == JobScheduleDailyUpdateFrequency.Minute)
                        {
                            jobScheduleInfo.Level = JobScheduleLevel.DayEveryHour;
                        }
                    }
                    break;
                // Both monthly forms share one loader, which tells them apart again by
                // FrequencyTypes.
                case FrequencyTypes.MonthlyRelative:
                case FrequencyTypes.Monthly:
                    jobScheduleInfo = LoadMonthlyFrequency(jobSchedule, jobScheduleInfo);
                    jobScheduleInfo.Level = JobScheduleLevel.Montly;
                    break;
                // OneTime has no extra fields here; LoadCommonProperties reads its date and time.
                case FrequencyTypes.OneTime:
                    jobScheduleInfo.UpdateFrequency.UpdateFrequency = JobScheduleUpdateFrequency.Once;
                    jobScheduleInfo.Level = JobScheduleLevel.Once;
                    break;
                case FrequencyTypes.Weekly:
                    jobScheduleInfo = LoadWeeklyFrequency(jobSchedule, jobScheduleInfo);
                    jobScheduleInfo.Level = JobScheduleLevel.WeeklyDaysEvery;
                    break;
                // Other types keep the default frequency and Level of the new info object.
                default:
                    break;
            }

            jobScheduleInfo = LoadCommonProperties(jobSchedule, jobScheduleInfo);

            return jobScheduleInfo;
        }

        /// <summary>
        /// Reverse of SaveMonthlyFrequency: marks the frequency Monthly and decodes whichever of
        /// the two monthly forms was stored.
        /// </summary>
        private IJobScheduleInfo LoadMonthlyFrequency(JobSchedule jobSchedule, IJobScheduleInfo jobScheduleInfo)
        {
            try
            {
                jobScheduleInfo.UpdateFrequency.UpdateFrequency = JobScheduleUpdateFrequency.Monthly;

                // Fixed-day form: the day number and month step come back as SaveMonthlyFrequency
                // stored them.
                if (jobSchedule.FrequencyTypes == FrequencyTypes.Monthly)
                {
                    jobScheduleInfo.UpdateFrequency.ScheduleUccursMonthlyInfo.UseDay = true;
                    jobScheduleInfo.UpdateFrequency.ScheduleUccursMonthlyInfo.DayDayNumber = jobSchedule.FrequencyInterval;
                    jobScheduleInfo.UpdateFrequency.ScheduleUccursMonthlyInfo.DayMonthNumber = jobSchedule.FrequencyRecurrenceFactor;
                }
                else if (jobSchedule.FrequencyTypes == FrequencyTypes.MonthlyRelative)
                {
                    jobScheduleInfo.UpdateFrequency.ScheduleUccursMonthlyInfo.UseDay = false;
                    LoadMonthlyEveryFrequency(jobSchedule, jobScheduleInfo);
                }
            }
            catch (Exception ex)
            {
                throw new SystemException("Kunne ikke læse månedlig opdateringsfrekvens.", ex);
            }

            return jobScheduleInfo;
        }

        /// <summary>
        /// Reverse of SaveMonthlyEveryFrequency. A value that matches no case leaves the info's
        /// current field as it is instead of resetting it.
        /// </summary>
        private void LoadMonthlyEveryFrequency(JobSchedule jobSchedule, IJobScheduleInfo jobScheduleInfo)
        {
            try
            {
                jobScheduleInfo.UpdateFrequency.ScheduleUccursMonthlyInfo.EveryMonthNumber = jobSchedule.FrequencyRecurrenceFactor;

                switch ((int)jobSchedule.FrequencyRelativeIntervals)
                {
                    case (int)FrequencyRelativeIntervals.First:
                        jobScheduleInfo.UpdateFrequency.ScheduleUccursMonthlyInfo.EveryDayInMonthIndex = DayInMonthIndex.First;
                        break;
                    case (int)FrequencyRelativeIntervals.Second:
                        jobScheduleInfo.UpdateFrequency.ScheduleUccursMonthlyInfo.EveryDayInMonthIndex = DayInMonthIndex.Second;
                        break;
                    case (int)FrequencyRelativeIntervals.Third:
                        jobScheduleInfo.UpdateFrequency.ScheduleUccursMonthlyInfo.EveryDayInMonthIndex = DayInMonthIndex.Third;
                        break;
                    case (int)FrequencyRelativeIntervals.Fourth:
                        jobScheduleInfo.UpdateFrequency.ScheduleUccursMonthlyInfo.EveryDayInMonthIndex = DayInMonthIndex.Fourth;
                        break;
                    case (int)FrequencyRelativeIntervals.Last:
                        jobScheduleInfo.UpdateFrequency.ScheduleUccursMonthlyInfo.EveryDayInMonthIndex = DayInMonthIndex.Last;
                        break;
                    default:
                        // should not execute anyway:
                        break;
                }

                // Decoded against the same JobScheduleFrequency integers the save side wrote.
                switch (jobSchedule.FrequencyInterval)
                {
                    case (int)JobScheduleFrequency.Tuesday:
                        jobScheduleInfo.UpdateFrequency.ScheduleUccursMonthlyInfo.EveryWeekDay = DayInMonth.Tuesday;
                        break;
                    case (int)JobScheduleFrequency.Wednesday:
                        jobScheduleInfo.UpdateFrequency.ScheduleUccursMonthlyInfo.EveryWeekDay = DayInMonth.Wednesday;
                        break;
                    case (int)JobScheduleFrequency.Thursday:
                        jobScheduleInfo.UpdateFrequency.ScheduleUccursMonthlyInfo.EveryWeekDay = DayInMonth.Thursday;
                        break;
                    case (int)JobScheduleFrequency.Friday:
                        jobScheduleInfo.UpdateFrequency.ScheduleUccursMonthlyInfo.EveryWeekDay = DayInMonth.Friday;
                        break;
                    case (int)JobScheduleFrequency.Saturday:
                        jobScheduleInfo.UpdateFrequency.ScheduleUccursMonthlyInfo.EveryWeekDay = DayInMonth.Saturday;
                        break;
                    case (int)JobScheduleFrequency.Sunday:
                        jobScheduleInfo.UpdateFrequency.ScheduleUccursMonthlyInfo.EveryWeekDay = DayInMonth.Sunday;
                        break;
                    case (int)JobScheduleFrequency.Monday:
                        jobScheduleInfo.UpdateFrequency.ScheduleUccursMonthlyInfo.EveryWeekDay = DayInMonth.Monday;
                        break;
                    case (int)JobScheduleFrequency.Weekday:
                        jobScheduleInfo.UpdateFrequency.ScheduleUccursMonthlyInfo.EveryWeekDay = DayInMonth.Weekday;
                        break;
                    case (int)JobScheduleFrequency.WeekendDay:
                        jobScheduleInfo.UpdateFrequency.ScheduleUccursMonthlyInfo.EveryWeekDay = DayInMonth.WeekendDay;
                        break;
                    case (int)JobScheduleFrequency.Day:
                        jobScheduleInfo.UpdateFrequency.ScheduleUccursMonthlyInfo.EveryWeekDay = DayInMonth.Day;
                        break;
                    default:
                        // should not execute anyway:
                        break;
                }
            }
            catch (Exception ex)
            {
                throw new SystemException("Kunne ikke læse den gentagne månedlig opdateringsfrekvens.", ex);
            }
        }

        /// <summary>
        /// Reads the values SaveCommonProperties and SaveOnceProperties wrote. An Hour or Minute
        /// sub-day type means occurs-each, and Once means a single start time per day.
        /// </summary>
        private IJobScheduleInfo LoadCommonProperties(JobSchedule jobSchedule, IJobScheduleInfo jobScheduleInfo)
        {
            try
            {
                // check if schedule uses "occurs every" 
                if (jobSchedule.FrequencySubDayTypes == FrequencySubDayTypes.Hour || jobSchedule.FrequencySubDayTypes == FrequencySubDayTypes.Minute)
                {
                    jobScheduleInfo = LoadDailyFrequencyEach(jobSchedule, jobScheduleInfo);
                }
                else if (jobSchedule.FrequencySubDayTypes == FrequencySubDayTypes.Once)
                {
                    jobScheduleInfo.DailyFrequency.StartTime = this.FormatScheduleToTime(jobSchedule.ActiveStartTimeOfDay);
                }

                // OneTime rebuilds the full UpdateDateTime as date plus time of day, e.g. midnight
                // of a day plus 14:30:15. Recurring types take only the start date.
                if (jobSchedule.FrequencyTypes == FrequencyTypes.OneTime)
                {
                    jobScheduleInfo.UpdateFrequency.ScheduleUccursOnceInfo.UpdateDateTime = FormatScheduleToDate(jobSchedule.ActiveStartDate).Add(jobSchedule.ActiveStartTimeOfDay);
                }
                else
                {
                    jobScheduleInfo.Duration.StartDate = FormatScheduleToDate(jobSchedule.ActiveStartDate);
                }

                //convert to DateTime.MaxValue
                if (jobSchedule.ActiveEndDate != FormatDateToSchedule(DateTime.MaxValue))
                {
                    // Any end date other than the sentinel written on save counts as a real end
                    // date; only the exact midnight of the last representable day means none.
                    jobScheduleInfo.Duration.UseEndDate = true;
                    jobScheduleInfo.Duration.EndDate = FormatScheduleToDate(jobSchedule.ActiveEndDate);
                }
                else
                {
                    jobScheduleInfo.Duration.UseEndDate = false;
                }
            }
            catch (Exception ex)
            {
                throw new SystemException("Kunne ikke læse fællesdato/tidspunkt for jobopdateringen.", ex);
            }

            return jobScheduleInfo;
        }

        /// <summary>
        /// Marks occurs-each and copies the interval, the unit and the time window. An unexpected
        /// sub-day type leaves StartEachFrequencyType unchanged.
        /// </summary>
        private IJobScheduleInfo LoadDailyFrequencyEach(JobSchedule jobSchedule, IJobScheduleInfo jobScheduleInfo)
        {
            try
            {
                jobScheduleInfo.DailyFrequency.UseOccursEach = true;
                switch (jobSchedule.FrequencySubDayTypes)
                {
                    case FrequencySubDayTypes.Hour:
                        jobScheduleInfo.DailyFrequency.StartEachFrequencyType = JobScheduleDailyUpdateFrequency.Hour;
                        break;
                    case FrequencySubDayTypes.Minute:
                        jobScheduleInfo.DailyFrequency.StartEachFrequencyType = JobScheduleDailyUpdateFrequency.Minute;
                        break;
                    default:
                        break;
                }

                jobScheduleInfo.DailyFrequency.StartEachFrequency = jobSchedule.FrequencySubDayInterval;
                jobScheduleInfo.DailyFrequency.StartEachStartTime = FormatScheduleToTime(jobSchedule.ActiveStartTimeOfDay);
                jobScheduleInfo.DailyFrequency.StartEachEndTime = FormatScheduleToTime(jobSchedule.ActiveEndTimeOfDay);
            }
            catch (Exception ex)
            {
                throw new SystemException("Kunne ikke læse den gentagne daglig frekvens.", ex);
            }

            return jobScheduleInfo;
        }

        /// <summary>
        /// Puts a schedule time of day on today's date, e.g. 06:15:00 becomes today at 06:15:00,
        /// and drops any days component of the TimeSpan. A zero or negative span gives today at
        /// midnight.
        /// </summary>
        private DateTime FormatScheduleToTime(TimeSpan scheduleTime)
        {
            if (scheduleTime.Ticks > 0)
            {
                int hours = scheduleTime.Hours;
                int minutes = scheduleTime.Minutes;
                int seconds = scheduleTime.Seconds;

                return new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, hours, minutes, seconds);
            }
            else
                return DateTime.Today;
        }

        /// <summary>
        /// Returns midnight of the stored date. A DateTime with zero ticks, which is
        /// DateTime.MinValue, counts as unset and is replaced by today's date.
        /// </summary>
        private DateTime FormatScheduleToDate(DateTime intScheduleDate)
        {
            if (intScheduleDate.Ticks > 0)
                return new DateTime(intScheduleDate.Year, intScheduleDate.Month, intScheduleDate.Day, 0, 0, 0);
            else
                return DateTime.Today;
        }

        /// <summary>
        /// A daily schedule's FrequencyInterval is its day step and is copied straight back.
        /// </summary>
        private IJobScheduleInfo LoadDailyFrequency(JobSchedule jobSchedule, IJobScheduleInfo jobScheduleInfo)
        {
            try
            {
                jobScheduleInfo.UpdateFrequency.UpdateFrequency = JobScheduleUpdateFrequency.Daily;
                jobScheduleInfo.UpdateFrequency.ScheduleUccursDailyInfo.UpdateFrequencyDays = jobSchedule.FrequencyInterval;
            }
            catch (Exception ex)
            {
                throw new SystemException("Kunne ikke læse daglig opdateringsfrekvens.", ex);
            }

            return jobScheduleInfo;
        }

        /// <summary>
        /// Rebuilds the chosen days from the bit mask, e.g. FrequencyInterval 10 adds Monday and
        /// Wednesday. The dictionary is cleared first and each day is tested once, so Add never
        /// meets a duplicate key.
        /// </summary>
        private IJobScheduleInfo LoadWeeklyFrequency(JobSchedule jobSchedule, IJobScheduleInfo jobScheduleInfo)
        {
            try
            {
                jobScheduleInfo.UpdateFrequency.UpdateFrequency = JobScheduleUpdateFrequency.Weekly;
                jobScheduleInfo.UpdateFrequency.ScheduleUccursWeeklyInfo.WeeklyInterval = jobSchedule.FrequencyRecurrenceFactor;
                jobScheduleInfo.UpdateFrequency.ScheduleUccursWeeklyInfo.WeekDays.Clear();

                if ((jobSchedule.FrequencyInterval & (int)AgentWeekDays.Tuesday) == (int)AgentWeekDays.Tuesday)
                {
                    jobScheduleInfo.UpdateFrequency.ScheduleUccursWeeklyInfo.WeekDays.Add(WeekDays.Tuesday, WeekDays.Tuesday);
                }
                if ((jobSchedule.FrequencyInterval & (int)AgentWeekDays.Wednesday) == (int)AgentWeekDays.Wednesday)
                {
                    jobScheduleInfo.UpdateFrequency.ScheduleUccursWeeklyInfo.WeekDays.Add(WeekDays.Wednesday, WeekDays.Wednesday);
                }
                if ((jobSchedule.FrequencyInterval & (int)AgentWeekDays.Thursday) == (int)AgentWeekDays.Thursday)
                {
                    jobScheduleInfo.UpdateFrequency.ScheduleUccursWeeklyInfo.WeekDays.Add(WeekDays.Thursday, WeekDays.Thursday);
                }
                if ((jobSchedule.FrequencyInterval & (int)AgentWeekDays.Friday) == (int)AgentWeekDays.Friday)
                {
                    jobScheduleInfo.UpdateFrequency.ScheduleUccursWeeklyInfo.WeekDays.Add(WeekDays.Friday, WeekDays.Friday);
                }
                if ((jobSchedule.FrequencyInterval & (int)AgentWeekDays.Saturday) == (int)AgentWeekDays.Saturday)
                {
                    jobScheduleInfo.UpdateFrequency.ScheduleUccursWeeklyInfo.WeekDays.Add(WeekDays.Saturday, WeekDays.Saturday);
                }
                if ((jobSchedule.FrequencyInterval & (int)AgentWeekDays.Sunday) == (int)AgentWeekDays.Sunday)
                {
                    jobScheduleInfo.UpdateFrequency.ScheduleUccursWeeklyInfo.WeekDays.Add(WeekDays.Sunday, WeekDays.Sunday);
                }
                if ((jobSchedule.FrequencyInterval & (int)AgentWeekDays.Monday) == (int)AgentWeekDays.Monday)
                {
                    jobScheduleInfo.UpdateFrequency.ScheduleUccursWeeklyInfo.WeekDays.Add(WeekDays.Monday, WeekDays.Monday);
                }
            }
            catch (Exception ex)
            {
                throw new SystemException("Kunne ikke læse ugentlig opdateringsfrekvens.", ex);
            }

            return jobScheduleInfo;
        }

        #endregion

        #endregion

    }
}
