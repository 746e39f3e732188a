/*
 * Process-wide registry of DBButtons with deferred changes. Additions and removals are queued in
 * buttonsToAdd and buttonsToRemove, then applied at the start of Update before activated buttons
 * are updated. OnGUI draws the live list, and ClearCache applies pending removals without the rest
 * of Update.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace TalreLin.Algebra.Utilities
{
	public class ButtonManager
	{
		/// <summary>
		/// The live list that Update and OnGUI iterate. Changes are routed through the queues so
		/// these loops never see it modified mid-pass.
		/// </summary>
		public readonly List<DBButton> buttons;
		
		public readonly List<DBButton> buttonsToAdd = new List<DBButton>();
		public readonly List<DBButton> buttonsToRemove = new List<DBButton>();
		
		private static ButtonManager instance;
		
		private ButtonManager()
		{
			buttons = new List<DBButton>();
		}
		
		/// <summary>
		/// Created on first access. The private constructor keeps this the only instance.
		/// </summary>
		public static ButtonManager Instance
		{
			get {
				if (instance == null)
				{
					instance = new ButtonManager();
				}
				return instance;
			}
			
			
		}
		
		public bool AddButton(DBButton _bt)
		{
			if (_bt == null)
			{
				return false;
			}
			// Presence is checked by name, so another button with the same name is rejected. If
			// this same object is queued for removal, the add is accepted, and the next Update
			// destroys and drops it before appending it again.
			if(IsButtonPresent(_bt) == false || buttonsToRemove.Contains(_bt))
			{
				buttonsToAdd.Add(_bt);
				return true;
			}
			return false;
		}
		
		public bool IsButtonPresent(DBButton _bt)
		{
			if (_bt == null)
			{
				return false;
			}
			return IsButtonPresent(_bt.m_BtName);
		}
		
		/// <summary>
		/// Searches both the live list and pending adds. A button queued for removal still counts
		/// as present until Update runs.
		/// </summary>
		public bool IsButtonPresent(string _name)
		{
			for (int i = 0; i < buttons.Count; ++i)
			{
				if(buttons[i].m_BtName == _name)
				{
					return true;
				}
			}
			for (int i = 0; i < buttonsToAdd.Count; ++i)
			{
				if(buttonsToAdd[i].m_BtName == _name)
				{
					return true;
				}
			}
			return false;
		}
		
		public bool RemoveButton(string _name)
		{

			// If the button was only pending, the add is cancelled. Update then skips DestroyBt
			// for it because it is not in buttons.
			if(IsButtonPresent(_name) == true)
			{
				DBButton bt = GetButton(_name);
				buttonsToAdd.Remove(bt);
				buttonsToRemove.Add(bt);
				return true;
			}
			return false;
		}
		
		public bool RemoveButton(DBButton _bt)
		{
			// Short-circuits: a live button is queued directly, while a button that is not live is
			// queued only if a pending add was removed. Repeated calls queue duplicates, but
			// DestroyBt runs only while the button is still in buttons.
			if(buttons.Contains(_bt) || buttonsToAdd.Remove(_bt))
			{
				buttonsToRemove.Add(_bt);
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Bypasses the queues: the button is removed from all three lists and destroyed
		/// immediately, whichever list held it.
		/// </summary>
		public bool RemoveButtonNow(string _name)
		{
			if(IsButtonPresent(_name) == true)
			{
				DBButton bt = GetButton(_name);
				if(buttons.Contains(bt))
				{
					buttons.Remove(bt);
				}
				if(buttonsToRemove.Contains(bt))
				{
					buttonsToRemove.Remove(bt);
				}
				buttonsToAdd.Remove(bt);
				bt.DestroyBt();
				return true;
			}
			return false;
		}
		
		public DBButton GetButton(string _name)
		{
			if(IsButtonPresent(_name) == true)
			{
				// The live list is searched before pending adds, so a live match wins.
				for (int i = 0; i < buttons.Count; ++i)
				{
					if(buttons[i].m_BtName == _name)
					{
						return buttons[i];
					}
				}
				for (int i = 0; i < buttonsToAdd.Count; ++i)
				{
					if(buttonsToAdd[i].m_BtName == _name)
					{
						return buttonsToAdd[i];
					}
				}
			}
			return null;
		}

		
		public void Update()
		{
			// Removals are applied before additions. Null entries are not destroyed, but one null
			// is still removed from buttons.
			for (int i = 0; i < buttonsToRemove.Count; ++i)
			{
				if(buttonsToRemove[i]!=null && buttons.Contains(buttonsToRemove[i]))
				{
					buttonsToRemove[i].DestroyBt();
				}
				buttons.Remove(buttonsToRemove[i]);
			}
			
			buttonsToRemove.Clear();
			
			for (int i = 0; i < buttonsToAdd.Count; ++i)
			{
				buttons.Add(buttonsToAdd[i]);
			}
			
			buttonsToAdd.Clear();
			
			// Buttons added in this call are already in buttons, so they update in the same call.
			for (int i = 0; i < buttons.Count; ++i)
			{
				if(buttons[i] != null && buttons[i].m_Activated == true)
				{
					buttons[i].Update();
				}
			}
			
		}
		
		/// <summary>
		/// Only queues removals. Pending adds are left in place and still go live on the next
		/// Update.
		/// </summary>
		public void ClearAllButtons()
		{
			
			for (int i = 0; i < buttons.Count; ++i)
			{
				buttonsToRemove.Add(buttons[i]);
			}
		}
		
		public void OnGUI()
		{
			
			for (int i = 0; i < buttons.Count; ++i)
			{
				// A button is drawn here only if it is activated, visible and set to draw itself.
				if(buttons[i] != null && buttons[i].m_Activated == true && buttons[i].m_Visible == true && buttons[i].m_SelfDraw == true)
				{
					buttons[i].Draw();
				}
			}
		}
		
		public void ClearCache()
		{
			for (int i = 0; i < buttonsToRemove.Count; ++i)
			{
				if(buttons.Contains(buttonsToRemove[i]))
				{
					buttonsToRemove[i].DestroyBt();
				}
				buttons.Remove(buttonsToRemove[i]);
			}
			
			buttonsToRemove.Clear();
			
		}
	}
}
