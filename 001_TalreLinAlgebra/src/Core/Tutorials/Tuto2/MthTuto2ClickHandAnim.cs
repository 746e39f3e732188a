/*
 * Animates a tapping hand at m_ClickPos as a small state machine: StartAction shows the clicking
 * hand with its text, and DoAction swaps to the pointing hand after m_ClickDuration. With
 * m_OptionDoubleClick false it then returns false; otherwise it waits m_BetweenClickDuration,
 * shows the clicking hand again, and returns false after m_ClickDuration2. Every drawing step
 * clears earlier items first and restarts the timer.
 */
using TalreLin.Algebra.App;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Utilities;
using UnityEngine;
using Zenject;
namespace TalreLin.Algebra.Core.Tutorials.Tuto2 
{
	public class MthTuto2ClickHandAnim : MthTutoTextArrow
	{   // Indicates a given zone to click on with an tapping hand
       // Duration and waiting time between two claps can be adjusted 
        enum State
        {
            WaitClickingHand,
            ShowClickingHand,
            ShowPointingHand,
            ShowClickingHand2,
            ShowPointingHand2,
        }
        State m_State;
        float m_StateStartTime;

        public Vector2 m_ClickPos = Vector2.zero;
        public float m_ClickDuration = 0.25f;
        public float m_ClickDuration2 = 0.333f;
        public float m_BetweenClickDuration = 0.1f;

        public bool m_OptionDoubleClick = false;
        // If true  : Will display 2 Clap
        // If False : Will display 1 Clap

        public MthTuto2ClickHandAnim()
        {
        }

        public override void StartAction()
        {
            m_State = State.ShowClickingHand;
            PrepareClickHand();
        }
        public void PrepareClickHand()
        {
            Clear();
            Texture2D TextureHand = (Texture2D)Resources.Load("Images/Tutorial/HandClick");
            AddTexture(new Rect(m_ClickPos.x + m_TutoHandOffset.x, m_ClickPos.y + m_TutoHandOffset.y, TextureHand.width, TextureHand.height), TextureHand, 0);

            m_WaitBeforeText = 0;
            string txt = "TapIt";
            Vector2 txtPos = new Vector2(15, -30);

            // Single tap: "TapIt" at (15, -30). With double click on, the first tap keeps "TapIt"
            // but moves it to (15, -80), and the second tap uses "TapTapIt" there.
            if (m_State == State.ShowClickingHand2 || m_OptionDoubleClick)
            {
                if (m_State == State.ShowClickingHand2)
                    txt = "TapTapIt";
                txtPos = new Vector2(15, -80);
            }


            AddText(txt, m_ClickPos + txtPos, 1f, FontManager.Type.Tuto);

            base.StartAction();
            m_StateStartTime = Time.time;


            // The tap sound plays once per clicking-hand display, so twice in double-click mode.
            AudioManager.PlayClip2D("Sons/SndEff_Tuto_hand_tap", 1f);
        }
        public void ShowPointingHand()
        {
            Clear();

            Texture2D TextureHandPoint = (Texture2D)Resources.Load("Images/Tutorial/HandPoint");
            AddTexture(new Rect(m_ClickPos.x + m_TutoHandOffset.x, m_ClickPos.y + m_TutoHandOffset.y, TextureHandPoint.width, TextureHandPoint.height), TextureHandPoint, 0);
            
            base.StartAction();
            m_State = State.ShowPointingHand;
            m_StateStartTime = Time.time;

        }


        public override bool DoAction()
        {
            // The checks are not exclusive, but each transition resets m_StateStartTime to now, so
            // with non-negative durations the next check cannot pass in the same call. With the
            // defaults a double tap ends after at least 0.25 + 0.1 + 0.333 = 0.683 s.
            if (m_State == State.ShowClickingHand && Time.time > m_StateStartTime + m_ClickDuration)
            {
                ShowPointingHand();
				if (!m_OptionDoubleClick)
				{
					return false;
				}
            }
            if (m_State == State.ShowPointingHand && Time.time > m_StateStartTime + m_BetweenClickDuration)
            {
                m_State = State.ShowClickingHand2;
                PrepareClickHand();
            }
            if (m_State == State.ShowClickingHand2 && Time.time > m_StateStartTime + m_ClickDuration2)
            {
                ShowPointingHand();
                return false;
            }

            // base.DoAction runs only while the animation is still going; calls that return false
            // skip it.
            base.DoAction();
            return true;
        }
    }
}
