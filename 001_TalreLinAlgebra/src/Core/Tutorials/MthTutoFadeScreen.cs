/*
 * Plays a two-stage texture show through an ActionParallel that wraps one ActionSerie. On every
 * GUI pass it also draws the localized string named by m_Texte, rotated about m_TextePos.
 * StartAction must run before OnGUI can draw anything, because PrepareAction is what creates
 * m_ActionParallel.
 */
using UnityEngine;

using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Localization;
using TalreLin.Algebra.Utilities;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Core.Tutorials
{
	public class MthTutoFadeScreen : MthTutoBase
	{
		public Texture2D m_Tex;
		public string m_Texte;
		public Vector2 m_TextePos;
		public float m_TexteAlpha;

		public override void StartAction()
		{
			base.StartAction();
			PrepareAction();
			m_ActionParallel.StartAction();
		}

		public void PrepareAction()
		{
			m_ActionParallel = new ActionParallel();

			ActionSerie actionSerie = new ActionSerie();
			ActionShowTexture act1 = new ActionShowTexture(Vector2.zero, Vector2.one, 0.0f, 1.0f, m_Tex, 2.5f, false);
			actionSerie.AddAction(act1);
			ActionShowTexture act2 = new ActionShowTexture(Vector2.zero, Vector2.one, m_Tex, 100.5f);
			actionSerie.AddAction(act2);

			m_ActionParallel.AddAction(actionSerie);
		}

		public override bool OnGUI()
		{
			if (m_ActionParallel == null)
			{
				return false;
			}

			// OnGUI returns the action group's result; the text drawing below does not change it.
			bool bRetour = m_ActionParallel.OnGUI();

			// pour la rotation
			Rect rTexteRot = new Rect(m_TextePos.x, m_TextePos.y, 500.0f, 500.0f);
			Vector2 vCenter = GUIUtility.AdaptToScreen(m_TextePos, false);
			Rect rTexteAdapted = GUIUtility.AdaptToScreenRect(rTexteRot, false);
			// rotation
			UnityEngine.GUIUtility.RotateAroundPivot(m_TexteAlpha, vCenter);
			GUISkin skinBack = GUI.skin;
			GUI.skin.font = FontManager.GetFontTuto(3).font;
			GUI.Label(rTexteAdapted, TextManager.Instance.Get(m_Texte));
			// rotation inverse
			UnityEngine.GUIUtility.RotateAroundPivot(-m_TexteAlpha, vCenter);
			GUI.skin = skinBack;

			return bRetour;
		}

		public override void EndAction()
		{
			base.EndAction();

			m_Tex = null;
		}
	}
}
