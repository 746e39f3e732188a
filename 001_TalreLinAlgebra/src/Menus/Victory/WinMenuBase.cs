/*
 * Default win menu with no visuals: it finishes at once, and its Open, Close, OnGUI and OnDestroy
 * do nothing.
 */
using UnityEngine;

namespace TalreLin.Algebra.Menus.Victory
{
	public class WinMenuBase 
	{
		/// <summary>
		/// Play-next button rect in GUI coordinates, filled in by subclasses.
		/// </summary>
		public Rect m_RButtonPlayNext;
	
		public virtual void Open(int _Level, bool _DoTransform)
		{
		}

		public virtual void Close()
		{
		}
	
		public virtual bool HasFinished()
		{
			return true;
		}

		public virtual void OnGUI()
		{
		}
		
		public virtual void OnDestroy()
		{
		}

		public virtual bool IsButtonPlayerEnabled()
		{
			return true;
		}
	}
}
