/*
 * Base class for tutorial hints that animate a hand over the equation, supplying the shared
 * lifecycle and presets for those animations. StartAction disables rules through SetRules(false),
 * optionally starts an ActionNewPower message, and decides through ComputeCanDoAction, backed by
 * the overridable FindCardsForAction, whether a hint can be shown. Subclasses call the
 * Set...Params helpers to configure hand animations and extend DoAction, which advances the
 * message and, when interruption is allowed and a key is held, calls AbortAll and returns false.
 * CreateSlotAppearsAnim and HideSlot add and end a texture animation on the level's action
 * manager.
 */
using System;
using System.Collections.Generic;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Utilities;
using UnityEngine;

namespace TalreLin.Algebra.Core.Tutorials.Tuto2
{
    public class MthTutoControl : MthTutoBase
    {
        /// <summary>
        /// Whether a hint can currently run; ComputeCanDoAction compares its new result against
        /// this to detect a change from true to false.
        /// </summary>
        protected bool m_CanDoAction = false;
        public ActionNewPower m_ActionNewPower;
        private ActionShowTexture m_ActionShowSlot;
        /// <summary>
        /// Computed from the screen size when the object is built; on a 1024 by 768 screen it is
        /// (824, 548).
        /// </summary>
        protected Vector2 m_HandStartPos = new Vector2(Screen.width - 200, Screen.height - 220);

        /// <summary>
        /// Seconds, compared by subclasses against Time.time minus m_StartTime.
        /// </summary>
        protected float m_DelayBeforeNextAction = 1f;
        protected float m_DelayIntro = 2f;
        protected bool m_CanBeInterrupted = true;
        public bool m_ShowNewPowerMsg = true;

        public MthTutoControl()
        {
            m_Type = MthTutoBase.Type.InGameInfo;
        }

        public override void StartAction()
        {
            base.StartAction();

            SetRules(false);
            // Forcing true first means a false result from ComputeCanDoAction counts as a change
            // and calls SetRules(true), undoing the SetRules(false) above.
            m_CanDoAction = true;
            if (m_ShowNewPowerMsg)
            {
                m_ActionNewPower = new ActionNewPower();
            }

            m_CanDoAction = ComputeCanDoAction();
            if (m_ActionNewPower != null)
            {
                m_ActionNewPower.StartAction();
            }
        }

        public override void SetEnabled(bool _Enabled)
        {
            base.SetEnabled(_Enabled);

            if (!_Enabled)
            {
                this.EndAction();
            }
        }

        protected virtual Vector2 GetHandStartPos()
        {
            return m_HandStartPos;
        }

        protected virtual void SetRules(bool _enabled)
        {
        }

        /// <summary>
        /// Result is false while disabled, without searching cards. SetRules(true) runs only on a
        /// switch from true to false, so repeated failed checks do not call it again.
        /// </summary>
        protected bool ComputeCanDoAction()
        {
            bool canDoAction = this.m_IsEnabled && this.FindCardsForAction();
            if (m_CanDoAction != canDoAction && !canDoAction)
            {
                this.SetRules(true);
            }
            return canDoAction;
        }

        protected virtual bool FindCardsForAction()
        {
            //by default we can always launch action
            return true;
        }

        /// <summary>
        /// Pointing-hand preset: about a third of a second idle, two thirds of a second moving,
        /// then half a second idle at the end.
        /// </summary>
        protected void SetMoveToCardParams(ref MthTuto2MoveHandAnim _HandAnim, Vector2 _StartPos, Vector2 _EndPos)
        {
            _HandAnim.m_StartPos = _StartPos;
            _HandAnim.m_EndPos = _EndPos;
            _HandAnim.m_IsPointingHand = true;
            _HandAnim.m_IdlePhase1Duration = 0.333f;
            _HandAnim.m_MvtPhase2Duration = 0.666f;
            _HandAnim.m_IdlePhase3Duration = 1f / 2f;
        }

