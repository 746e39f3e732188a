/*
 * Holds one target state for an animated element: position, opacity, a time value, zoom, rotation
 * angle and whether the rotation is about the centre. The short constructor sets zoom to (1,1) and
 * leaves rotation at 0 and false, while the long one sets every field.
 */
using UnityEngine;

namespace TalreLin.Algebra.Core.Actions
{
    public class PosTarget
    {
        public UnityEngine.Vector2 m_P;
        public float m_Alpha;
        public float m_Time;
        public UnityEngine.Vector2 m_Zoom;
        public float m_RotAngle;
        public bool m_RotOnCenter;
        public PosTarget(UnityEngine.Vector2 _P, float _Time, float _Alpha = 1f)
        {
            this.m_P = _P;
            this.m_Time = _Time;
            this.m_Alpha = _Alpha;
            this.m_Zoom = UnityEngine.Vector2.one;
        }

        public PosTarget(UnityEngine.Vector2 _P, UnityEngine.Vector2 _Zoom, float _Time, float _Alpha = 1f, float _RotAngle = 0f, bool _RotOnCenter = false)
        {
            this.m_P = _P;
            this.m_Time = _Time;
            this.m_RotAngle = _RotAngle;
            this.m_RotOnCenter = _RotOnCenter;
            this.m_Alpha = _Alpha;
            this.m_Zoom = _Zoom;
        }
    }
}
