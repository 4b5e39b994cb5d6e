/*
 * Attaches a key/value pair to an assembly; AllowMultiple lets one assembly carry many pairs,
 * which AppInfo's string indexer searches by Key.
 */
namespace Sytazo
{
    [System.AttributeUsage(System.AttributeTargets.Assembly,AllowMultiple = true)]
    public class AssemblyInfoAttribute:System.Attribute
    {
        public string Key { set; get; }

        public string Value { set; get; }

        public AssemblyInfoAttribute(string key,string value)
        {
            this.Key = key;
            this.Value = value;
        }
    }
}
