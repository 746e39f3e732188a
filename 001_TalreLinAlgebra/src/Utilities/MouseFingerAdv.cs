/*
 * Tracks a single "master" finger so that press, hold and release queries follow the same touch
 * across frames, with the mouse "Fire1" button as the non-touch path chosen by
 * MouseFinger.m_IsMultiTouch. A press query stores the finger id in m_MasterFinger, and later
 * hold, release and position queries look only at that id; nothing in this class sets it back to
 * -1. InputButtonDown without a rect can require the press to land inside one of the event rects
 * stored by SetLEventRect. Separately, UpdateToucheSlide tracks a slide finger whose vertical
 * movement getSlideValue reads, and positions read through InputPos are kept in a short debug
 * history.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Levels;


namespace TalreLin.Algebra.Utilities
{
	public class MouseFingerAdv
	{
		
		/// <summary>
		/// One entry of the debug position history: the raw screen position and the touch phase it
		/// was read with. Mouse reads are stored with the Moved phase.
		/// </summary>
		public class TouchPosInfo
		{
			
			public Vector2    m_Pos;
			
			public TouchPhase m_TouchPhase;
			
			public TouchPosInfo( Vector2 _pos,TouchPhase _tp )
			{
				
				m_Pos           = _pos;
				
				m_TouchPhase    = _tp ;
			}
		}
		/// <summary>
		/// fingerId of the touch that started the current press, or -1 while none has been
		/// captured.
		/// </summary>
		public static int                   m_MasterFinger        = -1;
		/// <summary>
		/// When true, InputButtonDown only accepts a new touch that lands inside one of
		/// m_LEventRect; when false, any new touch is taken.
		/// </summary>
		public static bool                  m_EventRectForced     = true ;
		/// <summary>
		/// Event rects already enlarged and converted to screen space by SetLEventRect, in
		/// top-left-origin coordinates.
		/// </summary>
		public static List<Rect>            m_LEventRect          = new List<Rect>();
		//  slide pour bouger differentes choses
		public static Vector2               SlideStart            = Vector2.zero;
		public static Vector2               SlideEnd              = Vector2.zero;
		/// <summary>
		/// fingerId followed by UpdateToucheSlide, or -1 when no slide is in progress.
		/// </summary>
		public static int                   m_SlideID             = -1;
		//  store position pour debug io
		public static int                   m_NbTouchPos          = 200;
		/// <summary>
		/// Filled only in Debug editor mode.
		/// </summary>
		public static List<TouchPosInfo>    m_LTouchPosInfo       = new List<TouchPosInfo>();
		public static float           SlideValue;
		private static void StoreTouchPos( Vector2 _pos , TouchPhase _tp )
		{
		    if( AppStatusManager.editorMode == AppStatusManager.EditorMode.Debug )
			{
				m_LTouchPosInfo.Add( new TouchPosInfo( _pos , _tp ) );
			 
				// Once the 101st entry is added the oldest one is removed, so the list holds the
				// latest 100 reads.
				if( m_LTouchPosInfo.Count > 100 )
				{
					m_LTouchPosInfo.RemoveAt( 0 );
				}
			}
		}

		/// <summary>
		/// Returns the raw bottom-left-origin position of the master finger, or the mouse position.
		/// With touch input and no captured master finger, or when that finger is gone, it returns
		/// (-1, -1).
		/// </summary>
		public static Vector2  InputPos()
		{
			if( MouseFinger.m_IsMultiTouch == true )
			{
				if( m_MasterFinger != -1  )
				{
					foreach (Touch touch in Input.touches  )
					{
						if( touch.fingerId == m_MasterFinger )
						{
							StoreTouchPos( touch.position , touch.phase );

							return touch.position;
						}
					}
				}
			}
			else
			{
				StoreTouchPos( Input.mousePosition , TouchPhase.Moved );

				return  Input.mousePosition;
			}
			return  new Vector2( -1 , -1 );
		}

		/// <summary>
		/// Starts a press. With touch input, the first Began touch becomes the master finger, and
		/// the call returns false while a master finger is already held.
		/// </summary>
		public static bool InputButtonDown()
		{
			if (MouseController.m_InputBlocked)
			{
				return false;
			}

			if (MouseFinger.m_IsMultiTouch == true)
			{
				if (m_MasterFinger == -1)
				{
					// chercher le premier finger appuye 
					foreach (Touch touch in Input.touches)
					{
						if (m_MasterFinger == -1)
						{
							if (touch.phase == TouchPhase.Began)
							{
							
								if( m_EventRectForced == false )
								{
									m_MasterFinger = touch.fingerId;
									return true;
								}

								// The first Began touch decides the call: if it misses every event
								// rect, false is returned without trying other new touches.
								Vector2 pos   = touch.position;
						
								pos.y = Screen.height - pos.y;
							

								foreach( Rect r in m_LEventRect )
								{
									if( r.Contains( pos ) )
									{
										m_MasterFinger = touch.fingerId;
										return true;
									}
								}
								//  on test tout les rect des evenments
								return false;
							}
						}
					}
				}
			}
			else
			{
				if (Input.GetButtonDown("Fire1"))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Same capture as InputButtonDown, but the new touch must lie inside _rect; here every
		/// Began touch is tried until one lands inside.
		/// </summary>
		public static bool InputButtonDown(Rect _rect)
        {
            if (MouseController.m_InputBlocked)
            {
                return false;
            }

			if( MouseFinger.m_IsMultiTouch == true )
			{
				if (m_MasterFinger == -1)
				{
					// chercher le premier finger appuye 
					foreach (Touch touch in Input.touches)
					{
						if (m_MasterFinger == -1)
						{
							if (touch.phase == TouchPhase.Began)
							{
								
								Vector2 pos   = touch.position;
								
								pos.y = Screen.height - pos.y;

								if( _rect.Contains( pos ) )
								{
									m_MasterFinger = touch.fingerId;
									
									return true;
								}
							}
						}
					}
				}
			}
			else
			{
				if( Input.GetButtonDown( "Fire1" ) )
				{
					Vector2 pos   = Input.mousePosition;
					
					pos.y = Screen.height - pos.y;
					
					if( _rect.Contains( pos ) )
					{
						return true;
					}
				}
			}
			return false;
		}

        /// <summary>
        /// Reports the end of the master press: true when the master finger has Ended or Canceled,
        /// or is no longer among Input.touches.
        /// </summary>
        public static bool InputButtonUp()
        {
			if (MouseController.m_InputBlocked)
			{
				return false;
			}

			if( MouseFinger.m_IsMultiTouch == true )
			{
				if( m_MasterFinger != -1 )
				{
					bool bFingerExist = false;

					foreach ( Touch touch in Input.touches )
					{
						if( touch.fingerId == m_MasterFinger )
						{
							bFingerExist		= true;

							if ( ( touch.phase == TouchPhase.Ended ) ||
								 ( touch.phase == TouchPhase.Canceled ) )
							{
								return true;
							}
						}
					}

					// A finger that disappears between frames without an Ended phase is still
					// treated as released.
					if( bFingerExist == false )
					{
						return true;
					}
				}
				else
				{
					return true;
					//  m_MasterFinger == -1 pas de finger ??? depart de l'app avec un button encore appuye
				}
			}
			else
			{
				if ( Input.GetButtonUp( "Fire1" ) )
				{
					return true;
				}
			}
            return false;
        }

		/// <summary>
		/// Release test inside _rect: the master finger must have Ended or Canceled at a point in
		/// the rect. Unlike InputButtonUp, a missing master finger gives false.
		/// </summary>
		public static bool InputButtonUp(Rect _rect)
		{
			if (MouseController.m_InputBlocked)
			{
				return false;
			}

			if ( MouseFinger.m_IsMultiTouch == true )
			{
				if( m_MasterFinger != -1 )
				{
					foreach( Touch touch in Input.touches )
					{
						if( touch.fingerId == m_MasterFinger )
						{
							if( touch.phase == TouchPhase.Ended  ||
							    touch.phase == TouchPhase.Canceled)
							{
								Vector2 pos   = touch.position;
								
								pos.y = Screen.height - pos.y;
								
								if( _rect.Contains( pos ) )
								{
									return true;
								}
							}
						}
					}
				}
			}
			else
			{
				if( Input.GetButtonUp( "Fire1" ) )
				{
					Vector2 pos   = Input.mousePosition;
					
					pos.y = Screen.height - pos.y;
					
					if( _rect.Contains( pos ) )
					{
						return true;
					}	
				}
			}
			return false;
		}

		/// <summary>
		/// True while a touch with this id is present and not Canceled, so the Began and Ended
		/// phases also count as touching.
		/// </summary>
		public static bool CheckStillTouching( int _touchID )
		{
			foreach (Touch touch in Input.touches)
			{
				if( touch.fingerId == _touchID )
				{
					if( touch.phase != TouchPhase.Canceled )
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Replaces the event rects. Each one is grown by a quarter of AppStatusManager.CardSize
		/// and then adapted to the screen, so InputButtonDown compares touches against the
		/// converted rects.
		/// </summary>
		public static void SetLEventRect( List<Rect> _Lrect )
		{
			if( m_LEventRect != null )
			{
				m_LEventRect.Clear();
			}

			m_LEventRect.AddRange( _Lrect );


			float FMatchSize = AppStatusManager.CardSize / 4f;

			for( int i = 0; i < m_LEventRect.Count; i ++ )
			{
				Rect tmprec = m_LEventRect[i];
				{
					// The rect is expanded before AdaptToScreenRect, so the margin is in the same
					// units as the incoming rects.
					tmprec = GeometryUtility.ExpandRect( tmprec , FMatchSize );
					tmprec = GUIUtility.AdaptToScreenRect( tmprec , false );
				}
				m_LEventRect[ i ] = tmprec;
			}
		}

		/// <summary>
		/// Hold test for the master finger: true only in the Moved or Stationary phase, so the
		/// frames where it begins or ends return false.
		/// </summary>
		public static bool InputButton()
		{
			if (MouseController.m_InputBlocked)
			{
				return false;
			}

			if( MouseFinger.m_IsMultiTouch == true )
			{
				if( m_MasterFinger != -1 )
				{
					foreach( Touch touch in Input.touches )
					{
						if( touch.fingerId == m_MasterFinger )
						{
							if( touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary )
							{
								return true;
							}
						}
					}
				}
				else
				{
					return false;
				}
			}
			else
			{
				if( Input.GetButton( "Fire1" ) )
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Same hold test, with the master finger's flipped position also required to lie inside
		/// _rect.
		/// </summary>
		public static bool InputButton( Rect _rect )
		{
			if (MouseController.m_InputBlocked)
			{
				return false;
			}

			if( MouseFinger.m_IsMultiTouch == true )
			{
				if( m_MasterFinger != -1 )
				{
					foreach( Touch touch in Input.touches )
					{
						if( touch.fingerId == m_MasterFinger )
						{
							if( touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary )
							{
								Vector2 pos   = touch.position;
								
								pos.y = Screen.height - pos.y;
								
								if( _rect.Contains( pos ) )
								{
									return true;
								}
							}
						}
					}
				}
				else
				{
					return false;
				}
			}
			else
			{
				if( Input.GetButton( "Fire1" ) )
				{
					Vector2 pos   = Input.mousePosition;
					
					pos.y = Screen.height - pos.y;
					
					if( _rect.Contains( pos ) )
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the first moving or stationary touch, or the held mouse, as fractions of the
		/// screen with y measured from the top. On a 1920x1080 screen, (960, 270) from the bottom
		/// gives (0.5, 0.75). It does not use the master finger.
		/// </summary>
		public static Vector2 GetTouchPosRatio()
		{
			if( MouseFinger.m_IsMultiTouch == true )
			{
				foreach( Touch touch in Input.touches )
				{
					if( touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary )
					{
						Vector2 pos   = touch.position;
						
						pos.y = Screen.height - pos.y;
						
						pos.x = pos.x / Screen.width;
						pos.y = pos.y / Screen.height;

						return pos;
					}
				}
			}
			else
			{
				if( Input.GetButton( "Fire1" ) )
				{
					Vector2 pos   = Input.mousePosition;
					
					pos.y = Screen.height - pos.y;
					
					pos.x = pos.x / Screen.width;
					pos.y = pos.y / Screen.height;

					return pos;
				}
			}
			// With nothing held, the screen centre is returned.
			return  new Vector2( 0.5f , 0.5f );
		}

		/// <summary>
		/// Updates slide tracking and always returns 0. With no slide in progress, a Began touch
		/// becomes the slide finger; if several began, the last one in the array wins. During a
		/// slide, the finger is dropped when it ends, is canceled or is no longer present.
		/// </summary>
		public static float UpdateToucheSlide()
		{
			if (m_SlideID == -1)
			{//  we're not sliding, try to detect the beginning of a slide
				foreach (Touch touch in Input.touches )
				{
					if (touch.phase == UnityEngine.TouchPhase.Began)
					{
						m_SlideID = touch.fingerId;
					}
				}
			}
			else
			{//  we're already sliding, wait till the end of it
				bool isStillTouching = false;
				foreach (Touch touch in Input.touches)
				{
					if (touch.fingerId == m_SlideID)
					{
						isStillTouching = true;    // this "slide finger" is  still touching
						if (touch.phase == UnityEngine.TouchPhase.Ended || touch.phase == UnityEngine.TouchPhase.Canceled)
						{
							m_SlideID = -1;
						}
					}
				}
				
				if (isStillTouching == false)
				{//  something happened to the slide finger (... but this normally never happens)
					m_SlideID = -1;
				}
			}
			
			return 0f;
		}

        /// <summary>
        /// Returns the negated vertical movement of the slide finger since the previous frame, so a
        /// finger moving up 12 pixels gives -12. When the finger is missing or no slide is active,
        /// the last stored SlideValue is reused, so a finished slide keeps reporting its final
        /// delta.
        /// </summary>
        public static float getSlideValue()
        {
            if (m_SlideID != -1)
            {
                foreach (Touch touch in Input.touches)
                {
                    if (touch.fingerId == m_SlideID)
                    {
                        SlideValue = touch.deltaPosition.y;
                    }
                }
            }

            return -SlideValue;
        }

        private static void GUIDrawDebug()
		{
		}
	}
}
