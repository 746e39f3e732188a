/*
 * Keeps the saved progression's current bundle key and the level bundle manager in step. If the
 * saved key is empty, Initialize fills it from the manager and saves at once; otherwise the
 * manager is switched to the saved key, or to its default. Afterwards each bundle change reported
 * by the manager is copied into the progression. Dispose removes that handler.
 */
using TalreLin.Algebra.Core.Levels;
using System;
using Zenject;

namespace TalreLin.Algebra.Core.Progression
{
    public class ProgressionLevelBundleUpdater : IInitializable, IDisposable
    {
        private readonly ILevelBundleManager levelBundleManager;
        private readonly ProgressionManager progressionManager;

        public ProgressionLevelBundleUpdater(ILevelBundleManager levelBundleManager, ProgressionManager progressionManager)
        {
            this.levelBundleManager = levelBundleManager;
            this.progressionManager = progressionManager;
        }

        /// <summary>
        /// Reads ProgressionManager.Progression, which stays null until that manager has loaded.
        /// </summary>
        public void Initialize()
        {
            if (string.IsNullOrEmpty(progressionManager.Progression.currentBundle))
            {
                progressionManager.Progression.currentBundle = levelBundleManager.GetCurrentLevelBundleKey();
                progressionManager.Save();
            }
            else
            {
                levelBundleManager.SetLevelBundleOrDefault(progressionManager.Progression.currentBundle);
            }

            levelBundleManager.OnLevelBundleChange += OnLevelBundleChange;
        }

        /// <summary>
        /// Changes the key in memory only; it is persisted by the next ProgressionManager.Save.
        /// </summary>
        private void OnLevelBundleChange(string currentBundle)
        {
            progressionManager.Progression.currentBundle = currentBundle;
        }

        public void Dispose()
        {
            levelBundleManager.OnLevelBundleChange -= OnLevelBundleChange;
        }
    }
}
