/*
 * Holds the running actions and drives them. Add starts an action at once, FixedUpdate ticks each
 * one and drops those whose DoAction returned false, and OnGUI draws them all. Both Remove calls
 * and GetLActionCBFromCard search the same list, and kill empties it for good.
 */
using System;
using System.Collections.Generic;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Utilities;
using UnityEngine;

namespace TalreLin.Algebra.Core.Actions.ActionStandard
{
	public class ActionManager
	{
		public virtual void Start()
		{
		}

		private int GetNbAction()
		{
			return this.actions.Count;
		}

		public void Add(ActionBase _Action)
		{
			this.actions.Add(_Action);
			_Action.StartAction();
		}

		public void Remove(ActionBase _Action)
		{
			this.actions.Remove(_Action);
			_Action = null;
		}

		public void Remove(Type _ActionType)
		{
			this.actions.RemoveAll((ActionBase ab) => TypeEqualsUtility.Equals(ab.GetType(), _ActionType));
		}

		public void FixedUpdate()
		{
			for (int i = 0; i < this.actions.Count; i++)
			{
				if (!this.actions[i].DoAction())
				{
					// Finished actions are collected and removed after the loop, so indexes stay
					// valid while iterating.
					this.actionsToRemove.Add(this.actions[i]);
				}
				// Runs after each action's tick, not once per call, whenever a level controller
				// exists.
				if (LevelController.instance != null)
				{
					LevelFunc.ComputeParentHood();
				}
			}
			for (int j = 0; j < this.actionsToRemove.Count; j++)
			{
				this.actions.Remove(this.actionsToRemove[j]);
			}
			this.actionsToRemove.Clear();
		}

		public void OnGUI()
		{
			for (int i = 0; i < this.actions.Count; i++)
			{
				// Return values are ignored here; only FixedUpdate removes actions.
				this.actions[i].OnGUI();
			}
		}

		public List<ActionCardBase> GetLActionCBFromCard(Card _card)
		{
			List<ActionCardBase> list = new List<ActionCardBase>();
			foreach (ActionBase actionBase in this.actions)
			{
				if (IsSubclassUtility.IsSubclassOf(actionBase.GetType(), typeof(ActionCardBase)) && ((ActionCardBase)actionBase).m_Card == _card)
				{
					list.Add((ActionCardBase)actionBase);
				}
			}
			return list;
		}

		public void kill()
		{
			for (int i = 0; i < this.actions.Count; i++)
			{
				this.actions[i] = null;
			}
			this.actions.Clear();
			// After kill the list is null, so any later Add, FixedUpdate or OnGUI call throws.
			this.actions = null;
		}

		public List<ActionBase> actions = new List<ActionBase>();

		private readonly List<ActionBase> actionsToRemove = new List<ActionBase>();
	}
}