        protected void SetDoubleTapParams(ref MthTuto2ClickHandAnim _HandAnim, Vector2 _Pos)
        {
            _HandAnim.m_ClickPos = _Pos;
            _HandAnim.m_OptionDoubleClick = true;
        }

        protected void SetSimpleTapParams(ref MthTuto2ClickHandAnim _HandAnim, Vector2 _Pos)
        {
            _HandAnim.m_ClickPos = _Pos;
            _HandAnim.m_OptionDoubleClick = false;
        }

        /// <summary>
        /// Single or double tap follows the app's control setting, so the hint matches how cards
        /// are tapped in play.
        /// </summary>
        protected void SetTapCardParams(ref MthTuto2ClickHandAnim _HandAnim, Vector2 _Pos)
        {
            _HandAnim.m_ClickPos = _Pos;
            _HandAnim.m_OptionDoubleClick = AppStatusManager.UseDoubleClickControl;
        }

        /// <summary>
        /// Swipe preset: no initial pause, a fast 0.1 second stroke, a short end pause, a trail and
        /// the drag sound.
        /// </summary>
        protected void SetSwipeParams(ref MthTuto2MoveHandAnim _HandAnim, Vector2 _StartPos, Vector2 _EndPos)
        {
            _HandAnim.m_StartPos = _StartPos;
            _HandAnim.m_EndPos = _EndPos;
            _HandAnim.m_IsPointingHand = false;
            _HandAnim.m_IdlePhase1Duration = 0;
            _HandAnim.m_MvtPhase2Duration = 0.1f;
            _HandAnim.m_IdlePhase3Duration = 0.15f;
            _HandAnim.m_SoundName = "Sons/SndEff_Tuto_drag";
            _HandAnim.m_HasSwipeTrail = true;
        }

        /// <summary>
        /// Overload that draws the card texture with no offset from the hand.
        /// </summary>
        protected void SetDragAndDropParams(ref MthTuto2MoveHandAnim _HandAnim, Vector2 _StartPos, Vector2 _EndPos, Texture2D _CardTex = null)
        {
            SetDragAndDropParams(ref _HandAnim, _StartPos, _EndPos, _CardTex, Vector2.zero);
        }

        /// <summary>
        /// Drag preset uses the non-pointing hand, carries the card texture drawn at _CardOffset,
        /// and plays the drag sound.
        /// </summary>
        protected void SetDragAndDropParams(ref MthTuto2MoveHandAnim _HandAnim, Vector2 _StartPos, Vector2 _EndPos, Texture2D _CardTex, Vector2 _CardOffset)
        {
            _HandAnim.m_StartPos = _StartPos;
            _HandAnim.m_EndPos = _EndPos;
            _HandAnim.m_IsPointingHand = false;
            _HandAnim.m_IdlePhase1Duration = 0.333f;
            _HandAnim.m_MvtPhase2Duration = 0.666f;
            _HandAnim.m_IdlePhase3Duration = 0.333f;
            _HandAnim.m_TexCard = _CardTex;
            _HandAnim.m_TexOffsetPos = _CardOffset;
            _HandAnim.m_SoundName = "Sons/SndEff_Tuto_drag";
        }

        /// <summary>
        /// Restarting m_StartTime makes subclass delays count from the moment the hint returns to
        /// play.
        /// </summary>
        protected virtual void SetInGameMode()
        {
            this.m_StartTime = Time.time;
        }

        protected virtual void AbortAll()
        {
            this.m_StartTime = Time.time;
        }

