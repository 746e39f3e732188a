/*
 * Sets the inherited fade-screen fields (image, text, position, alpha, type) before running the
 * base StartAction, and opts out of the manager's full-screen background.
 */
using UnityEngine;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Actions;
using System;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.App;

namespace TalreLin.Algebra.Core.Tutorials
{
  public class MthTutoOnlyBox2 : MthTutoFadeScreen
  {
       
    public MthTutoOnlyBox2()
    {  
     
    }

    public override void StartAction()
    {
      m_Tex = (Texture2D)Resources.Load("Images/Tuto/RuleIsole2");

			// The text is this class's own name, MthTutoOnlyBox2.
			m_Texte = this.GetType().Name;
      m_TextePos = new Vector2(100,250);
      m_TexteAlpha = -3;
      m_Type = Type.GameRule;
      
     base.StartAction();
    }

		public override bool DrawBackground()
		{
			return false;
		}

  }
}
