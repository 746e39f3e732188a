using System;
using System.Collections.Generic; // List
using UnityEngine;

using TalreLin.Algebra.Core.Levels;

namespace TalreLin.Algebra.Core.Equations
{
	public class CardFunc
	{

		// This function works only on Card, so it doesn't reduce anything (It will only remove the card
		public static bool SimplifyEmptyCard(Card _mcb)
		{
			if (_mcb.Print() == "" && _mcb.parent != null) {
				_mcb.parent.RemoveChild(_mcb);
				return true;
			}
			return false;
		}
		
		// This function works only in CardGroupAdd, so it doesn't reduce anything (It will only remove the group
		public static bool SimplifyOnlyBubble(Card _mcb)
		{
			if (_mcb is CardGroupAdd) {
				CardGroupAdd _mcgb = (CardGroupAdd)_mcb;
				//if this Board is a subGroupAdd wich correspond to a bracket like 2(x+1) then remove it as soon as it is empty
				if (_mcgb.m_Bracket != null && _mcgb.parent!=null && _mcgb.m_LEqtGroupElt.Count==0)
				{
					_mcgb.parent.RemoveChild(_mcgb);
					return true;
				}
			}
			return false;
		}
		
		public static bool SimplifyOnlyAdd_LL(Card _parent, Card _mcb)
		{
			if (_parent is CardGroupAdd) {
				CardGroupAdd _parentAdd = (CardGroupAdd)_parent;
				CardGroupAdd _childAdd;
				List<CardGroup.EqtGroupElt> _lcge = _parentAdd.m_LEqtGroupElt;
				foreach(CardGroup.EqtGroupElt _ege in _lcge)
				{
					if (_ege.m_Value == _mcb) {
						//If we have found a group that needs simplification we simplify it.
						if (_ege.m_Value is CardGroupAdd) {
							bool tmp = !(_ege.m_Positiv);
							_childAdd = (CardGroupAdd)_ege.m_Value;
							foreach(CardGroup.EqtGroupElt _egeSub in _childAdd.m_LEqtGroupElt)
							{
								if(tmp){
									_parentAdd.Add(_egeSub.m_Value,!(_egeSub.m_Positiv),false);
								}else{
									_parentAdd.Add(_egeSub.m_Value,_egeSub.m_Positiv,false);
								}
								
								//and re-init local position and wanted one
								_egeSub.m_Value.m_WL2.x=_egeSub.m_Value.m_WG2.x;
								_egeSub.m_Value.m_WL2.y=_egeSub.m_Value.m_WG2.y;
								
							}
							//Then removed the old one
							_parentAdd.m_LEqtGroupElt.Remove(_ege);
							// Returning right after the Remove ends the foreach before it can go
							// on over the changed list.
							return true;
						}
					}
				}
			}
			return false;
		}
		
		//When we have a group with only one child in it. For now only addition.
		//e.g (2)+(3x+4)=(2+(3x+4)) can be simplified into (3x+4)
		
		public static bool SimplifyOnlyAdd(Card _mcb)
		{
			//If we are not authorized to simplify, we don't
			if (_mcb.m_CanSimplify!=true)
			{
				return false;
			}
			
			if (_mcb is CardGroupAdd) {
				CardGroupAdd _mcgb = (CardGroupAdd)_mcb;
				if (_mcgb.m_LEqtGroupElt.Count==1){
					CardGroup.EqtGroupElt _eltFirstChild=_mcgb.m_LEqtGroupElt[0];
					// Only a single added child is unwrapped. A lone subtracted child would lose
					// its minus sign if it replaced the group.
					if (_eltFirstChild.m_Positiv==true){
						((CardGroup)_mcb.parent).ReplaceChild(_mcb,_eltFirstChild.m_Value);
						return true;
					}
				}
			}
			return false;
		}
		
