/*
 * Models service-hour windows as either a date range or a set of weekdays, each with a start and
 * end time of day, all backed by the single Schedule class. Custom converters fix the JSON text to
 * hh:mm:ss and yyyy-MM-dd in the invariant culture, and turn unparsable text into TimeSpan.Zero or
 * DateTime.MinValue rather than failing. The list converter reads every element as a Schedule.
 * When writing, it picks the interface per element with IsDaySchedule: a schedule with days goes
 * through IDaySchedule, and any other through IDateSchedule.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace EvteTo.Hub.SfdAgent.Schemas
{
   public interface ISchedule
   {
      [JsonPropertyName("start_time")]
      [JsonConverter(typeof(TimeSpanConverter))]
      TimeSpan StartTime { get; set; }

      [JsonPropertyName("end_time")]
      [JsonConverter(typeof(TimeSpanConverter))]
      TimeSpan EndTime { get; set; }
   }

   public interface IDateSchedule : ISchedule
   {
      [JsonPropertyName("start_date")]
      [JsonConverter(typeof(DateTimeConverter))]
      DateTime StartDate { get; }

      [JsonPropertyName("end_date")]
      [JsonConverter(typeof(DateTimeConverter))]
      DateTime EndDate { get; }

      /// <summary>
      /// Start and end time are redeclared with new so that each derived interface carries them,
      /// with their JSON names and converters, as its own members.
      /// </summary>
      [JsonPropertyName("start_time")]
      [JsonConverter(typeof(TimeSpanConverter))]
      new TimeSpan StartTime { get; set; }

      [JsonPropertyName("end_time")]
      [JsonConverter(typeof(TimeSpanConverter))]
      new TimeSpan EndTime { get; set; }
   }

   public interface IDaySchedule : ISchedule
   {
      [JsonPropertyName("days")]
      IEnumerable<DayOfWeek> Days { get; }

      [JsonPropertyName("start_time")]
      [JsonConverter(typeof(TimeSpanConverter))]
      new TimeSpan StartTime { get; set; }

      [JsonPropertyName("end_time")]
      [JsonConverter(typeof(TimeSpanConverter))]
      new TimeSpan EndTime { get; set; }
   }

   /// <summary>
   /// Implementing both interfaces lets one object serve either shape. Which shape it counts as
   /// depends only on whether Days holds any entries.
   /// </summary>
   public class Schedule : IDateSchedule, IDaySchedule
   {
      [JsonPropertyName("start_date")]
      [JsonConverter(typeof(DateTimeConverter))]
      public DateTime StartDate { get; set; }

      [JsonPropertyName("end_date")]
      [JsonConverter(typeof(DateTimeConverter))]
      public DateTime EndDate { get; set; }

      [JsonPropertyName("start_time")]
      [JsonConverter(typeof(TimeSpanConverter))]
      public TimeSpan StartTime { get; set; }

      [JsonPropertyName("end_time")]
      [JsonConverter(typeof(TimeSpanConverter))]
      public TimeSpan EndTime { get; set; }

      [JsonPropertyName("days")]
      public IEnumerable<DayOfWeek> Days { get; set; }

      public static IDateSchedule CreateDateSchedule(TimeSpan startTime, TimeSpan endTime, DateTime startDate, DateTime endDate)
      {
         return new Schedule
         {
            StartDate = startDate,
            EndDate = endDate,
            StartTime = startTime,
            EndTime = endTime
         };
      }

      public static IDaySchedule CreateDaySchedule(TimeSpan startTime, TimeSpan endTime, params DayOfWeek[] days)
      {
         // StartDate and EndDate stay at the default DateTime here.
         return new Schedule
         {
            Days = days,
            StartTime = startTime,
            EndTime = endTime
         };
      }
   }

   internal class TimeSpanConverter : JsonConverter<TimeSpan>
   {
      public override TimeSpan Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
      {
         // For example, 08:30:00 gives 8 h 30 min, while 8:30 lacks seconds, fails, and becomes
         // TimeSpan.Zero, which cannot be told apart from midnight.
         if (!TimeSpan.TryParseExact(reader.GetString(), "hh\\:mm\\:ss", CultureInfo.InvariantCulture, out var timeSpan)) return TimeSpan.Zero;
         return timeSpan;
      }

      public override void Write(Utf8JsonWriter writer, TimeSpan value, JsonSerializerOptions options)
      {
         writer.WriteStringValue(value.ToString("hh\\:mm\\:ss", CultureInfo.InvariantCulture));
      }
   }

   internal class DateTimeConverter : JsonConverter<DateTime>
   {
      public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
      {
         // Text not in year-month-day form yields DateTime.MinValue, and DateTimeStyles.None
         // leaves the parsed Kind unspecified.
         if (!DateTime.TryParseExact(reader.GetString(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)) return DateTime.MinValue;
         return date;
      }

      public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options)
      {
         writer.WriteStringValue(value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
      }
   }

   public static class ScheduleExtensions
   {
      public static bool IsDaySchedule(this ISchedule schedule)
      {
         // Any Schedule passes the type test, so this reduces to a non-null, non-empty Days. One
         // made by CreateDateSchedule has null Days and counts as a date schedule, while one with
         // both days and dates counts as a day schedule.
         return schedule is IDaySchedule daySchedule && daySchedule.Days?.Any() == true;
      }
   }

   internal class ListOfIScheduleConverter : JsonConverter<IList<ISchedule>>
   {
      public override IList<ISchedule> Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
      {
         return JsonSerializer.Deserialize<IList<Schedule>>(ref reader, options).Cast<ISchedule>().ToList();
      }

      public override void Write(Utf8JsonWriter writer, IList<ISchedule> value, JsonSerializerOptions options)
      {
         writer.WriteStartArray();

         foreach (var schedule in value)
         {
            // The declared type passed here, not the runtime type, chooses the property contract
            // used to write the element.
            JsonSerializer.Serialize(writer, schedule, schedule.IsDaySchedule() ? typeof(IDaySchedule) : typeof(IDateSchedule), options);
         }

         writer.WriteEndArray();
      }
   }
}
