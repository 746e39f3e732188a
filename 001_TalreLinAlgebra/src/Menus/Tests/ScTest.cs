/*
 * Runs an automated check of the equation solver over every sub-level of ten chapters and writes a
 * semicolon-separated report to ./Target/Test.csv. On Start, StartTest loads each chapter, passes
 * every sub-level's prototype to ApplyTest, and turns the rows that contain "TRUE" into a
 * per-chapter percentage. ApplyTest repeatedly applies FuncVerification and CardFunc transforms to
 * the level's equation until a round changes nothing. It then compares the side holding fewer X
 * cards with the simplified best solution. The per-chapter summaries are kept in m_LTestsResult
 * and drawn every frame by OnGUI.
 */
using System.Collections.Generic;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Equations.Verification;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Menus.Intro;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Utilities;
using UnityEngine;
using Zenject;
using System;
using TalreLin.Algebra.Core.Rules;

namespace TalreLin.Algebra.Menus.Tests
{
    public class ScTest : MonoBehaviour{


        [Inject]
        private ILevelBundleManager levelBundleManager;

        /// <summary>
        /// Filled once per run by StartTest and read every frame by OnGUI.
        /// </summary>
        public List<TestResult> m_LTestsResult = new List<TestResult>();
        /// <summary>
        /// Signature shared by the simplification steps in ApplyLEqtFunction; a true result from
        /// any of them makes that method run another pass.
        /// </summary>
        public delegate bool EqtFunction(ref CardLine _mcl);
        /// <summary>
        /// Row counter written into each report row; StartTest resets it to 1 at the start of every
        /// chapter, so indices restart in each chapter.
        /// </summary>
        private static int m_LvlIndex = 0;
        /// <summary>
        /// One named test run: a title, a file label and one summary line per chapter.
        /// </summary>
        public class TestResult
        {
            public string m_TestName;
            public string m_FilePath;
            
            public List<string> m_ResultTestInfo = new List<string>();

            /// <summary>
            /// Builds the multi-line text shown by OnGUI: the name, the path line, then each info
            /// line, each ending with a newline.
            /// </summary>
            public override string  ToString () {
                string a = "";
                a += m_TestName + "\n";
                a += "Result saved to -> " + m_FilePath + "\n";
                foreach (string s in m_ResultTestInfo)
                {
                    a += s + "\n";
                }
                return a;
            }
        }

        private void Awake()
        {
            IntroMenu.m_WasAwaken = true;
        }

        private void Start()
        {
            StartTest();
        }

