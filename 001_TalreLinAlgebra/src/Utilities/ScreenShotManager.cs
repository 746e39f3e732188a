/*
 * Walks the game through a fixed list of scenes and saves a screenshot of each into a per-language
 * folder, driven by the State value that Update advances. Most states wait 1.2 seconds, capture a
 * PNG named after the state, step to the next state and load the scene of the same name, so the
 * enum order is the capture order. The menu-chapter state captures first and then starts chapter
 * 0. MathPlay then captures every level of each chapter every 2 seconds before the remaining
 * screens are taken. The object survives scene loads, so this state persists across them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Localization;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Zenject.SceneContextHierarchy;
using UnityEngine;
using Zenject;

namespace TalreLin.Algebra.Utilities
{
	
    public class ScreenShotManager : MonoBehaviour
    {
        [Inject]
        private AppStatusManager appStatusManager;

        [Inject]
        private ChapterManager chapterManager;

        [Inject]
        private LevelBank levelBank;

        [Inject]
        private ChapterBank chapterBank;
		
        [Inject]
        private ISceneContextLoader sceneContextLoader;

        [NonSerialized]
        private readonly bool allLanguages;

#region attributs

        private float startTime;

        /// <summary>
        /// Seconds to let a loaded scene settle before its capture; timers compare against
        /// startTime, which is reset at each step.
        /// </summary>
        private const float waitDelay = 1.2f;

        [NonSerialized]
        private State state;

        private StateMathPlay stateMathPlay;

        private int currentChapter;
        private int currentLevel;
        private readonly float m_WaitDelayTuto  = 2;

        private int     m_WhichDelayTutoGoal;

        private string m_DirName;

        private bool m_ChapterPrepared;

        /// <summary>
        /// Order matters: UpdateStd uses state++ and then state.ToString() as the next scene name,
        /// so the values loaded this way must follow the capture order and match scene names.
        /// </summary>
        public enum State
        {
            Intro = 0,
            ScOption,
            ScProfile2,
            ScMenuChap,
            ScMenuLevel1,
            MathPlay,
            ScVictory1,
            ScVictory5,
            ScAbout,
            Ending,
            Max

        }

        enum StateMathPlay
        {
            Tuto000 = 0,
            Tuto011,   
            Tuto020,   
            Tuto030,   
            Tuto050,   
            Tuto100,   
            Tuto120,   
            Tuto140,   
            Tuto200,   
            Max

        }
#endregion
        private void Awake()
        {
            // Keeps this component, and so its state and timers, alive while LoadSceneAsync swaps
            // the scenes being captured.
            DontDestroyOnLoad(this);
        }

        // Use this for initialization
        private void Start()
        {
            StartLanguage(TextManager.Language.English);
        }

        /// <summary>
        /// Restarts the sequence for one language: it loads Intro, resets the timer and state, and
        /// prepares the output folder, which for English is target/Screenshots/English.
        /// </summary>
        private void StartLanguage(TextManager.Language _Lang)
        {
            appStatusManager.SetCurrentLanguage(_Lang);

            {
                sceneContextLoader.LoadSceneAsync( "Intro" );
            }
            startTime = Time.time;

            state = State.Intro;

            m_DirName = CreateScreenshotDirectory(_Lang.ToString());

            m_ChapterPrepared = false;
        }
        private readonly string screenshotRootDirectory = "target/Screenshots";

        /// <summary>
        /// Creates the root folder and then the language subfolder; relative paths resolve against
        /// the process working directory.
        /// </summary>
        private string CreateScreenshotDirectory(string _LangStr)
        {
            string path = this.screenshotRootDirectory;
            
            if (path == null)
            {
                path = FileUtility.GetExternDataPath() + "/Screens";
            }
            
            if (Directory.Exists(path) == false)
            {
                Directory.CreateDirectory(path);
            }

            path = path + "/" + _LangStr;

            if (Directory.Exists(path) == false)
            {
                Directory.CreateDirectory(path);
            }

            return path;
        }

        private void CaptureScreenshotToFilename(string Filename)
        {
            ScreenCapture.CaptureScreenshot(Filename);
        }

        /// <summary>
        /// After the delay, saves &lt;dir&gt;/&lt;State&gt;.png and advances the state. When the
        /// new state is Ending, no scene is loaded and Ending's own handler takes over.
        /// </summary>
        private void UpdateStd()
        {
            if (Time.time > startTime + waitDelay)
            {
                string fileName = m_DirName;
                fileName = fileName + "/" + state.ToString() + ".png";
                CaptureScreenshotToFilename(fileName);

                state++;
                if (state != State.Ending)
                {
                    sceneContextLoader.LoadSceneAsync(state.ToString());
                }

                startTime = Time.time;
            }
        }

        /// <summary>
        /// Second step of the ScMenuChap state: moves to ScMenuLevel1 and starts chapter 0 through
        /// the menu's static instance.
        /// </summary>
        private void UpdateScMenuChap()
        {
            if (Time.time > startTime + waitDelay)
            {
                state++;
                ScMenuChap.instance.StartChapter(0);

                currentChapter = 0;

                startTime = Time.time;
            }
        }

        /// <summary>
        /// Converts the zero-based index to a two-digit label: chapter 0 gives "01" and chapter 11
        /// gives "12"; from 99 on the label has three digits.
        /// </summary>
        string CurrentChapterAsString()
        {
            return (currentChapter + 1).ToString().PadLeft(2, '0');
        }
        string CurrentLevelAsString()
        {
            return (currentLevel + 1).ToString().PadLeft(2, '0');
        }
        /**
         * Shot MathPlay
         */
        private void UpdateMathPlay()
        {
            // Each pass captures the level currently shown as C<chapter>L<level>.png and then
            // picks the next level. After the last of CountAllSubLevel levels it moves to the next
            // chapter at level 0 and loads that chapter's levels; after the last chapter it ends
            // the MathPlay state.
            if (Time.time > ( startTime + m_WaitDelayTuto ) )
            {
				string fileName  = m_DirName;
				fileName = fileName + "/C" + CurrentChapterAsString() + "L" + CurrentLevelAsString() + ".png";
				CaptureScreenshotToFilename(fileName);

				startTime         = Time.time;
				currentLevel      ++;
				
				int nbLevels      = LevelBank.CountAllSubLevel( );

                if (currentLevel >= nbLevels)
                {
                    currentChapter++;
                    currentLevel = 0;
                    // When the last chapter is done, state moves to ScVictory1 and no further
                    // chapter is started.
                    if (currentChapter >= chapterBank.chapters.Count)
                    {
                        state++;
                        sceneContextLoader.LoadSceneAsync(state.ToString());
                        return;
                    }

                    chapterManager.StartChapter(currentChapter);
                    levelBank.LoadChapter(chapterManager.currentChapter.prototype);
                }

                // The entry at currentLevel must be a dictionary holding a string "levelId"; that
                // id is stored for the MathPlay scene loaded next.
                IDictionary<string, object> levelData = (IDictionary<string, object>)LevelBank.Instance.GetLevelsData()[currentLevel];
                ProfileContext.Instance.LevelToLoad = levelData["levelId"] as string;

                sceneContextLoader.LoadSceneAsync("MathPlay");
            }
        }

        // Update is called once per frame
        private void Update()
        {
            switch (state)
            {
                case State.Intro:
                    UpdateStd();
                    break;

                case State.ScOption:
                    UpdateStd();
                    break;

                case State.ScProfile2:
                    UpdateStd();
                    break;

                case State.ScMenuChap:
                    if (Time.time > (startTime + waitDelay))
                    {
                        // ScMenuChap takes two delays: the first captures the menu and restarts
                        // the timer, and the second calls UpdateScMenuChap to start chapter 0.
                        if (m_ChapterPrepared == false)
                        {
                            m_ChapterPrepared = true;

                            startTime = Time.time;
                            string fileName = m_DirName;

                            fileName = fileName + "/" + state.ToString() + ".png";
                            CaptureScreenshotToFilename(fileName);

                        } else {
                            UpdateScMenuChap();
                        }
                    }

                    break;

                case State.ScMenuLevel1:
                    // Set on every frame spent in this state, so LevelToLoad is "00" when the
                    // MathPlay scene is loaded at the end of this state.
                    ProfileContext.Instance.LevelToLoad = "00";
                    stateMathPlay       = StateMathPlay.Tuto000;
                    
                    m_WhichDelayTutoGoal = 0;
                    
                    UpdateStd();
                    break;

                case State.MathPlay:
                    UpdateMathPlay();
                    break;

                case State.ScVictory1:
                    UpdateStd();
                    break;


                case State.ScVictory5:
                    UpdateStd();
                    break;

                case State.ScAbout:
                    UpdateStd();
                    break;

                case State.Ending:
                    if( Time.time > ( startTime + waitDelay ) )
                    {
                        // When the next language equals the default Language value, the run stops;
                        // any other language restarts the sequence from Intro in its own folder.
                        if (allLanguages)
                        {
                            appStatusManager.NextLanguage();
                            if (appStatusManager.GetCurrentLanguage() == default(TextManager.Language))
                            {
                                state = State.Max;
                                break;
                            }

                            StartLanguage(appStatusManager.GetCurrentLanguage());
                        }
                        else
                        {
                            // State.Max has no work in Update, so the run stays idle from here on.
                            state = State.Max;
                        }
                    }

                    break;

                case State.Max:
                    break;
            }
        }
    }
}
