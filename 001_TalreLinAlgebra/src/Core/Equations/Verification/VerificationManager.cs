/*
 * Solves a reference equation and a player's equation until x is isolated, then compares the two
 * isolated sides. If they differ, it asks a list of error detectors to mark where the player went
 * wrong. ProcessVerif rejects any line that contains a hole card and solves clones of both lines
 * with EquationSolver. EquationSolver keeps applying simplification steps, and through
 * ApplyLEqtFunc the delegate list, until a whole pass changes nothing or a cap is hit. The two
 * rectangle lists are state shared across calls: each ProcessVerif clears them, the first matching
 * error detector fills them, and OnGUI and OnGUIInHist draw them.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Algebra.Core.Rules;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Core.Equations.Verification
{
	public class VerificationManager
	{
		public int m_NbrCouche = 3;
		/// <summary>
		/// A function of this type rewrites the equation through ref and returns true only when it
		/// changed something, and ApplyLEqtFunc relies on that return to decide whether to run
		/// another pass.
		/// </summary>
		public delegate bool EqtFunction(ref CardLine _mcl);
		/// <summary>
		/// Result of CompareSides, naming which side of the compared line has a different absolute
		/// value from the source line.
		/// </summary>
		public enum SideResult
		{
			RightIsWrong,
			LeftIsWrong,
			BothWrong,
			BothEqual
		}
		
		public class VfNode
		{
			public CardLine m_Eqt;
			public int m_ParentID;
			public int m_MyID;
			public int m_MyCouche;
			public VfNode(CardLine _Eqt, int _MyID , int _ParentID , int _MyCouche)
			{
				m_Eqt  = _Eqt;
				m_ParentID = _ParentID;
				m_MyID  = _MyID;
				m_MyCouche = _MyCouche;
			}
		}
		public static bool m_ShowDebugInfo = false;
		public float m_Timer = 0.0f;
		/// <summary>
		/// Fixed capacity of 20000 nodes, allocated in the constructor, with m_NbNode as the count
		/// of used slots.
		/// </summary>
		public VerificationManager.VfNode[] m_ANode;
		public int m_NbNode;
		
		public bool m_Processing  = false;
		public int m_NbrEqtTested  = 0;
		public List<CommonErrorBase> m_LCErrors;
		public List<RlRuleBase> m_LRules;
		public List<string> m_LTest;
		/// <summary>
		/// Filled by the matching error's GetErrorResult and drawn by OnGUI, while
		/// m_LErrorRectInHist feeds OnGUIInHist; both start empty on every ProcessVerif call.
		/// </summary>
		public List<Rect> m_LErrorRect;
		public List<Rect> m_LErrorRectInHist;
		public int m_ActualIndex  = 0;
		
		/// <summary>
		/// Static, so it is shared by all instances; ApplyLEqtFunc resets it on entry and uses it
		/// to cap its passes at 50.
		/// </summary>
		private static int m_SecurityLoopCounter = 0;
		
		public static int m_NbrEquation  = 0;
		
		public VerificationManager()
		{
			this.m_ANode = new VerificationManager.VfNode[20000];
			this.m_NbNode = 0;
			this.m_LCErrors = new List<CommonErrorBase>();
			this.m_LRules = new List<RlRuleBase>();
			this.m_LRules.Add(new RlRuleKill0());
			this.m_LRules.Add(new RlRuleXMinusX());
			this.m_LRules.Add(new RlRuleDeckToAdd());
			// Order matters here, because ProcessVerif stops at the first detector whose
			// CheckError returns true.
			this.m_LCErrors.Add(new ErrorElementAddition());
			this.m_LCErrors.Add(new ErrorMissedElement());
			this.m_LCErrors.Add(new ErrorWrongSign());
			this.m_LErrorRect = new List<Rect>();
			this.m_LErrorRectInHist = new List<Rect>();

		}

		public Card.ComparedAbsoluteValue ProcessVerif(CardLine _equation, CardLine _PlayerEquation)
		{
			this.m_LErrorRect.Clear();
			this.m_LErrorRectInHist.Clear();
			CardGroupAdd _solutionSide ;
			// EquationSolver rewrites its argument through ref, so the solver works on these
			// clones rather than on the caller's lines.
			CardLine _eq = _equation.Clone() as CardLine;
			CardLine _pleq = _PlayerEquation.Clone() as CardLine;
			CardGroupAdd _PlayerSolSide = null;
			Card.ComparedAbsoluteValue _comparevalue ;
			// A hole card on either line returns DifferentValue at once, with no solving and no
			// error detection, so both rectangle lists stay empty.
			if (FuncVerification.IsAnyHoleCArd(_eq) || FuncVerification.IsAnyHoleCArd(_pleq))
			{
			    return Card.ComparedAbsoluteValue.DifferentValue;
			}
			_PlayerSolSide = VerificationManager.EquationSolver(ref _pleq);
			_solutionSide = VerificationManager.EquationSolver(ref _eq);
			// Compares the player's isolated side with the reference side, for example "3" from x
			// = 3 against "3" from 3 = x gives SameValue.
			_comparevalue = _PlayerSolSide.CompareAbsoluteValue(_solutionSide);

			if (_comparevalue != Card.ComparedAbsoluteValue.SameValue)
			{
				// Fresh clones are needed because the solver already rewrote the first pair, and
				// the detectors must see the equations as entered.
				_eq = _equation.Clone() as CardLine;
				_pleq = _PlayerEquation.Clone() as CardLine;
				foreach (CommonErrorBase _nerror in this.m_LCErrors)
				{
					if (_nerror.CheckError(_eq, _pleq))
					{
						_nerror.GetErrorResult(ref this.m_LErrorRect, ref this.m_LErrorRectInHist);
						break;
					}
				}
			}
			return _comparevalue;
		}
		

		
		/// <summary>
		/// Compares left side with left side and right side with right side. For example, an equal
		/// left side with a different right side gives RightIsWrong, and no side-swapping is tried.
		/// </summary>
		public static VerificationManager.SideResult CompareSides(CardLine _EqtSource, CardLine _EqtToCompare)
		{
			Card.ComparedAbsoluteValue _cav = _EqtSource.m_LeftSide.CompareAbsoluteValue(_EqtToCompare.m_LeftSide);
			Card.ComparedAbsoluteValue _cav2 = _EqtSource.m_RightSide.CompareAbsoluteValue(_EqtToCompare.m_RightSide);
			VerificationManager.SideResult _result = VerificationManager.SideResult.BothEqual;
			if (_cav == Card.ComparedAbsoluteValue.SameValue && _cav2 == Card.ComparedAbsoluteValue.SameValue)
			{
				_result = VerificationManager.SideResult.BothEqual;
			}
			else
			{
				if (_cav != Card.ComparedAbsoluteValue.SameValue && _cav2 != Card.ComparedAbsoluteValue.SameValue)
				{
					_result = VerificationManager.SideResult.BothWrong;
				}
				else
				{
					if (_cav == Card.ComparedAbsoluteValue.SameValue && _cav2 != Card.ComparedAbsoluteValue.SameValue)
					{
						_result = VerificationManager.SideResult.RightIsWrong;
					}
					else
					{
						if (_cav != Card.ComparedAbsoluteValue.SameValue && _cav2 == Card.ComparedAbsoluteValue.SameValue)
						{
							_result = VerificationManager.SideResult.LeftIsWrong;
						}
					}
				}
			}

			return _result;
		}


		public void OnGUI()
		{
			// Each rectangle is scaled through AdaptToScreenRect and covered with the texture
			// loaded by Resources.Load on every draw.
			List<Rect>.Enumerator _enumerator = this.m_LErrorRect.GetEnumerator();
			while (_enumerator.MoveNext())
			{
				Rect current = _enumerator.Current;
				GUI.DrawTexture(GUIUtility.AdaptToScreenRect(current, false), Resources.Load("Images/Fx/NoHelpBt") as Texture2D);
			}
		}

		public void OnGUIInHist()
		{
			List<Rect>.Enumerator _enumerator = this.m_LErrorRectInHist.GetEnumerator();
			while (_enumerator.MoveNext())
			{
				Rect current = _enumerator.Current;
				GUI.DrawTexture(GUIUtility.AdaptToScreenRect(current, false), Resources.Load("Images/Fx/NoHelpBt") as Texture2D);
			}
		}


		/// <summary>
		/// Returns the side holding fewer x cards: for x = 3 the left side counts 1 and the right
		/// side 0, so "3" comes back; with equal counts the left side is returned. When either cap
		/// is hit, it logs the line and returns a new empty group instead.
		/// </summary>
		public static CardGroupAdd EquationSolver(ref CardLine _EqtToSolve)
		{
			// Within each ApplyLEqtFunc pass the functions run in this list order.
			List<VerificationManager.EqtFunction> _LeqtFunc  = new List<VerificationManager.EqtFunction>();
			
			_LeqtFunc.Add(new VerificationManager.EqtFunction(FuncVerification.TrySimplifyKill1));
			_LeqtFunc.Add(new VerificationManager.EqtFunction(FuncVerification.TrySimplifyXDivX));
			_LeqtFunc.Add(new VerificationManager.EqtFunction(FuncVerification.TrySimplifyNXAddNX));
			_LeqtFunc.Add(new VerificationManager.EqtFunction(FuncVerification.TrySimplifyNmultN));
			_LeqtFunc.Add(new VerificationManager.EqtFunction(FuncVerification.TrySimplifyXminX));
			_LeqtFunc.Add(new VerificationManager.EqtFunction(FuncVerification.TrySimplifyNAddN));
			_LeqtFunc.Add(new VerificationManager.EqtFunction(FuncVerification.TrySimplifyKill0));
			
			bool _LoopBool = false;
			int _LoopSecurity = 0;
			do
			{
				_LoopBool = false;
				int _degre = 0;
				// When IsQuadratic returns 1 the whole line is divided by X_CARD, when it returns
				// -1 it is multiplied by it, and any other value leaves the line as it is.
				_degre = _EqtToSolve.IsQuadratic(CardPrototypeBank.m_CardKey);
				if (_degre == 1)
				{
					_EqtToSolve.ApplyDiv(FuncVerification.X_CARD);
				}
				else
				{
					if (_degre == -1)
					{
						_EqtToSolve.ApplyMult(FuncVerification.X_CARD);
					}
				}
				CardFunc.DoAllSimplificationRecursiv(_EqtToSolve);
				VerificationManager.ApplyLEqtFunc(ref _EqtToSolve, _LeqtFunc);
				CardFunc.DoAllSimplificationRecursiv(_EqtToSolve);
				// This block runs only when some x is still outside a denominator.
				if (!_EqtToSolve.AllXAreDeno())
				{
					FuncVerification.PutAllXOnSameSide(ref _EqtToSolve);
					VerificationManager.ApplyLEqtFunc(ref _EqtToSolve, _LeqtFunc);
					bool _FactoAct = true;
					// Repeats while TryFactorise reports a change, reapplying the delegate list
					// after each factorisation.
					while (_FactoAct)
					{
						_FactoAct = FuncVerification.TryFactorise(ref _EqtToSolve);
						VerificationManager.ApplyLEqtFunc(ref _EqtToSolve, _LeqtFunc);
					}
										
					CardFunc.DoAllSimplificationRecursiv(_EqtToSolve);
					VerificationManager.ApplyLEqtFunc(ref _EqtToSolve, _LeqtFunc);
					CardFunc.DoAllSimplificationRecursiv(_EqtToSolve);
					
					_degre = _EqtToSolve.IsQuadratic(CardPrototypeBank.m_CardKey);
					if (_degre == 1)
					{
						_EqtToSolve.ApplyDiv(FuncVerification.X_CARD);
					}
					else
					{
						if (_degre == -1)
						{
							_EqtToSolve.ApplyMult(FuncVerification.X_CARD);
						}
					}
					CardFunc.DoAllSimplificationRecursiv(_EqtToSolve);
					VerificationManager.ApplyLEqtFunc(ref _EqtToSolve, _LeqtFunc);
					CardFunc.DoAllSimplificationRecursiv(_EqtToSolve);

					// When FreeXWithDev is true, brackets are simplified until nothing changes,
					// the line is developed once, and brackets are simplified to a standstill
					// again.
					if (FuncVerification.FreeXWithDev(_EqtToSolve))
					{
						bool _Test2 = true;
						while (_Test2)
						{
							_Test2 = FuncVerification.TrySimplifyBracket(ref _EqtToSolve);
						}
						CardFunc.DoAllSimplificationRecursiv(_EqtToSolve);
						FuncVerification.TryDevelop(ref _EqtToSolve);
						CardFunc.DoAllSimplificationRecursiv(_EqtToSolve);
						
						_Test2 = true;
						while (_Test2)
						{
							_Test2 = FuncVerification.TrySimplifyBracket(ref _EqtToSolve);
						}	
	
					}
				}
				VerificationManager.ApplyLEqtFunc(ref _EqtToSolve, _LeqtFunc);
				// Multiplies through by each x denominator in turn; the ContainCardRecurs check
				// skips denominators an earlier multiplication in this loop already removed.
				List<Card> _AllXDen = FuncVerification.GetAllXDen(_EqtToSolve);
				for (int _dodo = 0; _dodo < _AllXDen.Count; _dodo++)
				{
					if (_AllXDen[_dodo].IsDeno() && _EqtToSolve.ContainCardRecurs(_AllXDen[_dodo]))
					{
						_EqtToSolve.ApplyMult(_AllXDen[_dodo]);
						CardFunc.DoAllSimplificationRecursiv(_EqtToSolve);
						VerificationManager.ApplyLEqtFunc(ref _EqtToSolve, _LeqtFunc);
						CardFunc.DoAllSimplificationRecursiv(_EqtToSolve);
					}
				}
				CardFunc.DoAllSimplificationRecursiv(_EqtToSolve);
				VerificationManager.ApplyLEqtFunc(ref _EqtToSolve, _LeqtFunc);
				CardFunc.DoAllSimplificationRecursiv(_EqtToSolve);
				FuncVerification.IsolateX(ref _EqtToSolve);
				CardFunc.DoAllSimplificationRecursiv(_EqtToSolve);
				VerificationManager.ApplyLEqtFunc(ref _EqtToSolve, _LeqtFunc);
				CardFunc.DoAllSimplificationRecursiv(_EqtToSolve);
				
				bool _LeboolX = false;
				VerificationManager.ApplyLEqtFunc(ref _EqtToSolve, _LeqtFunc);
				_LeboolX = FuncVerification.FreeX(ref _EqtToSolve);
				
				// A successful FreeX call forces another outer pass.
				if (_LeboolX)
				{
					_LoopBool = true;
				}
				int _sec = 0;
				// Up to 30 more FreeX attempts; failure is decided by the counter alone, so
				// reaching 30 sets _LoopSecurity past 100 and leaves through the failure branch
				// below.
				while (_LeboolX && _sec < 30)
				{
					CardFunc.DoAllSimplificationRecursiv(_EqtToSolve);
					VerificationManager.ApplyLEqtFunc(ref _EqtToSolve, _LeqtFunc);
					_LeboolX = FuncVerification.FreeX(ref _EqtToSolve);
					_sec++;
				}
				if (_sec >= 30)
				{
					_LoopSecurity = 101;
					break;
				}
				FuncVerification.ExploseAllCreateCard(ref _EqtToSolve);
				VerificationManager.ApplyLEqtFunc(ref _EqtToSolve, _LeqtFunc);
				CardFunc.DoAllSimplificationRecursiv(_EqtToSolve);
				FuncVerification.UpdateBracket(ref _EqtToSolve);
				bool _SubTest = true;
				// Any bracket simplification here also forces another outer pass.
				while (_SubTest)
				{
					_SubTest = FuncVerification.TrySimplifyBracket(ref _EqtToSolve);
					if (_SubTest)
					{
						_LoopBool = true;
					}
				}
				CardFunc.DoAllSimplificationRecursiv(_EqtToSolve);
				if (FuncVerification.PutAllXOnSameSide(ref _EqtToSolve))
				{
					_LoopBool = true;
				}
				if (VerificationManager.ApplyLEqtFunc(ref _EqtToSolve, _LeqtFunc))
				{
					_LoopBool = true;
				}
				if (FuncVerification.TryFactorise(ref _EqtToSolve))
				{
					_LoopBool = true;
				}
				// TryDevelop, and after it a second PutAllXOnSameSide, are tried only when none of
				// the steps above changed the line.
				if (!_LoopBool)
				{
					_LoopBool = FuncVerification.TryDevelop(ref _EqtToSolve);
				}
				if (!_LoopBool && FuncVerification.PutAllXOnSameSide(ref _EqtToSolve))
				{
					_LoopBool = true;
				}
				// With nothing else left to change and exactly one x card counted whose m_IsRecto
				// is false, both sides are multiplied by -1.
				if (!_LoopBool)
				{
					List<Card> _arx = new List<Card>();
					_EqtToSolve.CountCard(_arx, CardPrototypeBank.m_CardKey, false);
					if (_arx.Count == 1 && !_arx[0].m_IsRecto)
					{
						_EqtToSolve.m_LeftSide.ApplyMult(new CardElementNumber(-1.0f, RlRuleMgr.PreferedCardType));
						_EqtToSolve.m_RightSide.ApplyMult(new CardElementNumber(-1.0f, RlRuleMgr.PreferedCardType));
					}
				}
				CardFunc.DoAllSimplificationRecursiv(_EqtToSolve);
				if (VerificationManager.ApplyLEqtFunc(ref _EqtToSolve, _LeqtFunc))
				{
					_LoopBool = true;
				}
				// The outer loop stops after the first pass that changes nothing, or after 100
				// passes, which counts as a failure.
				_LoopSecurity++;
			}
			while (_LoopBool && _LoopSecurity < 100);
			
			if (_LoopSecurity >= 100)
			{
				Debug.Log("Error can not slove -> " + _EqtToSolve.Print());
			}
			else
			{
				int _NbrXleft = 0;
				_EqtToSolve.m_LeftSide.CountCard(ref _NbrXleft , CardPrototypeBank.m_CardKey , false);
				int _NbrXRight = 0;
				_EqtToSolve.m_RightSide.CountCard(ref _NbrXRight , CardPrototypeBank.m_CardKey , false);
				return ((_NbrXleft > _NbrXRight) ? _EqtToSolve.m_RightSide : _EqtToSolve.m_LeftSide) as CardGroupAdd;
			}
			return new CardGroupAdd();
		}

		/// <summary>
		/// Runs every function in list order on each pass and repeats while any of them returned
		/// true, up to 50 passes. It returns true if any call in any pass changed the equation,
		/// which lets EquationSolver tell whether another outer pass is needed.
		/// </summary>
		public static bool ApplyLEqtFunc(ref CardLine _Eqt, List<VerificationManager.EqtFunction> _LEqtFunction)
		{
			bool _bool = false;
			bool _EqtModifed = false;
			VerificationManager.m_SecurityLoopCounter = 0;
			do
			{
				_bool = false;
				foreach (VerificationManager.EqtFunction _Func in _LEqtFunction)
				{
					if (_Func(ref _Eqt))
					{
						_bool = true;
						_EqtModifed = true;
					}
				}
				VerificationManager.m_SecurityLoopCounter++;
			}
			while (_bool && VerificationManager.m_SecurityLoopCounter < 50);
			return _EqtModifed;
		}
	}
}
