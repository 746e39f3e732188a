/*
 * Runs a timed introduction in five stages: two screen zones are pointed out in turn, then one
 * card, then a scatter of cards, then the win condition, after which Next and Replay buttons
 * appear. DoAction moves to the next stage once enough time has passed since m_StateStartTime, and
 * it steps the action group m_AP. OnGUI draws the background through the MatFuzzy material, whose
 * spot follows m_CenterX, m_CenterY, m_RadiusX and m_RadiusY. DoAction returns false once Next has
 * been pressed, which is how an owner learns the introduction is finished.
 */
using UnityEngine;
using System.Collections.Generic;

using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Localization;
using TalreLin.Algebra.Utilities;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

using TalreLin.Algebra.Menus;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Audio;

namespace TalreLin.Algebra.Core.Tutorials
{
	public class MthTutoGoal : MthTutoTextArrow
	{
		/// <summary>
		/// Spot for the left zone; the right zone reuses these values with the centre mirrored to 1
		/// - 0.3 = 0.7.
		/// </summary>
		const float m_CenterX0 = 0.3f;
		const float m_CenterY0 = 0.7f;
		const float m_RadiusX0 = 0.25f;
		const float m_RadiusY0 = 0.35f;

		float m_CenterX = m_CenterX0;
		float m_CenterY = m_CenterY0;
		float m_RadiusX = m_RadiusX0;
		float m_RadiusY = m_RadiusY0;

		ActionParallel m_AP = new ActionParallel();
		Material m_MaterialFuzzy;

		/// <summary>
		/// Cards of the current stage, kept so that later stages can move the spot on each card as
		/// well as on the background.
		/// </summary>
		List<ActionShowTextureFuzzy> m_LAShowCard = new List<ActionShowTextureFuzzy>();

		/// <summary>
		/// Stages in the order DoAction steps through them; Gagner has no timed exit and lasts
		/// until the tutorial ends.
		/// </summary>
		enum State
		{
			DeuxZones1,
			DeuxZones2,
			Caisse,
			Cartes,
			Gagner,
		};
		State m_State;

		Texture2D m_TexFond;
		Texture2D m_TexFondFuzzy;
		float m_StateStartTime;

		Texture2D m_ButNext;
		Rect RNext;
		Rect RNext2;
		Rect RReplay;
		Rect RReplay2;

		public MthTutoGoal()
		{
			m_TexFond = (Texture2D)Resources.Load("Images/fond/Fond1");
			m_TexFondFuzzy = (Texture2D)Resources.Load("Anims/TutoGoal/Fond1Fuzzy20");
			m_MaterialFuzzy = (Material)Resources.Load("Anims/TutoGoal/MatFuzzy");
			if (m_ButNext == null)
			{
				m_ButNext = (Texture2D)Resources.Load("Images/Fx/ButOptionGEN");
			}

			// The button rectangles are adapted to the screen once, here, and reused on every
			// OnGUI call; RNext2 and RReplay2 are the label areas inside them.
			RNext = new Rect(562, 600, m_ButNext.width, m_ButNext.height);
			RNext = GUIUtility.AdaptToScreenRect(RNext, false);
			RNext2 = SmallerRect(RNext);

			RReplay = new Rect(362, 600, m_ButNext.width, m_ButNext.height);
			RReplay = GUIUtility.AdaptToScreenRect(RReplay, false);
			RReplay2 = SmallerRect(RReplay);
		}

		public override void StartAction()
		{
			// Clearing both flags lets a restarted tutorial accept a new Next or Replay press.
			m_PlayButtonHasBeenClicked = false;
			m_RestartButtonHasBeenClicked = false;

			m_LAShowCard.Clear();
			Clear();
			PrepareShowDeuxZones1();
		}

		ActionShowText m_AShowTextTwoArea;
		void PrepareShowDeuxZones1()
		{
			m_AShowTextTwoArea = new ActionShowText(new Vector2(100.0f, 110.0f), FontManager.Type.Tuto, 3, "Goal.TwoAreas", 3000.0f, Color.white, true);
			m_AShowTextTwoArea.m_Alpha = -6.0f;
			m_AP.AddAction(m_AShowTextTwoArea);
			ActionPlaySound aPlaySound = new ActionPlaySound("Sons/SndEff_A_ClickBox", 1.0f, 1.0f);
			m_AP.AddAction(aPlaySound);
			m_AP.StartAction();

			AddText("Goal.Here", new Vector2(240.0f, 260.0f), -6.0f, FontManager.Type.Tuto, 3, Color.white, 0.5f, false);
			Texture2D tex = (Texture2D)Resources.Load("Images/fond/CadrePointille");
			AddTexture(new Rect(50.0f, 25.0f, tex.width, tex.height), tex, 0.5f);

			base.StartAction();

			m_State = State.DeuxZones1;
			m_StateStartTime = Time.time;
			m_CenterX = m_CenterX0;
			m_CenterY = m_CenterY0;
			m_RadiusX = m_RadiusX0;
			m_RadiusY = m_RadiusY0;
		}

