/*
 * Converts data contract objects to and from JSON through a UTF-8 memory stream, with a serializer
 * built for the type argument on each call.
 */
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Utilities
{
    /// <summary>
    /// Writes and reads data contracts as JSON
    /// </summary>
    public class JsonHelper
    {
        public static T Deserialize<T>(string jsonString)
        {
            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(jsonString)))
            {
                var ser = new DataContractJsonSerializer(typeof(T));
                // ReadObject throws on text that is not valid JSON, and the exception reaches the
                // caller.
                return (T)ser.ReadObject(ms);
            }
        }

        public static string Serialize<T>(T jsonData)
        {
            using (var ms = new MemoryStream())
            {
                var ser = new DataContractJsonSerializer(typeof(T));
                ser.WriteObject(ms, jsonData);
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }
    }
}
