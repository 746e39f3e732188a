/*
 * Shows a new-power banner with a halo in three stages run one after another, each stage drawing
 * the halo and the banner in parallel. The stages differ in the two numbers before the texture (0
 * then 1, 1 then 1, 1 then 0) and in the last argument (0.25, 2.0, 0.25). StartAction, DoAction
 * and OnGUI forward to the series. While the series reports action 1, a localized title is drawn
 * into m_Rect.
 */
using UnityEngine;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Localization;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
	public class ActionNewPower : ActionStandard.ActionBase
	{
		public Rect m_Rect;
		
		public Texture2D m_Tex;
		public Texture2D m_TexHalo;

		public ActionSerie m_ActionSerie;

		public ActionNewPower()
		{
			m_Tex = Resources.Load("Images/Tutorial/NewPowerN") as Texture2D;
			m_TexHalo = Resources.Load("Images/MenuWin2/FondWin") as Texture2D;
			// Design rect (340, 60, 324, 106), adapted to the screen once here.
			m_Rect = GUIUtility.AdaptToScreenRect(new Rect(340, 60, 324,106), false);

			m_ActionSerie = new ActionSerie();
			ActionParallel actionpar = new ActionParallel();
			
			// The halo is offset by its full width from the design center and scaled by 2, while
			// the banner is offset by half its width at scale 1. Example: design width 1024 and
			// halo width 256 give a halo x of 256.
			ActionShowTexture actionHalo = new ActionShowTexture(new Vector2(GUIUtility.IpadScreen.x/2- m_TexHalo.width,-200), new Vector2(2,2),0,1, m_TexHalo, 0.25f);
			ActionShowTexture actionTex  = new ActionShowTexture(new Vector2(GUIUtility.IpadScreen.x/2- m_Tex.width/2f,0), Vector2.one,0,1, m_Tex, 0.25f);
			
			actionpar.AddAction(actionHalo);
			actionpar.AddAction(actionTex);

			m_ActionSerie.AddAction(actionpar);

			// Each stage gets new action objects rather than reusing the previous stage's.
			actionpar = new ActionParallel();
			actionHalo = new ActionShowTexture(new Vector2(GUIUtility.IpadScreen.x / 2 - m_TexHalo.width, -200), new Vector2(2, 2), 1, 1, m_TexHalo, 2.0f);
			actionTex = new ActionShowTexture(new Vector2(GUIUtility.IpadScreen.x / 2 - m_Tex.width / 2f, 0), Vector2.one, 1, 1, m_Tex, 2.0f);

			actionpar.AddAction(actionHalo);
			actionpar.AddAction(actionTex);
			m_ActionSerie.AddAction(actionpar);

			actionpar = new ActionParallel();
			actionHalo = new ActionShowTexture(new Vector2(GUIUtility.IpadScreen.x / 2 - m_TexHalo.width, -200), new Vector2(2, 2), 1, 0, m_TexHalo, 0.25f);
			actionTex = new ActionShowTexture(new Vector2(GUIUtility.IpadScreen.x / 2 - m_Tex.width / 2f, 0), Vector2.one, 1, 0, m_Tex, 0.25f);

			actionpar.AddAction(actionHalo);
			actionpar.AddAction(actionTex);

			m_ActionSerie.AddAction(actionpar);
		}

		public override void StartAction()
		{
			m_ActionSerie.StartAction();
		}

		public override bool DoAction()
		{
			return m_ActionSerie.DoAction();
		}

		public override bool OnGUI()
		{
			bool returnValue = m_ActionSerie.OnGUI();

			// The title is drawn only while the series reports action 1.
			if(m_ActionSerie.GetCurrentAction() == 1)
			{
				FontManager.GUILabelCenteredInRect(m_Rect, "Play.NewPower", FontManager.Type.Title, 3, true);
			}

			return returnValue;
		}
	}


}
