/*
 * Static 2D helpers on Unity Rect and Vector2: rect expansion, zoom, centering, union and overlap,
 * point distances, containment tests and averaging. The list CreateSpline overloads choose
 * tangents, estimated at the ends and taken from CalcTangent inside. They then call the two-point
 * overload for each consecutive pair of points, dropping each piece's end point except the last so
 * joints appear once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace TalreLin.Algebra.Utilities
{	
	public static class GeometryUtility
	{
		static Vector2 ComputeOrtho(Vector2 _V0)
		{
			// Turns a vector 90 degrees counterclockwise at equal length, e.g. (3, 1) becomes (-1,
			// 3).
			return new Vector2(-_V0.y, _V0.x);
		}
		
		
		/// <summary>
		/// Returns <c>true</c> if  the pos <c>_Pos</c> is inside the rect <c>_R</c> (expanded by the distance <c>_Dist</c>); otherwise, <c>false</c>.
		/// </summary>
		/// <param name='_R'>_ r.</param>
		/// <param name='_Pos'>_ position.</param>
		/// <param name='_Dist'>_ dist.</param>
		public static bool RectContainsPnt(Rect _R, Vector2 _Pos, float _Dist)
		{
			// Grows _R by _Dist on each side: (0,0,10,10) with _Dist 2 tests against
			// (-2,-2,14,14), so (11,5) is inside. Rect.Contains excludes the xMax and yMax edges.
			Rect _Expanded = _R;
			_Expanded.x -= _Dist;		_Expanded.y -= _Dist;
			_Expanded.width += 2.0f * _Dist;
			_Expanded.height += 2.0f * _Dist;
			
			return _Expanded.Contains(_Pos);
		}
		
		/// <summary>
		/// Returns the distance from the pos <c>_Pos</c> to the rect <c>_R</c> along the farthest axis; 0 if the pos is inside.
		/// </summary>
		/// <param name='_R'>_ R.</param>
		/// <param name='_Pos'>_ position.</param>
		public static float DistToRect(Rect _R, Vector2 _Pos)
		{
			float _Dist,_T_dist;
			
			_T_dist = _R.x + _R.width;
			// Gap along each axis, zero when the point lies within that axis span; the larger gap
			// wins, so (13,-4) against (0,0,10,10) gives 4, not the Euclidean 5.
			float _AxeX = ((_Pos.x < _R.x) ? _R.x - _Pos.x : ((_Pos.x > _T_dist) ? _Pos.x - _T_dist : 0) );
			_T_dist = _R.y + _R.height;
			float _AxeY = ((_Pos.y < _R.y) ? _R.y - _Pos.y : ((_Pos.y > _T_dist) ? _Pos.y - _T_dist : 0) );
			
			_Dist = Mathf.Max( _AxeX ,_AxeY);
			
			
			return _Dist;
		}
		
		public static Rect Union(Rect _R1, Rect _R2)
		{
			Rect _ReturnR;
			_ReturnR = new Rect();
			
			_ReturnR.x = Mathf.Min(_R1.x, _R2.x);
			_ReturnR.y = Mathf.Min(_R1.y, _R2.y);
			
			_ReturnR.width = Mathf.Max(_R1.x + _R1.width, _R2.x + _R2.width) - _ReturnR.x;
			_ReturnR.height = Mathf.Max(_R1.y + _R1.height ,_R2.y + _R2.height) - _ReturnR.y;
			
			return _ReturnR;
		}
		
		public static bool RctCrossRct(Rect _rct1, Rect _rct2)
		{
			Rect _rect = Union(_rct1, _rct2);
			
			float _w = _rct1.width + _rct2.width;
			float _h = _rct1.height + _rct2.height;
			
			// Rects overlap when their summed sizes exceed the union on both axes: (0,0,2,2) and
			// (1,1,2,2) give sums of 4 against a union of 3, so true; rects that only touch return
			// false.
			if(_w > _rect.width && _h > _rect.height)
				return true;
			return false;
		}
		
		/// <summary>
		/// Zooms the rect using the factor <c>_Fact</c> and keeps its center
		/// </summary>
		/// <returns>The rect.</returns>
		/// <param name="_Src">_ source rect.</param>
		/// <param name="_Fact">_ _ fact.</param>
		public static Rect ZoomRect(this Rect _Src, float _Fact)
		{
			Rect _ReturnR = _Src;
			
			_ReturnR.width *= _Fact;
			_ReturnR.height *= _Fact;
			
			// Shifts by half the size change to keep the center: factor 2 turns (0,0,10,10) into
			// (-5,-5,20,20).
			_ReturnR.x += (_Src.width - _ReturnR.width) / 2;
			_ReturnR.y += (_Src.height - _ReturnR.height) / 2;
			
			return _ReturnR;
		}
		
		/// <summary>
		/// Zooms the rect using the factor <c>_FactW</c> for the width and <c>_FactH</c> for the height, keeps the center of the rectangle
		/// </summary>
		/// <returns>The rect.</returns>
		/// <param name="_Src">_ source rect.</param>
		/// <param name="_FactW">_ _ fact width.</param>
		/// <param name="_FactH">_ _ fact height.</param>
		public static Rect ZoomRect(Rect _Src, float _FactW, float _FactH)
		{
			Rect _ReturnR = _Src;
			
			_ReturnR.width *= _FactW;
			_ReturnR.height *= _FactH;
			
			_ReturnR.x += (_Src.width - _ReturnR.width) / 2;
			_ReturnR.y += (_Src.height - _ReturnR.height) / 2;
			
			return _ReturnR;
		}
		
		public static Rect ExpandRect(Rect _Src, float _Dist)
		{
			Rect _ReturnR = _Src;
			_ReturnR.width += 2.0f * _Dist;
			_ReturnR.height += 2.0f * _Dist;
			
			_ReturnR.x -= _Dist;		_ReturnR.y -= _Dist;
			
			return _ReturnR;
		}

		public static Rect SyncRectCenter(Rect _ToSync, Vector2 _Center)
		{
			Rect _ReturnR = _ToSync;
			
			_ReturnR.x = _Center.x - _ToSync.width / 2;
			_ReturnR.y = _Center.y - _ToSync.height / 2;
			
			return _ReturnR;
		}
		
		public static Rect SyncRectCenter(Rect _ToSync, Rect _Center)
		{
			Rect _ReturnR = _ToSync;
			
			_ReturnR.x = _Center.x + (_Center.width - _ToSync.width) / 2;
			_ReturnR.y = _Center.y + (_Center.height - _ToSync.height) / 2;
			
			return _ReturnR;
		}
		
		
	
		public static Vector2 GetPosFromRect(Rect _rct)
		{
			return new Vector2(_rct.x, _rct.y);
		}
		
		public static Vector2 GetSizeFromRect(Rect _rct)
		{	
			return new Vector2(_rct.width, _rct.height);
		}
		
		
		public static List<Vector2> CreateSpline(Vector2 _P0, Vector2 _V0, Vector2 _P1, Vector2 _V1, float _LengthBetweenPoints)
		{
			List<Vector2> _LPos = new List<Vector2>();
			_LPos.Add(_P0);
			// Each sample is _P0 + s*m + h(s) times m turned 90 degrees. h is zero at both ends,
			// and its slopes there equal the tangents of _V0 and _V1 relative to the chord, so the
			// curve leaves and arrives along them. Tan repeats every 180 degrees, so a tangent's
			// sign does not matter.
			Vector2 m = _P1 - _P0;
			Vector2 _Orth = ComputeOrtho(m);
			
			float _Theta = Mathf.Atan2(m.y, m.x);
			
			// local incoming and ending tangent
			float _Theta0 = Mathf.Atan2(_V0.y, _V0.x);
			float _Theta1 = Mathf.Atan2(_V1.y, _V1.x);
			
			// tangents to the curve
			float _T0 = Mathf.Tan(_Theta0 - _Theta);
			float _T1 = Mathf.Tan(_Theta1 - _Theta);
			
			float _A = _T0  + _T1;
			float _B = -2.0f * _T0 - _T1;
			float _C = _T0;
			
			// A chord of 10 with spacing 4 gives 3 samples at s = 0, 0.25 and 0.5, so the list is
			// _P0, _P0 again, two curve points, then _P1. Expects a positive spacing.
			float _nbPoints=Mathf.Ceil(m.magnitude / _LengthBetweenPoints);
			for(int i=0; i<_nbPoints; ++i)
			{
				float s = i / (float)(_nbPoints + 1);
				float h = _A * s * s * s + _B * s * s + _C * s;
				Vector2 m2;
				m2 = new Vector2();
				m2 = _P0 + s * m + h * _Orth;
				_LPos.Add(m2);
			}
			_LPos.Add(_P1);
			return _LPos;
		}
		
		public static List<Vector2> CreateSpline(List<Vector2> _LPnt, Vector2 _V0, Vector2  _VN, float _LengthBetweenPoints)
		{	
			List <Vector2> _LRet = new List<Vector2>();
			if (_LPnt.Count > 2)
			{
				
				// The first piece starts along _V0 and ends along the chord from _LPnt[0] to
				// _LPnt[2].
				List<Vector2> _lpos  = CreateSpline(_LPnt[0], _V0, _LPnt[1], _LPnt[2] - _LPnt[0], _LengthBetweenPoints);
				_lpos.RemoveAt(_lpos.Count-1);
				_LRet.AddRange(_lpos);
				
				// create spline
				for(int i = 1; i < _LPnt.Count-2; ++i)
				{	
					// Piece from _LPnt[i] to _LPnt[i+1]; with 4 points the loop runs only for i =
					// 1, and with 3 points not at all.
					Vector2 _P0 = _LPnt[i - 1];
					Vector2 _P1 = _LPnt[i];
					Vector2 _P2 = _LPnt[i + 1];
					Vector2 _P3 = _LPnt[i + 2];
	
					Vector2 _VT0 = CalcTangent(_P0, _P1, _P2);
					Vector2 _V1 = CalcTangent(_P1, _P2, _P3);
					
					_lpos  = CreateSpline(_P1, _VT0, _P2, _V1, _LengthBetweenPoints);
					_lpos.RemoveAt(_lpos.Count-1);
					_LRet.AddRange(_lpos);
				}
			
				// creer le dernier segment
				int _N = _LPnt.Count - 1;
				Vector2 LV0 = CalcTangent(_LPnt[_N - 2], _LPnt[_N - 1], _LPnt[_N]);
	
				_lpos = CreateSpline(_LPnt[_N - 1], LV0, _LPnt[_N], _VN, _LengthBetweenPoints); 
				_LRet.AddRange(_lpos);
				
			}
			if (_LPnt.Count != 0)
			{
				if (_LPnt.Count	== 1)
				{
					_LRet.Add(_LPnt[0]);
				}
				else if (_LPnt.Count == 2)
				{
					_LRet = CreateSpline(_LPnt[0], _V0, _LPnt[1], _VN, _LengthBetweenPoints);
				}
			}

			return _LRet;
		}
		
		public static Vector2 CalcTangent(Vector2 _P0, Vector2 _P1, Vector2 _P2)
		{
			float _T0 = Mathf.Atan2(_P0.y - _P1.y, _P0.x - _P1.x);
			float _T1 =  Mathf.Atan2(_P2.y - _P1.y, _P2.x - _P1.x);
			
			// A positive cosine means the neighbours subtend under 90 degrees at _P1; then the
			// unit vector at the mean angle is used, e.g. (0,0), (1,0), (0,1) give 7π/8. Otherwise
			// the result is the unscaled chord _P2 - _P0, e.g. (2,0) for (0,0), (1,0), (2,0).
			if(Mathf.Cos(_T1 - _T0) > Mathf.Cos(Mathf.PI / 2))	// 90 degree angle is very big
			{
				float theta = (_T0 + _T1) / 2;
				return new Vector2(Mathf.Cos(theta), Mathf.Sin(theta));
			}
			
			return _P2 - _P0;
			
		}
		
		public static List<Vector2> CreateSpline(List<Vector2> _LPnt,float _LengthBetweenPoints)
		{	
			List <Vector2> _LRet = new List<Vector2>();
			if (_LPnt.Count > 2)
			{
				// get first tangent
				Vector2 _P1P0 = _LPnt[2] - _LPnt[0];
				float _T1T0 = Mathf.Atan2(_P1P0.y, _P1P0.x);
				Vector2 _P2P0 = _LPnt[1] - _LPnt[0];
				float _T2T0 = Mathf.Atan2(_P2P0.y, _P2P0.x);
                // The angle toward _LPnt[1] is pushed an eighth further away from the angle toward
                // _LPnt[2]: angles 0 and 0.8 give -0.1.
                float _Theta0 = (9 * _T2T0 - _T1T0) / 8;
				Vector2 _V0 = new Vector2(Mathf.Cos(_Theta0), Mathf.Sin(_Theta0));
				
				// get last tangent
				int _N = _LPnt.Count - 1;
				Vector2 _PN2PN = _LPnt[_N - 2] - _LPnt[_N];
				float _T1T2 = Mathf.Atan2(_PN2PN.y, _PN2PN.x);
				Vector2 _PN1PN = _LPnt[_N - 1] - _LPnt[_N];
				float _T2T2 = Mathf.Atan2(_PN1PN.y, _PN1PN.x);
				
				// This tangent points back along the curve from the end point; only its angle
				// modulo 180 degrees matters downstream.
				float _Theta1 = (9 * _T2T2 - _T1T2) / 8;
				Vector2 _V1 = new Vector2(Mathf.Cos(_Theta1), Mathf.Sin(_Theta1));
				return CreateSpline(_LPnt, _V0, _V1, _LengthBetweenPoints);
			}
			else
			{
				
				if ((_LPnt!=null) && (_LPnt.Count != 0))
				{
					
					if (_LPnt.Count	== 1)
					{

						_LRet.Add(_LPnt[0]);

					}
					else if (_LPnt.Count == 2)
					{

						// Using the chord as both tangents makes h zero, giving a straight sampled
						// segment.
						_LRet = CreateSpline(_LPnt[0], _LPnt[1] - _LPnt[0], _LPnt[1],  _LPnt[1] - _LPnt[0], _LengthBetweenPoints);
					
					}
				}
			}
			return _LRet;
		}
	

		public static float DistPntLine(Vector2 _P, Vector2 _L1, Vector2 _L2)
		{
			Vector2 _L1L2 = _L2 - _L1;
			Vector2 _L1P = _P - _L1;
			
			// Perpendicular distance to the infinite line: P (0,3) with L1 (0,0) and L2 (4,0)
			// gives 12 / 4 = 3.
			return Mathf.Abs((_L1L2.x * _L1P.y - _L1L2.y * _L1P.x) / _L1L2.magnitude);
		}
		
		
		public static float DistPntSegment(Vector2 _P, Vector2 _L1, Vector2 _L2)
		{
			if (_L1 == _L2)
			{
				return Vector2.Distance(_P, _L1); 
			}
			else
			{
				// Outside the segment's perpendicular band the nearer endpoint decides: (6,3)
				// against (0,0)-(4,0) gives about 3.6, the distance to (4,0).
				if(PntIsInsideSegmentSector(_P, _L1, _L2))
				{
					return DistPntLine(_P, _L1, _L2);
				}
				else
				{
					
					float _D1 = Vector2.Distance(_P, _L1);
					float _D2 = Vector2.Distance(_P, _L2);
					
					return Mathf.Min(_D1,_D2);
				}
			}
		}
			
		public static bool PntIsInsideSegmentSector(Vector2 _P, Vector2 _P1, Vector2 _P2)
		{
			float _D1 = Vector2.Dot(_P - _P1, _P2-_P1);
			float _D2 = Vector2.Dot(_P - _P2, _P1-_P2);
			
			return ((_D1 >= 0) && (_D2 >= 0));
		}
		
		/// <summary>
		/// return true if the segment is quasi a line( if the angle between all segment is quasi null)
		/// </summary>
		public static bool IsASegment(List<Vector2> _Lv, int _indexS = 0, int _indexE = -1)
		{			
			if (_indexE == -1)
				_indexE = _Lv.Count;
			
			Vector2 _VLL1 = Vector2.zero;
			// This reduces to _Lv[_indexS]. The direction from the start point to each later point
			// must stay within 10 degrees of the first such direction, measured by unsigned angle
			// against this vector. Only indices up to _indexE - 2 are checked, so three points or
			// fewer return true.
			Vector2 _VInit = _Lv[_indexS] * 2 - Vector2.zero - _Lv[_indexS];
				
			float _BaseAngle= -1;
			for (int i = _indexS + 1; i < _indexE-1; ++i)
			{
				_VLL1 = _Lv[i] - _Lv[_indexS];
				if (_BaseAngle == -1)
					_BaseAngle = Vector2.Angle(_VLL1,_VInit);
				float _Angle = Vector2.Angle(_VLL1,_VInit); 
				if(Mathf.Abs(Mathf.DeltaAngle(_BaseAngle, _Angle)) > 10 )
				{
					return false;
				}
					
			}
			return true;
		}
		
		public static float VectorProduct(Vector2 p1, Vector2 p2)
		{
			// 2D cross product; positive when p2 is counterclockwise from p1, e.g. (1,0) and (0,1)
			// give 1.
			return p1.x*p2.y - p2.x*p1.y;
		}
		
		public static bool PntIsInsideAngle(Vector2 _pt, Vector2 _sommit, Vector2 _v1, Vector2 _v2)
		{
			
			float _dp1 = VectorProduct(_pt - _sommit, _v1 - _sommit);
			float _dp2 = VectorProduct(_v2 - _sommit, _pt - _sommit);
			
			// Equal signs allow either the angle or its opposite; the dot test against the
			// midpoint of _v1 and _v2 drops the opposite one. With apex (0,0), _v1 (1,0) and _v2
			// (0,1), (1,1) passes and (-1,-1) fails. Mathf.Sign counts 0 as positive.
			bool b1 = Mathf.Sign(_dp1) == Mathf.Sign(_dp2);
			bool b2 = Vector2.Dot(_pt - _sommit, (_v1 + _v2) / 2 - _sommit) >= 0;
			
			return b1 && b2;
		}

		public static bool PntIsInsideTriangle(Vector2 pt, Vector2 v1, Vector2 v2, Vector2 v3)
		{
			bool b1,b2;
			
			float d1 = VectorProduct(pt - v1, v2 - v1);
			// A point collinear with edge v1-v2 is inside only when it lies on that edge.
			if(d1==0)
			{
				return PntIsInsideSegmentSector(pt,v1,v2);
			}
			// Signs are compared with d1, so either vertex order works, and points on an edge
			// count as inside.
			b1 = VectorProduct(pt - v2, v3 - v2) * d1 >= 0;
			b2 = VectorProduct(pt - v3, v1 - v3) * d1 >= 0;
				
			return b1 && b2;

		}
	
		// assume a polygone convexe
		public static bool PntIsInsideConvexPolygon(Vector2 pt, List<Vector2> _LP)
		{
			// Fans triangles out from _LP[0]; fewer than three vertices returns false.
			for (int i = 2; i < _LP.Count; ++i)
			{	
				if(PntIsInsideTriangle(pt,_LP[0],_LP[i-1],_LP[i]))
					return true;
			}
			return false;
		}
		
		
		public static Vector2 GetAverage(List<Vector2> _lPnt, int _indexS, int _indexE)
		{
		
			Vector2 _V = Vector2.zero;
			int _Count = 0;
			// The start is clamped into the list and the end is inclusive: five points with
			// _indexS -3 and _indexE 1 average the first two.
			for(int i=Mathf.Min(Mathf.Max(0, _indexS), _lPnt.Count-1); i<_lPnt.Count && i<=_indexE; ++i)
			{	
				_V+=_lPnt[i];
				++_Count;
			}
			return _Count > 0 ? _V/(float)_Count : _V;

		}
	};
}
