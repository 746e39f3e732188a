/*
 * Scores a finished level. ComputeResult subtracts three penalties from a fixed maximum: extra
 * moves, time, and unsimplified terms. It then awards one to three stars. AnalyseSolution must run
 * before the simplification percentage is read. It expands the player's side of the equation and
 * matches each of its terms against the level's best solution.
 */
using UnityEngine;
using System.Collections.Generic;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Core.Equations;

namespace TalreLin.Algebra.Core.Levels
{
    public class LevelResult
    {
        /// <summary>
        /// Points to the most recently constructed LevelResult.
        /// </summary>
        public static LevelResult instance;

        public readonly LevelController levelController;

        public int moveCount;

        public float time;

        public float percentSimplification;

        public int movePointCount;

        public int pointTimerCount;

        public int pointSimplificationCount;

        /// <summary>
        /// Scale of each penalty: a penalty of n points is this number times a percentage.
        /// </summary>
        public int m_MaxPntPerLine = 33000;

        public int m_MaxPntPerLevel = 100000;

        public int m_NbPntTot;

        public int starCount;

        public bool m_CaisseIsOnLeftSide;
        public CardGroupAdd m_PlayerSolution;
        public CardGroupAdd m_EmptySide;
        public CardGroupAdd m_BestSolution;
        public Card[] m_LFound;
        /// <summary>
        /// One flag per term on the player's side, in order. It stays null until AnalyseSolution
        /// runs with a best solution.
        /// </summary>
        public bool[] m_LIsGood;
        public LevelResult(LevelController levelController)
        {
            this.levelController = levelController;
            instance = this;
        }

        /// <summary>
        /// Fraction of the player's terms marked good, for example 3 of 4 gives 0.75. It returns 1
        /// when no analysis exists, so a missing best solution counts as fully simplified.
        /// </summary>
        public float GetPercentSimplification()
        {
            if(m_LIsGood == null || m_LIsGood.Length == 0)
            {
                return 1f;
            }
            float _Percent = 0;
            foreach(bool _isGood in m_LIsGood)
            {
                if(_isGood)
                {
                    _Percent++;
                }
            }
            return _Percent / m_LIsGood.Length;
        }

        public bool WasFullySimplified()
        {
            // Exact equality holds only when every flag is true, since count divided by the same
            // count is exactly 1.
            return GetPercentSimplification() == 1f;
        }

        public bool HadNoUselessMoves()
        {
            return LevelController.GetNbMove() <= levelController.levelPrototype.m_BestCountPossible;
        }

