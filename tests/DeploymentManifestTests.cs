/*
 * xUnit tests that deserialize one small namespaced manifest into a shared static instance and
 * check each query method on it. The sample mixes letter case in property ids to show that lookups
 * ignore case. It also pairs a keyed install method with a condition-based detect method. Extra
 * manifests built inline through Read cover the failure paths: an unparsable GUID, a detect method
 * that is not a condition, an absent uninstall method, an out-of-range dependency index and a
 * property of the wrong query type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using EvteTo.Hub.SfdAgent.Schemas;
using Xunit;

namespace EvteTo.Hub.SfdAgent.Tests
{
   public class DeploymentManifestTests
   {
      /// <summary>
      /// Braced GUID text; expected values go through Guid.Parse, which accepts braced and bare
      /// forms alike, so comparisons are by value rather than by text.
      /// </summary>
      private const string Upgrade = "{11111111-2222-3333-4444-555555555555}";
      private const string Product = "{66666666-7777-8888-9999-000000000000}";
      private const string ContentManifest = "aaaaaaaa-bbbb-cccc-dddd-eeeeeeeeeeee";

      /// <summary>
      /// Property ids are written as upgradecode, ProductCode and InstallDir so that lookups using
      /// other casings exercise case-insensitive matching.
      /// </summary>
      private static readonly DeploymentManifest Manifest = Read(@"
<DeploymentManifest xmlns=""http://www.evteto.com/schemas/DeploymentManifest/1"">
  <Identity Architecture=""x64""/>
  <ContentManifest Id=""" + ContentManifest + @"""/>
  <Properties>
    <Property Id=""upgradecode""><MSIQuery UpgradeCode=""" + Upgrade + @"""/></Property>
    <Property Id=""ProductCode""><MSIQuery ProductCode=""" + Product + @"""/></Property>
    <Property Id=""InstallDir""><RegistryQuery Key=""HKLM"" Path=""SOFTWARE\EvteTo\App""/></Property>
  </Properties>
  <Dependencies><Dependency Id=""dep1""/><Dependency Id=""dep2""/></Dependencies>
  <Deploy>
    <Method ID=""install"" Type=""MSI""><Key Name=""Arguments"" Value=""/qn""/><Key Name=""Reboot"" Value=""no""/></Method>
    <Method ID=""detect"" Type=""condition""><Condition>A</Condition><Condition>B</Condition></Method>
  </Deploy>
</DeploymentManifest>");

      private static DeploymentManifest Read(string xml)
      {
         using (var reader = new StringReader(xml))
         {
            return (DeploymentManifest)new XmlSerializer(typeof(DeploymentManifest)).Deserialize(reader);
         }
      }

      [Fact]
      public void GivesTheMsiCodes()
      {
         Assert.True(Manifest.GetUpgradeCode(out Guid upgradeCode));
         Assert.Equal(Guid.Parse(Upgrade), upgradeCode);
         Assert.True(Manifest.GetProductCode(out Guid productCode));
         Assert.Equal(Guid.Parse(Product), productCode);

         // The property exists but holds text that is not a GUID, so GetUpgradeCode returns false
         // with Guid.Empty; GetProductCode fails too because no product code property is present.
         var noGuid = Read(@"<DeploymentManifest xmlns=""http://www.evteto.com/schemas/DeploymentManifest/1"">
  <Properties><Property Id=""UPGRADECODE""><MSIQuery UpgradeCode=""not a guid""/></Property></Properties></DeploymentManifest>");
         Assert.False(noGuid.GetUpgradeCode(out upgradeCode));
         Assert.Equal(Guid.Empty, upgradeCode);
         Assert.False(noGuid.GetProductCode(out _));
      }

      [Fact]
      public void GivesTheContentManifestId()
      {
         Assert.True(Manifest.GetContentManifestId(out Guid id));
         Assert.Equal(Guid.Parse(ContentManifest), id);
      }

      [Fact]
      public void TellsWhetherTheDetectionMethodIsACondition()
      {
         Assert.True(Manifest.IsDetectionMethodCondition());
         // A detect method of type MSI is not a condition, so false is expected.
         Assert.False(Read(@"<DeploymentManifest xmlns=""http://www.evteto.com/schemas/DeploymentManifest/1"">
  <Deploy><Method ID=""detect"" Type=""MSI""><Key Name=""a"" Value=""b""/></Method></Deploy></DeploymentManifest>").IsDetectionMethodCondition());
      }

      [Fact]
      public void GivesTheDependencies()
      {
         Assert.Equal(2u, Manifest.GetDependencyCount());
         Assert.True(Manifest.GetDependencyInfo(0, out DeploymentManifestDependency first));
         Assert.True(Manifest.GetDependencyInfo(1, out DeploymentManifestDependency second));
         Assert.Equal(("dep1", "dep2"), (first.Id, second.Id));
         // Index 2 is one past the two dependencies, so false comes back and the out value is
         // null.
         Assert.False(Manifest.GetDependencyInfo(2, out DeploymentManifestDependency none));
         Assert.Null(none);
      }

      [Fact]
      public void GivesTheMethods()
      {
         Assert.True(Manifest.GetMethod(DeploymentManifestMethodID.install, out string type, out IDictionary<string, object> keys));
         Assert.Equal("MSI", type);
         Assert.Equal(2, keys.Count);
         // The key is declared as Arguments yet is looked up as ARGUMENTS, so key matching is
         // expected to ignore case.
         Assert.Equal("/qn", keys["ARGUMENTS"]);
         Assert.True(Manifest.GetMethod(DeploymentManifestMethodID.detect, out type, out IEnumerable<string> conditions));
         Assert.Equal("condition", type);
         Assert.Equal(new[] { "A", "B" }, conditions);
         // GetMethodProperty yields the method type together with one key's value; for a missing
         // key it returns false and a null value.
         Assert.True(Manifest.GetMethodProperty(DeploymentManifestMethodID.install, "Reboot", out type, out string reboot));
         Assert.Equal(("MSI", "no"), (type, reboot));
         Assert.False(Manifest.GetMethodProperty(DeploymentManifestMethodID.install, "Missing", out _, out string missing));
         Assert.Null(missing);

         // For an absent method each overload returns false, and the keys and type come back null.
         Assert.False(Manifest.GetMethod(DeploymentManifestMethodID.uninstall, out type, out keys));
         Assert.Null(keys);
         Assert.False(Manifest.GetMethod(DeploymentManifestMethodID.uninstall, out type, out conditions));
         Assert.False(Manifest.GetMethodProperty(DeploymentManifestMethodID.uninstall, "Reboot", out type, out _));
         Assert.Null(type);
      }

      [Fact]
      public void GivesTypedProperties()
      {
         RegistryQuery query = Manifest.GetProperty<RegistryQuery>("INSTALLDIR");
         Assert.Equal((RegistryQueryKey.HKLM, @"SOFTWARE\EvteTo\App"), (query.Key, query.Path));
         // InstallDir holds a RegistryQuery, so asking for an MSIQuery gives null instead of
         // throwing.
         Assert.Null(Manifest.GetProperty<MSIQuery>("InstallDir"));
      }
   }
}
