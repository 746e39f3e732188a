/*
 * Loads the configured scene, by default the Ralvania family game menu, with the serialized load
 * parameters and completes once Unity finishes loading it.
 */
using Cysharp.Threading.Tasks;
using TalreLin.Commands;
using System;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace TalreLin.Algebra.App.Services.RalvaniaFamily.Commands
{
    public class LoadGameSettingsMenuCommand : CommandScriptableObject
    {
        [SerializeField]
        private string sceneName = "RalvaniaFamilyGameMenu";
        [SerializeField]
        private LoadSceneParameters parameters;

        public override async UniTask Execute(CancellationToken cancellationToken = default, IProgress<float> progress = null)
        {
            // The cancellation token and progress reporter are not passed to the load.
            await SceneManager.LoadSceneAsync(sceneName, parameters);
        }
    }
}