        /// <summary>
        /// Runs passes over the whole list until a full pass reports no change or 50 passes have
        /// run. Within a pass every function is called, even after an earlier one returned true.
        /// Returns true if any call in any pass returned true, so callers use it to learn that the
        /// line changed.
        /// </summary>
        public bool ApplyLEqtFunction(ref CardLine _mcl, List<EqtFunction> _LEqtFunction){
            

            bool l_ApplyMore = false;
            bool LreturnValue = false;
            int l_IndexLoop = 0;
            do 
            {
                l_ApplyMore = false;
                foreach (EqtFunction function in _LEqtFunction)
                {
                    if (function(ref _mcl))
                    {
                        l_ApplyMore = true;
                        LreturnValue = true;
                    }
                }
                l_IndexLoop++;
            }while (l_ApplyMore && l_IndexLoop < 50 );
            // Reaching the 50-pass cap is logged with the current line; the return value does not
            // depend on it.
            if(l_IndexLoop >= 50)
            {
              Debug.Log("Failed solving equation : " + _mcl.Print());
            }
            return LreturnValue;

        }
        public string ApplyTest(LevelPrototype _LvlPto)
        {
            string ApplyTestString = "";
        
            // The seven rules run in this order within each pass, so the output of an earlier rule
            // is seen by later ones in the same pass.
            List<EqtFunction> m_LEqtFunction = new List<EqtFunction>();
            m_LEqtFunction.Add(FuncVerification.TrySimplifyKill1);
            m_LEqtFunction.Add(FuncVerification.TrySimplifyXDivX);
            m_LEqtFunction.Add(FuncVerification.TrySimplifyNXAddNX);
            m_LEqtFunction.Add(FuncVerification.TrySimplifyNmultN);
            m_LEqtFunction.Add(FuncVerification.TrySimplifyXminX);
            m_LEqtFunction.Add(FuncVerification.TrySimplifyNAddN);
            m_LEqtFunction.Add(FuncVerification.TrySimplifyKill0);


            // The solver works on this clone, while the prototype's m_EqtLine is printed next as
            // the input column.
            CardLine l_InitLn = (_LvlPto.m_EqtLine.Clone() as CardLine);
            // Row layout: index and ID; input equation; simplified expected value; solver result;
            // TRUE or FALSE. The fields are separated by semicolons so the CSV opens as columns.
            ApplyTestString += "Index-> " + m_LvlIndex + "     ID-> " + _LvlPto.m_LevelId + ";";
            
            ApplyTestString += _LvlPto.m_EqtLine.Print() + ";";
            
            
            // Builds the reference line "X = best solution", with an empty right side when the
            // level has none. It is simplified with the same rules so that the later comparison
            // sees it in reduced form.
            CardLine l_CorrectCLine = new CardLine();
            CardGroupAdd l_CorrectGrLine = new CardGroupAdd();
            l_CorrectGrLine.Add(FuncVerification.X_CARD.Clone());
            l_CorrectCLine.m_LeftSide = l_CorrectGrLine;
            l_CorrectCLine.m_RightSide = new CardGroupAdd();
	    if(_LvlPto.m_BestSolution != null)
	    {
                l_CorrectCLine.m_RightSide = (CardGroupAdd)_LvlPto.m_BestSolution.Clone();
	    }
            
            // Both sides point back to the line as parent before any rule runs on it.
            l_CorrectGrLine.parent = l_CorrectCLine;
            l_CorrectCLine.m_RightSide.parent = l_CorrectCLine;
            
            ApplyLEqtFunction(ref l_CorrectCLine,m_LEqtFunction);
            
	    if(_LvlPto.m_BestSolution != null)
	    {
                ApplyTestString += l_CorrectCLine.m_RightSide.Print() + ";";
	    }
	    else
	    {
	    	ApplyTestString += "Pas de best solution;";
	    }
            bool temp = false;


            // A line that still contains a hole card is reported as FALSE at once, without a
            // trailing semicolon, and never enters the solver loop.
            if (FuncVerification.IsAnyHoleCArd(l_InitLn))
            {
                return ApplyTestString + "FALSE";
            }
            
            // Each round sets temp when a step changed the line. The loop stops after a round with
            // no change or after 100 rounds, and iterLoop >= 100 later marks the row UNSOLVABLE
            // EQUATION.
            int iterLoop = 0;
            do
            {
                temp = false;
                
                int deg = 0;
                // An IsQuadratic result of 1 divides the line by the X card and -1 multiplies it;
                // any other value leaves it as is. The same check is repeated after factorising.
                deg = l_InitLn.IsQuadratic(CardPrototypeBank.m_CardKey);
                
                if (deg ==1)
                {
                    l_InitLn.ApplyDiv(FuncVerification.X_CARD);
                }else if (deg == -1)
                {
                    l_InitLn.ApplyMult(FuncVerification.X_CARD);
                }
                
                CardFunc.DoAllSimplificationRecursiv(l_InitLn);
                ApplyLEqtFunction(ref l_InitLn,m_LEqtFunction);
                CardFunc.DoAllSimplificationRecursiv(l_InitLn);
                // Runs only when some X is not a denominator. X terms are gathered on one side and
                // factorised until TryFactorise reports nothing more. If FreeXWithDev holds,
                // brackets are simplified until nothing changes, developed once, then simplified
                // again.
                if (!l_InitLn.AllXAreDeno())
                {
                    FuncVerification.PutAllXOnSameSide(ref l_InitLn);
                    ApplyLEqtFunction(ref l_InitLn,m_LEqtFunction);
                    
                    bool success = true;
                    while (success)
                    {
                        success = FuncVerification.TryFactorise(ref l_InitLn);
                        ApplyLEqtFunction(ref l_InitLn,m_LEqtFunction);
                    }
                    CardFunc.DoAllSimplificationRecursiv(l_InitLn);
                    
                    ApplyLEqtFunction(ref l_InitLn,m_LEqtFunction);
                    
                    CardFunc.DoAllSimplificationRecursiv(l_InitLn);
                    deg = l_InitLn.IsQuadratic(CardPrototypeBank.m_CardKey);
                    if (deg ==1)
                    {
                        l_InitLn.ApplyDiv(FuncVerification.X_CARD);
                    }else if (deg == -1)
                    {
                        l_InitLn.ApplyMult(FuncVerification.X_CARD);
                    }
                    
                    CardFunc.DoAllSimplificationRecursiv(l_InitLn);
                    ApplyLEqtFunction(ref l_InitLn,m_LEqtFunction);
                    CardFunc.DoAllSimplificationRecursiv(l_InitLn);
                    if (FuncVerification.FreeXWithDev(l_InitLn))
                    {
                        
                        
                        bool t = true;
                        while (t)
                        {
                            t = FuncVerification.TrySimplifyBracket(ref l_InitLn);
                        }
                        CardFunc.DoAllSimplificationRecursiv(l_InitLn);
                        FuncVerification.TryDevelop(ref l_InitLn);
                        CardFunc.DoAllSimplificationRecursiv(l_InitLn);
                        t = true;
                        while (t)
                        {
                            t = FuncVerification.TrySimplifyBracket(ref l_InitLn);
                        }
                        
                        
                    }
                }
                
                ApplyLEqtFunction(ref l_InitLn,m_LEqtFunction);
                // Multiplies the line by each card from GetAllXDen that is a denominator and still
                // occurs in the line. The containment check is made per card because an earlier
                // multiplication and its simplification may already have removed a later one.
                List<Card> l_Si = FuncVerification.GetAllXDen(l_InitLn);
                
                for (int i = 0; i < l_Si.Count; i++)
                {
                    if (l_Si[i].IsDeno() && 
                        l_InitLn.ContainCardRecurs(l_Si[i]))
                    {
                        
                        l_InitLn.ApplyMult(l_Si[i]);
                        CardFunc.DoAllSimplificationRecursiv(l_InitLn);
                        ApplyLEqtFunction(ref l_InitLn,m_LEqtFunction);
                        CardFunc.DoAllSimplificationRecursiv(l_InitLn);
                    }
                }

                CardFunc.DoAllSimplificationRecursiv(l_InitLn);
                ApplyLEqtFunction(ref l_InitLn,m_LEqtFunction);
                CardFunc.DoAllSimplificationRecursiv(l_InitLn);
                FuncVerification.IsolateX(ref l_InitLn);
                
                CardFunc.DoAllSimplificationRecursiv(l_InitLn);
                ApplyLEqtFunction(ref l_InitLn,m_LEqtFunction);
                CardFunc.DoAllSimplificationRecursiv(l_InitLn);
                
                // FreeX is retried up to 30 times while it keeps returning true. Hitting 30 sets
                // iterLoop to 101 and leaves the outer loop, so the row is reported as UNSOLVABLE
                // EQUATION.
                bool free =false;
                ApplyLEqtFunction(ref l_InitLn,m_LEqtFunction);
                free = FuncVerification.FreeX(ref l_InitLn);
                if (free)
                {
                    temp = true; ;
                }
                
                int stone = 0;
                while (free && stone < 30)
                {
                    CardFunc.DoAllSimplificationRecursiv(l_InitLn);
                    ApplyLEqtFunction(ref l_InitLn,m_LEqtFunction);
                    free = FuncVerification.FreeX(ref l_InitLn);
                   
                    
                    stone++;
                }


                if (stone >= 30)
                {
                    iterLoop = 101;
                    break;
                }
                    
                
                FuncVerification.ExploseAllCreateCard(ref l_InitLn);
                ApplyLEqtFunction(ref l_InitLn,m_LEqtFunction);
                CardFunc.DoAllSimplificationRecursiv(l_InitLn);
                FuncVerification.UpdateBracket(ref l_InitLn);
                
                bool t1 = true;
                while (t1)
                {
                    t1 = FuncVerification.TrySimplifyBracket(ref l_InitLn);
                    if (t1)
                    {
                        temp =true;
                        
                    }
                    
                }
                CardFunc.DoAllSimplificationRecursiv(l_InitLn);

                if (FuncVerification.PutAllXOnSameSide(ref l_InitLn))
                {
                    temp = true;
                }

                if (ApplyLEqtFunction(ref l_InitLn,m_LEqtFunction))
                {
                    temp = true;
                }

                if (FuncVerification.TryFactorise(ref l_InitLn))
                {
                    temp = true;
                }

                // TryDevelop and the second PutAllXOnSameSide run only if nothing earlier in this
                // round changed the line, so expansion acts as a fallback rather than a routine
                // step.
                if (!temp)
                {
                    temp = FuncVerification.TryDevelop(ref l_InitLn);
                }

                if (!temp && FuncVerification.PutAllXOnSameSide(ref l_InitLn))
                {
                    temp = true;
                }
                // With no change this round and a single X card whose m_IsRecto is false, both
                // sides are multiplied by -1; this step does not set temp.
                if (!temp)
                {
                    List<Card> lX = new List<Card>();
                    l_InitLn.CountCard(lX, CardPrototypeBank.m_CardKey);
                    if (lX.Count == 1 && lX[0].m_IsRecto == false)
                    {
                        ((CardGroup)l_InitLn.m_LeftSide).ApplyMult(new CardElementNumber(-1, RlRuleMgr.PreferedCardType));
                        ((CardGroup)l_InitLn.m_RightSide).ApplyMult(new CardElementNumber(-1, RlRuleMgr.PreferedCardType));
                    }
                    
                }
                
                
                CardFunc.DoAllSimplificationRecursiv(l_InitLn);
                if (ApplyLEqtFunction(ref l_InitLn,m_LEqtFunction))
                {
                    temp = true;
                }
                iterLoop++;
            } while (temp && iterLoop < 100 );
            

            
            // The answer is the side with fewer X cards. For example, one X on the left and none
            // on the right gives the right side, and a tie gives the left side.
            int XinLeft = 0;
            l_InitLn.m_LeftSide.CountCard(ref XinLeft,CardPrototypeBank.m_CardKey);
            int XinRight = 0;
            l_InitLn.m_RightSide.CountCard(ref XinRight,CardPrototypeBank.m_CardKey);
            Card res = XinLeft > XinRight ? l_InitLn.m_RightSide : l_InitLn.m_LeftSide;
            
            
            // Unsolved rows print the marker instead of the side, still followed by the TRUE/FALSE
            // verdict when a best solution exists.
            ApplyTestString += iterLoop >= 100 ? "UNSOLVABLE EQUATION" : res.Print() + ";";
	    if(_LvlPto.m_BestSolution != null)
	    {
	            // Only a SameValue result from CompareAbsoluteValue counts as TRUE; rows for
	            // levels without a best solution get no verdict.
	            if (res.CompareAbsoluteValue(l_CorrectCLine.m_RightSide) == Card.ComparedAbsoluteValue.SameValue)
		    {
                	ApplyTestString += "TRUE;";
		    }
		    else
		    {
		            ApplyTestString += "FALSE;";
	            
		    }
	    }
            return ApplyTestString;
        }

