using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using Alvovio.Diag.Framework;

namespace Alvovio.Help.Pings
{
    /// <summary>
    /// A telemetry report of one object: its type name is the module, the object goes in as JSON.
    /// </summary>
    public class JsonPing<T> : PingEx
    {
        public JsonPing(T data)
        {
            Module = typeof(T).Name;
            ParameterList.Add(new Parameter("Json", ToJson(data)));
        }

        static string ToJson(T data)
        {
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
            using (MemoryStream stream = new MemoryStream())
            {
                serializer.WriteObject(stream, data);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }
    }

    /// <summary>
    /// What the user had the tool do.
    /// </summary>
    public enum UiActivityType
    {
        LogLevelOff,
        LogLevelDefault,
    }

    /// <summary>
    /// How the tool ran while it did it.
    /// </summary>
    public enum UiModeType
    {
        Silent,
    }

    /// <summary>
    /// One user action, sent as a JsonPing.
    /// </summary>
    [DataContract]
    public class UiAction
    {
        [DataMember]
        public UiActivityType Activity { get; set; }

        [DataMember]
        public UiModeType Mode { get; set; }
    }
}
