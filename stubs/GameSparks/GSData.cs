// Stand-in for the GameSparks SDK (no registry serves it): the data that requests and answers
// carry, as the game's code reads it. Written from the callers in this repository.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GameSparks.Core
{
    [JsonConverter(typeof(GSDataConverter))]
    public class GSData
    {
        public GSData()
            : this(new Dictionary<string, object>())
        {
        }

        public GSData(IDictionary<string, object> data)
        {
            BaseData = new Dictionary<string, object>(data);
        }

        public Dictionary<string, object> BaseData { get; }

        public string JSON => JsonSerializer.Serialize(this);

        public string GetString(string name) => BaseData.GetValueOrDefault(name) as string;

        public int? GetInt(string name) => (int?)GetNumber(name);

        public float? GetFloat(string name) => (float?)GetNumber(name);

        public bool? GetBoolean(string name) => BaseData.GetValueOrDefault(name) as bool?;

        public GSData GetGSData(string name) => BaseData.GetValueOrDefault(name) as GSData;

        public List<GSData> GetGSDataList(string name) => (BaseData.GetValueOrDefault(name) as IEnumerable<object>)?.OfType<GSData>().ToList();

        public override string ToString() => JSON;

        private double? GetNumber(string name) => BaseData.GetValueOrDefault(name) switch
        {
            int number => number,
            long number => number,
            double number => number,
            _ => null,
        };
    }

    public class GSRequestData : GSData
    {
        public GSRequestData AddString(string name, string value)
        {
            BaseData[name] = value;
            return this;
        }
    }

    public class GSEnumerable<T> : List<T>
    {
        public GSEnumerable(IEnumerable<T> items)
            : base(items)
        {
        }
    }

    public static class GS
    {
        public static bool Authenticated => GameSparksServer.Authenticated;
    }

    internal class GSDataConverter : JsonConverter<GSData>
    {
        public override GSData Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
            (GSData)Parse(JsonElement.ParseValue(ref reader));

        public override void Write(Utf8JsonWriter writer, GSData value, JsonSerializerOptions options) =>
            JsonSerializer.Serialize(writer, value.BaseData, options);

        private static object Parse(JsonElement element) => element.ValueKind switch
        {
            JsonValueKind.Object => new GSData(element.EnumerateObject().ToDictionary(x => x.Name, x => Parse(x.Value))),
            JsonValueKind.Array => element.EnumerateArray().Select(Parse).ToList(),
            JsonValueKind.Number => element.GetDouble(),
            JsonValueKind.String => element.GetString(),
            JsonValueKind.True or JsonValueKind.False => element.GetBoolean(),
            _ => null,
        };
    }
}
