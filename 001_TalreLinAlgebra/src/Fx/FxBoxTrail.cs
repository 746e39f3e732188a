/*
 * Builds a ribbon mesh between an origin card and a destination card from evenly spaced sections,
 * each holding two edge points. A sum of three sine waves, whose weights drift randomly every
 * frame, bends the ribbon sideways. Start creates the sections and the mesh once. After
 * ShowTrail(true), LateUpdate recomputes the sections from the cards' current centers and rewrites
 * vertices and colors, so a bright band sweeps along the trail over m_TrailDuration. Then the
 * object destroys itself. The section array is shared by the geometry and mesh methods, and the
 * vertex and color arrays sized in CreateMeshFromLSection are reused on every later update.
 */
using UnityEngine;
using TalreLin.Algebra.Core.Equations;

namespace TalreLin.Algebra.Fx
{
    public class FxBoxTrail : MonoBehaviour
    {
        public Card m_OrigCard;
        public Card m_DestCard;
        public float m_TimeDelay = 800;
        public float m_TrailWidth = 0.05f;
        /// <summary>
        /// Colors blend from start to end along the section coordinate; with these defaults alpha
        /// rises from 0 at the origin to 1 at the destination.
        /// </summary>
        public Color m_StartColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        public Color m_EndColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        public float m_TrailDuration = 2;
        /// <summary>
        /// Target length of one quad along the trail; CreateLSection divides the card distance by
        /// it to fix the section count.
        /// </summary>
        public float m_QuadLength = 0.5f;
        public float m_QuadWidth = 0.5f;
        /// <summary>
        /// Distance left free before the destination center; Start overwrites it from the card
        /// size.
        /// </summary>
        private float m_EndingDist = 0.4f;
        public float m_EndingDistFact = 100;
        /// <summary>
        /// Scales the starting random amplitudes of l1, l2 and l3.
        /// </summary>
        public float m_DeformationEffect = 0.5f;

        public void ShowFx(bool _bShow)
        {
            this.gameObject.SetActive(_bShow);
        }

        private Material m_TexMat;
        private float m_StartingTime;

        public void ClearTrail()
        {
            // With no sections, both update methods return early, so the trail stays empty.
            m_ASection = null;
            if (m_TheMesh != null)
            {
                m_TheMesh.Clear();
            }
        }

        bool m_DoTrail;

        public void ShowTrail(bool _b)
        {
            if (_b)
            {
                // LateUpdate waits until 0.01 s after this time before drawing.
                m_StartingTime = Time.time;
            }
            else
            {
                ClearTrail();
            }
            m_DoTrail = _b;

        }

        /// <summary>
        /// One cross-section of the ribbon: m_Coord runs from 0 to 1 along the trail, and p0 and p1
        /// are its two edge points in world space.
        /// </summary>
        class TrailSection
        {
            public float m_Coord;
            public Vector3 p0;
            public Vector3 p1;
        }

        TrailSection[] m_ASection;
        float m_TrailStartDate;

        /// <summary>
        /// Per-frame drift of l1, l2 and l3; with the defaults l1 moves by at most 0.0025 per
        /// frame.
        /// </summary>
        public float m_DeformationEffectVariation = 0.005f;

        /// <summary>
        /// Distance left free after the origin center, matching m_EndingDist at the other end.
        /// </summary>
        public float m_StartingDist;

        /// <summary>
        /// Amplitudes of the three sideways bends, with one, two and four half-waves along the
        /// trail.
        /// </summary>
        public float l1;
        public float l2;
        public float l3;

        // Called when the attached game object is in Start stage, after awake 
        public void Start()
        {
            m_TrailStartDate = Time.time;
            Vector3 vStart = MthDrawX.ParticuleV2ToV3(m_OrigCard.m_WG2.center);
            Vector3 vEnd = MthDrawX.ParticuleV2ToV3(m_DestCard.m_WG2.center);

            m_EndingDist = App.AppStatusManager.CardSize / 80f;
            // ComputeSection here uses l1 to l3 as they were before the random values below, which
            // take effect from the first LateUpdate; the first mesh has alpha 0 everywhere.
            CreateLSection(vStart, vEnd, m_QuadLength, m_QuadWidth);
            CreateMeshFromLSection();

            // With the defaults, l1 starts within ±0.25, l2 within ±0.125 and l3 within ±0.0625.
            l1 = m_DeformationEffect * UnityEngine.Random.Range(-m_QuadWidth, m_QuadWidth);
            l2 = m_DeformationEffect * UnityEngine.Random.Range(-m_QuadWidth / 2, m_QuadWidth / 2);
            l3 = m_DeformationEffect * UnityEngine.Random.Range(-m_QuadWidth / 4, m_QuadWidth / 4);

        }


