/*
 * Immediate-mode GUI test redrawn on every OnGUI pass: two buttons that print a message, each
 * under its own skin, plus a vertical slider and a scroll view holding a label.
 */
using UnityEngine;

namespace TalreLin.Algebra.Utilities
{
	public class GUITest : MonoBehaviour
	{
		// You assign these in the inspector
		public GUISkin GUISkinCharlesVert;
		public GUISkin GUISkinCharlesBleu;
		public float vSliderValue;
		
		Vector2 V2 = Vector2.zero;
		
		
		void OnGUI() {
			GUI.skin = GUISkinCharlesVert;
			
			if(GUI.Button(new Rect(30,10,120,34),"Sauvegarder"))
			{
				print ("You clicked the button!");
			}
			
			vSliderValue = GUILayout.VerticalSlider(vSliderValue, 10, 0);
			
			// The scroll offset is kept in V2, so it persists across passes.
			V2 = GUI.BeginScrollView(new Rect(300,300,300,300),V2,new Rect(300,0,300,600));
			GUI.Label(new Rect(400,450,100,100), "YOYOYO");
			GUI.EndScrollView();
		
			GUI.skin=GUISkinCharlesBleu;
			if(GUI.Button(new Rect(200,10,120,34),"Supprimer"))
			{
				print ("You clicked the button!");
			}
		}
	}
}