        public bool BetterThanBestSolution()
        {
            return LevelController.GetNbMove() < levelController.levelPrototype.m_BestCountPossible;
        }
        /// <summary>
        /// The side holding the X card is the empty side, and the other side is the player's
        /// solution. Both sides must be CardGroupAdd, or the casts throw. Nothing changes when the
        /// prototype has no best solution.
        /// </summary>
        void AnalyseSolution()
        {
            if (levelController.levelPrototype.m_BestSolution != null)
            {
                Card _EqX = LevelFunc.FindX();
                m_CaisseIsOnLeftSide = LevelFunc.CardIsOnLeftBoard(_EqX);
                if (m_CaisseIsOnLeftSide == true)
                {
                    m_PlayerSolution = (CardGroupAdd)LevelController.instance.GetEqtLine().m_RightSide;
                    m_EmptySide = (CardGroupAdd)LevelController.instance.GetEqtLine().m_LeftSide;
                }
                else
                {
                    m_PlayerSolution = (CardGroupAdd)LevelController.instance.GetEqtLine().m_LeftSide;
                    m_EmptySide = (CardGroupAdd)LevelController.instance.GetEqtLine().m_RightSide;
                }



                CardGroupAdd _PlayerSolutionDev = new CardGroupAdd();

                //a*(b+c) to a*b+a*c if possible
                List<int> _EmpruteIndex = new List<int>();
                for(int i =0; i < (m_PlayerSolution.m_LEqtGroupElt.Count); i++)
                {
                    bool _DevIsOk = false;
                    Card _Card = m_PlayerSolution.m_LEqtGroupElt[i].m_Value;
                    if(_Card  as CardGroupMult != null)
                    {
                        CardGroup _Dev = CardFunc.Developp(_Card as CardGroup);
                        if(_Dev as CardGroupAdd != null)
                        {
                            for(int j =0; j < _Dev.m_LEqtGroupElt.Count; j++)
                            {
                                // A piece is positive when its sign equals the outer sign.
                                // Example: -(a*(b-c)) gives -ab and +ac.
                                _PlayerSolutionDev.Add(_Dev.m_LEqtGroupElt[j].m_Value,_Dev.m_LEqtGroupElt[j].m_Positiv == m_PlayerSolution.m_LEqtGroupElt[i].m_Positiv, false);
                                _EmpruteIndex.Add(i);
                                _DevIsOk = true;
                            }
                        }
                    }
                    if (_DevIsOk == false)
                    {
                        _PlayerSolutionDev.Add(_Card, m_PlayerSolution.m_LEqtGroupElt[i].m_Positiv, false);
                        _EmpruteIndex.Add(i);
                    }
                }
                m_BestSolution = (CardGroupAdd)CardFunc.Developp(LevelController.instance.levelPrototype.m_BestSolution);
                m_LFound = new Card[m_BestSolution.m_LEqtGroupElt.Count];
                bool[] _LIsUsed = new bool[_PlayerSolutionDev.m_LEqtGroupElt.Count];
                
                // Greedy matching: each best term takes the first unused player term with the same
                // sign and equal absolute value. Products must also pass VerifyGoodSolution. An
                // unmatched best term leaves null in m_LFound.
                for (int i =0; i < (m_BestSolution.m_LEqtGroupElt.Count); i++)
                {
                    CardGroup.EqtGroupElt _Best = m_BestSolution.m_LEqtGroupElt[i];
                    for (int j =0; j < (_PlayerSolutionDev.m_LEqtGroupElt.Count); j++)
                    {
                        
                        CardGroup.EqtGroupElt _Ele = _PlayerSolutionDev.m_LEqtGroupElt[j];
                        if (_LIsUsed[j] == false && _Ele.m_Positiv == _Best.m_Positiv
                            && _Ele.m_Value.CompareAbsoluteValue(_Best.m_Value) == 0)
                        {
                            if (_Ele.m_Value as CardGroupMult == null || (_Ele.m_Value as CardGroupMult).VerifyGoodSolution(_Best.m_Value) == true)
                            {
                                _LIsUsed[j] = true;
                                m_LFound[i] = _Ele.m_Value;
                                break;
                            }
                        }
                    }
                }
                // An original term is good only if every piece it expanded into was matched.
                m_LIsGood = new bool[m_PlayerSolution.m_LEqtGroupElt.Count];
                for (int i = 0; i < m_LIsGood.Length; i++)
                {
                    m_LIsGood[i] = true;
                    for (int j =0; j < _EmpruteIndex.Count; j++)
                    {
                        if (_EmpruteIndex[j] == i 
                            && _LIsUsed[j] == false)
                        {
                            m_LIsGood[i] = false;
                        }
                    }
                }
            }
        }

        public void ComputeResult()
        {
            // Zero is raised to 1 to avoid dividing by zero. Example: best 4 and 6 moves give a
            // ratio of (6 - 4) / 4 = 0.5 for the move penalty.
            int _BestMove = levelController.levelPrototype.m_BestCountPossible;
            if (_BestMove == 0)
            {
                _BestMove = 1;
            }
            moveCount = LevelController.GetNbMove();

            movePointCount = PercentOfMaxPntPerLine(((moveCount - _BestMove) / (float)_BestMove));

            time = levelController.timer.GetLastUpdatedTimeSinceStart();

            // The time penalty is measured against half the maximum time. Example: max 120 and
            // time 90 give (90 - 60) / 60 = 0.5.
            float _Horaire = levelController.timer.m_TimeMax / 2;

            pointTimerCount = PercentOfMaxPntPerLine(((time - _Horaire) / _Horaire));
            // Must run before GetPercentSimplification so that the flags describe this result.
            AnalyseSolution();
            percentSimplification = GetPercentSimplification();
            pointSimplificationCount = PercentOfMaxPntPerLine((1 - percentSimplification));

            m_NbPntTot = m_MaxPntPerLevel - movePointCount - pointTimerCount - pointSimplificationCount;
            bool _ShowStarNbCoup = levelController.levelPrototype.m_ShowStarNbCoup;
            bool _ShowStarYum = levelController.levelPrototype.m_ShowStarYum;
            // One star always, one more if the simplification star is enabled and the level was
            // fully simplified, and one more if the move star is enabled, it was fully simplified,
            // and there were no extra moves. The maximum is 3.
            starCount = 1 + (_ShowStarYum == true && WasFullySimplified() == true ? 1 : 0) + (_ShowStarNbCoup == true && WasFullySimplified() == true && HadNoUselessMoves() == true ? 1 : 0);
        }

        private int PercentOfMaxPntPerLine(float _Percent)
        {
            return   Mathf.RoundToInt(m_MaxPntPerLine * _Percent.AsPercent());
        }

        private int ComputeNbStars(float _Percent)
        {
            return Mathf.Min(3, Mathf.FloorToInt(4f * _Percent));
        }
    }
}
