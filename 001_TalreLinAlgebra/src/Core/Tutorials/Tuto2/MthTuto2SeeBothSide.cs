/*
 * Plays a scripted in-game info sequence in this order: a cinematic appear, a fade of the
 * "FondFade" background from opaque grey to transparent, a one-second wait, an avatar speech line,
 * and a cinematic disappear. The constructor builds the ActionSerie and sets up the background's
 * GUITexture. StartAction arms the sequence, DoAction steps it once per call, and EndAction hides
 * the background. The background is found by name, so an object called "FondFade" with that
 * GUITexture component must exist when this object is constructed.
 */
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Actions.ActionMisc;

using UnityEngine;

namespace TalreLin.Algebra.Core.Tutorials.Tuto2
{
	//--------------------------------------------------
	public class MthTuto2SeeBothSide : MthTutoBase
	//--------------------------------------------------
	{
		//----------------------------------------------
		private ActionWait				m_ActWait;
		private ActionCineStartAppear	m_ActStartCine;
		private ActionCineStartDisappear	m_ActCineDisap;
		private ActionAvatarSpeak		m_ActSpeak;
		private ActionSerie				m_ActSerie;
        private ActionDelegate          m_ActDeleg;
        private GameObject              m_TheFondFade;
        
        /// <summary>
        /// Loaded in a field initializer, so it loads when the object is constructed, not when the
        /// action starts.
        /// </summary>
        private Texture2D               m_TexFade = Resources.Load("Images/fond/Fond6a") as Texture2D;
        
        public	bool					m_DoAction;
		//----------------------------------------------
		
		//----------------------------------------------
		public MthTuto2SeeBothSide()
		//----------------------------------------------
		{
			// Fix current type
			m_Type				= Type.InGameInfo;
			
			// Action, repeated for each iteration
			m_ActSerie		= new ActionSerie();
            m_ActDeleg      = new ActionDelegate();
            // The start hook does nothing. The step hook keeps returning true while the fade runs.
            m_ActDeleg.StartActionEvent += StartCustomAction;
            m_ActDeleg.DoActionEvent += CustomDoAcion;
			m_ActWait		= new ActionWait(1);
			m_ActStartCine	= new ActionCineStartAppear(true);
			m_ActCineDisap	= new ActionCineStartDisappear(false);
			m_ActSpeak		= new ActionAvatarSpeak("Tuto2.SeeOtherSide", 6, 0, Screen.height - 180, 4, false, 5.0f, false);
			// The order of AddAction calls is the run order of the series.
			m_ActSerie.AddAction(m_ActStartCine);
            m_ActSerie.AddAction(m_ActDeleg);
            m_ActSerie.AddAction(m_ActWait);
			m_ActSerie.AddAction(m_ActSpeak);
			m_ActSerie.AddAction(m_ActCineDisap);

            m_TheFondFade       = GameObject.Find("FondFade");
            // Set elements to active
            m_TheFondFade.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().enabled = true;
            m_TheFondFade.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().texture = m_TexFade;
            // The background starts as fully opaque mid-grey; CustomDoAcion then lowers only its
            // alpha.
            m_TheFondFade.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().color   = new Color(0.5f, 0.5f, 0.5f, 1.0f);
        }
		
		//----------------------------------------------
		public override void StartAction()
		//----------------------------------------------
		{
			m_DoAction		= true;
			m_ActSerie.StartAction();
		}
        //----------------------------------------------
        public void StartCustomAction()
        //----------------------------------------------
        {
        }
        
        //----------------------------------------------
        public bool CustomDoAcion()
        //----------------------------------------------
        {
            // fade from grey to black after stars have disappeared
            Color fadeColor = m_TheFondFade.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().color;
            // Alpha drops by one third per second, so from 1.0 it reaches 0 after about 3 s. At 60
            // fps, each frame removes about 0.0056.
            fadeColor.a -= Time.deltaTime / 3.0f;
            m_TheFondFade.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().color = fadeColor;
            if(fadeColor.a <= 0.0f)
            {
                fadeColor.a = 0.0f;
                // Returning false tells the delegate action that its step is over, so the series
                // moves on to the wait.
                return false;
            }

            return true;
        }
		
		//----------------------------------------------
		public override bool DoAction()
		//----------------------------------------------
		{
			if(!m_DoAction)
			{
				// Once the series has ended, the next call ends the tutorial and reports
				// completion by returning false.
				EndAction();
				return false;
			}
			
			if(!m_ActSerie.DoAction())
			{
				m_DoAction	= false;
			}
            
            // This still returns true on the frame the series finishes; completion is reported on
            // the following call.
            return true;
		}
		
		//----------------------------------------------
		public override void EndAction()
		//----------------------------------------------
		{
            // Hide elements
            m_TheFondFade.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().color = new Color(0.5f, 0.5f, 0.5f, 0.0f);
            // Alpha is set to 0 and the component is disabled, so the background neither shows nor
            // draws.
            m_TheFondFade.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().enabled = false;
		}
	}
}
