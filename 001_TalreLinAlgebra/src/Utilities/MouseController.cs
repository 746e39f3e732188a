using TalreLin.Algebra.App;
using UnityEngine;

namespace TalreLin.Algebra.Utilities
{
	/// <summary>
	/// Turns the pointer read through MouseFingerAdv into gesture events, one per frame at most, with m_DoEmit
	/// set in that frame: DragStart once a press has moved m_DragMinDist pixels, DragMove every frame while it is
	/// held, DragEnd on release; a release without movement gives Clic, or DoubleClic when the press followed a
	/// Clic closely; a still press held m_LongHoldDelay gives LongHold.
	/// </summary>
	public class MouseController
	{
		public enum Type { Clic, DoubleClic, LongHold, DragStart, DragMove, DragEnd, ButtonClic }

		public enum State { Waiting, Draging, AfterFirstUp }

		public enum SwipeType { Horizontal, Vertical, Diagonal }

		public enum SwipeDirection { Up, Down, Left, Right, UpLeft, UpRight, DownLeft, DownRight }

		/// <summary>
		/// m_MousePos and m_MouseStartPos are screen pixels with the origin at the top left, m_Pos and m_StartPos
		/// the same points in standard space. m_Time is the time of the press, m_RecordTime that of the event.
		/// </summary>
		public class Evt
		{
			public Type m_Type;
			public State m_State;
			public Vector2 m_MousePos;
			public Vector2 m_MouseStartPos;
			public Vector2 m_Pos;
			public Vector2 m_StartPos;
			public float m_Time;
			public float m_RecordTime;
			public int m_FingerID;
			public bool m_IsCancelled;

			public Evt Clone()
			{
				return (Evt)MemberwiseClone();
			}
		}

		public static bool m_InputBlocked = false;
		public static float m_SwipeMaxDuration = 0.3f;
		public static SwipeType m_SwipeType;
		public static SwipeDirection m_SwipeDirection;

		private static readonly SwipeDirection[] m_Sectors = { SwipeDirection.Right, SwipeDirection.DownRight, SwipeDirection.Down, SwipeDirection.DownLeft, SwipeDirection.Left, SwipeDirection.UpLeft, SwipeDirection.Up, SwipeDirection.UpRight };

		public Evt m_CurrentEvt = new Evt();
		public bool m_DoEmit;
		public Texture2D m_TouchPosTex;

		// The event of the last press; m_CurrentEvt can be replaced by a replayed one.
		private Evt m_Evt;

		private readonly AppStatusManager appStatusManager;
		private const float m_DoubleClicDelay = 0.35f;
		private const float m_LongHoldDelay = 1f;
		private float m_DragMinDist = 10f;
		private float m_DoubleClicDist = 40f;
		private float m_LastUpTime;
		private bool m_Pressed;
		private bool m_Dragging;
		private bool m_SecondPress;
		private bool m_HoldDone;

		public MouseController(AppStatusManager appStatusManager)
		{
			this.appStatusManager = appStatusManager;
			m_Evt = m_CurrentEvt;
		}

		/// <summary>
		/// Scales the pixel distances from the 1024x768 reference to the screen; small screens get half again.
		/// </summary>
		public void AdaptToScreen()
		{
			float f = GUIUtility.AdaptScreenHeightFactor() * (appStatusManager != null && appStatusManager.screen == AppStatusManager.Screen.Small ? 1.5f : 1f);
			m_DragMinDist = 10f * f;
			m_DoubleClicDist = 40f * f;
		}

		public void OverrideCurrentEvent(Evt _Evt)
		{
			m_CurrentEvt = _Evt;
		}

