using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalreLin.Algebra.Utilities
{
	/// <summary>
	/// JSON text to plain objects and back. Objects read as Dictionary&lt;string, object&gt;, arrays as
	/// List&lt;object&gt;, whole numbers as int (long when too big), other numbers as double.
	/// </summary>
	public static class Json
	{
		public static object Deserialize(string json)
		{
			using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
			{
				return ToObject(JToken.ReadFrom(reader));
			}
		}

		public static string Serialize(object value, bool pretty = false)
		{
			return JsonConvert.SerializeObject(value, pretty ? Formatting.Indented : Formatting.None);
		}

		private static object ToObject(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					return ((JObject)token).Properties().ToDictionary(property => property.Name, property => ToObject(property.Value));
				case JTokenType.Array:
					return token.Select(ToObject).ToList();
				case JTokenType.Integer:
					var number = token.Value<long>();
					return number >= int.MinValue && number <= int.MaxValue ? (object)(int)number : number;
				default:
					return ((JValue)token).Value;
			}
		}
	}
}
