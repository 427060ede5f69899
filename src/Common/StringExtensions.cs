/*
 * Adds a string extension that parses a GUID through Guid.TryParse.
 */
using System;

namespace EvteTo.Hub.SfdAgent.Common
{
   public static class StringExtensions
   {
      /// <summary>
      /// Returns false and leaves Guid.Empty in the out value when the text does not parse.
      /// </summary>
      public static bool FromString(this string value, out Guid guid)
      {
         return Guid.TryParse(value, out guid);
      }
   }
}