		public static bool SimplifyAddAdd(Card _mcb)
		{
			bool _res=false;
			if (_mcb is CardGroupAdd) {
				CardGroupAdd _mcgb = (CardGroupAdd)_mcb;
				bool _found=true;
				//while simplification is_still_possible
				while (_found==true){
					
					//we are searching for a child in the same group
					_found=false;
					//careful, the list itself is changed below, so we stop iterating right after a change
					for (int iii=0;iii<_mcgb.m_LEqtGroupElt.Count;iii++){
						CardGroup.EqtGroupElt _egeSub=_mcgb.m_LEqtGroupElt[iii];
						if (_egeSub.m_Value is CardGroupAdd) {
							CardGroupAdd _subADD=(_egeSub.m_Value as CardGroupAdd);
							if (_subADD.m_CanSimplify){
								
								//we found one child who is also a group add
								int _sub_index=_mcgb.m_LEqtGroupElt.IndexOf(_egeSub);
								
								//we should continue to search
								_found=true;
								
								//Obviously, we made a simplification
								_res=true;
								
								// A subtracted bracket flips the sign of every term it opens, so
								// a-(b-c) becomes a-b+c.
								bool tmp = !(_egeSub.m_Positiv);
								//We re-open the parenthesis and copy each children without modification
								foreach(CardGroup.EqtGroupElt _egeSubSub in _subADD.m_LEqtGroupElt){
									if(tmp){
										//we want to prevent DO_ALL_SIMPLIFICATION TO BE FORCED TO AN INFINITY LOOP WHEN A SIMPLIFY(AddAdd) HAS ALREADY PLACE THE CHILD CORRECTLY
										_mcgb.Add(_egeSubSub.m_Value,!(_egeSubSub.m_Positiv),_sub_index=_sub_index+1);
									}else{
										_mcgb.Add(_egeSubSub.m_Value,_egeSubSub.m_Positiv,_sub_index=_sub_index+1);
									}
									_egeSubSub.m_Value.m_WL2.x=_egeSubSub.m_Value.m_WG2.x;
									_egeSubSub.m_Value.m_WL2.y=_egeSubSub.m_Value.m_WG2.y;
									
								}
								//then we remove the child
								_mcgb.m_LEqtGroupElt.Remove(_egeSub);
								// The list was changed, so the scan restarts from the start. The
								// outer loop ends only after a pass finds no add child that may be
								// simplified.
								break;
							}
						}
					}
				}
			}
			
			return _res;
		}
		
		public static bool SimplifyOnlyMult(Card _mcb)
		{
			
			if (_mcb is CardGroupMult) {
				CardGroupMult _mcgb = (CardGroupMult)_mcb;
				if (_mcgb.m_LEqtGroupElt.Count==1){
					CardGroup.EqtGroupElt _eltFirstChild=_mcgb.m_LEqtGroupElt[0];
					if (_eltFirstChild.m_Positiv==true){
						CardGroup _parent=(CardGroup)_mcb.parent;
						
						// The child takes the group's local position and depth, so it appears
						// where the group was.
						_eltFirstChild.m_Value.m_WL2.x=_mcb.m_WL2.x;
						_eltFirstChild.m_Value.m_WL2.y=_mcb.m_WL2.y;
						_eltFirstChild.m_Value.m_ZL2=_mcb.m_ZL2;
						_parent.ReplaceChild(_mcb,_eltFirstChild.m_Value);
						return true;
					}
				}
			}
			return false;
		}
		
