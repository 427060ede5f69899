/*
 * Names the install value a ServiceHours operations list can carry.
 */
namespace EvteTo.Hub.SfdAgent.Schemas
{
   public static class ServiceHourOperations
   {
      public const string Install = "install";
   }
}
