/*
 * Tests whether a button area was pressed, released or held during the current frame. It reads
 * either touches or the "Fire1" mouse button, depending on the shared static m_IsMultiTouch flag.
 * The GUIElement overloads use the element's own hit test on raw screen coordinates, while the
 * Rect overloads flip the y axis so the rect is compared in top-left-origin GUI space. The Rect
 * overloads return false at once while MouseController.m_InputBlocked is set; the GameObject and
 * GUIElement overloads do not check it. Each method only reads Input state, so its answer holds
 * for the frame in which it is called.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Levels;

using TalreLin.LegacyGUIElements;

namespace TalreLin.Algebra.Utilities
{
    public class MouseFinger
    {
        /// <summary>
        /// Chooses the input source for every method here and in MouseFingerAdv: true reads
        /// Input.touches, false reads the "Fire1" button and the mouse position.
        /// </summary>
        public static bool m_IsMultiTouch = false;

        /// <summary>
        /// A null or inactive object counts as not pressed. The check uses activeSelf, so an active
        /// object under an inactive parent still passes.
        /// </summary>
        public static bool TestButtonDown(GameObject _btnGao)
        {
            return _btnGao != null && _btnGao.activeSelf && TestButtonDown(_btnGao.GetComponent<GUITexture>());
        }

        public static bool TestButtonUp(GameObject _btnGao)
        {
            return _btnGao != null && _btnGao.activeSelf && TestButtonUp(_btnGao.GetComponent<GUITexture>());
        }

        public static bool TestButtonDown(GUIElement _gt)
        {
            if( m_IsMultiTouch )
            {
                Touch[] LTouch = Input.touches;

                // Only the first touch in the Began phase is hit tested. Its result is returned
                // even when false, so a later new touch on the element is not seen this frame.
                foreach( Touch touch in LTouch )
                {
                    if( touch.phase == TouchPhase.Began)
                    {
                        return HitTest(_gt, touch.position);
                    }
                }
            }
            else
            {
                if (Input.GetButtonDown("Fire1"))
                {
                    return HitTest(_gt, Input.mousePosition);
                }
            }
            return false;
        }

        public static bool TestButtonUp(GUIElement _gt)
        {
            if( m_IsMultiTouch )
            {
                Touch[] LTouch = Input.touches;

                foreach( Touch touch in LTouch )
                {
                    if( touch.phase == TouchPhase.Ended)
                    {
                        return HitTest(_gt, touch.position);
                    }
                }
            }
            else
            {
                if (Input.GetButtonUp("Fire1"))
                {
                    return HitTest(_gt, Input.mousePosition);
                }
            }
            return false;
        }

        /// <summary>
        /// GUIElement.HitTest takes screen coordinates with the origin at the bottom left, so the
        /// position is passed without flipping y, with z set to 0.
        /// </summary>
        private static bool HitTest(GUIElement _gt, Vector2 pos )
        {
            return _gt.HitTest( new Vector3(pos.x, pos.y, 0f) );
        }

        public static bool TestButtonDown(Rect _Where)
        {
            if( MouseController.m_InputBlocked )
            {
                return false;
            }

            if (m_IsMultiTouch)
            {
                Touch[] LTouch = Input.touches;

                // Unlike the GUIElement overload, every Began touch is tried, and the first one
                // inside the rect gives true.
                foreach (Touch touch in LTouch)
                {
                    Vector2 pos = touch.position;
                    if (touch.phase == TouchPhase.Began)
                    {   
                        // Input positions start at the bottom left and Rect space starts at the
                        // top left: on a screen 1080 pixels high, a touch at y 100 becomes y 980.
                        pos.y = Screen.height - pos.y;

                        if (_Where.Contains(pos))
                        {
                            return true;
                        }
                    }
                }
            }
            else
            {
                if (Input.GetButtonDown("Fire1"))
                {
                    Vector2 pos = Input.mousePosition;
                    pos.y = Screen.height - pos.y;

                    return _Where.Contains(pos);
                }
            }
            return false;
        }
        public static bool TestButtonUp(Rect _Where)
        {
            if (MouseController.m_InputBlocked)
            {
                return false;
            }

            if (m_IsMultiTouch)
            {
                Touch[] LTouch = Input.touches;

                foreach (Touch touch in LTouch)
                {
                    Vector2 pos = touch.position;

                    if (touch.phase == TouchPhase.Ended)
                    {

                        pos.y = Screen.height - pos.y;

                        if (_Where.Contains(pos))
                        {
                            return true;
                        }
                    }
                }
            }
            else
            {
                // The mouse path is shared with TestButtonUpNoMultiTouch, which does not look at
                // m_InputBlocked; the blocked check above already covers this call.
                return TestButtonUpNoMultiTouch(_Where);
            }
            return false;
        }

        /// <summary>
        /// Mouse-only release test that ignores both m_IsMultiTouch and m_InputBlocked, so callers
        /// can use it directly when touches must not be considered.
        /// </summary>
        public static bool TestButtonUpNoMultiTouch(Rect _Where)
        {
            if (Input.GetButtonUp("Fire1"))
            {
                Vector2 pos = Input.mousePosition;
                pos.y = Screen.height - pos.y;

                return _Where.Contains(pos);
            }

            return false;
        }

        public static bool TestButton(Rect _Where)
        {
            if (MouseController.m_InputBlocked)
            {
                return false;
            }

            if (m_IsMultiTouch)
            {
                Touch[] LTouch = Input.touches;

                foreach (Touch touch in LTouch)
                {
                    Vector2 pos = touch.position;

                    // Any phase except Canceled counts as held, so a touch that began or ended
                    // this frame inside the rect also returns true.
                    if (touch.phase != TouchPhase.Canceled)
                    {

                        pos.y = Screen.height - pos.y;

                        if (_Where.Contains(pos))
                        {
                            return true;
                        }
                    }
                }
            }
            else
            {
                return TestButtonNoMultiTouch(_Where);
            }
            return false;
        }

        /// <summary>
        /// Mouse-only hold test that, like TestButtonUpNoMultiTouch, skips the m_InputBlocked
        /// check.
        /// </summary>
        public static bool TestButtonNoMultiTouch(Rect _Where)
        {

            if (Input.GetButton("Fire1"))
            {
                Vector2 pos = Input.mousePosition;
                pos.y = Screen.height - pos.y;

                return _Where.Contains(pos);
            }

            return false;
        }
    }


}
