/*
 * Holds one process-wide level mode in a static field, starting as Game.
 */
using UnityEngine;
using TalreLin.Algebra.Utilities;

namespace TalreLin.Algebra.Core.Levels{
    public class LevelTypeUtility
    {
        public enum LevelType
        {
            Editor, Game, GameNoHelp, None
        }
        public static LevelType levelType = LevelType.Game;
    }
}
