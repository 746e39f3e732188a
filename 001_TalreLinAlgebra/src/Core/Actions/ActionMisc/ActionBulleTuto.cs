/*
 * Shows a tutorial bubble texture above the first "x" or "-x" card of the equation line, with a
 * message drawn rotated inside it. StartAction places the bubble from that card's rect. DoAction
 * and OnGUI both end the action on a press inside the cancel rect, and DoAction also ends it after
 * m_Duration seconds unless the duration is -1. Once the flag drops, the next DoAction or OnGUI
 * returns false.
 */
using System;
using UnityEngine;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Equations;
using static TalreLin.Algebra.Core.Equations.CardGroup;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using static TalreLin.Algebra.Utilities.Interpolation;
using GeometryUtility = TalreLin.Algebra.Utilities.GeometryUtility;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
    public class ActionBulleTuto : ActionBase
    {
        public bool m_DoAction = false;

        /// <summary>
        /// Loaded when the action is constructed, not when it starts.
        /// </summary>
        public Texture2D m_Bulle = (Texture2D)Resources.Load("Images/Tutorial/tuto1");
        public Rect m_RctBulle = new Rect(0, 0, 0, 0);

        public ActionStandard.ActionDelegate m_CustomAct = new ActionStandard.ActionDelegate();
        public string m_Message = "";

        public Rect m_RctCancel;
        /// <summary>
        /// -1 means no timeout; only a press closes the bubble then.
        /// </summary>
        private float m_Duration = -1f;
        private float m_StartTime;

        public ActionBulleTuto(string _message,float _duration=-1f)
        {
            m_Message = _message;
            m_Duration = _duration;
            // The cancel area is the full screen passed through ZoomRect with factor 0.7.
            m_RctCancel = new Rect(0, 0, Screen.width, Screen.height);
            m_RctCancel = GeometryUtility.ZoomRect(m_RctCancel, 0.7f);
        }

        public override void StartAction()
        {
            m_DoAction = true;

            var L = LevelController.instance.GetEqtLine().GetEqCard();
            Card CardOk = null;
            // Takes the first matching card in line order and stops there.
            for (int i = 0; i < L.Count; i++)
                if (L[i] is CardElementString)
                    if ((L[i] as CardElementString).m_StrValue == "x" || (L[i] as CardElementString).m_StrValue == "-x")
                    {
                        CardOk = L[i];
                        break;
                    }

            // With no "x" card, m_RctBulle keeps its zero-size initial value.
            if (CardOk != null)
            {
                // Places the bubble's horizontal centre on the card's x and its bottom edge on the
                // card's y. For example, a card at (300, 500) with a 200 × 150 bubble gives a
                // bubble at (200, 350).
                m_RctBulle.x = CardOk.m_WG2.x - m_Bulle.width / 2f;
                m_RctBulle.y = CardOk.m_WG2.y - m_Bulle.height;
                m_RctBulle.width = m_Bulle.width;
                m_RctBulle.height = m_Bulle.height;
            }

            m_StartTime = Time.time;
        }

        public override bool DoAction()
        {
            if (!m_DoAction)
            {
                EndAction();
                return false;
            }
            
            // Exact comparison against the -1 sentinel; any other value is a timeout in seconds.
            if (m_Duration != -1f && Time.time - m_StartTime >= m_Duration)
                m_DoAction = false;

            if (MouseFingerAdv.InputButtonDown(m_RctCancel))
                m_DoAction = false;

            return true;
        }

        public override void EndAction()
        {
        }

        public override bool OnGUI()
        {
            // The press is also checked during GUI events, so the bubble closes before it is drawn
            // again.
            if (MouseFingerAdv.InputButtonDown(m_RctCancel))
                m_DoAction = false;

            if (!m_DoAction)
            {
                EndAction();
                return false;
            }

            // The skin, colour and label alignment are saved here and restored below, so other GUI
            // code is unaffected.
            var TG = GUI.skin;
            GUI.skin.font = FontManager.GetFont(FontManager.Type.Tuto, 3).font;

            GUI.DrawTexture(GUIUtility.AdaptToScreenRect(m_RctBulle, false), m_Bulle);
            // The text area is the bubble with its height cut to 95 %, then zoomed by 0.82.
            var RT = GeometryUtility.ZoomRect(new Rect(m_RctBulle.x, m_RctBulle.y, m_RctBulle.width, m_RctBulle.height * 0.95f), 0.82f);
            Color Ct = GUI.color;
            GUI.color = Color.white;
            RT = GUIUtility.AdaptToScreenRect(RT, false);
            TextAnchor TA = GUI.skin.label.alignment;
            GUI.skin.label.alignment = TextAnchor.MiddleCenter;
            // Tilts the label by -12 around its centre; the +12 rotation below undoes it for the
            // GUI drawn afterwards.
            UnityEngine.GUIUtility.RotateAroundPivot(-12, RT.center);
            GUI.Label(RT, m_Message);
            UnityEngine.GUIUtility.RotateAroundPivot(12, RT.center);
            GUI.skin.label.alignment = TA;
            GUI.color = Ct;

            GUI.skin = TG;

            return true;
        }
    }
}
