/*
 * Plays a 14-frame eye animation over a crate card by drawing texture frames on the card's rect in
 * OnGUI. Frame paths come from a folder chosen by m_IsCardNegative, each frame has its own hold
 * time, and some frames randomly branch ahead or back, so playthroughs vary. StartAction shows
 * frame 0. OnGUI advances frames against the total time since start and returns false after the
 * last frame; DoAction always returns true.
 */
using System;
using UnityEngine;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Equations;
using static TalreLin.Algebra.Core.Equations.CardGroup;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
    public class ActionCaisseEyes : ActionBase
    {
        string[] m_NameTex = new string[14];
        Texture2D m_CurrentTex;
        /// <summary>
        /// Seconds each frame is held, indexed like m_NameTex.
        /// </summary>
        float[] m_Delay = new float[14];
        float m_DelayBeforeNext;

        public Card m_LaCaisse;

        float m_StartTime;
        public bool m_IsCardNegative;

        enum State { Waiting, SeeEyes }
        /// <summary>
        /// -1 means not playing; OnGUI then draws nothing.
        /// </summary>
        int m_Step = -1;

        public ActionCaisseEyes()
        {
            // Paths are built here while m_IsCardNegative is still false. ComputeNameTex must be
            // called again after setting that flag to get the "Neg" folder.
            ComputeNameTex();

            m_Delay[0] = 0.2f;
            m_Delay[1] = 0.1f;
            m_Delay[2] = 0.1f;
            m_Delay[3] = 0.1f;
            m_Delay[4] = 0.7f;
            m_Delay[5] = 0.7f;
            m_Delay[6] = 1f;
            m_Delay[7] = 0.1f;
            m_Delay[8] = 0.3f;
            m_Delay[9] = 0.2f;
            m_Delay[10] = 1f;
            m_Delay[11] = 0.05f;
            m_Delay[12] = 0.1f;
            m_Delay[13] = 0.1f;
        }

        public void ComputeNameTex()
        {
            for (int i = 0; i < m_NameTex.Length; i++)
            {
                string FolderName = "Anims/animCarteCaisseYeux";
                if (m_IsCardNegative)
                    FolderName += "Neg";
                // Frame numbers are padded to four digits; for example, i = 0 gives
                // "Anims/animCarteCaisseYeux/caisseEye_0001".
                m_NameTex[i] = FolderName + "/caisseEye_" + (i+ 1).ToString().PadLeft(4, '0');
            }
        }

        public override void StartAction()
        {
            m_StartTime = Time.time;
            m_Step = 0;
            m_DelayBeforeNext = m_Delay[m_Step];
            m_CurrentTex = (Texture2D)Resources.Load(m_NameTex[m_Step]);
        }

        public override bool DoAction()
        {
            return true;
        }

        /// <summary>
        /// Branches: from 3 a 25 % chance to jump to 11; from 4 a 30 % chance to 6; from 5 a 30 %
        /// chance to 7; from 6 a 30 % chance back to 4; from 7 a 30 % chance to 10. Every other
        /// case goes to the next frame. Random.Range with ints draws 0 to 99, so "&lt; 30" is 30 of
        /// 100 values.
        /// </summary>
        public int ComputeNextStep()
        {
            switch (m_Step)
            {
                case 3:
                    if (UnityEngine.Random.Range(0, 100) < 25)
                        return 11;
                    break;
                case 4:
                    if (UnityEngine.Random.Range(0, 100) < 30)
                        return 6;
                    break;
                case 5:
                    if (UnityEngine.Random.Range(0, 100) < 30)
                        return 7;
                    break;
                case 6:
                    if (UnityEngine.Random.Range(0, 100) < 30)
                        return 4;
                    break;
                case 7:
                    if (UnityEngine.Random.Range(0, 100) < 30)
                        return 10;
                    break;
                default:
                    return m_Step + 1;
            }

            return m_Step + 1;
        }

        public override bool OnGUI()
        {
            // m_DelayBeforeNext is a running sum from the start time, so frame times do not drift
            // with frame rate. For example, frame 1 shows at 0.2 s and frame 2 at 0.3 s. At most
            // one frame advances per call.
            if (Time.time - m_StartTime > m_DelayBeforeNext)
            {
                m_Step = ComputeNextStep();
                // Stepping past frame 13 gives 14, which ends the animation and returns false.
                if (m_Step==m_Delay.Length)
                {
                    m_Step = -1;
                    return false;
                }
                m_DelayBeforeNext += m_Delay[m_Step];
                m_CurrentTex = (Texture2D)Resources.Load(m_NameTex[m_Step]);
            }

            // Draws only while playing and when both the frame texture and the crate card are
            // present; Resources.Load returns null for a missing asset.
            if (m_Step >= 0 && m_CurrentTex != null && m_LaCaisse != null)
            {
                GUI.DrawTexture(GUIUtility.AdaptToScreenRect(m_LaCaisse.m_WG2, false), m_CurrentTex);
            }

            return true;
        }

        public override void EndAction()
        {
            m_Step = -1;
        }
    }
}
