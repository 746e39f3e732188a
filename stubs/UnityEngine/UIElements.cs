// Stand-in for UnityEngine.UI (Button, Text, Image and their bases; UIBehaviour is in EventSystems.cs) and
// UnityEngine.Events.UnityEvent/UnityAction (Unity engine, not served here): widgets keep their values; a host clicks a
// Button by calling button.onClick.Invoke().
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		readonly List<UnityAction> m_Listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) => m_Listeners.Add(call);
		public void RemoveAllListeners() => m_Listeners.Clear();
		public void Invoke() { foreach (var l in m_Listeners.ToArray()) l(); }
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;
	using UnityEngine.EventSystems;

	public class Graphic : UIBehaviour { }
	public class MaskableGraphic : Graphic { }
	public class Selectable : UIBehaviour { }

	public class Button : Selectable
	{
		public UnityEvent onClick { get; set; } = new UnityEvent();
	}

	public class Text : MaskableGraphic
	{
		public string text { get; set; }
		public Font font { get; set; }
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite { get; set; }
	}
}
