using UnityEngine;

namespace TalreLin.Algebra.Utilities
{
	// Helper class to manage the interaction with Sprites
	// Call all the methods manually from a MonoBehavior
	public class DBButton
	{
		/// <summary>
		/// Plain class, not a component: the owner calls Update and Draw every frame, and nothing
		/// runs on its own.
		/// </summary>
		public delegate void BtEvent();
		public delegate void BtEventArg(DBButton _bt);
		
		public float m_AngleRotDegree = 0.0f;
		public string m_BtName;
		public bool m_Greyed = false;
		public Texture2D m_Texture;
		public Texture2D m_ClickedTexture;
		public Texture2D m_GreyedTexture;
		
		public int m_Layer = 0;
		public Vector2 m_Position;
		public Vector2 m_Size;
		
		public bool m_SelfDraw = true;
		public bool m_Visible = true;
		public bool m_Activated = true;
		
		public float m_ReleaseTime = 1.0f;
		
		public bool m_HasBeenClicked = false;
		private float m_Timer = 0.0f;
		public Vector2 m_BtPixelInset = Vector2.zero;
		public Vector2 m_Scale = Vector2.one;
		
		public event BtEvent InputDown;
		public event BtEventArg InputDownArg;
		
		public event BtEvent InputUp;
		public event BtEvent Input;
		public event BtEvent OnInputExit;
		public event BtEvent BTUpdate; 

		public DBButton()
		{
		}

        public DBButton(string _name)
        {
            m_BtName = _name;

            // reset inputs
            m_HasBeenClicked = false;
        }
		
		public DBButton(string _name, Vector2 _pos, Vector2 _size)
		{
			m_BtName = _name;
			m_Position = _pos;
			m_Size = _size;
			
			// reset inputs
			m_HasBeenClicked = false;
		}
		
		public DBButton(string _name, Vector2 _pos, Vector2 _size, Texture2D _texture, Texture2D _greyedTexture = null, Texture2D _clickedTexture = null)
		{
			m_BtName 	= _name;
			m_Position 	= _pos;
			m_Size 		= _size;
			m_Texture 	= _texture;
			// Without a pressed texture the normal one stands in, so Draw's pressed/normal branch
			// still has two textures to choose from.
			if(_clickedTexture != null)
			{
				m_ClickedTexture = _clickedTexture;		
			}
			else
			{
				m_ClickedTexture = _texture;
			}
			m_GreyedTexture = _greyedTexture;
				
			// reset inputs
			m_HasBeenClicked = false;
		}
		
		
		/// <summary>
		/// The rect's x and y become m_Position, so GetTrueRect reads them as screen fractions and
		/// centres the button on them.
		/// </summary>
		public DBButton(string _name, Rect _R, Texture2D _texture, Texture2D _greyedTexture = null, Texture2D _clickedTexture = null) :
			this(_name, new Vector2(_R.x, _R.y), new Vector2(_R.width, _R.height), _texture, _greyedTexture, _clickedTexture) {}
		
		/// <summary>
		/// Fires only the down events; m_HasBeenClicked and the timer stay untouched, so no up,
		/// hold or exit event follows.
		/// </summary>
		public void SimulClicked()
		{
			// throw the click event as if we had a real touch on the screen
			if(InputDown != null)
				InputDown();
			if(InputDownArg != null)
				InputDownArg(this);
		}
		
