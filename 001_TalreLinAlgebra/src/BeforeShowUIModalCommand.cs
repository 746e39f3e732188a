using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using TalreLin.Algebra;
using TalreLin.Algebra.Menus.Intro;
using TalreLin.Algebra.Transitions;
using TalreLin.Commands;
using Ralvania.Family;
using Zenject;
using TalreLin.Zenject.SceneContextHierarchy;






/// <summary>
/// Opening half of the modal pair: pauses the intro menu GUI and, outside Ralvania family scenes,
/// makes sure Intro is loaded.
/// </summary>
[CreateAssetMenu(menuName = "Ralvania/Commands/BeforeShowUIModalCommand", fileName = "BeforeShowUIModalCommand")]
public class BeforeShowUIModalCommand : CommandScriptableObject
{
    ISceneContextLoader sceneContextLoader;
    FadeInOutTransitioner fadeInOutTransitioner;

    public override async UniTask Execute(CancellationToken cancellationToken = default, IProgress<float> progress = null)
    {
        Debug.Log("BeforeShowUIModalCommand");
        IntroMenu.DisableGUI = true;

        // Ralvania family scenes get only the GUI pause; no Intro load is attempted there.
        if(SceneManager.GetActiveScene().IsRalvaniaFamilyScene())
            return;

        // The loader is resolved from the active scene's own context, so it must be fetched again
        // on every run rather than cached across scenes.
        sceneContextLoader = ProjectContext.Instance.Container.Resolve<SceneContextRegistry>()
            .GetSceneContextForScene(SceneManager.GetActiveScene().name)
            .Container.Resolve<ISceneContextLoader>();

        // Skips the fade and load when Intro is already loaded, so repeated calls do not stack
        // scenes.
        if(!sceneContextLoader.IsLoaded("Intro"))
            await LoadScene("Intro");
    }

    async UniTask LoadScene(string scene)
    {
        GameObject fader = new GameObject("FaderGO");
        fadeInOutTransitioner = fader.AddComponent<FadeInOutTransitioner>();
        fadeInOutTransitioner.m_Texture = (Texture2D)Resources.Load("Images/Fx/black64");
        // The fader survives the scene load so the black screen stays up while Intro comes in.
        GameObject.DontDestroyOnLoad(fader);

        fadeInOutTransitioner.FadeOut();
        // The scene load starts only once the screen is fully black, so the switch is hidden.
        await UniTask.WaitUntil(() => fadeInOutTransitioner.IsFadeCompleted());

        await sceneContextLoader.LoadSceneAsync(scene);
    }
}
