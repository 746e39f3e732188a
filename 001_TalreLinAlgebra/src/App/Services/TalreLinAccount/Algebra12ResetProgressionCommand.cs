/*
 * Resets the current profile's progression and writes it through. Progression is reset and saved,
 * the profile is flagged dirty and persisted, and then the session is reloaded so it picks up the
 * cleared state.
 */
using Cysharp.Threading.Tasks;
using TalreLin.Algebra.Core.Progression;
using TalreLin.AccountServices.Commands;
using TalreLin.AccountServices.Storage;
using Ralvania.Profiles.Session;
using System;
using System.Threading;
using UnityEngine;
using Zenject;

namespace TalreLin.Algebra.App.Services.TalreLinAccount
{
    [CreateAssetMenu(menuName = "TalreLin/Algebra/Create ResetProgressionCommand", fileName = "ResetProgressionCommand")]
    public class Algebra12ResetProgressionCommand : ResetProgressionCommand
    {
        [Inject] private IProfileSession profileSession;
        [Inject] private DataStorageManager dataStorageManager;
        [Inject] private ProgressionManager progressionManager;

        public override async UniTask Execute(CancellationToken cancellationToken = default, IProgress<float> progress = null)
        {
            Debug.Log(string.Format("===> Reset progression for profile {0}", profileSession.Profile));
            progressionManager.Reset();
            progressionManager.Save();
            // SetDirty comes before PersistChanges, so the reset profile is already flagged when
            // changes are persisted.
            dataStorageManager.SetDirty(profileSession.Profile.Id, true);
            dataStorageManager.PersistChanges();
            await profileSession.Reload();
        }
    }
}