		public void Update()
		{
			m_DoEmit = false;
			if (MouseFingerAdv.InputButtonDown())
			{
				Vector2 start = ToGuiPos(MouseFingerAdv.InputPos());
				m_SecondPress = m_Evt.m_State == State.AfterFirstUp && Time.time - m_LastUpTime < m_DoubleClicDelay
					&& Vector2.Distance(start, m_Evt.m_MouseStartPos) < m_DoubleClicDist;
				// Each press gets its own event, so events handed out before are left as they were.
				m_CurrentEvt = m_Evt = new Evt { m_State = State.Draging, m_Time = Time.time, m_FingerID = MouseFingerAdv.m_MasterFinger };
				m_Evt.m_MouseStartPos = start;
				m_Evt.m_StartPos = GUIUtility.AdaptScreenToIpad(start);
				m_Pressed = true;
				m_Dragging = false;
				m_HoldDone = false;
			}
			if (!m_Pressed)
			{
				// The frame after a release the gesture is over; an unanswered Clic stops waiting for a second tap.
				if (m_Evt.m_State == State.Draging || (m_Evt.m_State == State.AfterFirstUp && Time.time - m_LastUpTime > m_DoubleClicDelay))
					m_Evt.m_State = State.Waiting;
				return;
			}

			Vector2 pos = MouseFingerAdv.InputPos();
			if (pos.x != -1f || pos.y != -1f)
			{
				m_Evt.m_MousePos = ToGuiPos(pos);
				m_Evt.m_Pos = GUIUtility.AdaptScreenToIpad(m_Evt.m_MousePos);
			}
			m_Evt.m_RecordTime = Time.time;
			// Blocked input ends the press as a cancelled one.
			m_Evt.m_IsCancelled = m_InputBlocked;
			bool up = m_InputBlocked || MouseFingerAdv.InputButtonUp();
			m_Pressed = !up;

			if (!m_Dragging && Vector2.Distance(m_Evt.m_MousePos, m_Evt.m_MouseStartPos) > m_DragMinDist)
			{
				m_Dragging = true;
				// Released in this same frame: RlRuleMgr makes the missing DragStart from the DragEnd.
				if (!up)
				{
					Emit(Type.DragStart);
					return;
				}
			}
			if (m_Dragging)
			{
				Emit(up ? Type.DragEnd : Type.DragMove);
			}
			else if (up && !m_HoldDone && !m_InputBlocked)
			{
				Emit(m_SecondPress ? Type.DoubleClic : Type.Clic);
				m_Evt.m_State = m_SecondPress ? State.Waiting : State.AfterFirstUp;
				m_LastUpTime = Time.time;
			}
			else if (!up && !m_HoldDone && Time.time - m_Evt.m_Time > m_LongHoldDelay)
			{
				m_HoldDone = true;
				Emit(Type.LongHold);
			}
		}

		/// <summary>
		/// Debug view: the pointer trail MouseFingerAdv keeps, drawn with m_TouchPosTex.
		/// </summary>
		public void OnGui()
		{
			if (m_TouchPosTex == null)
				return;
			foreach (MouseFingerAdv.TouchPosInfo info in MouseFingerAdv.m_LTouchPosInfo)
				GUI.DrawTexture(new Rect(info.m_Pos.x - 8f, Screen.height - info.m_Pos.y - 8f, 16f, 16f), m_TouchPosTex);
		}

		/// <summary>
		/// True while the gesture is no older than m_SwipeMaxDuration. It also sets m_SwipeDirection and m_SwipeType
		/// from the start of the event to its position (45 degree sectors, y growing downward), which the swipe
		/// rules read right after.
		/// </summary>
		public static bool HasSwipeTiming(Evt _Evt)
		{
			Vector2 d = _Evt.m_Pos - _Evt.m_StartPos;
			int sector = Mathf.RoundToInt(Mathf.Atan2(d.y, d.x) / (Mathf.PI / 4f)) & 7;
			m_SwipeDirection = m_Sectors[sector];
			m_SwipeType = sector % 2 == 1 ? SwipeType.Diagonal : (sector % 4 == 0 ? SwipeType.Horizontal : SwipeType.Vertical);
			return Time.time - _Evt.m_Time <= m_SwipeMaxDuration;
		}

		private void Emit(Type _Type)
		{
			m_CurrentEvt = m_Evt;
			m_Evt.m_Type = _Type;
			m_DoEmit = true;
			DebugManager.RegisterTouch(m_Evt);
		}

		private static Vector2 ToGuiPos(Vector2 _InputPos)
		{
			return new Vector2(_InputPos.x, Screen.height - _InputPos.y);
		}
	}
}
