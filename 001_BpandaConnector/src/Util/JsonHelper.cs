/*
 * Wraps JSON conversion for the connector. Deserialize and Check parse text with
 * DataContractJsonSerializer, Serialize writes with the same serializer, and Serialize2 writes
 * with System.Text.Json plus the EnumMember-aware converters. Both serializing methods switch the
 * thread culture to invariant for the call and restore it in a finally block, so culture-sensitive
 * formatting does not depend on the caller's locale.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Xml;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Model;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Model.ArchiMate;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Util
{
  internal class JsonHelper
  {
    internal static T Deserialize<T>(string jsonString)
    {
      T _results = default(T);
      // Tabs and line breaks become spaces and the ends are trimmed, so whitespace-only input
      // returns default(T) without parsing.
      string cleanJsonString = jsonString.Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ').Trim();
      if (String.IsNullOrEmpty(cleanJsonString))
        return _results;

      // The text is encoded as UTF-16, and the serializer's JSON reader detects that encoding from
      // the bytes.
      using (MemoryStream ms = new MemoryStream(Encoding.Unicode.GetBytes(cleanJsonString)))
      {
        DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
        try
        {
          // Only SerializationException is swallowed, giving default(T); other exceptions reach
          // the caller.
          _results = (T)serializer.ReadObject(ms);
        }
        catch (SerializationException) { }
        return _results;
      }
    }

    /// <summary>
    /// Parses the text as T only to validate it: null input gives null, blank input or a successful
    /// parse gives an empty string, and a SerializationException gives its message.
    /// </summary>
    internal static string Check<T>(string jsonString)
    {
      if (jsonString == null)
        return null;

      string errMsg = string.Empty;
      string cleanJsonString = jsonString.Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ').Trim();
      if (String.IsNullOrEmpty(cleanJsonString))
        return errMsg;

      using (MemoryStream ms = new MemoryStream(Encoding.Unicode.GetBytes(cleanJsonString)))
      {
        DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
        try
        {
          T _results = (T)serializer.ReadObject(ms);
        }
        catch (SerializationException e)
        {
          errMsg = e.Message;
        }
        return errMsg;
      }
    }


    internal static string Serialize<T>(T jsonData)
    {
      string json = "";

      var previousCulture = Thread.CurrentThread.CurrentCulture;
      Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

      try
      {
        // The stream is read in the inner finally, so output written before a serializer failure
        // is still returned; after the error is logged the result may be partial or empty.
        MemoryStream memoryStream = new MemoryStream();
        try
        {
          // The writer owns the stream, indents with two spaces and writes UTF-8.
          using (XmlDictionaryWriter writer = JsonReaderWriterFactory.CreateJsonWriter(memoryStream, Encoding.UTF8, true, true, "  "))
          {
            // UseSimpleDictionaryFormat writes dictionaries as plain JSON objects instead of
            // key/value arrays, and EmitTypeInformation.Never suppresses __type hints.
            DataContractJsonSerializer serializer =
                new DataContractJsonSerializer(
                    typeof(T),
                    new DataContractJsonSerializerSettings
                    {
                      UseSimpleDictionaryFormat = true,
                      EmitTypeInformation = EmitTypeInformation.Never,
                    });
            serializer.WriteObject(writer, jsonData);
            writer.Flush();
          }
        }
        catch (System.Exception jsonEx)
        {
          BpandaConnectorLogger.Instance.LogError(jsonEx.Message);
        }
        finally
        {
          byte[] bytes = memoryStream.ToArray();
          memoryStream.Close();
          json = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
        }
      }
      catch (System.Exception e)
      {
        BpandaConnectorLogger.Instance.LogError(e.Message);
      }
      finally
      {
        Thread.CurrentThread.CurrentCulture = previousCulture;
      }
      return json;
    }

    internal static string Serialize2<T>(T data)
    {
      var previousCulture = Thread.CurrentThread.CurrentCulture;
      Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
      try
      {
        var options = new JsonSerializerOptions
        {
          WriteIndented = true
        };
              // Only these three enums get EnumMember names; exceptions from Serialize are not
              // caught here and reach the caller.
              options.Converters.Add(new JsonEnumMemberConverter<ArchiMateRelationshipKind>());
              options.Converters.Add(new JsonEnumMemberConverter<ArchiMateDirectionKind>());
              options.Converters.Add(new JsonEnumMemberConverter<ValueTypeKind>());
        return JsonSerializer.Serialize(data, options);
      }
      finally
      {
        Thread.CurrentThread.CurrentCulture = previousCulture;
      }
    }



  }
}
