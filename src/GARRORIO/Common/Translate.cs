/*
 * Turns values of the application's scheduling, database and user-type enums into display text,
 * mostly Danish words. TranslateEnum checks the runtime type of its argument and hands the value
 * to one private method per enum type, and each of those methods switches on the value. An enum
 * type that is not in the dispatch list throws SystemException, and so does a value without its
 * own case, such as an integer cast to the enum. No method falls back to the value's name. The
 * class holds no state, and the static method needs no instance.
 */
using System;

namespace GARRORIO.Common
{
	public class Translate
	{
		public Translate()
		{
		}

    #region "Get Set"

    /// <summary>
    /// Enums are sealed, so each is test matches only that exact type and the order of the branches
    /// does not change the result. A null argument fails every test and then throws
    /// NullReferenceException from ToString in the final branch, instead of SystemException.
    /// </summary>
    public static string TranslateEnum(Enum enumType)
    {
      if (enumType is WeekDays)
        return TranslateEnumWeekdays((WeekDays)enumType);
      else if (enumType is DayInMonthIndex)
        return TranslateEnumDayInMonthIndex((DayInMonthIndex)enumType);
      else if (enumType is DayInMonth)
        return TranslateEnumDayInMonthType((DayInMonth)enumType);
      else if (enumType is JobScheduleUpdateFrequency)
        return TranslateEnumJobScheduleUpdateFrequency((JobScheduleUpdateFrequency)enumType);
      else if (enumType is JobScheduleDailyUpdateFrequency)
        return TranslateEnumJobScheduleDailyUpdateFrequencyType((JobScheduleDailyUpdateFrequency)enumType);
      else if (enumType is Recoverymodel)
        return TranslateEnumRecoverymodel((Recoverymodel)enumType);
      else if (enumType is Compatibilitylevel)
        return TranslateEnumCompatibilitylevel((Compatibilitylevel)enumType);
      else if (enumType is DatawareHouseUserType)
        return TranslateDatawareHouseUserType((DatawareHouseUserType)enumType);

      else
        throw new SystemException("Kunne ikke oversætte følgende enum: " + enumType.ToString());
    }

    /// <summary>
    /// Returns each of the three member names unchanged, so for these members the result equals
    /// ToString().
    /// </summary>
    private static string TranslateDatawareHouseUserType(DatawareHouseUserType datawareHouseUserType)
    {
      string retVal = "";
      switch (datawareHouseUserType)
      {
        case DatawareHouseUserType.SQL:
          retVal = "SQL";
          break;
        case DatawareHouseUserType.Windows:
          retVal = "Windows";
          break;
        case DatawareHouseUserType.WindowsGroup:
          retVal = "WindowsGroup";
          break;
        default :
          // Reached only for a value outside the three members, such as an integer cast to the
          // type.
          throw new SystemException("Kunne ikke oversætte følgende fra weekday enum: " + datawareHouseUserType.ToString());
      }
      return retVal;
    }

    /// <summary>
    /// Each of the seven days maps to its Danish name; for example, WeekDays.Saturday gives
    /// "Lørdag".
    /// </summary>
    private static string TranslateEnumWeekdays(WeekDays weekday)
    {
      string retVal = "";
      switch (weekday)
      {
        case WeekDays.Monday:
          retVal = "Mandag";
          break;
        case WeekDays.Tuesday:
          retVal = "Tirsdag";
          break;
        case WeekDays.Wednesday:
          retVal = "Onsdag";
          break;
        case WeekDays.Thursday:
          retVal = "Torsdag";
          break;
        case WeekDays.Friday:
          retVal = "Fredag";
          break;
        case WeekDays.Saturday:
          retVal = "Lørdag";
          break;
        case WeekDays.Sunday:
          retVal = "Søndag";
          break;
        default :
          throw new SystemException("Kunne ikke oversætte følgende fra weekday enum: " + weekday.ToString());
      }
      return retVal;
    }

    /// <summary>
    /// Ordinal words for a week's position within a month. Last gives "Sidste", and there is no
    /// case for a fifth position.
    /// </summary>
    private static string TranslateEnumDayInMonthIndex(DayInMonthIndex dayInMonthIndex)
    {
      string retVal = "";
      switch (dayInMonthIndex)
      {
        case DayInMonthIndex.First:
          retVal = "Første";
          break;
        case DayInMonthIndex.Second:
          retVal = "Anden";
          break;
        case DayInMonthIndex.Third:
          retVal = "Tredje";
          break;
        case DayInMonthIndex.Fourth:
          retVal = "Fjerde";
          break;
        case DayInMonthIndex.Last:
          retVal = "Sidste";
          break;
        default:
          throw new SystemException("Kunne ikke oversætte følgende fra dayInMonthIndex enum: " + dayInMonthIndex.ToString());
      }
      return retVal;
    }

