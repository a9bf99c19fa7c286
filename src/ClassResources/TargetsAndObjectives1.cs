using System.Data;
using System.IO;

namespace Garvorix.WebParts.TargetAndObjectives.ClassResources
{
    /// <summary>
    /// The DataSet of the web part's data file: its tables, keys and relations come from the
    /// embedded schema TargetsAndObjectives1.xsd.
    /// </summary>
    public class TargetsAndObjectives1 : DataSet
    {
        public TargetsAndObjectives1()
        {
            using (Stream schema = typeof(TargetsAndObjectives1).Assembly.GetManifestResourceStream(
                "Garvorix.WebParts.TargetAndObjectives.ClassResources.TargetsAndObjectives1.xsd"))
            {
                ReadXmlSchema(schema);
            }
        }
    }
}
