/*
 * Shared Json.NET settings: no type names are written, members that are null or hold their type
 * default are omitted on write, and two converters store booleans as 1/0 and read floats
 * leniently.
 */
using Unity.Components.Logs;

public class GlobalSettings
{
	public const string CONFIG_FILE = "configs/config.json";

	static Newtonsoft.Json.JsonSerializerSettings _serializerSettings = new Newtonsoft.Json.JsonSerializerSettings {
		TypeNameHandling = Newtonsoft.Json.TypeNameHandling.None,
		NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore,
		DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Ignore,
		Converters = new System.Collections.Generic.List<Newtonsoft.Json.JsonConverter>() { new BoolConverter(), new FloatConverter() }
	};
	public static Newtonsoft.Json.JsonSerializerSettings SerializerSettings { get { return _serializerSettings; } }


	public class BoolConverter : Newtonsoft.Json.JsonConverter
	{
		public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer) {
			// Writes true as 1 and false as 0.
			writer.WriteValue((bool)value ? 1 : 0);
		}
		public override object ReadJson(Newtonsoft.Json.JsonReader reader, System.Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer) {
			// True when the token's text is "1" or the token is boolean true. Anything else,
			// including 0 or the string "true", reads as false.
			return (string.Equals(reader.Value.ToString(), "1") || true.Equals(reader.Value));
		}
		public override bool CanConvert(System.Type objectType) { return (objectType == typeof(bool)); }
	}
	public class FloatConverter : Newtonsoft.Json.JsonConverter
	{
		public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer) {
			writer.WriteValue(  (float)value  );
		}
		public override object ReadJson(Newtonsoft.Json.JsonReader reader, System.Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer) {
			float val = 0f;
			// TryParse uses the current culture; text it cannot parse gives 0 instead of an error.
			float.TryParse( reader.Value.ToString() , out val);
			return val;
		}
		public override bool CanConvert(System.Type objectType) { return (objectType == typeof(float)); }
	}
}
