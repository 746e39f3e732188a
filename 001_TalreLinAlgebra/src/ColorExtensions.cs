/*
 * Converts a Unity Color to and from a string-keyed dictionary with the keys "r", "g", "b" and
 * "a", so it can be stored as JSON-style data.
 */
using UnityEngine;
using System.Collections.Generic;
using TalreLin.Algebra.Utilities;

namespace TalreLin.Algebra
{
	public static class ColorExtensions
	{
		/// <summary>
		/// Fallback channel values for DecodeJson when a key is not found. Set it just before a
		/// DecodeJson call to use a different default.
		/// </summary>
		public static Color m_ColorDefault = Color.black;
		
		public static Dictionary<string, object> ToJson(this Color _col)
		{
			Dictionary<string, object> newDico = new Dictionary<string, object>();
			
			newDico.Add("r", _col.r);
			newDico.Add("g", _col.g);
			newDico.Add("b", _col.b);
			newDico.Add("a", _col.a);
			
			return newDico;
			
		}
		
		public static Color DecodeJson(this Color _col, Dictionary<string, object> _dico)
		{
			Color col = Color.black;
			
			JSONRequest req = new JSONRequest(_dico);
			col.r = req.OptionalFloatField("r", m_ColorDefault.r);
			col.g = req.OptionalFloatField("g", m_ColorDefault.g);
			col.b = req.OptionalFloatField("b", m_ColorDefault.b);
			col.a = req.OptionalFloatField("a", m_ColorDefault.a);
			// Resetting to black after every decode means a custom default applies to one
			// DecodeJson call only.
			m_ColorDefault = Color.black;
			return col;
		}
	}
}
