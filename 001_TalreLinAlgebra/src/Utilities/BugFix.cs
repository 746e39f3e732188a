/*
 * Static logging and assertion helpers. LogOnce and ReportOnce print a message only the first time
 * a given ID is seen, tracked in separate static lists that are never cleared. FailIf and
 * FailIfNull throw InvalidOperationException when their condition holds.
 */
using System;
using System.Collections.Generic;

namespace TalreLin.Algebra.Utilities
{
	public class BugFix
	{
		static List<string> m_ReportedIDs = new List<string>();
		/// <summary>
		/// Kept separate from m_ReportedIDs, so one ID can be logged once and also reported once.
		/// </summary>
		static List<string> m_LoggedIDs = new List<string>();
		
		public static void LogOnce(string _LogID, string _message)
		{
			if (m_LoggedIDs.Contains(_LogID) == true)
			{
				return;
			}
			UnityEngine.Debug.Log(_LogID + " : " + _message);
			m_LoggedIDs.Add(_LogID);
		}

		public static void ReportOnce(string _ReportedID, string _message)
		{
			if (m_ReportedIDs.Contains(_ReportedID) == true)
			{
				return;
			}
			// The exception is logged, not thrown, so the caller keeps running.
			UnityEngine.Debug.LogException(new System.InvalidOperationException(_ReportedID + " : " + _message));		
			m_ReportedIDs.Add(_ReportedID);
		}

		public static void FailIf(bool _condition, string _message)
		{
			if (_condition == true)
			{
				throw new System.InvalidOperationException(_message);
			}
		}
		
		public static void FailIfNull(object _obj, string _message)
		{
			FailIf(_obj == null, _message);
		}
	}
}
