/*
 * Converts objects to and from JSON with the data contract serializer. Serialization runs under
 * the invariant culture, which is restored afterwards. Output is indented UTF-8 with plain
 * dictionary objects and no type hints. On failure the error is logged and whatever bytes were
 * written are returned, possibly an empty string.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;

namespace SOLNONEX.Innovator.Plugins.ProcessMapExport.Utilities;

public class JsonHelper 
{
    public static T Deserialize<T>(string jsonString)
    {
        // The text is encoded as UTF-16 bytes, which the JSON reader detects. Unlike Serialize,
        // errors here propagate to the caller.
        using (var ms = new MemoryStream(Encoding.Unicode.GetBytes(jsonString)))
        {
            var ser = new DataContractJsonSerializer(typeof(T));
            return (T)ser.ReadObject(ms);
        }
    }

    public static string Serialize<T>(T jsonData)
    {
        var result = "";
        var oldCultureInfo = Thread.CurrentThread.CurrentCulture;
        // Any culture-sensitive formatting follows invariant rules here; the outer finally
        // restores the caller's culture even after an exception.
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        try
        {
            var stream = new MemoryStream();
            try
            {
                // ownsStream is true, so disposing the writer closes the stream.
                // MemoryStream.ToArray still works after closing, which the finally below relies
                // on.
                using (var writer = JsonReaderWriterFactory.CreateJsonWriter(stream, Encoding.UTF8, true, true, "  "))
                {
                    var settings = new DataContractJsonSerializerSettings
                    {
                        UseSimpleDictionaryFormat = true,
                        EmitTypeInformation = System.Runtime.Serialization.EmitTypeInformation.Never
                    };
                    var ser = new DataContractJsonSerializer(typeof(T), settings);
                    ser.WriteObject(writer, jsonData);
                    writer.Flush();
                }
            }
            catch (Exception e)
            {
                ProcessMapLogger.Instance.LogError(e.Message);
            }
            finally
            {
                // Runs even after a serialization error, so a partial document may be returned.
                var jsonBytes = stream.ToArray();
                stream.Close();

                result = Encoding.UTF8.GetString(jsonBytes, 0, jsonBytes.Length);
            }
        }
        catch (Exception e)
        {
            ProcessMapLogger.Instance.LogError(e.Message);
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = oldCultureInfo;
        }
        return result;
    }
}