    /// <summary>
    /// The seven day names match those of TranslateEnumWeekdays. Day, Weekday and WeekendDay give
    /// the general terms "Dag", "Ugedag" and "Weekenddag".
    /// </summary>
    private static string TranslateEnumDayInMonthType(DayInMonth dayInMonthType)
    {
      string retVal = "";
      switch (dayInMonthType)
      {
        case DayInMonth.Monday:
          retVal = "Mandag";
          break;
        case DayInMonth.Tuesday:
          retVal = "Tirsdag";
          break;
        case DayInMonth.Wednesday:
          retVal = "Onsdag";
          break;
        case DayInMonth.Thursday:
          retVal = "Torsdag";
          break;
        case DayInMonth.Friday:
          retVal = "Fredag";
          break;
        case DayInMonth.Saturday:
          retVal = "Lørdag";
          break;
        case DayInMonth.Sunday:
          retVal = "Søndag";
          break;
        case DayInMonth.Day:
          retVal = "Dag";
          break;
        case DayInMonth.Weekday:
          retVal = "Ugedag";
          break;
        case DayInMonth.WeekendDay:
          retVal = "Weekenddag";
          break;
        default:
          throw new SystemException("Kunne ikke oversætte følgende fra dayInMonthType enum: " + dayInMonthType.ToString());
      }
      return retVal;
    }

    /// <summary>
    /// Four frequencies are covered; Once gives "Én gang" and Monthly gives "Månedligt".
    /// </summary>
    private static string TranslateEnumJobScheduleUpdateFrequency(JobScheduleUpdateFrequency jobScheduleUpdateFrequency)
    {
      string retVal = "";
      switch (jobScheduleUpdateFrequency)
      {
        case JobScheduleUpdateFrequency.Once:
          retVal = "Én gang";
          break;
        case JobScheduleUpdateFrequency.Daily:
          retVal = "Dagligt";
          break;
        case JobScheduleUpdateFrequency.Weekly:
          retVal = "Ugentligt";
          break;
        case JobScheduleUpdateFrequency.Monthly:
          retVal = "Månedligt";
          break;

        default:
          throw new SystemException("Kunne ikke oversætte følgende fra jobScheduleUpdateFrequency enum: " + jobScheduleUpdateFrequency.ToString());
      }
      return retVal;
    }
    /// <summary>
    /// Only Minute and Hour have cases; every other value reaches the throw.
    /// </summary>
    private static string TranslateEnumJobScheduleDailyUpdateFrequencyType(JobScheduleDailyUpdateFrequency jobScheduleDailyUpdateFrequencyType)
    {
      string retVal = "";
      switch (jobScheduleDailyUpdateFrequencyType)
      {
        case JobScheduleDailyUpdateFrequency.Minute:
          retVal = "Minut";
          break;
        case JobScheduleDailyUpdateFrequency.Hour:
          retVal = "Time";
          break;
        default:
          throw new SystemException("Kunne ikke oversætte følgende fra jobScheduleDailyUpdateFrequencyType enum: " + jobScheduleDailyUpdateFrequencyType.ToString());
      }
      return retVal;
    }

    /// <summary>
    /// Gives the English recovery model names, with BulkLogged written as "Bulk-Logged".
    /// </summary>
    private static string TranslateEnumRecoverymodel(Recoverymodel recoverymodel)
    {
      string retVal = "";
      switch (recoverymodel)
      {
        case Recoverymodel.BulkLogged:
          retVal = "Bulk-Logged";
          break;
        case Recoverymodel.Full:
          retVal = "Full";
          break;
        case Recoverymodel.Simple:
          retVal = "Simple";
          break;
        default:
          throw new SystemException("Kunne ikke oversætte følgende fra jobScheduleDailyUpdateFrequencyType enum: " + recoverymodel.ToString());
      }
      return retVal;
    }

    private static string TranslateEnumCompatibilitylevel(Compatibilitylevel compatibilitylevel)
    {
      string retVal = "";
      switch (compatibilitylevel)
      {
        // Each level is shown as "Database compatibility level" followed by the number in its
        // member name, so _80 gives "Database compatibility level 80". Levels other than these
        // five throw.
        case Compatibilitylevel._60:
          retVal = "Database compatibility level 60";
          break;
        case Compatibilitylevel._65:
          retVal = "Database compatibility level 65";
          break;
        case Compatibilitylevel._70:
          retVal = "Database compatibility level 70";
          break;
        case Compatibilitylevel._80:
          retVal = "Database compatibility level 80";
          break;
        case Compatibilitylevel._90:
          retVal = "Database compatibility level 90";
          break;
        default:
          throw new SystemException("Kunne ikke oversætte følgende fra jobScheduleDailyUpdateFrequencyType enum: " + compatibilitylevel.ToString());
      }
      return retVal;
    }
    #endregion "Get Set"
  }
}