		public void Update()
		{
			if(BTUpdate != null)
				BTUpdate();
			
			// Greyed or hidden buttons ignore input entirely, though BTUpdate above still fires.
			if(!m_Greyed && m_Visible) // fait en sorte de ne pas du tout prendre en compte le bouton s'il est Greyed
			{
				// we call this a sort of stopwatch for release time
				if(m_HasBeenClicked)
				{
					// Counts only while pressed; a new press resets it to zero below.
					m_Timer += Time.deltaTime;
				}
				
				// sends down click event
				if(MouseFinger.TestButtonDown(GetTrueRect()) && (!m_HasBeenClicked))
				{
					m_HasBeenClicked = true;
					m_Timer = 0.0f;
					
					
					if(InputDown != null)
						InputDown();
					
					if(InputDownArg != null)
						InputDownArg(this);
				}
				
				// sends the up click event
				if(m_HasBeenClicked && MouseFinger.TestButtonUp(GetTrueRect()) && (InputUp != null))
				{
					InputUp();
					m_HasBeenClicked = false;
				}
				
				// finger/cursor is held down on button
				if(m_HasBeenClicked && (m_Timer > m_ReleaseTime) && (Input != null))
				{
					Input();
				}			
				
				// sends the exit click event
				// if finger is not on the button, we consider it as exited 
				// (this is to prevent buttons from ghosting after finger has slid from the button)
				if(m_HasBeenClicked && !MouseFinger.TestButton(GetTrueRect()))
				{
					// This check runs after the others, so a pointer that slid off the rect ends
					// the press before the next frame's up or hold checks.
					if(OnInputExit != null)
						OnInputExit();
					
					m_HasBeenClicked = false;
				}
			}
		}
		
		/// <summary>
		/// put this method to be sure no more events will be sent, and to maybe unload some textures
		/// </summary>
		public virtual void DestroyBt()
		{
				
		}
		
		public virtual void Draw()
		{
			// Set from m_Layer; GUI.depth orders drawing between OnGUI scripts.
			GUI.depth = m_Layer;
			
			if(m_AngleRotDegree != 0.0f)
			{
				// Rotates the whole GUI matrix around the button centre; the inverse rotation at
				// the end must stay so later GUI calls are not rotated too.
				UnityEngine.GUIUtility.RotateAroundPivot(m_AngleRotDegree, GetTrueRect().center);
			}
			
			// draw the greyed button if greyed
			if(m_Greyed && m_GreyedTexture != null)
			{
				GUI.DrawTexture(GetTrueRect(), m_GreyedTexture);
			}
			else
				// draw the clicked/normal buttons if it's not greyed
				if((m_Texture != null) && (m_ClickedTexture != null))
				{
					GUI.DrawTexture(GetTrueRect(), m_HasBeenClicked ? m_ClickedTexture : m_Texture);
				}
				else
					// draw the normal button if nothing else
					if(m_Texture != null)
					{
						GUI.DrawTexture(GetTrueRect(), m_Texture);
					}
			
			if(m_AngleRotDegree != 0.0f)
			{
				UnityEngine.GUIUtility.RotateAroundPivot(-m_AngleRotDegree, GetTrueRect().center);
			}
		}
		
		// returns the final rect after calculation
		public Rect GetTrueRect()
		{
			// m_Position is a fraction of GUIUtility.IpadScreen and marks the centre. E.g.
			// IpadScreen.x 1000, position 0.5, size 200, scale 1: x = 500 - 100 = 400, width 200.
			Rect me = new Rect(GUIUtility.IpadScreen.x * m_Position.x - m_Size.x * m_Scale.x / 2.0f + m_BtPixelInset.x, 
		                   	GUIUtility.IpadScreen.y * m_Position.y - m_Size.y * m_Scale.y / 2.0f + m_BtPixelInset.y, 
		                   	m_Size.x * m_Scale.x, 
		                   	m_Size.y * m_Scale.y);

			return GUIUtility.AdaptToScreenRect(me, false);
		}
		
		/// <summary>
		/// Same rect as GetTrueRect, without AdaptToScreenRect.
		/// </summary>
		public Rect GetTrueRect2 ()
		{
			Rect me = new Rect (GUIUtility.IpadScreen.x * m_Position.x - m_Size.x * m_Scale.x / 2.0f + m_BtPixelInset.x,
			                   GUIUtility.IpadScreen.y * m_Position.y - m_Size.y * m_Scale.y / 2.0f + m_BtPixelInset.y,
			                   m_Size.x * m_Scale.x,
			                   m_Size.y * m_Scale.y);
			
			return me;
		}
	}
}
