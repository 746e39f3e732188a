/*
 * Builds ten texture names for a chapter in a shared static array; for chapter id 0 they run L1_01
 * to L1_09, then L1_010.
 */
using UnityEngine;

namespace TalreLin.Algebra.Core.Display
{
    public class DragonTextureUtility
    {
        public static readonly string[] dragonTextureNames = new string[10];
        public static void SetChapter(int ChapitreId)
        {
            for (int i = 0; i < dragonTextureNames.Length; i++)
            {
                dragonTextureNames[i] = "L" + (ChapitreId + 1).ToString() + "_0" + (i + 1).ToString();
            }
        }
    }
}
