/*
 * Loads the profile context scene, then asks that scene's own Zenject container for its scene
 * context loader. That loader loads the landing scene as a child in single mode, and landing is
 * then made the active scene.
 */
using Cysharp.Threading.Tasks;
using TalreLin.SceneFieldUtility;
using TalreLin.Commands;
using System;
using System.Threading;
using UnityEngine.SceneManagement;
using UnityEngine;
using TalreLin.Zenject.SceneContextHierarchy;
using Zenject;

namespace TalreLin.Algebra.App.Services.RalvaniaFamily.Commands
{
    public class StartGameCommand : CommandScriptableObject
    {
        [SerializeField]
        private SceneField profileContext;
        [SerializeField]
        private SceneField landing;
        [SerializeField]
        private LoadSceneParameters parameters;

        public override async UniTask Execute(CancellationToken cancellationToken = default, IProgress<float> progress = null)
        {
            await SceneManager.LoadSceneAsync(profileContext, parameters);
            // Found by scene name, so the profile context scene must have registered a scene
            // context by the time its load completes.
            var profileContextContainer = ProjectContext.Instance.Container.Resolve<SceneContextRegistry>().GetContainerForScene(SceneManager.GetSceneByName(profileContext));
            await profileContextContainer.Resolve<ISceneContextLoader>().LoadSceneAsync(landing, LoadSceneMode.Single, LoadSceneRelationship.Child);
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(landing));
        }
    }
}