		public static bool SimplifyMultMult(Card _mcb)
		{
			bool _res=false;
			if (_mcb is CardGroupMult) {
				CardGroupMult _mcgb = (CardGroupMult)_mcb;
				bool _found=true;
				//while simplification is_still_possible
				while (_found==true){
					
					//we are searching for a child in the same group
					_found=false;
					foreach(CardGroup.EqtGroupElt _egeSub in _mcgb.m_LEqtGroupElt){
						if (_egeSub.m_Value is CardGroupMult) {
							CardGroupMult _subMult=(CardGroupMult)_egeSub.m_Value;
							if (_egeSub.m_Value.m_CanSimplify==true){
								
								//we found one child who is also a group mult
								
								//we should continue to search
								_found=true;
								
								//Obviously, we made a simplification
								_res=true;
								
								// A divided sub-product flips each inner factor between multiply
								// and divide, so a/(b*c) becomes a/b/c, and a/(b/c) becomes a/b*c.
								bool tmp = !(_egeSub.m_Positiv);
								
								// Each inner factor goes in at the bracket's index plus its own
								// index inside the bracket. The bracket itself is removed only
								// after all of them are added.
								int _subIndexParent=_egeSub.m_Value.GetIndexInParent();
								//We re-open the parenthesis and copy each children without modification
								foreach(CardGroup.EqtGroupElt _egeSubSub in _subMult.m_LEqtGroupElt){
									//subIndexParent+SubSubIndexParent
									int _subSubIndexParent=_egeSubSub.m_Value.GetIndexInParent();
									if(tmp){
										_mcgb.Add(_egeSubSub.m_Value,!(_egeSubSub.m_Positiv),_subIndexParent+_subSubIndexParent);
									}else{
										_mcgb.Add(_egeSubSub.m_Value,_egeSubSub.m_Positiv,_subIndexParent+_subSubIndexParent);
									}
									
								}
								//then we remove the child
								_mcgb.m_LEqtGroupElt.Remove(_egeSub);
								// Leaving the foreach right after adding and removing items is
								// required, because iterating on after the list changes would
								// throw. The while loop then rescans.
								break;
							}
						}
					}
				}
			}
			
			return _res;
		}
		
		public static bool SimplifyAddNum(Card _mcb)
		{
			bool _res=false;
			if (_mcb is CardGroupAdd) {
				CardGroupAdd _mcgm = (CardGroupAdd)_mcb;
				bool _found=true;
				
				//while simplification is_still_possible
				while (_found==true){
					
					//we are searching for a child in the same group
					_found=false;
					CardGroup.EqtGroupElt _firstNumFoundChild=null;
					foreach(CardGroup.EqtGroupElt _egeSub in _mcgm.m_LEqtGroupElt){
						if (_egeSub.m_Value is CardElementNumber) {
							
							//we found one child 
							if(_firstNumFoundChild==null){
								_firstNumFoundChild=_egeSub;
							}else{
								//we should continue to search
								_found=true;
								
								//Obviously, we made a simplification
								_res=true;
								
								CardElementNumber _firstCardNum=(CardElementNumber)_firstNumFoundChild.m_Value;
								CardElementNumber _secondCardNum=(CardElementNumber)_egeSub.m_Value;
								// Every number is folded into the first number found, measured
								// against that first number's sign. With +3 first and -5 second,
								// 3-5 gives +3 holding -2. With -3 first and -5 second, 3+5 gives
								// -8 in total.
								if(_egeSub.m_Positiv==_firstNumFoundChild.m_Positiv){
									_firstCardNum.m_Value+=_secondCardNum.m_Value;
								}else{
									_firstCardNum.m_Value-=_secondCardNum.m_Value;
								}
								
								//then we remove the child
								_mcgm.m_LEqtGroupElt.Remove(_egeSub);
								// Only one number is merged per pass. The loop stops when at most
								// one number child is left.
								break;
							}
						}
					}
				}
			}
			return _res;
		}
			
		/// <summary>
		/// This is a bubble sort that moves divided factors (not m_Positiv) after multiplied ones.
		/// It is stable, so a/b*c becomes a*c/b, and the multiplied factors keep their relative
		/// order.
		/// </summary>
		public static bool ReorderMult(Card _mcb)
		{
			bool _bOneReorder=false;
			if (_mcb is CardGroupMult) {
				CardGroupMult _mcgm=(CardGroupMult)_mcb;
				bool _somethingModified=true;
				int _i;
				// The count is read once. This holds because the loop only swaps items and never
				// changes the number of elements.
				int _nbElt=_mcgm.m_LEqtGroupElt.Count;
				List<CardGroup.EqtGroupElt> _lelt=_mcgm.m_LEqtGroupElt;
				while (_somethingModified)
				{
					_somethingModified=false;
					for (_i=0;_i<_nbElt-1;_i++)
					{
						//If the first element is not postiv and the next one is.
						if (!_lelt[_i].m_Positiv && _lelt[_i+1].m_Positiv)
						{
							_somethingModified=true;
							_bOneReorder=true;
							//we reverse the card
							CardGroup.EqtGroupElt _ege = _lelt[_i+1];
							_lelt[_i+1]=_lelt[_i];
							_lelt[_i]=_ege;
						}
					}
				}
			}			
			return _bOneReorder;
		}
		