		void PrepareShowDeuxZones2()
		{
			AudioManager.PlayClip2D("Sons/SndEff_A_ClickBox", 1.0f);

			Texture2D tex = (Texture2D)Resources.Load("Images/fond/CadrePointille");

			Clear();
			AddText("Goal.AndHere", new Vector2(752.0f, 260.0f), -6.0f, FontManager.Type.Tuto, 3, Color.white, -0.1f, false);
			AddTexture(new Rect(562.0f, 25.0f, tex.width, tex.height), tex, -0.1f);

			base.StartAction();

			m_State = State.DeuxZones2;
			m_StateStartTime = Time.time;
			m_CenterX = 1.0f - m_CenterX0;
			m_CenterY = m_CenterY0;
			m_RadiusX = m_RadiusX0;
			m_RadiusY = m_RadiusY0;
		}

		void PrepareShowCaisse()
		{
			// A fresh action group replaces the one holding the two-areas text and sound; it
			// receives the cards of this stage and of the next one.
			m_AP = null;
			m_AShowTextTwoArea = null;

			Clear();
			AddText("Goal.ABox", new Vector2(752.0f, 100.0f), -6.0f, FontManager.Type.Tuto, 3, Color.white, 0.0f, false);

			m_AP = new ActionParallel();

			AddCard("Clef", new Vector2(762, 225), 0.0f, 3000.0f);
			AudioManager.PlayClip2D("Sons/SndEff_A_DragonEats", 1.0f);
			m_AP.StartAction();

			base.StartAction();

			m_State = State.Caisse;
			m_StateStartTime = Time.time;
		}

		/// <summary>
		/// Adds one started card animation to m_AP, so m_AP must be non-null. The card starts
		/// invisible at (0, 384), sized by CardZoomFactor. It moves to _Pos, holds there for
		/// _HowLong, then flies outward while fading. A positive _Delay puts a wait in front of it
		/// in the same series.
		/// </summary>
		void AddCard(string _CardName, Vector2 _Pos, float _Delay, float _HowLong)
		{
			ActionSerie aSerieCarte = new ActionSerie();
			if (_Delay > 0.0f)
			{
				ActionWait aSubWait = new ActionWait(_Delay);
				aSerieCarte.AddAction(aSubWait);
			}

			Texture2D tex = (Texture2D)Resources.Load("Images/Cartes/" + _CardName);
			Texture2D texFuzzy = (Texture2D)Resources.Load("Anims/TutoGoal/" + _CardName);

			Vector2 vCenter = new Vector2(512.0f, 384.0f);
			float cardZoomFactor = AppStatusManager.CardZoomFactor;
			Vector2 startPos = new Vector2(0.0f, 384.0f);

			ActionShowTextureFuzzy aActionShowCompleteCard = new ActionShowTextureFuzzy(
				new Rect(startPos.x, startPos.y, tex.width * cardZoomFactor, tex.height * cardZoomFactor), 
				tex, texFuzzy, _HowLong + 5.0f, Color.white);

			// The code expects the action to already hold at least two targets: the first is made
			// transparent and the second is replaced below.
			aActionShowCompleteCard.m_LPosTarget[0].m_Alpha = 0.0f;


			float distance = Vector2.Distance(startPos, _Pos);

			// The move value grows by 1.0 per 1000 units of distance. For C1 at (200, 80), the
			// distance from (0, 384) is about 364, giving 0.364.
			aActionShowCompleteCard.m_LPosTarget[1] = new PosTarget(_Pos, distance / 1000.0f, 1.0f);

			aActionShowCompleteCard.m_LPosTarget.Add(new PosTarget(_Pos, _HowLong, 1.0f));

			// The exit point lies on the line from the centre (512, 384) through _Pos, pushed out
			// 100 times as far. For example, C2 at (700, 380) heads toward (19312, -16).
			PosTarget tempTarget = new PosTarget(new Vector2(vCenter.x + (_Pos.x - vCenter.x) * 100.0f, vCenter.y + (_Pos.y - vCenter.y) * 100.0f), _HowLong + 0.5f, 1.0f);
			tempTarget.m_Alpha = 0.0f;
			aActionShowCompleteCard.m_LPosTarget.Add(tempTarget);

			aSerieCarte.AddAction(aActionShowCompleteCard);
			m_LAShowCard.Add(aActionShowCompleteCard);
			aSerieCarte.StartAction();
			m_AP.AddAction(aSerieCarte);
		}

