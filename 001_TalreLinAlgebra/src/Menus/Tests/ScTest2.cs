/*
 * Offers a chapter picker for replaying levels as a solution test. Toggles fill m_SelectedChap,
 * and Update turns them into m_LChapterToTest every frame. The Start button loads the first
 * sub-level of the first selected chapter into the MathPlay scene. State lives in static fields so
 * it survives scene changes, and Next moves to the following chapter or, after the last one,
 * reloads ScTest2. Results collected in m_TestResult are listed in a scroll view and can be
 * exported as XML.
 */
using System.Collections.Generic;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Equations.Verification;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Menus.Intro;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Utilities;
using UnityEngine;
using UnityEngine.SceneManagement;
using Menu = TalreLin.Algebra.Menus.Menu;
using Zenject;

namespace TalreLin.Algebra.Menus.Tests
{
    public class ScTest2 : Menu
    {
        [Inject]
        private ILevelBundleManager levelBundleManager;
        
        [Inject]
        private ChapterBank chapterBank;
        
        [Inject]
        private TalreLin.Zenject.SceneContextHierarchy.SceneContextLoader sceneContextLoader;

        /// <summary>
        /// Static so that the chapter list, position and results persist while MathPlay and ScTest2
        /// are loaded in turn.
        /// </summary>
        public static ScTest.TestResult m_TestResult = new ScTest.TestResult();
        public static List<int> m_LChapterToTest = new List<int>();
        public static bool[] m_SelectedChap;
        public static int m_ActualIndex;
        public static bool TestSolutions;

        void Start()
        {
            // Init runs only when m_ActualIndex is 0. Coming back after a run, when Next has moved
            // the index to the end of the list, therefore keeps the previous selection and
            // results.
            if(m_ActualIndex == 0)
                Init();
        }
        

        /// <summary>
        /// Switches to the practice bundle and rebuilds the chapter bank, so the toggle array gets
        /// one entry per chapter, all unchecked.
        /// </summary>
        public void Init()
        {
            IntroMenu.m_WasAwaken = true;
            levelBundleManager.SwitchToPractice();
            chapterBank.Clear();
            chapterBank.Initialize();
            m_SelectedChap = new bool[chapterBank.GetNbChapter()];
            for (int i = 0; i < m_SelectedChap.Length; i++)
            {
                m_SelectedChap[i] = false;
            }
            

        }
        public void Update()
        {
            // Rebuilt from scratch every frame, so the list always matches the toggles in
            // ascending chapter order.
            m_LChapterToTest.Clear();
            for (int i = 0; i < m_SelectedChap.Length; i++)
            {
                if(m_SelectedChap[i])
                    m_LChapterToTest.Add(i);
            }
        }

        /// <summary>
        /// Increments the index first. For example, with chapters {0, 3} selected, the first call
        /// moves to index 1 and loads chapter 3, and the second call, at index 2, returns to
        /// ScTest2.
        /// </summary>
        public static void Next(TalreLin.Zenject.SceneContextHierarchy.ISceneContextLoader sceneContextLoader)
        {
            m_ActualIndex += 1;
            if (m_ActualIndex < m_LChapterToTest.Count)
            {
                ScMenuChap.StartChapter_LL(m_LChapterToTest[m_ActualIndex]);
                ProfileContext.Instance.LevelToLoad = LevelBank.GetSubLevelFilename(0, 0);
                if (ProfileContext.Instance.LevelToLoad != null)
                {
					sceneContextLoader.LoadSceneAsync("MathPlay", LoadSceneMode.Single, LoadSceneRelationship.Sibling, null, null);
                }
            }
            else
            {
				sceneContextLoader.LoadSceneAsync("ScTest2", LoadSceneMode.Single, LoadSceneRelationship.Sibling, null, null);
            }

        }

        protected override void OnGUI()
        {
            for (int i = 0; i < m_SelectedChap.Length; i++)
            {
                Rect l_Rect = new Rect(50, 50 + i * 40, 150, 30);
                m_SelectedChap[i] = GUI.Toggle(TalreLin.Algebra.Utilities.GUIUtility.AdaptToScreenRect(l_Rect),m_SelectedChap[i], "Chapter " + (i + 1) );
            }
            Rect l_StartRect = new Rect(250,250,150,40);
            // The Start button is disabled while no chapter is selected, which keeps
            // m_LChapterToTest[0] valid; GUI.enabled is restored after the button.
            if(m_LChapterToTest.Count == 0)
                GUI.enabled = false;
            if (GUI.Button(
                    TalreLin.Algebra.Utilities.GUIUtility.AdaptToScreenRect(l_StartRect),
                    "Start"))
            {
                // Sets the static flags, clears earlier results and starts from the first selected
                // chapter. MathPlay is loaded only when a file name for sub-level (0, 0) was
                // found.
                TestSolutions = true;
                m_ActualIndex = 0;
                m_TestResult.m_ResultTestInfo.Clear();
                LevelRecorder.InputInfoReader.m_SolutionTester = true;
                ScMenuChap.StartChapter_LL(m_LChapterToTest[m_ActualIndex]);
                
                LevelTypeUtility.levelType = LevelTypeUtility.LevelType.Game;
                profileContext.LevelToLoad = LevelBank.GetSubLevelFilename(0, 0);
                if (profileContext.LevelToLoad != null)
                {
					sceneContextLoader.LoadSceneAsync("MathPlay", LoadSceneMode.Single, LoadSceneRelationship.Sibling, null, null);
                }
                    
            }
            GUI.enabled = true;
            
            // Content height grows by 40 per result line plus one spare row, so three lines give a
            // 160-unit panel.
            Rect l_PanelRect = new Rect(500, 50, 500, (m_TestResult.m_ResultTestInfo.Count+1) * 40);
            Rect l_ScrollRect = new Rect(500, 50, 400, 400);
            m_ScrollPos = GUI.BeginScrollView(TalreLin.Algebra.Utilities.GUIUtility.AdaptToScreenRect(l_ScrollRect),m_ScrollPos,
                TalreLin.Algebra.Utilities.GUIUtility.AdaptToScreenRect(l_PanelRect));
            for (int i = 0; i < m_TestResult.m_ResultTestInfo.Count; i++)
            {
                GUI.Label(TalreLin.Algebra.Utilities.GUIUtility.AdaptToScreenRect(new Rect(500,50+i*40,400,40)), m_TestResult.m_ResultTestInfo[i]);
            }
            GUI.EndScrollView();

            if (m_TestResult.m_ResultTestInfo.Count > 0)
            {
                if (GUI.Button(
                    TalreLin.Algebra.Utilities.GUIUtility.AdaptToScreenRect(new Rect(550,20,120,20)),
                    "Export"
                    ))
                {
                    Export();
                }
            }

        }
        public Vector2 m_ScrollPos = new Vector2(0, 0);

        public void Export()
        {
            // Writes the result lines to SolutionTest.xml in the Target folder one level above the
            // extern data path.
            FileUtility.SerializeXml(m_TestResult.m_ResultTestInfo, FileUtility.GetExternDataPath() + "/../Target/SolutionTest.xml");
        }
    }
}
