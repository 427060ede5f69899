#pragma warning disable IDE1006
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace EvteTo.Hub.SfdAgent.Schemas {
    [GeneratedCode("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.evteto.com/schemas/DeploymentManifest/1")]
    public enum RegistryQueryKey {
        
        HKCC,
        
        HKCR,
        
        HKCU,
        
        HKLM,
        
        HKU,
    }
}
#pragma warning restore IDE1006