        Vector3[] m_Vertices;
        Color[] m_Colors;
        Vector2[] m_UV;
        int[] m_Triangles;
        Mesh m_TheMesh;

        // Called when the attached game object is in Update stage, last stage
        void LateUpdate()
        {

            if (!m_DoTrail || Time.time < m_StartingTime + 0.01f)
            {
                return;
            }
            // Lifetime counts from Start, not from ShowTrail; after m_TrailDuration the whole
            // object is destroyed.
            if (Time.time - m_TrailStartDate > m_TrailDuration)
            {
                Destroy(this.gameObject);
                return;
            }
            // Elapsed fraction of the lifetime, from 0 to 1, which sets where the bright band
            // sits.
            float iPosRel = (Time.time - m_TrailStartDate) / m_TrailDuration;
            // Centers are read again each frame so the trail follows moving cards, while the
            // section count fixed in Start stays the same.
            Vector3 vStart = MthDrawX.ParticuleV2ToV3(m_OrigCard.m_WG2.center);
            Vector3 vEnd = MthDrawX.ParticuleV2ToV3(m_DestCard.m_WG2.center);

            l1 += m_DeformationEffectVariation * UnityEngine.Random.Range(-m_QuadWidth, m_QuadWidth);
            l2 += m_DeformationEffectVariation * UnityEngine.Random.Range(-m_QuadWidth / 2, m_QuadWidth / 2);
            l3 += m_DeformationEffectVariation * UnityEngine.Random.Range(-m_QuadWidth / 4, m_QuadWidth / 4);
            UpdateLSection(vStart, vEnd, m_QuadLength, m_QuadWidth, iPosRel);
            UpdateMeshFromLSection(iPosRel);
        }


        void CreateMeshFromLSection()
        {
            // Needs a MeshFilter on this object; its mesh is kept and rewritten in place
            // afterwards.
            MeshFilter mesh_filter = (MeshFilter)this.GetComponent("MeshFilter");
            m_TheMesh = mesh_filter.mesh;
            m_TheMesh.Clear();

            if (m_ASection == null || m_ASection.Length < 2)
            {
                return;
            }

            // Two vertices per section and two triangles per gap: 7 sections give 14 vertices and
            // 6 × 6 = 36 indices.
            m_Vertices = new Vector3[m_ASection.Length * 2];
            m_Colors = new Color[m_ASection.Length * 2];
            m_UV = new Vector2[m_ASection.Length * 2];
            m_Triangles = new int[(m_ASection.Length - 1) * 2 * 3];

            TrailSection section = m_ASection[0];

            // Sections are in world space but mesh vertices are local, so each point goes through
            // worldToLocalMatrix.
            Matrix4x4 transformProc = transform.worldToLocalMatrix;
            for (int i = 0; i < m_ASection.Length; i++)
            {
                section = m_ASection[i];
                float sectionCoord = section.m_Coord;


                // Update mesh coords
                // # UVs
                m_UV[i * 2] = new Vector2(sectionCoord, 0);
                m_UV[i * 2 + 1] = new Vector2(sectionCoord, 1);

                // # Vertices
                m_Vertices[i * 2] = transformProc.MultiplyPoint(section.p0);
                m_Vertices[i * 2 + 1] = transformProc.MultiplyPoint(section.p1);

                // # Colors
                Color color = Color.Lerp(m_StartColor, m_EndColor, sectionCoord);
                // Alpha 0 keeps the first mesh invisible until UpdateMeshFromLSection applies the
                // fade.
                color.a = 0;
                m_Colors[i * 2] = color;
                m_Colors[i * 2 + 1] = color;
            }

            for (int i = 0; i < m_Triangles.Length / 6; i++)
            {
                // Triangles (2i, 2i+1, 2i+2) and (2i+2, 2i+1, 2i+3) cover the quad between
                // sections i and i+1 with the same winding.
                m_Triangles[i * 6] = i * 2;
                m_Triangles[i * 6 + 1] = i * 2 + 1;
                m_Triangles[i * 6 + 2] = i * 2 + 2;

                m_Triangles[i * 6 + 3] = i * 2 + 2;
                m_Triangles[i * 6 + 4] = i * 2 + 1;
                m_Triangles[i * 6 + 5] = i * 2 + 3;
            }

            // Vertices are set before triangles so that after Clear the indices refer to existing
            // vertices.
            m_TheMesh.vertices = m_Vertices;
            m_TheMesh.colors = m_Colors;
            m_TheMesh.uv = m_UV;
            m_TheMesh.triangles = m_Triangles;
        }

