/*
 * Declares how level bundles are listed, chosen and switched, including a practice mode, and how
 * chapter data and text are read; GamingStatsManager uses the current bundle key to build level
 * ids.
 */
using System;
using System.Collections.Generic;

namespace TalreLin.Algebra.Core.Levels
{
    public interface ILevelBundleManager
    {
        event Action<string> OnLevelBundleChange;

        string LoadChapterBankData();
        string ReadChapterText(string _Filename);

        void SetLevelBundleOrDefault(string currentLevelBundle);

        List<string> GetLevelBundleKeys();
        string NextLevelBundle();

        void SwitchToPractice();
        void SwitchToDefault();

        string GetCurrentLevelBundleKey();
        bool IsPractice();
    }
}