        public override bool DoAction()
        {
            if (m_ActionNewPower != null)
            {
                m_ActionNewPower.DoAction();
            }

            // Input.anyKey is true while any key or mouse button is held, so the player's own
            // input cuts the hint short.
            if (m_CanBeInterrupted)
            {
                if (Input.anyKey)
                {
                    AbortAll();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The new-power message is drawn before the base GUI.
        /// </summary>
        public override bool OnGUI()
        {
            if (m_ActionNewPower != null)
            {
                m_ActionNewPower.OnGUI();
            }
            return base.OnGUI();
        }

        /// <summary>
        /// Uses the mult texture and the top center of the group's m_WG2 rectangle when
        /// _IsUpperSide, otherwise the div texture and the bottom center.
        /// </summary>
        protected void CreateSlotAppearsAnim(CardGroupAdd _BracketGroup, bool _IsUpperSide = true)
        {
            Texture2D texture2d;
            if (_IsUpperSide)
            {
                texture2d = Resources.Load("Anims/brackets/FactorizeAreaMult") as Texture2D;
            }
            else
            {
                texture2d = Resources.Load("Anims/brackets/FactorizeAreaDiv") as Texture2D;
            }

            Vector2 topPoint = new Vector2(_BracketGroup.m_WG2.x + _BracketGroup.m_WG2.width / 2f, _BracketGroup.m_WG2.y);
            if (!_IsUpperSide)
            {
                topPoint = new Vector2(_BracketGroup.m_WG2.x + _BracketGroup.m_WG2.width / 2f, _BracketGroup.m_WG2.y + _BracketGroup.m_WG2.height);
            }
            // Size is half the texture's pixel size scaled by m_ZG2; a 200 by 100 texture with
            // m_ZG2 (1, 1) gives 100 by 50, and with topPoint (150, 40) destRect becomes (100, 15,
            // 100, 50).
            float newWidth = (float)texture2d.width * _BracketGroup.m_ZG2.x * 0.5f;
            float newHeight = (float)texture2d.height * _BracketGroup.m_ZG2.y * 0.5f;

            Rect destRect = new Rect(topPoint.x - newWidth / 2f, topPoint.y - newHeight / 2f, newWidth, newHeight);

            ActionParallel actionParallel = new ActionParallel();
            this.m_ActionShowSlot = new ActionShowTexture(new Vector2(destRect.center.x, destRect.center.y), Vector2.zero, texture2d, 2f);
            List<PosTarget> posTargetList = new List<PosTarget>();
            // The first target sits at topPoint and passes Vector2.zero where the later ones pass
            // m_ZG2; the next three share a point half a rect up and left of destRect's corner,
            // (50, -10) in the example, and the last one passes 0 as its fourth argument where the
            // others pass 1.
            PosTarget posTarget = new PosTarget(topPoint, Vector2.zero, 0f, 1f, 0f, false);
            posTargetList.Add(posTarget);
            posTarget = new PosTarget(new Vector2(destRect.x - destRect.width / 2f, destRect.y - destRect.height / 2f), _BracketGroup.m_ZG2, 0.25f, 1f, 0f, false);
            posTargetList.Add(posTarget);
            posTarget = new PosTarget(new Vector2(destRect.x - destRect.width / 2f, destRect.y - destRect.height / 2f), _BracketGroup.m_ZG2, 1.5f, 1f, 0f, false);
            posTargetList.Add(posTarget);
            posTarget = new PosTarget(new Vector2(destRect.x - destRect.width / 2f, destRect.y - destRect.height / 2f), _BracketGroup.m_ZG2, 0.25f, 0, 0f, false);
            posTargetList.Add(posTarget);
            this.m_ActionShowSlot.m_LPosTarget = posTargetList;
            actionParallel.AddAction(this.m_ActionShowSlot);
            LevelController.instance.root.actionManager.Add(actionParallel);
        }

        /// <summary>
        /// Ends the slot animation, removes it and clears the field, so a second call or a call
        /// with no slot shown does nothing.
        /// </summary>
        protected void HideSlot()
        {
            if (this.m_ActionShowSlot != null)
            {
                this.m_ActionShowSlot.EndAction();
                LevelController.instance.root.actionManager.Remove(this.m_ActionShowSlot);
                this.m_ActionShowSlot = null;
            }
        }
    }
}
