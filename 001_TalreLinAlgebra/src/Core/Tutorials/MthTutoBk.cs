/*
 * Turns a tutorial name into a new tutorial instance. Names are matched against class names taken
 * through typeof, so renaming one of the key classes changes the string that must be passed in.
 * For several keys the object returned is a MthTuto2 class rather than the key class itself; for
 * example, the name of MthTutoCleanBothSides yields a MthTuto2CleanBothSides.
 */
using TalreLin.Algebra.Core.Tutorials;
using TalreLin.Algebra.Core.Tutorials.Tuto2;

namespace TalreLin.Algebra.Core.Tutorials
{
    using UnityEngine;

    /// <summary>
    /// Holds no state: each GetTuto call builds a fresh object, so two requests for the same name
    /// never share an instance.
    /// </summary>
    public class MthTutoBk
    {
        public MthTutoBk()
        {

        }

        /// <summary>
        /// get a tuto from the finder
        /// </summary>
        /// <param name="_Name">name of the tuto</param>
        public MthTutoBase GetTuto(string _Name)
        {
            //comparer le nom de la classe
            if (_Name == typeof(MthTutoCleanBothSides).Name) return new MthTuto2CleanBothSides();
            else if (_Name == typeof(MthTutoKill0s).Name) return new MthTuto2Kill0s();
            else if (_Name == typeof(MthTutoGoal2).Name) return new MthTutoGoal2();
            else if (_Name == typeof(MthTutoTurn).Name) return new MthTuto2Turn();
            else if (_Name == typeof(MthTutoTurnInMult).Name) return new MthTuto2TurnInMult();
            else if (_Name == typeof(MthTutoXmXTo0).Name) return new MthTuto2XmX();
            else if (_Name == typeof(MthTutoXTransformation).Name) return new MthTutoXTransformation();
            else if (_Name == typeof(MthTuto2SeeBothSide).Name) return new MthTuto2SeeBothSide();
            else if (_Name == typeof(MthTutoXdivXTo1).Name) return new MthTutoXdivXTo1();
            else if (_Name == typeof(MthTutoKill1).Name) return new MthTuto2Kill1();
            else if (_Name == typeof(MthTutoAppears1).Name) return new MthTutoAppears1();
            else if (_Name == typeof(MthTutoNMultN).Name) return new MthTutoNMultN();
            else if (_Name == typeof(MthTutoADivA).Name) return new MthTutoADivA();
            else if (_Name == typeof(MthTutoNAAddNA).Name) return new MthTutoNAAddNA();
            else if (_Name == typeof(MthTutoNAddN).Name) return new MthTutoNAddN();
            else if (_Name == typeof(MthTutoDeckToAdd).Name) return new MthTuto2DeckToAdd();
            else if (_Name == typeof(MthTutoDeckToMult).Name) return new MthTuto2DeckToMult();
            else if (_Name == typeof(MthTutoDeckToDiv).Name) return new MthTuto2DeckToDiv();
            else if (_Name == typeof(MthTutoOnlyBox).Name) return new MthTutoOnlyBox();
            else if (_Name == typeof(MthTutoTooManyBoxes).Name) return new MthTutoTooManyBoxes();
            else if (_Name == typeof(MthTutoTurnOnlyCard).Name) return new MthTutoTurnOnlyCard();
            else if (_Name == typeof(MthTutoNaddNToN).Name) return new MthTutoNaddNToN();
            else if (_Name == typeof(MthTutoNAaddNAToNA).Name) return new MthTutoNAaddNAToNA();
            else if (_Name == typeof(MthTutoAddOnWrongSide).Name) return new MthTutoAddOnWrongSide();
            else if (_Name == typeof(MthTutoNinja2Sides).Name) return new MthTutoNinja2Sides();
            else if (_Name == typeof(MthTutoDistribute).Name) return new MthTutoDistribute();
            else if (_Name == typeof(MthTutoDistribute2).Name) return new MthTutoDistribute2();
            else if (_Name == typeof(MthTutoFactorize).Name) return new MthTutoFactorize();
            else if (_Name == typeof(MthTutoFactorizeDiv).Name) return new MthTutoFactorizeDiv();
            else if (_Name == typeof(MthTutoCreateCard).Name) return new MthTutoCreateCard();
            else if (_Name == typeof(MthTutoCreateCard2).Name) return new MthTutoCreateCard2();
            else if (_Name == typeof(MthTutoAntiCreateCard).Name) return new MthTutoAntiCreateCard();
            else if (_Name == typeof(MthTutoChangeSide).Name) return new MthTutoChangeSide();
            else if (_Name == typeof(MthTutoSplitN).Name) return new MthTutoSplitN();
            else if (_Name == typeof(MthTutoKillBubble).Name) return new MthTutoKillBubble();
            else if (_Name == typeof(MthTutoDeckToBubble).Name) return new MthTutoDeckToBubble();
            else if (_Name == typeof(MthTutoMoveToBubble).Name) return new MthTutoMoveToBubble();
            else if (_Name == typeof(MthTutoCreateAOnA).Name) return new MthTutoCreateAOnA();
            else
            {
                // Unknown names are only logged and return null, so callers must check the result
                // before calling StartAction or DoAction on it. String equality here is ordinal
                // and case-sensitive, so a name that differs only in case also ends up here.
                Debug.Log("Tuto (" + _Name + ") not found");
                return null;
            }
        }
    }
}