		//Return true if there is at least one simplification
		public static bool DoAllSimplification(Card _mcb)
		{
			// A non-short-circuit | is used, so every rule runs on each call, even after an
			// earlier rule already returned true.
			return SimplifyOnlyAdd(_mcb) //(5)=>5
				|SimplifyAddAdd(_mcb) //1+(2+(3))=>(1+2+3), 1+((2))=>(1+(2))
				|SimplifyOnlyMult(_mcb) //(1*(2))=>(1*2), (1*(-2))=>(1*-2)
				|SimplifyMultMult(_mcb)  //(1*(2*(3)))=>(1*2*3), 1*((-2)*(-5))=>1*(-2*-5)
				|SimplifyOnlyBubble(_mcb) // removes an empty bracket group
				|ReorderMult(_mcb)
				|SimplifyEmptyCard(_mcb);
		}
		
		public static void DoAllSimplificationRecursiv(CardLine _mcl)
		{
			SimplifyAddAdd(_mcl.m_LeftSide as CardGroupAdd); //1+(2+(3))=>(1+2+3)
			DoAllSimplificationRecursiv(_mcl.m_LeftSide as CardGroupAdd); //seach among children
			
			SimplifyAddAdd(_mcl.m_RightSide as CardGroupAdd);
			DoAllSimplificationRecursiv(_mcl.m_RightSide as CardGroupAdd);
		}
		
		//Return true if there is at least one simplification
		public static bool DoAllSimplificationRecursiv(CardGroup _mcgb)
		{
			bool _oneFind=true;
			bool _res=false; 
			while (_oneFind==true)
			{
				_oneFind=false;
				// Any change may replace or remove children of this group, so the scan restarts
				// after the first success. It returns true if anything changed on any pass.
				foreach(CardGroup.EqtGroupElt _egeSub in _mcgb.m_LEqtGroupElt){
					if (DoAllSimplification(_egeSub.m_Value)){
						_res=true;
						_oneFind=true;
						break;
					}
					// Children are tried before their own subtree. A group that changes restarts
					// the whole scan from this level.
					if (_egeSub.m_Value.IsAGroup() && DoAllSimplificationRecursiv((CardGroup)_egeSub.m_Value))
					{
						_res=true;
						_oneFind=true;
						break;
					}
				}
			}
			return _res;
		}
		
		public static void SetChildTo0(Card _mcb)
		{
			if (_mcb.IsAGroup())
			{
				CardGroup _mcgb=(CardGroup)_mcb;
				foreach(CardGroup.EqtGroupElt _ege in _mcgb.m_LEqtGroupElt)
				{
					_ege.m_Value.m_WL2.x=0f;
					_ege.m_Value.m_WL2.y=0f;
					SetLocalTo0(_ege.m_Value);
				}
			}
		}
		
		public static void SetLocalTo0(Card _Board)
		{
			if (_Board.IsAGroup())
			{
				CardGroup _mcgb=(CardGroup)_Board;
				foreach(CardGroup.EqtGroupElt _ege in _mcgb.m_LEqtGroupElt)
				{
					SetChildTo0(_ege.m_Value);
				}
			}
		}
		
		public static CardGroup Developp(CardGroup _mcgm)
		{
			bool _oneChange=true;
			// Expansion works on a clone, so the caller's group is left as it is.
			CardGroup _mcgmDevelopped=(CardGroup)_mcgm.Clone();
			//Prepare something Developpable, you need no parenthesis anywhere
			CardFunc.DoAllSimplificationRecursiv(_mcgmDevelopped);
			// One product is expanded per step, then the nesting it creates is flattened. The loop
			// stops when DeveloppOneStep finds nothing left to expand.
			while(_oneChange==true)
			{
				_oneChange=false;
				//Get only one change, but be carefull about pots
				CardGroup _mcgmStep=CardFunc.DeveloppOneStep(_mcgmDevelopped);
				if (_mcgmStep!=null)
				{
					_oneChange=true;
					//We can merge groups of group
					CardFunc.SimplifyAddAdd(_mcgmStep);
					CardFunc.DoAllSimplificationRecursiv(_mcgmStep);
					_mcgmDevelopped=_mcgmStep;
				}
			}
			return _mcgmDevelopped;
		}
		
