/*
 * Base for checks of a common player error: by default CheckError returns false, and
 * GetErrorResult leaves both rect lists untouched.
 */
using System.Collections.Generic;
using UnityEngine;

using TalreLin.Algebra.Utilities;

namespace TalreLin.Algebra.Core.Equations.Verification {
	public class CommonErrorBase {
		public CommonErrorBase() { }
		public virtual bool CheckError( CardLine _eqt, CardLine _PlayerEqt ) { return false; }
		public virtual void GetErrorResult( ref List<Rect> _LRect, ref List<Rect> _LRectHist ) {}
	}
}
