/*
 * A popup that slides up from below the bottom-right corner of the standard screen, stays for 3 s,
 * then slides back down. OpenPopup builds and starts the sequence, and Update must be called each
 * frame to advance it and mark it closed when done. OnGUI draws only while it is open.
 */
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Utilities;
using static TalreLin.Algebra.Utilities.Interpolation;
using UnityEngine;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

public class PopupXEliminationError	
{
	public PopupXEliminationError()
	{
		m_dragonWithSignTexture = (Texture2D)Resources.Load( "Images/HUD/xEliminationError" );

		// When open, the texture top sits 98 % of its height above the bottom edge, so 2 % stays
		// hidden. When closed, its top is at the bottom edge, fully off screen.
		m_yPosOpen = GUIUtility.IpadScreen.y - m_dragonWithSignTexture.height * 0.98f;
		m_yPosClosed = GUIUtility.IpadScreen.y;
		m_yPos = m_yPosClosed;
	}

	private void CreateAnimation()
	{
		m_ActionOpenWaitClose = new ActionSerie();
		// Opening starts from the current m_yPos, so a popup reopened mid-animation slides from
		// wherever it is. The lambdas write each interpolated value back to m_yPos.
		ActionInterpolate ActOpen = new ActionInterpolate( Easing.BackEaseOut, m_yPos, m_yPosOpen, 0.35f, null );
		ActOpen.m_UpdateValue += () => { m_yPos = ActOpen.GetValue(); };
		ActionInterpolate ActClose = new ActionInterpolate( Easing.QuadEaseIn, m_yPosOpen, m_yPosClosed, 0.35f, null );
		ActClose.m_UpdateValue += () => { m_yPos = ActClose.GetValue(); };

		m_ActionOpenWaitClose.AddAction( ActOpen );
		m_ActionOpenWaitClose.AddAction( new ActionWait( 3 ) );
		m_ActionOpenWaitClose.AddAction( ActClose );
	}

	public void OpenPopup()
	{
		// Calling while already open cancels the running sequence and starts a fresh one, which
		// resets the 3 s wait.
		if ( m_open && m_ActionOpenWaitClose != null )
		{
			CancelAnimation();
		}
		if ( !m_open )
		{
			CreateAnimation();
			m_ActionOpenWaitClose.StartAction();
			m_open = true;
		}
	}

	private void CancelAnimation()
	{
		m_ActionOpenWaitClose.EndAction();
		m_open = false;
	}

	public void HidePopup()
	{
		if ( m_open )
		{
			CancelAnimation();
			// Snaps the popup off screen at once instead of animating it down.
			m_yPos = GUIUtility.IpadScreen.y;
		}
	}

	public void Update()
	{
		// DoAction returns false once the sequence has finished, which closes the popup.
		if ( m_open && !m_ActionOpenWaitClose.DoAction() )
		{
			m_open = false;
		}
	}

	public void OnGUI()
	{
		if ( m_open ) {
			GUI.DrawTexture( new Rect( GUIUtility.IpadScreen.x - m_dragonWithSignTexture.width, m_yPos,
				m_dragonWithSignTexture.width, m_dragonWithSignTexture.height ).AdaptToScreenRect( false ),
				m_dragonWithSignTexture );
		}
	}

	/// <summary>
	/// Only the constructor loads the texture, so once it is unloaded here the popup cannot be
	/// drawn again.
	/// </summary>
	public void kill()
	{
		Resources.UnloadAsset( m_dragonWithSignTexture );
		m_dragonWithSignTexture = null;
	}

	Texture2D m_dragonWithSignTexture;
	float m_yPos;
	float m_yPosOpen;
	float m_yPosClosed;
	bool m_open = false;
	ActionSerie m_ActionOpenWaitClose;
};
