/*
 * Closing half of the modal command pair: executing it logs its name and re-enables the intro menu
 * GUI by clearing IntroMenu.DisableGUI, undoing the pause set by BeforeShowUIModalCommand. It
 * awaits nothing, so it completes synchronously.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

//Ralvania
using Ralvania.Family;

//TalreLin
using TalreLin.Zenject.SceneContextHierarchy;
using TalreLin.Algebra.Menus.Intro;
using TalreLin.Algebra.Transitions;
using TalreLin.Commands;



[CreateAssetMenu(menuName = "Ralvania/Commands/AfterCloseUIModalCommand", fileName = "AfterCloseUIModalCommand")]
public class AfterCloseUIModalCommand : CommandScriptableObject
{
    ISceneContextLoader sceneContextLoader;


    public override async UniTask Execute(CancellationToken cancellationToken = default, IProgress<float> progress = null)
    {
        Debug.Log("AfterCloseUIModalCommand");
        IntroMenu.DisableGUI = false;
    }
}
