/*
 * JSON model of the policy document, read with System.Text.Json. PolicyObject wraps the policies
 * object, which holds three per-application lists keyed by app_id: restart options, service hours
 * and install deferrals.
 */
#pragma warning disable IDE1006
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace EvteTo.Hub.SfdAgent.Schemas
{

	public class PolicyObject
	{
		[JsonPropertyName("policies")]
		public Policy Policies { get; set; }
	}

	public  class Policy
	{
		/// <summary>
		/// Any of these lists may be absent from the JSON, in which case the property stays null.
		/// </summary>
		[JsonPropertyName("restart_options")]
		public IList<RestartOptions> RestartOptions { get; set; }

		[JsonPropertyName("service_hours")]
		public IList<ServiceHours> ServiceHours { get; set; }

		[JsonPropertyName("app_install_deferral")]
		public IList<AppInstallDeferral> AppInstallDeferral { get; set; }
	}

   public class AppInstallDeferral
   {
      [JsonPropertyName("app_id")]
      public string AppId { get; set; }

      [JsonPropertyName("interval")]
      public int Interval { get; set; }

      [JsonPropertyName("max_deferrals")]
      public int MaxDeferrals { get; set; }

      [JsonPropertyName("exit_codes")]
      public IList<int> ExitCodes { get; set; }
   }

   public class ServiceHours
   {
      [JsonPropertyName("app_id")]
      public string AppId { get; set; }

      [JsonPropertyName("operations")]
      public IList<string> Operations { get; set; }

      /// <summary>
      /// The custom converter is needed because the interface element type cannot be instantiated,
      /// so elements are read as concrete Schedule objects.
      /// </summary>
      [JsonPropertyName("schedules")]
      [JsonConverter(typeof(ListOfIScheduleConverter))]
      public IList<ISchedule> Schedules { get; set; }
   }

   public class RestartOptions
   {
      [JsonPropertyName("app_id")]
      public string AppId { get; set; }

      /// <summary>
      /// Kept as the raw JSON string; nothing here parses it.
      /// </summary>
      [JsonPropertyName("delay_after")]
      public string DelayAfter { get; set; }

      [JsonPropertyName("system_prompt_timeout")]
      public uint SystemPromptTimeout { get; set; }
   }
}
#pragma warning restore IDE1006
