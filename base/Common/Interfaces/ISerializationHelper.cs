using System.ComponentModel.Composition;
using Newtonsoft.Json;

namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// Turns objects into JSON and back.
    /// </summary>
    [InheritedExport]
    public interface ISerializationHelper
    {
        string Serialize(object value, params JsonConverter[] converters);

        T Deserialize<T>(string json, params JsonConverter[] converters);
    }
}
