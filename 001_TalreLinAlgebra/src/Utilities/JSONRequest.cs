using System;
using System.Collections.Generic;

namespace TalreLin.Algebra.Utilities
{
	/// <summary>
	/// Reads typed fields from a decoded JSON object.
	/// </summary>
	public class JSONRequest
	{
		private readonly Dictionary<string, object> m_Data;

		public JSONRequest(Dictionary<string, object> _Data)
		{
			m_Data = _Data;
		}

		public float OptionalFloatField(string _Key, float _Default)
		{
			object value;
			return m_Data != null && m_Data.TryGetValue(_Key, out value) && value != null ? Convert.ToSingle(value) : _Default;
		}
	}
}
