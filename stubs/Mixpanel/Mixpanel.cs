// Stand-in for the Mixpanel analytics SDK (namespace mixpanel): Track(name[, properties]) and Value.
// Nothing is sent anywhere: each event is kept in Mixpanel.Tracked (for tests) and logged.
using System.Collections.Generic;
using UnityEngine;

namespace mixpanel
{
    public static class Mixpanel
    {
        public struct TrackedEvent
        {
            public string Name;
            public Value Properties;   // null when tracked without properties
        }

        public static readonly List<TrackedEvent> Tracked = new List<TrackedEvent>();

        public static void Track(string eventName)
        {
            Track(eventName, null);
        }

        public static void Track(string eventName, Value properties)
        {
            Tracked.Add(new TrackedEvent { Name = eventName, Properties = properties });
            Debug.Log("[Mixpanel] Track " + eventName + (properties != null ? " " + properties : ""));
        }
    }

    // An event property value: a string, number or bool, or an object of named values.
    public class Value
    {
        // The plain value (string, int, double or bool); null for an object of named values.
        public readonly object Data;
        readonly Dictionary<string, Value> fields = new Dictionary<string, Value>();

        public Value() { }

        Value(object data)
        {
            Data = data;
        }

        public Value this[string key]
        {
            get
            {
                Value value;
                return fields.TryGetValue(key, out value) ? value : null;
            }
            set { fields[key] = value; }
        }

        public static implicit operator Value(string v) { return new Value(v); }
        public static implicit operator Value(int v) { return new Value(v); }
        public static implicit operator Value(double v) { return new Value(v); }
        public static implicit operator Value(bool v) { return new Value(v); }

        public override string ToString()
        {
            if (Data != null)
            {
                if (Data is string)
                    return "\"" + Data + "\"";
                if (Data is bool)
                    return (bool)Data ? "true" : "false";
                return System.Convert.ToString(Data, System.Globalization.CultureInfo.InvariantCulture);
            }
            List<string> parts = new List<string>();
            foreach (KeyValuePair<string, Value> field in fields)
                parts.Add("\"" + field.Key + "\": " + field.Value);
            return "{" + string.Join(", ", parts) + "}";
        }
    }
}