        public void StartTest()
        {
            m_LvlIndex = 0;
            TestResult test = new TestResult();
            test.m_TestName = "--Test Equation Solver--";
            test.m_FilePath = ".//Target//Test.csv";
            
            List<string> l_ResultString = new List<string>();
            // Saving an empty string first clears any earlier report; all rows of this run are
            // appended together at the end.
            FileUtility.SaveTxtInFile("", "./Target/Test.csv");
            
            for (int i = 0; i < 10; i++)
            {
                // For each chapter index 0 to 9, the default bundle is selected and the chapter
                // started before LevelBank.Instance.levelInfos is read. The labels are 1-based.
                levelBundleManager.SwitchToDefault();
                ScMenuChap.StartChapter_LL(i);
                l_ResultString.Add("Chapitre -> " + (i+1) + " (Classique) :");
                List<bool> LResult = new List<bool>();
                m_LvlIndex = 1;
                foreach (LevelBank.LevelInfo level in LevelBank.Instance.levelInfos)
                {
                    foreach (LevelBank.SubLevelInfo sub in level.subLevels)
                    {

                        l_ResultString.Add(ApplyTest(LevelBank.Instance.LoadLevelById(sub.name, true)));
                        // A row counts as passed when its text contains "TRUE" anywhere; FALSE
                        // rows, rows without a verdict and unsolvable rows count as failed.
                        if (l_ResultString[l_ResultString.Count-1].Contains("TRUE"))
                        {
                            LResult.Add(true);
                        }
                        else
                        {
                            LResult.Add(false);
                        }
                        m_LvlIndex += 1;
                    }
                }
                int index = 0;
                foreach (bool b in LResult)
                {
                    if (b)
                        index++;
                }

                // The integer division happens before the float conversion, so 7 passes out of 9
                // gives 700 / 9 = 77, not 77.78.
                float f = (index*100)/LResult.Count;
                l_ResultString.Add("Result;--;--;--;" + f + "% TRUE");
                test.m_ResultTestInfo.Add("Chapitre " +(i + 1)+ " Resultat -> " + f+"% TRUE");
            }


            FileUtility.AppendLinesToFile(l_ResultString,"./Target/Test.csv");

            m_LTestsResult.Add(test);
        }

        #region GUI
        /// <summary>
        /// Every stored result is drawn into the same fixed rectangle at (50, 50).
        /// </summary>
        void OnGUI(){
            foreach (TestResult test in m_LTestsResult)
            {
                GUI.Label(new Rect(50,50,500,500),test.ToString());
            }
            
        }
        #endregion
    }

}
