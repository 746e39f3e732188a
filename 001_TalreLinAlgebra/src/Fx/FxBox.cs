/*
 * Draws a square, layered effect around a card: each texture in m_LTex is drawn centered on the
 * card with its own randomly wobbling rotation, through a private copy of m_TexMatRef whose tint
 * alpha sets the fade. FixedUpdate runs a small state machine (Appear, Idle, Disappear, Hidden).
 * It follows the card's m_WG2 center, sizes the box from its width and now and then spawns an
 * FxBoxTrail child that runs from another card to this one. OnGUI only draws, using the position,
 * size, angles and alpha that the fixed steps left behind. Start calls StartAppear itself, while
 * StartDisappear is called from outside and ends by deactivating the object.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;

namespace TalreLin.Algebra.Fx
{


    //before all, one list of tex2D and one of texrotation
    public class FxBox : MonoBehaviour
    {
        // The list of Textures
        public List<Texture2D> m_LTex;

        //material to use for rendering the box
        public Material m_TexMatRef;


        // The position of the box
        public Vector2 m_Pos;

        // Delay between two rotation changes, for each texture
        public List<float> m_LTexAnimFrameDelay = new List<float>();

        // List of the last change date of the rotation
        readonly List<float> m_LLastTexAnimDate = new List<float>();

        // Default delay to change the texture rotation
        public float m_AnimFrameDelayDefault = 0.05f;

        //Minimal angle rotation when we change the texture rotation
        public float m_RotationRangeMin = -10;

        //Maximal angle rotation when we change the texture rotation
        public float m_RotationRangeMax = 10;

        /// <summary>
        /// Card the box follows and that spawned trails point to; FixedUpdate and OnGUI do nothing
        /// while it is null.
        /// </summary>
        public Card m_Card;

        public void ShowFx(bool _bShow)
        {
            this.gameObject.SetActive(_bShow);
        }


        /// <summary>
        /// Disappear timeline: for m_DisappearDelay seconds the box behaves as in Idle, then over
        /// m_DisappearAnimDuration seconds it grows from m_DisappearSizeMin to m_DisappearSizeMax
        /// card widths while fading out.
        /// </summary>
        public float m_DisappearAnimDuration = 2;

        public float m_DisappearSizeMin = 2.1f;
        public float m_DisappearSizeMax = 2.7f;
        /// <summary>
        /// Side length of the box in the card's units, set on each fixed step from the card width;
        /// OnGUI scales it for the screen.
        /// </summary>
        private float m_ZoomedSize;
        public float m_DisappearDelay = 0.5f;
        public float m_AppearAnimDuration = 2;

        /// <summary>
        /// Alpha written into the tint on each repaint, where it is capped at m_AlphaMax.
        /// </summary>
        private float m_DisappearAlpha = 0.5f;
        private Texture2D m_Tex2D;
        private List<float> m_LAngleRot;

        private float m_DisappearAnimStartDate;

        private GameObject m_FxBoxTrailPrefab;


        /// <summary>
        /// Range of the random wait between two trail spawns; with both at 2 the wait is always 2
        /// seconds.
        /// </summary>
        public float m_TrailDelayMin = 2;
        public float m_TrailDelayMax = 2;
        public float m_AlphaMax = 0.5f;

        // Called when the attached game object is in Awake stage
        public void Awake()
        {
            // One angle per texture, each starting at 0 degrees.
            m_LAngleRot = new List<float>();
            for (int i = 0; i < m_LTex.Count; i++)
            {
                m_LAngleRot.Add(0);
            }


            // Only an empty delay list is filled, with one default entry per texture.
            if (m_LTexAnimFrameDelay.Count == 0)
            { 
                //missing settings, the default delay is applied to each texture
                for (int i = 0; i < m_LTex.Count; i++)
                {
                    m_LTexAnimFrameDelay.Add(m_AnimFrameDelayDefault);
                }
            }

            for (int i = 0; i < m_LTexAnimFrameDelay.Count; i++)
            {
                // Staggers the first change of each texture: with three textures at 0.05 s, their
                // timers start 0, 0.0167 and 0.0333 s ahead, so the rotations do not all jump on
                // the same step.
                m_LLastTexAnimDate.Add(Time.fixedTime + i * m_LTexAnimFrameDelay[i]/m_LTexAnimFrameDelay.Count);
            }
        }


        private Material m_TexMat;


        // Called when the attached game object is in Start stage, after awake 
        public void Start()
        {
            // Copies the reference material so that changing the tint alpha here leaves
            // m_TexMatRef untouched.
            m_TexMat = new Material(m_TexMatRef);
            m_TexMat.SetColor("_TintColor", Color.white);
            // The prefab must carry an FxBoxTrail component, which CreateFxBoxTrail fetches with
            // GetComponent.
            m_FxBoxTrailPrefab = Resources.Load("Anims/FxBoxTrail/FxBoxTrailPrefab") as GameObject;
            // First trail wait; m_TrailCreatedDate is still 0 here, so the first trail comes once
            // the game time passes this wait.
            m_TrailDelay = UnityEngine.Random.Range(m_TrailDelayMin, m_TrailDelayMax);
            StartAppear();
        }


        float m_TrailCreatedDate;
        float m_TrailDelay;

        void CreateFxBoxTrail()
        {
            // The timer restarts before the empty-list check, so when no origin card is found the
            // next attempt waits a full new delay.
            m_TrailCreatedDate = Time.fixedTime;
            m_TrailDelay = UnityEngine.Random.Range(m_TrailDelayMin, m_TrailDelayMax);
            List<Card> lCards = LevelFunc.FindAllGroupWithoutX(LevelFunc.CardIsOnLeftBoard(m_Card));
            if (lCards.Count == 0)
            {
                return;
            }
            // The int overload of Random.Range excludes its upper bound, so the index is always
            // inside the list.
            int iTrailStart = UnityEngine.Random.Range(0, lCards.Count);
            Card origcard = lCards[iTrailStart];
            GameObject gameObject = GameObject.Instantiate(m_FxBoxTrailPrefab);
            // As a child, the trail is deactivated together with the box.
            gameObject.transform.parent = this.transform;
            FxBoxTrail fx = gameObject.GetComponent<FxBoxTrail>();
            // Both cards are set in the same frame as Instantiate, before the trail's Start runs
            // and reads their centers.
            fx.m_OrigCard = origcard;
            fx.m_DestCard = m_Card;

            fx.ShowTrail(true);
        }

        public void StartDisappear()
        {
            m_State = State.Disappear;
            m_DisappearAnimStartDate = Time.fixedTime;
            // Starts at full alpha, but OnGUI caps it at m_AlphaMax, so with a cap of 0.5 the
            // visible fade begins only halfway through the animation.
            m_DisappearAlpha = 1;

        }

        public void StartAppear()
        {

            m_State = State.Appear;
            // Fades in from fully transparent; UpdateAppear raises the value.
            m_DisappearAlpha = 0;

        }

        State m_State;


        void ComputeTexRotation()
        {
            for (int i = 0; i < m_LAngleRot.Count; i++)
            {
                if (Time.fixedTime - m_LLastTexAnimDate[i] > m_LTexAnimFrameDelay[i])
                {
                    m_LLastTexAnimDate[i] = Time.fixedTime;

                    // The int Random.Range(-1, 1) returns -1 or 0, so the sign is negative or
                    // positive with equal odds.
                    int iMult = UnityEngine.Random.Range(-1, 1) == -1 ? -1 : 1;
                    // Angles add up with no wrap, so each texture turns in a random walk around
                    // its starting angle.
                    m_LAngleRot[i] += UnityEngine.Random.Range(m_RotationRangeMin, m_RotationRangeMax) * iMult;
                }
            }
        }

        private enum State
        {
            Appear,
            Idle,
            Disappear,
            Hidden
        }

        private void UpdateIdle()
        {
            m_Pos = m_Card.m_WG2.center;
            // Idle size is m_DisappearSizeMin card widths: 2.1 times a width of 1 gives 2.1.
            m_ZoomedSize = m_DisappearSizeMin * m_Card.m_WG2.width;
            ComputeTexRotation();
            // The trail timer also runs during Appear and during the Disappear delay, since both
            // call this method.
            if (Time.fixedTime - m_TrailCreatedDate > m_TrailDelay)
            {
                CreateFxBoxTrail();
            }
        }

        private void UpdateAppear()
        {
            if (m_DisappearAlpha < m_AlphaMax)
            {
                // Inside FixedUpdate, Time.deltaTime is the fixed step, so alpha grows by 0.1 per
                // second and needs about 5 seconds to reach the default cap of 0.5.
                m_DisappearAlpha += Time.deltaTime / 10f;
            }
            else
            {
                m_DisappearAlpha = m_AlphaMax;
                m_State = State.Idle;
            }
            // While fading in, the box also follows the card, rotates its textures and spawns
            // trails.
            UpdateIdle();
        }

        private void UpdateDisappear()
        {
            m_Pos = m_Card.m_WG2.center;
            ComputeTexRotation();
            float currentAnimTime = Time.fixedTime - m_DisappearAnimStartDate;
            if (currentAnimTime <= m_DisappearAnimDuration + m_DisappearDelay)
            {
                if (currentAnimTime < m_DisappearDelay)
                {
                    UpdateIdle();
                    return;
                }
                // Example with the defaults: 1.5 s after StartDisappear the ratio is (1.5 - 0.5) /
                // 2 = 0.5, giving a size of 2.4 card widths and an alpha of 0.5.
                float fRatioAnim = (Time.fixedTime - m_DisappearAnimStartDate - m_DisappearDelay) / m_DisappearAnimDuration;
                m_ZoomedSize = (m_DisappearSizeMin + fRatioAnim * (m_DisappearSizeMax - m_DisappearSizeMin)) * m_Card.m_WG2.width;
                m_DisappearAlpha = 1 - fRatioAnim;

            }
            else
            {
                // After delay plus duration (2.5 s by default) the object is deactivated; Hidden
                // has no update branch, so the box stays still until a new StartAppear or
                // StartDisappear.
                ShowFx(false);
                m_State = State.Hidden;
            }
        }

        // Called when the attached game object is in FixedUpdate stage
        public void FixedUpdate()
        {

            if (m_Card == null)
            {
                return;
            }
            // Hidden falls to the default branch and does nothing.
            switch (m_State)
            {
                case State.Appear:
                    UpdateAppear();
                    break;
                case State.Idle:
                    UpdateIdle();
                    break;
                case State.Disappear:
                    UpdateDisappear();
                    break;
                default:
                    break;
            }
        }

        // Called when the attached game object is in GUI stage
        public void OnGUI()
        {
            if (m_Card == null)
            {
                return;
            }
            if (!this.gameObject.activeInHierarchy)
            {
                return;
            }

            // Nothing is drawn until Start has created the material copy.
            if (m_TexMat == null)
                return;

            Vector2 vPos = Utilities.GUIUtility.AdaptToScreen(m_Pos, false);
            // The box side is m_ZoomedSize scaled by AdaptScreenWidthFactor; the rect below is a
            // square of that side centered on vPos.
            float fCurrBoxCadreSize = Utilities.GUIUtility.AdaptScreenWidthFactor() * m_ZoomedSize;
            Rect rect = new Rect();
            rect.x = vPos.x - fCurrBoxCadreSize / 2;
            rect.y = vPos.y - fCurrBoxCadreSize / 2;
            rect.width = rect.height = fCurrBoxCadreSize;
            Vector2 vElemCenter = new Vector2(rect.center.x, rect.center.y);
            // The tint keeps its RGB and only its alpha is replaced, once for all textures.
            Color color = m_TexMat.GetColor("_TintColor");

            if (m_DisappearAlpha > m_AlphaMax)
                m_DisappearAlpha = m_AlphaMax;
            color.a = m_DisappearAlpha;
            m_TexMat.SetColor("_TintColor", color);
            for (int i = 0; i < m_LTex.Count; i++)
            {
                float fAngleRot = m_LAngleRot[i];
                // OnGUI runs for several event types in each frame; drawing happens only on
                // Repaint.
                if (Event.current.type.Equals(EventType.Repaint))
                {
                    UnityEngine.GUIUtility.RotateAroundPivot(fAngleRot, vElemCenter);

                    Graphics.DrawTexture(rect, m_LTex[i], m_TexMat);
                    // Undoes the rotation so that each texture starts from the same GUI matrix.
                    UnityEngine.GUIUtility.RotateAroundPivot(-fAngleRot, vElemCenter);
                }
            }
        }


    }
}
