/*
 * Runs the game unattended through every level: it steps through a fixed list of scenes, such as
 * Intro, a chapter menu, a level menu and then MathPlay, and in each level it plays the recorded
 * solution and checks the outcome. Update dispatches on m_State, and nearly every step waits
 * m_WaitDelay seconds after m_StartTime before acting and then resets that timer. Inside MathPlay
 * a second state, m_PlayState, moves each level through start, playback and judging. Failed levels
 * are collected in m_LRecordError; after the last chapter the results are logged and the process
 * exits with status 0 or -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Zenject;

using TalreLin.Algebra;
using TalreLin.Algebra.Analytics;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Equations.History;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Rules;
using TalreLin.Algebra.Core.Tutorials;
using TalreLin.Algebra.Localization;
using TalreLin.Algebra.Utilities;
using TalreLin.Zenject.SceneContextHierarchy;
using UniRx;
using UnityEngine;

namespace TalreLin.Algebra.Menus.Levels
{
    public class ScPlayAllHelp : MonoBehaviour
    {
        private string m_PlayAllHelpRootDir = "target/Records";
        /// <summary>
        /// Seconds a step waits after m_StartTime before it acts; a scene requested at Time.time
        /// 10.0 is acted on once Time.time passes 11.2.
        /// </summary>
        private readonly float m_WaitDelay = 1.2f;
        /// <summary>
        /// Seconds to wait after the solution reader reports it has finished before the level is
        /// judged.
        /// </summary>
        private readonly float m_WaitForEndOfLevel = 3.0f;
        /// <summary>
        /// UpdateStd passes each state's ToString name to LoadSceneAsync, so these names double as
        /// scene names. The step order comes from the sequence arrays below, not from the order of
        /// this enum.
        /// </summary>
        private enum State
        {
            Intro,
            ScMenuChapPractice,
            ScMenuLevelPractice,
            MathPlay,
            Max,
            ScProfile3,
            ScMenuChap,
            ScMenuLevel1,
        };
        /// <summary>
        /// Used when m_PlayPracticeLevel is true; Max is the final step, and Update has no case for
        /// it, so the component goes idle once it is reached.
        /// </summary>
        private readonly State[] m_stateSequencePracticeLevels = new State[]
        {
            State.Intro,
            State.ScMenuChapPractice,
            State.ScMenuLevelPractice,
            State.MathPlay,
            State.Max,
        };

        private readonly State[] m_stateSequenceOriginalLevels = new State[]
        {
            State.Intro,
            State.ScProfile3,
            State.ScMenuChap,
            State.ScMenuLevel1,
            State.MathPlay,
            State.Max,
        };

        /// <summary>
        /// Per-level cycle inside MathPlay: NotPlaying, then Playing, then Waiting, then back to
        /// NotPlaying when the next level is loaded.
        /// </summary>
        private enum PlayState
        {
            NotPlaying,
            Playing,
            Waiting,
        }

        [Inject] private AppStatusManager appStatusManager;
        [Inject] private ChapterManager chapterManager;
        [Inject] private LevelBank levelBank;
        [Inject] private ChapterBank chapterBank;
        [Inject] private ISceneContextLoader sceneContextLoader;
        [Inject] private ILevelBundleManager levelBundleManager;

        /// <summary>
        /// Evaluated on every advance, so the flag picks the sequence at the moment each step is
        /// taken.
        /// </summary>
        private State[] currentStateSequence =>
            m_PlayPracticeLevel ? m_stateSequencePracticeLevels : m_stateSequenceOriginalLevels;

        /// <summary>
        /// Holds one "ChN-LvlM" label per failed check, so a level that fails both checks appears
        /// twice. A non-empty list at the end sets the exit status to -1.
        /// </summary>
        readonly List<string> m_LRecordError = new List<string>();

        /// <summary>
        /// Zero-based, as the +1 in the label builders shows; the chapter menu states start this
        /// chapter.
        /// </summary>
        public int m_StartChapter;
        public int m_StartLevel;
        /// <summary>
        /// When true, m_CurrentLevel never increases, so the same level replays and the chapter
        /// never changes.
        /// </summary>
        public bool m_RepeatLevelForever;
        public bool m_PlayPracticeLevel = false;
        public static GameObject m_GOInst;

        private float m_StartTime;
        private float m_StartWaitTime;
        private State m_State;
        private PlayState m_PlayState;

        private int m_CurrentChapter;
        private int m_CurrentLevel;

        /// <summary>
        /// Splits each chapter-menu state into two delayed passes. The first pass only sets this
        /// flag and restarts the timer; the second starts the chapter. It is reset only in
        /// StartLanguage.
        /// </summary>
        private bool m_ChapterPrepared;

        void Awake()
        {
            m_GOInst = gameObject;

            // Keeps this driver alive across the LoadSceneAsync calls it makes, so its state
            // survives each scene change.
            DontDestroyOnLoad(m_GOInst);
        }

        void Start()
        {
            StartLanguage(TextManager.Language.English);
            // m_CurrentChapter is set later, when a chapter menu state starts m_StartChapter.
            m_CurrentLevel = m_StartLevel;
        }

        void StartLanguage(TextManager.Language _Lang)
        {
            appStatusManager.SetCurrentLanguage(_Lang);
            sceneContextLoader.LoadSceneAsync("Intro");

            // The delay for Intro counts from the moment its load is requested.
            m_StartTime = Time.time;
            m_State = State.Intro;
            m_ChapterPrepared = false;
        }

        void UpdateStd()
        {
            if (Time.time > m_StartTime + m_WaitDelay)
            {
                State prevState = m_State;
                AdvanceToNextStateInSequence();
                // The level id is computed only on the transition into MathPlay, so ProfileContext
                // holds the real id before the MathPlay scene is requested just below.
                if (prevState != m_State && m_State == State.MathPlay)
                {
                    ComputeLevelToLoad();
                }

                sceneContextLoader.LoadSceneAsync(m_State.ToString());

                m_StartTime = Time.time;

                // Every scene step lowers music and sound-effect volume by 10 more.
                AudioManager.AddMusicVol(-10);
                AudioManager.AddSoundEffectVol(-10);
            }
        }

        void AdvanceToNextStateInSequence()
        {
            // In the original sequence, ScMenuChap sits at index 2, so idx becomes 3 and the next
            // state is ScMenuLevel1.
            var idx = Array.IndexOf(currentStateSequence, m_State) + 1;
            m_State = currentStateSequence[idx];
        }

        void UpdateScMenuChap()
        {
            if (Time.time > m_StartTime + m_WaitDelay)
            {
                AdvanceToNextStateInSequence();
                // The state moves on to the level menu before the chapter starts; the following
                // Update then waits another delay before loading MathPlay.
                ScMenuChap.instance.StartChapter(m_StartChapter);
                m_CurrentChapter = m_StartChapter;

                m_StartTime = Time.time;
            }
        }

        void UpdateScMenuChapPractice()
        {
            if (Time.time > m_StartTime + m_WaitDelay)
            {
                AdvanceToNextStateInSequence();
                // The practice chapters, read again as the Intro's practice button does, once the menu leaves.
                chapterBank.Clear();
                chapterBank.Initialize();
                ScMenuChapPractice.instance.StartChapter(m_StartChapter);
                m_CurrentChapter = m_StartChapter;

                m_StartTime = Time.time;
            }
        }

        string CurrentChapterAsString()
        {
            // Zero-based index 4 becomes "05".
            return (m_CurrentChapter + 1).ToString().PadLeft(2, '0');
        }

        string CurrentLevelAsString()
        {
            return (m_CurrentLevel + 1).ToString().PadLeft(2, '0');
        }

        string CurrentChapterAndLevelAsString()
        {
            // The arguments are already strings, so the example values chapter 0 and level 9 give
            // "Ch1-Lvl10".
            return string.Format("Ch{0:00}-Lvl{1}",
                (m_CurrentChapter + 1).ToString(),
                (m_CurrentLevel + 1).ToString()
                );
        }

        void LogLevelError(string _Msg)
        {
            string ChapterAndLevel = CurrentChapterAndLevelAsString();
            m_LRecordError.Add(ChapterAndLevel);
            Debug.LogError("PlayHelp: [" + ChapterAndLevel + "] ERROR: " + _Msg);
        }

        /// <summary>
        /// Playback starts one delay after the load. Waiting begins once at least 5.2 seconds have
        /// passed and the reader has finished. After another 3 seconds the level is judged and the
        /// next one is loaded.
        /// </summary>
        void UpdateMathPlay()
        {
            if (m_PlayState == PlayState.NotPlaying && Time.time > m_StartTime + m_WaitDelay)
            {
                m_PlayState = PlayState.Playing;
                ((ScPlayHelp)ScPlayBase.m_CurrentScene).PlaySolution();
            }

            if (m_PlayState == PlayState.Playing && Time.time > m_StartTime + m_WaitDelay + 4.0f && LevelController.instance.m_Reader.ReadIsFinished())
            {
                m_PlayState = PlayState.Waiting;
                m_StartWaitTime = Time.time;
            }

            if (m_PlayState == PlayState.Waiting && Time.time > m_StartWaitTime + m_WaitForEndOfLevel)
            {
                m_PlayState = PlayState.NotPlaying;

                if (!LevelFunc.IsWon())
                {
                    LogLevelError("Solver unable to solve level within timeout");
                }

                if (!LevelResult.instance.HadNoUselessMoves())
                {
                    LogLevelError("Solver had more moves than expected");
                }

                m_StartTime = Time.time;
                if (!m_RepeatLevelForever)
                {
                    m_CurrentLevel += 1;
                }

                // Level count taken from LevelBank. Reaching it rolls over to level 0 of the next
                // chapter.
                int NLevelsInChapter = LevelBank.CountAllSubLevel();

                if (m_CurrentLevel >= NLevelsInChapter)
                {
                    m_CurrentChapter += 1;
                    m_CurrentLevel = 0;

                    // Past the last chapter, the state advances to Max, the summary is logged and
                    // the process quits. The return skips loading another level.
                    if (m_CurrentChapter >= chapterBank.chapters.Count)
                    {
                        AdvanceToNextStateInSequence();

                        int ExitStatus = 0;
                        if (m_LRecordError.Count > 0)
                        {
                            ExitStatus = -1;
                            var Builder = new StringBuilder();
                            Builder.Append("PlayHelp: please check solution recording for levels: ");
                            Builder.Append(string.Join(", ", m_LRecordError.ToArray()));
                            Debug.LogError(Builder);
                        }
                        else
                        {
                            Debug.Log("PlayHelp: no error found");
                        }

                        QuitBatchModeUtility.quit(ExitStatus);
                        return;
                    }

                    // The new chapter's levels must be in levelBank before ComputeLevelToLoad
                    // reads index 0 from it.
                    chapterManager.StartChapter(m_CurrentChapter);
                    levelBank.LoadChapter(chapterManager.currentChapter.prototype);

                    AudioManager.AddMusicVol(-10);
                    AudioManager.AddSoundEffectVol(-10);
                }

                ComputeLevelToLoad();

                // MathPlay is reloaded even within the same chapter. The timer reset above gives
                // the new level its start delay.
                sceneContextLoader.LoadSceneAsync("MathPlay");
            }
        }

        private void ComputeLevelToLoad()
        {
            var LLevelData = LevelBank.Instance.GetLevelsData();
            // Each entry is read as a dictionary holding a "levelId" key; the cast to string gives
            // null if the value is not a string.
            IDictionary<string, object> Level = (IDictionary<string, object>)LLevelData[m_CurrentLevel];
            ProfileContext.Instance.LevelToLoad = Level["levelId"] as string;
        }

        void Update()
        {
            switch (m_State)
            {
                case State.Intro:
                    UpdateStd();
                    break;
                case State.ScMenuChapPractice:
                    // Practice path: the first delayed pass switches the level bundle to practice,
                    // and a second delay later the chapter is started, about 2.4 seconds after the
                    // scene request.
                    if (Time.time > m_StartTime + m_WaitDelay)
                    {
                        if (!m_ChapterPrepared)
                        {
                            m_ChapterPrepared = true;

                            levelBundleManager.SwitchToPractice();
                            m_StartTime = Time.time;
                        }
                        else
                        {
                            UpdateScMenuChapPractice();
                        }
                    }

                    break;
                case State.ScMenuLevelPractice:
                    // A placeholder id is written every frame while this menu is shown;
                    // ComputeLevelToLoad replaces it once UpdateStd moves the state into MathPlay.
                    ProfileContext.Instance.LevelToLoad = "00";
                    UpdateStd();
                    if (m_State == State.MathPlay)
                    {
                        // Only on the frame the transition to MathPlay happens is the standard
                        // iPad screen layout forced for the play scene.
                        ScreenManager.instance.ForceIpadStandard();
                        ScreenManager.forceIpadScreen = true;
                    }

                    break;
                case State.ScProfile3:
                    UpdateStd();
                    break;
                case State.ScMenuChap:
                    // Same two-pass wait as the practice path, but the first pass only restarts
                    // the timer.
                    if (Time.time > m_StartTime + m_WaitDelay)
                    {
                        if (!m_ChapterPrepared)
                        {
                            m_ChapterPrepared = true;

                            m_StartTime = Time.time;
                        }
                        else
                        {
                            UpdateScMenuChap();
                        }
                    }

                    break;
                case State.ScMenuLevel1:
                    ProfileContext.Instance.LevelToLoad = "00";
                    UpdateStd();
                    if (m_State == State.MathPlay)
                    {
                        ScreenManager.instance.ForceIpadStandard();
                        ScreenManager.forceIpadScreen = true;
                    }

                    break;
                case State.MathPlay:
                    UpdateMathPlay();
                    break;
            }
        }
    }
}