		//Get first step of developpation
		public static CardGroup DeveloppOneStep(CardGroup _mcgm)
		{
			for(int _ii=0;_ii<_mcgm.m_LEqtGroupElt.Count;_ii++)
			{
				// Divided factors are never expanded; product children of a sum, or multiplied
				// product children of a product, are searched before this group itself.
				if ((_mcgm.m_LEqtGroupElt[_ii].m_Positiv==true || _mcgm is CardGroupAdd) && _mcgm.m_LEqtGroupElt[_ii].m_Value is CardGroupMult)
				{
					CardGroup _mcgmSub=CardFunc.DeveloppOneStep((CardGroup)_mcgm.m_LEqtGroupElt[_ii].m_Value);
					if (_mcgmSub!=null)
					{
						_mcgm.ReplaceChild(_mcgm.m_LEqtGroupElt[_ii].m_Value,_mcgmSub);
						return _mcgm;
					}
				}
			}
			CardGroupAdd _mcgm2;
			_mcgm2= CardFunc.DeveloppOneStep_L0(_mcgm as CardGroupMult);
			if (_mcgm2!=null)
			{
				return _mcgm2;
			}
			return null;
		}
		
		public static CardGroupAdd DeveloppOneStep_L0(CardGroupMult _mcgm)
		{
			if (_mcgm==null)
			{
				return null;
			}
			CardGroupAdd _mcgmToDevelopp = null;
			CardGroupAdd _mcgmDevelopped;
			for(int _ii=0;_ii<_mcgm.m_LEqtGroupElt.Count;_ii++)
			{
				//Find at least one Card Add group that has to be developpped
				if (_mcgm.m_LEqtGroupElt[_ii].m_Positiv==true && _mcgm.m_LEqtGroupElt[_ii].m_Value is CardGroupAdd && (_mcgm.m_LEqtGroupElt[_ii].m_Value as CardGroupAdd).m_LEqtGroupElt.Count>1)
				{
					_mcgmToDevelopp = _mcgm.m_LEqtGroupElt[_ii].m_Value as CardGroupAdd;
				}
			}
			if (_mcgmToDevelopp==null)
			{
				return null;
			}
			//We can construct the developpped card group add
			_mcgmDevelopped = new CardGroupAdd();
			// Each term of the sum becomes one product holding all the other factors. For example,
			// 2*(x-3) becomes (2*x)+(2*(-1*3)).
			for (int _jj=0;_jj<_mcgmToDevelopp.m_LEqtGroupElt.Count;_jj++)
			{
				CardGroupMult _mcgmDevelopping=new CardGroupMult();
				//we copy all except the one with the add
				for(int _kk=0;_kk<_mcgm.m_LEqtGroupElt.Count;_kk++)
				{
					//detect the one to be developped
					if (_mcgm.m_LEqtGroupElt[_kk].m_Value!=_mcgmToDevelopp)
					{
						//Clone an copy without modifiers
						_mcgmDevelopping.Add(_mcgm.m_LEqtGroupElt[_kk].m_Value.Clone(),_mcgm.m_LEqtGroupElt[_kk].m_Positiv,false);
						
					}
					else
					{
						bool postiv=_mcgmToDevelopp.m_LEqtGroupElt[_jj].m_Positiv;
						if(postiv){
							_mcgmDevelopping.Add(_mcgmToDevelopp.m_LEqtGroupElt[_jj].m_Value.Clone());
						}else{
							
							//Special treatement for negativ value in subGroup. we want to add a -1 in the multiplication
							CardGroupMult _mcgmMultForNegativ=new CardGroupMult();
							_mcgmMultForNegativ.Add(new CardElementNumber(-1f,LevelController.instance.levelPrototype.GetPreferedCardType()));
							_mcgmMultForNegativ.Add(_mcgmToDevelopp.m_LEqtGroupElt[_jj].m_Value.Clone());
							_mcgmDevelopping.Add(_mcgmMultForNegativ);
						}
					}
				}
				_mcgmDevelopped.Add(_mcgmDevelopping);
			}
			return _mcgmDevelopped;
		}
	}
}
