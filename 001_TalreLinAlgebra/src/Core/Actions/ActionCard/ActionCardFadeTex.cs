/*
 * Cross-fades a card to a new texture. Over the duration, the card's alpha drops from 1, while
 * OnGUI draws the new texture over the card's global position with the complementary alpha. When
 * time runs out or the fade stops early, the card takes the texture at full alpha, and the texture
 * and its name are also written to the prototype of the card, cast to CardElementString. EndAction
 * then sets the card's alpha to m_FadePourcentage.
 */
using UnityEngine;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Utilities;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Core.Actions.ActionCard
{
    public class ActionCardFadeTex : ActionCardBase
    {
        bool m_DoAction = false;
        Texture2D m_FadeTex = null;
        float m_Time = 0.0f;

        float m_StartTime;

        bool m_AbortFade = false;

        Vector2 m_SizeFadeTex = Vector2.zero;

        /// <summary>
        /// The fraction of the duration after which the fade stops early; 1 lets it run the full
        /// time.
        /// </summary>
        float m_FadePourcentage = 1.0f;

        public ActionCardFadeTex(Card _card, Texture2D _tex, float _duration, float _FadePourcentage = 1.0f)
        {
            SetCard(_card);
            m_FadeTex = _tex;
            m_Time = _duration;
            // The texture's pixel size is kept so that OnGUI draws it at that size rather than the
            // card's.
            m_SizeFadeTex.x = m_FadeTex.width;
            m_SizeFadeTex.y = m_FadeTex.height;
            m_FadePourcentage = _FadePourcentage;
        }

        public override void StartAction()
        {
            m_DoAction = true;
            m_Card.m_Color.a = 1.0f;

            m_StartTime = Time.time;

            m_AbortFade = false;
        }

        public override bool DoAction()
        {
            if (m_DoAction == false)
            {
                EndAction();
                return false;
            }
            else
            {
                // For example, with a duration of 2 s and a fraction of 0.5: at 0.6 s, fade is 0.3
                // and alpha is 0.7; at 1.0 s, fade reaches 0.5 and the abort flag is set, so the
                // next step finishes.
                if (Time.time - m_StartTime < m_Time && m_AbortFade == false)
                {
                    float fade = (Time.time - m_StartTime) / m_Time;
                    m_Card.m_Color.a = 1.0f - fade;
                    // The card's alpha never drops below 0.05 during the fade.
                    if (m_Card.m_Color.a < 0.05f)
                    {
                        m_Card.m_Color.a = 0.05f;
                    }

                    if (fade >= m_FadePourcentage)
                    {
                        m_AbortFade = true;
                    }
                }
                else
                {
                    // The finishing step still returns true; the next DoAction runs EndAction and
                    // returns false.
                    m_DoAction = false;
                    m_Card.m_Color.a = 1.0f;
                    m_Card.m_Tex = m_FadeTex;
                    ((CardElementString)m_Card).prototype.m_TexName = m_FadeTex.name;
                    ((CardElementString)m_Card).prototype.m_TexIma = m_FadeTex;
                }

                return true;
            }
        }

        public override void EndAction()
        {
            // This overrides the 1.0 set when finishing; with the default fraction of 1, the card
            // stays opaque.
            m_Card.m_Color.a = m_FadePourcentage;
        }

        public override bool OnGUI()
        {
            if (!m_DoAction)
            {
                EndAction();
                return false;
            }
            else
            {
                Color curColor = GUI.color;
                // The overlay's alpha is the complement of the card's, so one fades out as the
                // other fades in.
                curColor.a = 1.0f - m_Card.m_Color.a;
                GUI.color = curColor;

                // The rect takes its position from the card's global rect and its size from the
                // texture, and is then mapped to the screen.
                Rect TextureRect = m_Card.m_WG2;

                TextureRect.width = m_SizeFadeTex.x;
                TextureRect.height = m_SizeFadeTex.y;
                GUI.DrawTexture(GUIUtility.AdaptToScreenRect(TextureRect, false), m_FadeTex);

                // GUI alpha is reset to 1 after drawing.
                curColor.a = 1.0f;
                GUI.color = curColor;

                return m_DoAction;
            }
        }
    }
}