		void PrepareShowCartes()
		{
			m_LAShowCard.Clear();
			Clear();
			AddText("Goal.SomeCards", new Vector2(240.0f, 250.0f), -6.0f, FontManager.Type.Tuto, 3, Color.white, 0.0f, false);

			ActionPlaySound aPlaySound = null;

			// Cards enter 0.3 apart, starting at 0.5: their delays are 0.5, 0.8, 1.1, 1.4, 1.7,
			// 2.0 and 2.3.
			float beginTimeAdd = 0.5f;
			float step = 0.3f;
			float howLong = 3000.0f;

			AddCard("C1", new Vector2(200, 80), beginTimeAdd, howLong);
			beginTimeAdd += step;

			// Each sound gets 4.0 plus the delay of the card added right after it. Those cards
			// (C2, C3 and the second C1) are the ones held for only 4.0; the others hold for 3000.
			aPlaySound = new ActionPlaySound("Sons/SndEff_A_XmXTo0", 1.0f, 4.0f + beginTimeAdd);
			aPlaySound.StartAction();
			m_AP.AddAction(aPlaySound);
			AddCard("C2", new Vector2(700, 380), beginTimeAdd, 4.0f);
			beginTimeAdd += step;

			aPlaySound = new ActionPlaySound("Sons/SndEff_A_XmXTo0", 1.0f, 4.0f + beginTimeAdd);
			aPlaySound.StartAction();
			m_AP.AddAction(aPlaySound);
			AddCard("C3", new Vector2(900, 220), beginTimeAdd, 4.0f);
			beginTimeAdd += step;
			AddCard("C4", new Vector2(70, 280), beginTimeAdd, howLong);
			beginTimeAdd += step;
			AddCard("C5", new Vector2(400, 220), beginTimeAdd, howLong);
			beginTimeAdd += step;

			aPlaySound = new ActionPlaySound("Sons/SndEff_A_XmXTo0", 1.0f, 4.0f + beginTimeAdd);
			aPlaySound.StartAction();
			m_AP.AddAction(aPlaySound);
			AddCard("C1", new Vector2(600, 180), beginTimeAdd, 4.0f);
			beginTimeAdd += step;
			AddCard("C2", new Vector2(250, 400), beginTimeAdd, howLong);
			beginTimeAdd += step;

			base.StartAction();

			m_State = State.Cartes;
			m_StateStartTime = Time.time;

			// A radius of 5 reaches far past the 0 to 1 range of the centres, so the spot covers
			// the whole background and every card.
			m_CenterX = 0.5f;
			m_CenterY = 0.5f;
			m_RadiusX = 5.0f;
			m_RadiusY = 5.0f;
			foreach (ActionShowTextureFuzzy actShow in m_LAShowCard)
			{
				actShow.SetClearSpot(m_CenterX, m_CenterY, m_RadiusX, m_RadiusY);
			}
		}

		void PrepareShowGagner()
		{
			Clear();
			AddText("Goal.ToWin", new Vector2(562.0f, 100.0f), -6.0f, FontManager.Type.Tuto, 3, Color.white, 0.0f, false);
			AddText("Goal.YouMust", new Vector2(582.0f, 350.0f), -6.0f, FontManager.Type.Tuto, 3, Color.white, 1.5f, false);

			base.StartAction();

			m_State = State.Gagner;
			m_StateStartTime = Time.time;
			m_CenterX = 1.0f - m_CenterX0;
			m_CenterY = m_CenterY0;
			m_RadiusX = m_RadiusX0;
			m_RadiusY = m_RadiusY0;
			foreach (ActionShowTextureFuzzy actShow in m_LAShowCard)
			{
				actShow.SetClearSpot(m_CenterX, m_CenterY, m_RadiusX, m_RadiusY);
			}
		}

