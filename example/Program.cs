/*
 * Console tool that reads a deployment manifest from the XML file named by the first argument and
 * a policy from the JSON file named by the second, then prints what each holds. XmlSerializer
 * deserializes the whole manifest before any query method runs. Its getters report a missing value
 * by returning false, which the output shows as "none". Methods are probed for every
 * DeploymentManifestMethodID value, and those the manifest lacks are skipped. The policy part then
 * walks service hours, restart options and install deferrals in turn, and IsDaySchedule decides
 * which schedule interface each schedule is cast to.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Xml.Serialization;

using EvteTo.Hub.SfdAgent.Schemas;

namespace EvteTo.Hub.SfdAgent.Example
{
   public static class Program
   {
      public static int Main(string[] args)
      {
         // Both paths are required; with fewer, the usage text is printed and the process exits
         // with code 1, while a full run returns 0.
         if (args.Length < 2)
         {
            Console.WriteLine("usage: dotnet run --project example -- MANIFEST.xml POLICY.json");
            return 1;
         }

         DeploymentManifest manifest;
         using (var stream = File.OpenRead(args[0]))
         {
            manifest = (DeploymentManifest)new XmlSerializer(typeof(DeploymentManifest)).Deserialize(stream);
         }
         // Format "B" prints each MSI code wrapped in braces; the content manifest id below uses
         // the default bare form.
         Console.WriteLine("upgrade code: " + (manifest.GetUpgradeCode(out Guid upgradeCode) ? upgradeCode.ToString("B") : "none"));
         Console.WriteLine("product code: " + (manifest.GetProductCode(out Guid productCode) ? productCode.ToString("B") : "none"));
         Console.WriteLine("content manifest: " + (manifest.GetContentManifestId(out Guid cmId) ? cmId.ToString() : "none"));
         Console.WriteLine("detection method is a condition: " + manifest.IsDetectionMethodCondition());
         uint count = manifest.GetDependencyCount();
         Console.WriteLine("dependencies: " + count);
         // Indexes run from 0 to count - 1; the tests show GetDependencyInfo returns false with a
         // null dependency past that end.
         for (uint i = 0; i < count; i++)
         {
            manifest.GetDependencyInfo(i, out DeploymentManifestDependency dependency);
            Console.WriteLine("  " + dependency.Id);
         }
         foreach (DeploymentManifestMethodID id in Enum.GetValues(typeof(DeploymentManifestMethodID)))
         {
            if (!manifest.GetMethod(id, out string type, out IDictionary<string, object> keys)) continue;
            // This overload of GetMethod gives the same method's conditions instead of its keys;
            // its result goes unchecked because the first call already found the method.
            manifest.GetMethod(id, out type, out IEnumerable<string> conditions);
            Console.WriteLine($"{id} method: {type}");
            foreach (KeyValuePair<string, object> key in keys)
            {
               Console.WriteLine($"  key {key.Key} = {key.Value}");
            }
            foreach (string condition in conditions)
            {
               Console.WriteLine($"  condition {condition}");
            }
         }

         Policy policy = JsonSerializer.Deserialize<PolicyObject>(File.ReadAllText(args[1])).Policies;
         foreach (ServiceHours hours in policy.ServiceHours)
         {
            Console.WriteLine($"service hours of {hours.AppId} for {string.Join(", ", hours.Operations)}");
            foreach (ISchedule schedule in hours.Schedules)
            {
               // A schedule is read as a day schedule or, failing that, as a date schedule, so the
               // cast throws for any ISchedule implementing neither interface.
               string when = schedule.IsDaySchedule()
                  ? "days " + string.Join(", ", ((IDaySchedule)schedule).Days)
                  : $"dates {((IDateSchedule)schedule).StartDate:yyyy-MM-dd} to {((IDateSchedule)schedule).EndDate:yyyy-MM-dd}";
               Console.WriteLine($"  {when}: {schedule.StartTime} to {schedule.EndTime}");
            }
         }
         foreach (RestartOptions restart in policy.RestartOptions)
         {
            Console.WriteLine($"restart of {restart.AppId}: delay after {restart.DelayAfter}, prompt timeout {restart.SystemPromptTimeout}");
         }
         foreach (AppInstallDeferral deferral in policy.AppInstallDeferral)
         {
            Console.WriteLine($"install deferral of {deferral.AppId}: interval {deferral.Interval}, at most {deferral.MaxDeferrals}, exit codes {string.Join(", ", deferral.ExitCodes)}");
         }
         return 0;
      }
   }
}
