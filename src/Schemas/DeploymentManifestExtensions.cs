/*
 * Read helpers over a deserialized deployment manifest. Each method walks the manifest with
 * null-conditional access, so a missing manifest or section yields false, zero, null or default
 * instead of an exception at that step. Lookups take the first match in array order, and property
 * ids are compared case-insensitively. The Try-style methods set their out values on every path,
 * and none of the methods depends on another having been called first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using EvteTo.Hub.SfdAgent.Common;

namespace EvteTo.Hub.SfdAgent.Schemas
{
   public static class DeploymentManifestExtensions
   {
      public static bool GetUpgradeCode(this DeploymentManifest deploymentManifest, out Guid upgradeCode)
      {
         // Only the first property whose id is UPGRADECODE in any casing is examined. If its item
         // is not an MSIQuery, or anything along the chain is null, null reaches FromString, and
         // FromString's result becomes the return value.
         object item = deploymentManifest?.Properties?
            .FirstOrDefault(p => string.Equals(p.Id, "UPGRADECODE", StringComparison.InvariantCultureIgnoreCase))?.Item;
         return ((item as MSIQuery)?.UpgradeCode).FromString(out upgradeCode);
      }

      public static bool GetProductCode(this DeploymentManifest deploymentManifest, out Guid productCode)
      {
         // Same lookup as GetUpgradeCode, but keyed on PRODUCTCODE and reading the query's
         // ProductCode instead.
         object item = deploymentManifest?.Properties?
            .FirstOrDefault(p => string.Equals(p.Id, "PRODUCTCODE", StringComparison.InvariantCultureIgnoreCase))?.Item;
         return ((item as MSIQuery)?.ProductCode).FromString(out productCode);
      }

      public static bool GetContentManifestId(this DeploymentManifest deploymentManifest, out Guid cmId)
      {
         return (deploymentManifest?.ContentManifest?.Id).FromString(out cmId);
      }

      public static bool IsDetectionMethodCondition(this DeploymentManifest manifest)
      {
         return manifest?.Deploy?.Any(m => m.Id == DeploymentManifestMethodID.detect && string.Equals(m.Type, "CONDITION", StringComparison.InvariantCultureIgnoreCase)) ?? false;
      }

      public static uint GetDependencyCount(this DeploymentManifest manifest)
      {
         return (uint)(manifest?.Dependencies?.Length ?? 0);
      }

      public static bool GetDependencyInfo(this DeploymentManifest manifest, uint index, out DeploymentManifestDependency dependency)
      {
         // A null manifest or Dependencies array makes this lifted comparison false, so the else
         // branch runs. With three dependencies, index 3 also fails and yields null.
         if (index < manifest?.Dependencies?.Length)
         {
            dependency = manifest.Dependencies[index];
            return true;
         }
         else
         {
            dependency = null;
            return false;
         }
      }

      public static bool GetMethod(this DeploymentManifest manifest, DeploymentManifestMethodID method, out string type, out IDictionary<string, object> properties)
      {
         var deployment = manifest?.Deploy?
            .Where(m => m.Id == method)
            .FirstOrDefault();

         if (deployment != null)
         {
            type = deployment.Type;
            // Keys are case-insensitive here, so two method keys whose names differ only in case
            // make Add throw ArgumentException. Items that are not method keys are ignored.
            properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (DeploymentManifestMethodKey item in deployment.Items.OfType<DeploymentManifestMethodKey>())
            {
               properties.Add(item.Name, item.Value);
            }
            return true;
         }

         type = null;
         properties = null;
         return false;
      }

      public static bool GetMethod(this DeploymentManifest manifest, DeploymentManifestMethodID method, out string type, out IEnumerable<string> items)
      {
         var deployment = manifest?.Deploy?
            .Where(m => m.Id == method)
            .FirstOrDefault();

         if (deployment != null)
         {
            type = deployment.Type;
            // Only plain string items are kept, copied into a list so the filter is not re-run on
            // each enumeration.
            items = deployment.Items.OfType<string>().ToList();
            return true;
         }

         type = null;
         items = null;
         return false;
      }

      public static bool GetMethodProperty(this DeploymentManifest manifest, DeploymentManifestMethodID method, string name, out string type, out string property)
      {
         var deployment = manifest?.Deploy?
            .Where(m => m.Id == method)
            .FirstOrDefault();

         if (deployment != null)
         {
            type = deployment.Type;
            DeploymentManifestMethodKey kv = deployment.Items.OfType<DeploymentManifestMethodKey>()
               .FirstOrDefault(i => string.Equals(i.Name, name));
            if (kv == null)
            {
               property = null;
               return false;
            }
            property = kv.Value;
            return true;
         }

         type = null;
         property = null;
         return false;
      }

      public static T GetProperty<T>(this DeploymentManifest manifest, string id)
      {
         if (manifest?.Properties == null) return default;
         // A property whose id matches but whose item is not a T is skipped, so a later same-id
         // property of type T can still be returned.
         return manifest.Properties
            .Where(p => string.Equals(id, p.Id, StringComparison.OrdinalIgnoreCase) && p.Item is T)
            .Select(p => (T)p.Item).FirstOrDefault();
      }
   }
}
