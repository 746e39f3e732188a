/*
 * A GUI toggle button that flips between a tick and a cross texture when clicked while activated,
 * and draws a text label to the right of the icon. Init loads both textures, sizes the button from
 * the starting one and subscribes Clicked to the inherited InputDown event. Draw renders the icon
 * and then draws the label in its own font.
 */
using TalreLin.Algebra.App;
using TalreLin.Algebra.Utilities;
using UnityEngine;

public class BtToggle : DBButton
{
	private Texture2D m_txtTick;
	private Texture2D m_txtCross;
	/// <summary>
	/// Shared by every instance and incremented once per toggle, so names run "BtToggle0",
	/// "BtToggle1" and so on, in order of creation.
	/// </summary>
	private static int m_NbrBtToggle;

	public bool m_Toggle ;
	public Font m_Font;
	public string m_Info = "Info";

	public BtToggle( string _info , bool _value=false )
	{
		m_Info = _info;
		Init(_value);
	}

	public void setFontSize( int _size ){
		m_Font = FontManager.GetFontTuto(_size).font;			
	}

	private void Init(bool _value)
	{
		m_txtTick = Resources.Load ("Images/Editor/tick") as Texture2D;
		m_txtCross = Resources.Load ("Images/Editor/cross") as Texture2D;
		m_Toggle = _value;
		m_Texture = m_Toggle ? m_txtTick : m_txtCross ;
		// The button takes the size of whichever texture is current at creation, so both textures
		// are expected to share dimensions.
		m_Size.x = m_Texture.width;
		m_Size.y = m_Texture.height;
		m_BtName = "BtToggle" + m_NbrBtToggle.ToString();
		m_NbrBtToggle++;
		InputDown += new BtEvent( Clicked );
		m_Font = FontManager.GetFontTuto(1).font;	
		m_Greyed = false;
	}

	public void Clicked()
	{
		if  (  m_Activated ) 
		{
			m_Toggle = ! m_Toggle;
			if ( m_Toggle ) m_Texture = m_txtTick; else m_Texture = m_txtCross;
		}

	}

	public override void Draw()
	{
		base.Draw();
		UnityEngine.Rect recT = GetTrueRect ();
		UnityEngine.GUI.depth = m_Layer;
		if (m_Greyed && m_GreyedTexture != null)
			UnityEngine.GUI.DrawTexture(recT, m_GreyedTexture);
		else
			UnityEngine.GUI.DrawTexture(recT, m_Texture);
			
		// The skin font is global GUI state, so the previous font is saved here and restored after
		// the label, leaving other drawing unaffected.
		Font fontPrev = UnityEngine.GUI.skin.font;
		UnityEngine.GUI.skin.font = m_Font;
		m_BtPixelInset.x += m_Texture.width;
		recT = GetTrueRect ();recT.width = 200;recT.height = 80;
		UnityEngine.GUI.Label (recT, m_Info);
		m_BtPixelInset.x -= m_Texture.width;

		UnityEngine.GUI.skin.font = fontPrev;
	}

}
