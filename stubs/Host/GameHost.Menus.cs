// Part of the start (stand-in for the Unity player): what the missing menu scenes hold beyond named objects - the
// places of the 3-D buttons and the age gate, the references between scene objects, the practice level-row prefab.
using System;
using System.Collections.Generic;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Rules;
using TalreLin.Algebra.Localization;
using TalreLin.Algebra.Menus.AgeGate;
using TalreLin.Algebra.Menus.Intro;
using TalreLin.Algebra.Menus.Intro.ExtrasMenu;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Menus.Tests;
using TalreLin.Algebra.Utilities;
using UnityEngine;
using Object = UnityEngine.Object;

namespace TalreLin.Host
{
	public static partial class GameHost
	{
		// Run at the end of a scene's build, before Awake.
		static readonly Dictionary<string, Action> Layouts = new Dictionary<string, Action>
		{
			["Intro"] = LayoutIntro,
			// GUIText places are viewport fractions (the text's top left).
			["ScOption"] = () =>
			{
				foreach (var (name, x, y) in new[] { ("LanguageTxt", .1f, .95f), ("LanguageVal", .4f, .95f), ("MusicTxt", .2f, .3f), ("MusicVal", .45f, .3f), ("SoundTxt", .2f, .15f), ("SoundVal", .45f, .15f) })
					GameObject.Find(name).transform.position = new Vector3(x, y, 0);
			},
			["ScMenuLevelPractice"] = () =>
			{
				EngineHost.Assets["Prefab/LevelLine"] = () => MakeObjects(new[] { "LevelLine:" + GUITexture + "@0,0,1004,100", "LevelLine/Stars:" + GUITexture + "@0,0,128,32" })[0];
				Object.FindObjectOfType<ScMenuLevelPractice>().m_LevelLinePrefab = (GameObject)Resources.Load("Prefab/LevelLine");
			},
		};

		// What the game keeps in statics for the life of the process starts fresh, as in a new process (Unity reloads
		// the scripts at each start).
		static void FreshStatics()
		{
			ButtonManager.Instance.ClearAllButtons();
			ButtonManager.Instance.ClearCache();
			ButtonManager.Instance.buttonsToAdd.Clear();
			IntroMenu.m_IsSideA = true;
			ExtrasPopup.m_IsOpen = false;
			DebugManager.m_ShowDebug = DebugManager.ShowDebugStatus.Nothing;
			ScreenManager.forceIpadScreen = false;
			RlRuleMgr.m_Inst = null;
			ActionBlockInput.ForceUnblockInput();
			LevelTypeUtility.levelType = LevelTypeUtility.LevelType.Game;
			ScPlayEditor2.m_once = ScPlayEditor2.m_StartScreen = true;
			ScPlayEditor2.m_BtFinder = null;
			ScPlayEditor2.m_EditorMode = ScPlayEditor2.EditorMode.Edition;
			BtFinder.m_LPto.Clear();
			BtFinder.m_IndexSelected = -1;
			ScTest2.TestSolutions = LevelRecorder.InputInfoReader.m_SolutionTester = ScPlayHelp.m_IsShowingSolution = false;
			ScTest2.m_ActualIndex = 0;
			ScTest2.m_TestResult.m_ResultTestInfo.Clear();
			AudioManager.AddMusicVol(-AudioManager.m_MusicVol);
			AudioManager.AddSoundEffectVol(-AudioManager.m_SoundEffectVol);
		}

		static void LayoutIntro()
		{
			var intro = Object.FindObjectOfType<IntroMenu>();
			// The camera stands behind the 3-D buttons (z -10, -12); the menu draws its buttons for the foreground camera.
			Camera.main.transform.position = new Vector3(0, 0, -20);
			new GameObject("Foreground Camera") { layer = LayerMask.NameToLayer("ForGround") }.AddComponent<Camera>().depth = 1;
			// The background at the screen's middle (its inset is set around it).
			GameObject.Find("Fond").transform.localScale = new Vector3(0, 0, 1);
			GameObject.Find("Fond").transform.position = new Vector3(0.5f, 0.5f, 0);
			// The age gate in the middle, its locker over the whole screen behind it.
			intro.m_AgeGatePopUp.transform.localScale = new Vector3(400, 300, 1);
			var locker = Object3D("AgeGateLocker", typeof(AgeGateLocker));
			locker.transform.localPosition = new Vector3(0, 0, 10);
			locker.transform.localScale = new Vector3(1024, 768, 1);
			locker.AddComponent<AgeGateLocker>().m_AgeGate = intro.m_AgeGatePopUp;
			// Extras: the open button at the top right; the popup with its close button and the practice button.
			var open = intro.m_BtOpenExtra;
			var popup = intro.m_ExtrasPopup;
			open.m_ViewPortAnchor = new Vector3(0.9f, 0.9f, 0);
			open.transform.localScale = new Vector3(140, 60, 1);
			open.m_Popup = popup.gameObject;
			open.m_Title.gameObject.AddComponent<TextMeshLocalizer>().Key = "Intro.Extras";
			open.m_Title.transform.SetParent(open.transform);
			popup.m_BtOpenPopup = open.gameObject;
			popup.m_ColliderBlockInput = new GameObject("ColliderBlockInput");
			popup.m_ColliderBlockInput.AddComponent<BoxCollider>();
			var close = (BT_ClosePopupExtras)Add(Object3D("BT_ClosePopupExtras", typeof(BT_ClosePopupExtras)), typeof(BT_ClosePopupExtras));
			close.m_Popup = popup.gameObject;
			close.m_ViewPortAnchor = new Vector3(0.75f, 0.75f, 0);
			close.transform.localScale = new Vector3(60, 60, 1);
			popup.m_BtCloseRender = close.gameObject;
			popup.m_ButtonsGao = new GameObject("Buttons");
			var practice = (BT_PopupExtras)Add(Object3D("Practice", typeof(BT_PopupExtras)), typeof(BT_PopupExtras));
			practice.transform.SetParent(popup.m_ButtonsGao.transform);
			practice.transform.localScale = new Vector3(240, 80, 1);
			practice.m_SelectedAction = BT_PopupExtras.PopupAction.ChangeSide;
			practice.m_ViewPortAnchor = new Vector3(0.5f, 0.5f, 0);
			practice.m_Popup = popup.gameObject;
			practice.m_Title.transform.SetParent(practice.transform);
			new GameObject("ExtrasBTRender").AddComponent<MeshRenderer>().transform.SetParent(practice.transform);
		}
	}
}
