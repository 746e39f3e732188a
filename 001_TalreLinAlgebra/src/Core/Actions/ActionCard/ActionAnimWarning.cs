/*
 * Shows a single still image at a given position and zoom for a set time, using ActionAnim with
 * one frame whose delay equals the whole duration. The texture is loaded on each construction; if
 * it is not found, only a warning is logged and no animation is created. The three action calls
 * are forwarded to the wrapped ActionAnim.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Algebra.Utilities;

namespace TalreLin.Algebra.Core.Actions.ActionCard
{
    public class ActionAnimWarning : ActionCardBase
    {
        public ActionAnim m_Anim;
        private static List<Texture2D> m_LTex = null;

        public ActionAnimWarning(Vector2 _Pos, Vector2 _Zoom, float _HowLong)
            : this(_Pos, _Zoom, _HowLong, ActionAnim.Invisible)
        {

        }

        public ActionAnimWarning(Vector2 _Pos, Vector2 _Zoom, float _HowLong, Color _Color)
        {
            string path = "Anims/animOubli/point";
            Texture2D tex = Resources.Load(path) as Texture2D;

            if (tex != null)
            {
                // With one frame, the frame delay is the full duration, so the image stays for the
                // whole action.
                m_Anim = new ActionAnim(_Pos, _Zoom, _HowLong, _HowLong, _Color);
                // A new list is made on each construction, so the static field only holds the most
                // recently built one.
                m_LTex = new List<Texture2D>();
                m_LTex.Add(tex);
                m_Anim.SetAnimImages(m_LTex);
            }
            else
            {
                Debug.LogWarning("texture " + path + " could not be loaded");
            }
        }

        public override void StartAction()
        {
            m_Anim.StartAction();
        }

        public override bool DoAction()
        {
            return m_Anim.DoAction();
        }

        public override bool OnGUI()
        {
            return m_Anim.OnGUI();
        }
    }
}
