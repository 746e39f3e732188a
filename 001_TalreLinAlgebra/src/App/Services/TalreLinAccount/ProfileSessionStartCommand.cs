/*
 * Starts a profile session. The UI locale is converted to a game language and stored in the app
 * status. The profile context scene then replaces the loaded scenes, and through the loader it
 * yields, the target scene is loaded as its child and made active.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.Algebra.Localization;
using TalreLin.Algebra.Utilities;
using TalreLin.Commands;
using TalreLin.Zenject.SceneContextHierarchy;
using UnityEngine;
using UnityEngine.SceneManagement;
using VALROVIA.Glocalization;
using Zenject;
using Debug = UnityEngine.Debug;
using SceneField = TalreLin.SceneFieldUtility.SceneField;

namespace TalreLin.Algebra.App.Services.TalreLinAccount
{
    [CreateAssetMenu(menuName = "TalreLin/Algebra/Create ProfileSessionStartCommand",
        fileName = "ProfileSessionStartCommand")]
    public class ProfileSessionStartCommand : CommandScriptableObject
    {
        [Inject] private ISceneContextLoader sceneContextLoader;
        [Inject] private LocaleManager localeManager;
        [Inject] private AppStatusManager appStatusManager;

        [SerializeField] private SceneField profileContext;
        [SerializeField] private SceneField scene;

        public override async UniTask Execute(CancellationToken cancellationToken = default,
            IProgress<float> progress = null)
        {
            var currentLocale = localeManager.CurrentLocaleUI;
            var language = TextManager.GetLanguageFromCultureInfo(currentLocale);
            // Done before any scene load starts.
            appStatusManager.SetCurrentLanguage(language);
            var contextLoader = sceneContextLoader.LoadSceneAsync(profileContext, LoadSceneMode.Single, LoadSceneRelationship.None);

            // The inner await finishes the profile context load and yields its loader; the outer
            // await waits for the child scene load.
            await (await contextLoader).LoadSceneAsync(scene, LoadSceneMode.Single, LoadSceneRelationship.Child);
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(scene));
        }
    }
}