		bool m_PlayButtonHasBeenClicked;
		bool m_RestartButtonHasBeenClicked;

		public override bool DoAction()
		{
			// The stages wait 3, 3, 2 and 4 seconds, so the win stage starts about 12 seconds
			// after StartAction.
			switch (m_State)
			{
				case State.DeuxZones1:
					if (Time.time - m_StateStartTime > 3.0f)
					{
						PrepareShowDeuxZones2();
					}
					break;

				case State.DeuxZones2:
					if (Time.time - m_StateStartTime > 3.0f)
					{
						PrepareShowCaisse();
					}
					break;

				case State.Caisse:
					if (Time.time - m_StateStartTime > 2.0f)
					{
						PrepareShowCartes();
					}
					break;

				case State.Cartes:
					if (Time.time - m_StateStartTime > 4.0f)
					{
						PrepareShowGagner();
					}
					break;
			}

			if (m_AP != null)
			{
				m_AP.DoAction();
			}
			base.DoAction();

			// Returns false once Next is pressed; Replay does not end the tutorial here, it
			// restarts the level instead.
			return !m_PlayButtonHasBeenClicked;
		}

		public override void EndAction()
		{
			// With m_TexFond set to null, OnGUI returns false from then on.
			m_ButNext = null;
			m_TexFond = null;
			m_TexFondFuzzy = null;
			m_AShowTextTwoArea = null;
			base.EndAction();
		}

		/// <summary>
		/// Shrinks a rectangle about its centre, by 40% in width and 20% in height; for example,
		/// 200 by 100 at (0, 0) becomes 120 by 80 at (40, 10).
		/// </summary>
		Rect SmallerRect(Rect _R)
		{
			Rect r = new Rect();
			float ratioX = 0.4f;
			r.x = _R.x + ratioX * 0.5f * _R.width;
			r.width = (1.0f - ratioX) * _R.width;
			float ratioY = 0.2f;
			r.y = _R.y + ratioY * 0.5f * _R.height;
			r.height = (1.0f - ratioY) * _R.height;
			return r;
		}

		public override bool OnGUI()
		{
			if (m_TexFond == null)
			{
				return false;
			}

			// The material receives the current spot on every call, so a change of stage shows on
			// the next frame.
			m_MaterialFuzzy.SetTexture("_MainTex", m_TexFond);
			m_MaterialFuzzy.SetTexture("_MaskTex", m_TexFondFuzzy);
			m_MaterialFuzzy.SetFloat("_CenterX", m_CenterX);
			m_MaterialFuzzy.SetFloat("_CenterY", m_CenterY);
			m_MaterialFuzzy.SetFloat("_RadiusX", m_RadiusX);
			m_MaterialFuzzy.SetFloat("_RadiusY", m_RadiusY);
			// Graphics.DrawTexture is called only during Repaint, because OnGUI also runs for
			// layout and input events.
			if (Event.current.type.Equals(EventType.Repaint))
			{
				Graphics.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), m_TexFond, m_MaterialFuzzy);
			}

			if (m_AP != null)
			{
				m_AP.OnGUI();
			}

			bool bRetour = base.OnGUI();
			if (m_State == State.Gagner)
			{
				// The buttons appear only 4 seconds into the win stage.
				if (Time.time - m_StateStartTime > 4.0f)
				{
					GUI.DrawTexture(RNext, m_ButNext);
					FontManager.GUILabelCenteredInRect(RNext2, "Win.PlayNext", FontManager.Type.Title, 3, true);

					GUI.DrawTexture(RReplay, m_ButNext);
					FontManager.GUILabelCenteredInRect(RReplay2, "Replay", FontManager.Type.Title, 3, true);

					if (MouseFinger.TestButtonUp(RNext))
					{
						if (!m_PlayButtonHasBeenClicked)
						{
							Menu.PlayClickButtonSound();
							m_PlayButtonHasBeenClicked = true;
						}
					}

					if (MouseFinger.TestButtonUp(RReplay))
					{
						// The flag keeps a single Replay press from restarting the level more than
						// once while this tutorial stays alive.
						if (!m_RestartButtonHasBeenClicked)
						{
							Menu.PlayClickButtonSound();
							ScPlayBase.m_CurrentScene.ScRestartLevel();
							m_RestartButtonHasBeenClicked = true;
						}
					}
				}
			}

			return bRetour;
		}
	}
}
