/*
 * xUnit tests of the JSON policy model through System.Text.Json. One test reads a full snake_case
 * document. Another writes a policy built in code, checks the exact schedule JSON and checks a
 * lossless round trip. The last feeds malformed values. Together they pin the wire format: days as
 * integer DayOfWeek values, times as hh:mm:ss text, dates as yyyy-MM-dd text, and a schedule's
 * kind decided by whether it carries days.
 */
using System;
using System.Linq;
using System.Text.Json;
using EvteTo.Hub.SfdAgent.Schemas;
using Xunit;

namespace EvteTo.Hub.SfdAgent.Tests
{
   public class PolicyTests
   {
      [Fact]
      public void ReadsAPolicy()
      {
         // Day numbers follow DayOfWeek, where Sunday is 0, so [1, 5] means Monday and Friday; the
         // second schedule has no days and so becomes a date schedule.
         const string json = @"{""policies"": {
            ""restart_options"": [{""app_id"": ""app1"", ""delay_after"": ""00:10:00"", ""system_prompt_timeout"": 300}],
            ""service_hours"": [{""app_id"": ""app1"", ""operations"": [""install""], ""schedules"": [
               {""days"": [1, 5], ""start_time"": ""08:00:00"", ""end_time"": ""17:30:00""},
               {""start_date"": ""2026-12-01"", ""end_date"": ""2026-12-24"", ""start_time"": ""22:00:00"", ""end_time"": ""23:59:00""}]}],
            ""app_install_deferral"": [{""app_id"": ""app1"", ""interval"": 60, ""max_deferrals"": 3, ""exit_codes"": [1618, 3010]}]}}";

         Policy policy = JsonSerializer.Deserialize<PolicyObject>(json).Policies;

         RestartOptions restart = policy.RestartOptions.Single();
         // delay_after stays a string, while system_prompt_timeout reads as an unsigned integer,
         // hence 300u.
         Assert.Equal(("app1", "00:10:00", 300u), (restart.AppId, restart.DelayAfter, restart.SystemPromptTimeout));
         ServiceHours hours = policy.ServiceHours.Single();
         Assert.Equal("app1", hours.AppId);
         Assert.Equal(ServiceHourOperations.Install, hours.Operations.Single());
         Assert.True(hours.Schedules[0].IsDaySchedule());
         var days = (IDaySchedule)hours.Schedules[0];
         Assert.Equal(new[] { DayOfWeek.Monday, DayOfWeek.Friday }, days.Days);
         Assert.Equal((new TimeSpan(8, 0, 0), new TimeSpan(17, 30, 0)), (days.StartTime, days.EndTime));
         Assert.False(hours.Schedules[1].IsDaySchedule());
         var dates = (IDateSchedule)hours.Schedules[1];
         Assert.Equal((new DateTime(2026, 12, 1), new DateTime(2026, 12, 24)), (dates.StartDate, dates.EndDate));
         Assert.Equal((new TimeSpan(22, 0, 0), new TimeSpan(23, 59, 0)), (dates.StartTime, dates.EndTime));
         AppInstallDeferral deferral = policy.AppInstallDeferral.Single();
         // interval and max_deferrals read as plain ints, and exit_codes keeps its order.
         Assert.Equal(("app1", 60, 3), (deferral.AppId, deferral.Interval, deferral.MaxDeferrals));
         Assert.Equal(new[] { 1618, 3010 }, deferral.ExitCodes);
      }

      [Fact]
      public void WritesAPolicy()
      {
         var policy = new PolicyObject
         {
            Policies = new Policy
            {
               ServiceHours = new[]
               {
                  new ServiceHours
                  {
                     // The Schedule factory methods build one day schedule and one date schedule,
                     // both held behind the ISchedule interface.
                     Schedules = new ISchedule[]
                     {
                        Schedule.CreateDaySchedule(new TimeSpan(8, 0, 0), new TimeSpan(17, 30, 0), DayOfWeek.Saturday),
                        Schedule.CreateDateSchedule(new TimeSpan(1, 2, 3), new TimeSpan(4, 5, 6), new DateTime(2026, 12, 1), new DateTime(2026, 12, 24))
                     }
                  }
               }
            }
         };

         string json = JsonSerializer.Serialize(policy);

         // Saturday is written as 6, and the date schedule emits its dates before its times, so
         // property order is part of what this string checks.
         Assert.Contains(@"""schedules"":[{""days"":[6],""start_time"":""08:00:00"",""end_time"":""17:30:00""},"
            + @"{""start_date"":""2026-12-01"",""end_date"":""2026-12-24"",""start_time"":""01:02:03"",""end_time"":""04:05:06""}]", json);
         // Reading the output back and writing it again must reproduce the same text.
         Assert.Equal(json, JsonSerializer.Serialize(JsonSerializer.Deserialize<PolicyObject>(json)));
      }

      [Fact]
      public void ReadsMalformedTimesAndDatesAsDefaultsAndEmptyDaysAsNoDaySchedule()
      {
         // The start date uses slashes, and the time lacks seconds and a two-digit hour.
         const string json = @"{""policies"": {""service_hours"": [{""schedules"": [
            {""days"": [], ""start_date"": ""12/01/2026"", ""start_time"": ""8:00""}]}]}}";

         ISchedule schedule = JsonSerializer.Deserialize<PolicyObject>(json).Policies.ServiceHours[0].Schedules[0];

         Assert.Equal(TimeSpan.Zero, schedule.StartTime);
         // Both malformed values fall back to defaults instead of throwing, and the empty days
         // array leaves the schedule a date schedule, so this cast succeeds.
         Assert.Equal(DateTime.MinValue, ((IDateSchedule)schedule).StartDate);
         Assert.False(schedule.IsDaySchedule());
      }
   }
}