        /**
         * Update Mesh from section
         * Should be called just after an UpdateLSection call
         */
        void UpdateMeshFromLSection(float _t)
        {
            // Only vertices and colors change; the UVs and triangles stay valid because the
            // section count never changes.
            if (m_ASection == null || m_ASection.Length < 2)
            {
                return;
            }

            TrailSection section = m_ASection[0];

            Matrix4x4 transformProc = transform.worldToLocalMatrix;
            for (int i = 0; i < m_ASection.Length; i++)
            {
                section = m_ASection[i];
                float sectionCoord = section.m_Coord;


                // Update mesh coords
                // # Vertices
                m_Vertices[i * 2] = transformProc.MultiplyPoint(section.p0);
                m_Vertices[i * 2 + 1] = transformProc.MultiplyPoint(section.p1);

                // # Colors
                Color color = Color.Lerp(m_StartColor, m_EndColor, sectionCoord);
                // Alpha peaks where the section coordinate equals _t and drops to 0 half a trail
                // away: at _t = 0.25, coord 0.25 gives 1, coord 0 gives 0.75 and coord 0.75 gives
                // 0, and this is then multiplied by the blended color alpha.
                float fCurPos = Mathf.Clamp(_t - sectionCoord + 0.5f, 0, 1);
                float fAlpha = 1f - 4f * ((fCurPos - 0.5f) * (fCurPos - 0.5f));
                color.a = fAlpha * color.a;
                m_Colors[i * 2] = color;
                m_Colors[i * 2 + 1] = color;
            }

            m_TheMesh.vertices = m_Vertices;
            m_TheMesh.colors = m_Colors;
        }

        // PStart and PEnd are WORLD POINTS !!
        void ComputeSection(Vector3 PStart, Vector3 PEnd, float _QuadWidth)
        {
            if (m_ASection == null || m_ASection.Length == 0)
            {
                return;
            }

            Vector3 vStartEndVect = PEnd - PStart;
            float fDistStartEndVect = vStartEndVect.magnitude;
            //Unit vector perpendicular to vStartEndVect
            Vector3 vNorm = new Vector3();
            // Turns the direction by 90 degrees in the XY plane; z stays 0.
            vNorm.x = vStartEndVect.y;
            vNorm.y = -vStartEndVect.x;
            vNorm.Normalize();

            // The trail runs from m_StartingDist after the start to m_EndingDist before the end:
            // for a distance of 5 with 0 and 0.4, it covers 4.6.
            Vector3 vTrailStart = PStart + m_StartingDist / fDistStartEndVect * vStartEndVect;
            Vector3 vTrailVect = vStartEndVect * (fDistStartEndVect - m_StartingDist - m_EndingDist) / fDistStartEndVect;

            for (int i = 0; i < m_ASection.Length; i++)
            {
                TrailSection currentTrailPair = m_ASection[i];
                // Evenly spaced from 0 to 1; CreateLSection always makes at least two sections, so
                // the divisor is never 0.
                currentTrailPair.m_Coord = (float)i / (float)(m_ASection.Length - 1);

                // center coord
                currentTrailPair.p0 = vTrailStart + currentTrailPair.m_Coord * vTrailVect;
                float fAngle = currentTrailPair.m_Coord * (float)Mathf.PI;

                //quad width is the max width value of the trail, should still depend on position in trail
                float fNorCoeff = l1 * Mathf.Sin(fAngle) + l2 * Mathf.Sin(2 * fAngle) + l3 * Mathf.Sin(4 * fAngle);
                // right and left widths
                currentTrailPair.p1 = currentTrailPair.p0 + (fNorCoeff + _QuadWidth / 2f) * vNorm;
                currentTrailPair.p0 = currentTrailPair.p0 + (fNorCoeff - _QuadWidth / 2f) * vNorm;
            }
        }

        // PStart and PEnd are WORLD POINTS !!
        void CreateLSection(Vector3 PStart, Vector3 PEnd, float _QuadLength, float _QuadWidth)
        {
            m_ASection = null;

            Vector3 vStartEndVect = PEnd - PStart; // end - start
            // Example: a distance of 3.2 with quads of 0.5 rounds 6.4 to 6 quads, which gives 7
            // sections.
            int QuadNumber = Mathf.RoundToInt(vStartEndVect.magnitude / _QuadLength);
            // Below about a quarter of a quad length the array stays null and nothing is drawn.
            if (QuadNumber < 1)
            {
                return;
            }

            m_ASection = new TrailSection[QuadNumber + 1];

            for (int i = 0; i < m_ASection.Length; ++i)
            {
                m_ASection[i] = new TrailSection();
            }

            ComputeSection(PStart, PEnd, _QuadWidth);
        }

        void UpdateLSection(Vector3 PStart, Vector3 PEnd, float _QuadLength, float _QuadWidth, float _t)
        {

            // Needs at least 3 sections, one more than the mesh methods, so a two-section trail
            // keeps the shape it got in Start.
            if (m_ASection == null || m_ASection.Length < 3)
            {
                return;
            }

            ComputeSection(PStart, PEnd, _QuadWidth);
        }
    }
}
