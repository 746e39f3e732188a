/*
 * Draws effects for a given list of cards: chain textures around each card, FxBox objects,
 * particle emitters and a radar action. FxBoxes and emitters are parented under the scene object
 * "ParticleCaisseAll". m_DFxBox maps each FxBox to its card, and emitter i in m_LXParticleEmitter
 * follows card i of the list passed in. The static m_StdSize stays zero until an instance is
 * constructed, and the coordinate conversions divide by it, so an instance must exist before they
 * are used.
 */
using System.Collections.Generic;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Fx;
using TalreLin.Algebra.Utilities;
using UnityEngine;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

public class MthDrawX
{
    public MthDrawX() 
    {
        m_StdSize.x = ScreenManager.ScreenStandard.width;
        m_StdSize.y = ScreenManager.ScreenStandard.height;
    }

    public MthDrawX(LevelController _Root)
    {
        this.m_LvlInstanceRoot = _Root;
        this.m_ActionRadar = null;
        m_StdSize.x = ScreenManager.ScreenStandard.width;
        m_StdSize.y = ScreenManager.ScreenStandard.height;
    } 


    /// <summary>
    /// Draws one chain texture around the card.
    /// </summary>
    public void OnGUIDrawOneChain(Card mcb, int _WhichChain)
    {
        // Textures are loaded on first use and cached per index; index 0 loads "chain01" and index
        // 5 loads "chain06".
        if (m_ATexChain[_WhichChain] == null)
            m_ATexChain[_WhichChain] = (Texture2D)Resources.Load("Images/Fx/Chain/chain0" + (_WhichChain + 1));

        UnityEngine.Rect rChain = mcb.GetVisibleCardRect();
        // Difference between the zoomed texture size and the card rect; shifting by half of it
        // centres the chain on the card. Example: a texture 200 wide at zoom 1 over a card 150
        // wide gives 50, so x moves left by 25 and the width becomes 200.
        float wDxCardZoomed = m_ATexChain[_WhichChain].width * AppStatusManager.CardZoomFactor - rChain.width;
        float hDxCardZoomed = m_ATexChain[_WhichChain].height * AppStatusManager.CardZoomFactor - rChain.height;
        rChain.x -= (wDxCardZoomed) / 2;
        rChain.y -= (hDxCardZoomed) / 2;
        rChain.width = m_ATexChain[_WhichChain].width * AppStatusManager.CardZoomFactor;
        rChain.height = m_ATexChain[_WhichChain].height * AppStatusManager.CardZoomFactor;
        UnityEngine.GUI.DrawTexture(rChain.AdaptToScreenRect(false), m_ATexChain[_WhichChain]);
    }

    /// <summary>
    /// Draws up to NbChain chains around the card.
    /// </summary>
    public void OnGUIDrawAllChain(Card mcb, int NbChain)
    {
        // Clamped to the six cache slots so OnGUIDrawOneChain never indexes past the array; a
        // count of zero or less draws nothing.
        int nTD = Mathf.Min(NbChain, m_ATexChain.Length);
        for (int i = 0; i < nTD; i++)
            OnGUIDrawOneChain(mcb, i);
    }

	/// <summary>
	/// Each card gets one chain per other element on its own side plus one per listed card on the
	/// opposite side. Example: with 4 elements on the left and 1 listed card on the right, a left
	/// card gets 4 - 1 + 1 = 4 chains.
	/// </summary>
	public void OnGUIDrawBoxChain( List<Card> LCardX ) 
	{
		CardLine l = LevelFunc.GetEqtLine ();
		int n1 = l.m_LeftSide.CountElt ();
		int n2 = l.m_RightSide.CountElt ();
		int kX1 = 0,  kX2 = 0;
		// Count cards on each side
		foreach ( Card mcb in LCardX ) 
			if ( LevelFunc.CardIsOnLeftBoard( mcb ) ) 
				kX1++;
			else 
				kX2++;
		int nX = 0;
		foreach ( Card mcb in LCardX ) 
		{
			if ( LevelFunc.CardIsOnLeftBoard (mcb) ) {
				nX = n1 - 1 + kX2;
			} else {
				nX = n2 - 1 + kX1; 
			}
			OnGUIDrawAllChain ( mcb , nX );
		}
	}

	static public Vector3 ParticuleV2ToV3( Vector2 _V ) 
	{
		Vector3 v3Td = new Vector3 ();
		// Maps a standard-screen pixel to a local position centred on the screen middle, scaling x
		// by the aspect ratio and flipping y because GUI y grows downward. The point
		// (m_StdSize.x/2, m_StdSize.y/2) maps to the origin.
		v3Td.x = (_V.x - m_StdSize.x/2) * 11.4f / m_StdSize.x * Screen.width/Screen.height; 
		v3Td.y = - (_V.y- m_StdSize.y/2) * 11.4f / m_StdSize.y; 
		v3Td.z = 0;
	
		return v3Td;
	}

	/// <summary>
	/// Exact inverse of ParticuleV2ToV3, using the same 11.4 factor and aspect ratio, so a round
	/// trip returns the starting point.
	/// </summary>
	static public Vector2 ParticuleV3ToV2( Vector3 _V ) 
	{
		Vector2 v2Td = new Vector2 ();

		float xStdNrm = 11.4f / m_StdSize.x * Screen.width/Screen.height; 
		v2Td.x = _V.x / xStdNrm + m_StdSize.x / 2;
		v2Td.y = -_V.y * m_StdSize.y / 11.4f + m_StdSize.y / 2;

		return v2Td;
	}

	/// <summary>
	/// The dictionary key is the FxBox and the value is its card, so looking a card up needs
	/// ContainsValue.
	/// </summary>
	private void CreateNewFxBox(Card card )
	{
        GameObject fxBox = (GameObject)GameObject.Instantiate(m_FxBoxPrefab);
		fxBox.transform.parent = GameObject.Find("ParticleCaisseAll").transform;

		FxBox fxboxX = fxBox.GetComponent<FxBox>();
		fxboxX.m_Card = card;

		m_DFxBox.Add( fxboxX, card );

	}

	/// <summary>
	/// Loads the prefab that CreateNewFxBox instantiates, so it must run before FxBoxUpdate creates
	/// any box.
	/// </summary>
	public void FxBoxInit( List<Card> LCardX ) 
	{
		if (m_FxBoxPrefab == null)
			m_FxBoxPrefab = Resources.Load ("Anims/FxBox/FxBoxPrefab")  as GameObject;

		foreach ( Card card in LCardX ) 
		{
			CreateNewFxBox( card );
		}
	}

	public void FxBoxSetVisible( bool isVisible )
	{
		foreach ( KeyValuePair<FxBox, Card> key in m_DFxBox ) 
			key.Key.gameObject.SetActive( isVisible );
	}

	public void FxBoxStartDisappear()
	{
		foreach ( KeyValuePair<FxBox, Card> key in m_DFxBox ) 
			key.Key.StartDisappear();

	}

	public void FxBoxHide()
	{
		FxBoxSetVisible( false );
	}

	public void FxBoxShow()
	{
		FxBoxSetVisible( true );
	}
	/// <summary>
	/// Destroys every child of the parent, which includes both the FxBoxes and the particle
	/// emitters. It then clears both collections so they no longer hold destroyed objects.
	/// </summary>
	public void FxBoxKill()
	{
		var parent = GameObject.Find("ParticleCaisseAll");
		if (parent != null)
		{
			foreach (Transform child in parent.transform)
			{
				GameObject.Destroy(child.gameObject);
			}
		}
		m_DFxBox.Clear();
		m_LXParticleEmitter.Clear();
	}
	/// <summary>
	/// Update the FxBoxes of the cards on board.
	/// Create new ones for new cards,
	/// destroy those whose card is gone.
	/// </summary>
	/// <param name='LCardX'>
	/// Cards on board.
	/// </param>
	public void FxBoxUpdate( List<Card> LCardX  ) 
	{
		// if there are new cards, we create Fxbox
		foreach ( Card mcb in LCardX ) 
			if ( !m_DFxBox.ContainsValue( mcb ) ) 
				CreateNewFxBox( mcb );

		// Removal is only checked when there are more boxes than cards. Stale boxes are gathered
		// into m_LFxBoxToRemove first because removing from a dictionary while enumerating it
		// throws.
		if ( LCardX.Count < m_DFxBox.Count )
		{
			//We destroy FxBoxes with no card associated
			foreach ( KeyValuePair<FxBox, Card> key in m_DFxBox ) 
				if ( !LCardX.Contains(key.Value) ) 
					m_LFxBoxToRemove.Add( key.Key );

			foreach ( FxBox FxB in m_LFxBoxToRemove ) 
			{
				m_DFxBox.Remove( FxB );

				GameObject.Destroy( FxB.gameObject );
			}

			m_LFxBoxToRemove.Clear();
		}
	}

	int m_NbChain;

	/// <summary>
	/// Emitters are cloned from a template until there is at least one per card and are never
	/// removed here. Surplus emitters are stopped when the card count drops.
	/// </summary>
	public void XParticleCompute ( List<Card> LCardX ) 
	{
		//Create all required Emitter
		if (m_ParticleX == null) {
			// The template is looked up by name once and then reused for every clone.
			m_ParticleX = GameObject.Find("ParticleCaisseSeule");
		}
		while ( m_LXParticleEmitter.Count < LCardX.Count ) 
		{
			GameObject newEmitter = (GameObject)GameObject.Instantiate( m_ParticleX );
			newEmitter.transform.parent = GameObject.Find("ParticleCaisseAll").transform;
			m_LXParticleEmitter.Add ( newEmitter ); 
		}

		XParticleMove( LCardX );

        for (int i = 0; i < LCardX.Count && i < m_LXParticleEmitter.Count; i++)
        {
            bool isRecto = LCardX[i].m_IsRecto;
            var col = m_LXParticleEmitter[i].GetComponent<ParticleSystem>().colorOverLifetime;
			col.enabled = true;

            Gradient grad = new Gradient();
            // Cards with m_IsRecto set cycle yellow and red over their particle lifetime; the
            // other cards use green and blue. Alpha stays fully opaque.
            if ( isRecto ) {
                grad.SetKeys(new GradientColorKey[] { new GradientColorKey(Color.yellow, 0.0f), new GradientColorKey(Color.red, 0.25f), new GradientColorKey(Color.yellow, 0.5f), new GradientColorKey(Color.red, 0.75f), new GradientColorKey(Color.yellow, 1.0f) },
                    new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(1.0f, 1.0f) });
            } else {
                grad.SetKeys(new GradientColorKey[] { new GradientColorKey(Color.green, 0.0f), new GradientColorKey(Color.blue, 0.25f), new GradientColorKey(Color.blue, 0.5f), new GradientColorKey(Color.blue, 0.75f), new GradientColorKey(Color.green, 1.0f) },
                    new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(1.0f, 1.0f) });
            }
            col.color = grad ;
        }

		// Emitters beyond the current card count are stopped rather than destroyed, so they can be
		// reused if cards return.
		for (int i = LCardX.Count ; i < m_LXParticleEmitter.Count ; i++)
			m_LXParticleEmitter[i].GetComponent<ParticleSystem>().Stop();
	}

	/// <summary>
	/// Same teardown as FxBoxKill: destroys every child of "ParticleCaisseAll" and clears both
	/// collections.
	/// </summary>
	public void XParticleKill()
	{
		foreach (Transform child in GameObject.Find("ParticleCaisseAll").transform)
		{
			GameObject.Destroy(child.gameObject);
		}
		m_DFxBox.Clear();
		m_LXParticleEmitter.Clear();
	}

	public void XParticleShow( bool _ShowON )
	{
		for (int i = 0; i < m_LXParticleEmitter.Count; i++ )
		{
			if ( _ShowON ) 
			{
				ParticleSystem pr = m_LXParticleEmitter[i].GetComponent<ParticleSystem>();
				// Play is only called on stopped systems, so an emitter that is already running is
				// not restarted.
				if ( ! pr.isPlaying ) 
					pr.Play();
			}
			else 
				m_LXParticleEmitter[i].GetComponent<ParticleSystem>().Stop();
		}
	}

	public void XParticleMove( List<Card> _LCardX ) 
	{
		for (int i = 0; i < _LCardX.Count && i < m_LXParticleEmitter.Count; i++) // we will emit just next to Card position
		{
			// Each emitter is placed at the centre of its card's m_WG2 rect, converted to local
			// space.
			Rect r = _LCardX[i].m_WG2;

			m_LXParticleEmitter[i].transform.localPosition = MthDrawX.ParticuleV2ToV3 ( r.center );

            ParticleSystem particleSystem = m_LXParticleEmitter[i].GetComponent<ParticleSystem>();
            if (!particleSystem.isPlaying)
				particleSystem.Play();
		}
	}

	static public Vector2 m_StdSize = Vector2.zero;
	private Texture2D[] m_ATexChain = new Texture2D[6];
	private Dictionary<FxBox, Card> m_DFxBox = new Dictionary<FxBox, Card>();
	private List<FxBox> m_LFxBoxToRemove = new List<FxBox>();
	private List<GameObject> m_LXParticleEmitter = new List<GameObject>();
	public GameObject m_ParticleX = null;
	public LevelController m_LvlInstanceRoot;
	float m_TimeLastRadar = 0;
	GameObject m_FxBoxPrefab;
	ActionRadarDetector m_ActionRadar;
	Card m_RadarCenter;

    /// <summary>
    /// With no radar active, a new one starts when the option is on and either the R key is
    /// pressed, or the move count exceeds the best by more than 5 and at least 30 s have passed
    /// since the last radar. Example: best 4, moves 10 gives 10 &gt; 9, so it triggers.
    /// m_TimeLastRadar starts at 0, so no automatic radar fires before 30 s of game time.
    /// </summary>
    public void UpdateRadar(int _NbMove, int _NbBest, List<Card> _LCardX)
    {
        if (m_ActionRadar == null)
        {
            if (AppStatusManager.m_ShowRadarWhenWrong)
                if (((_NbMove > _NbBest + 5) && (Time.time > 30 + m_TimeLastRadar)) || Input.GetKeyDown(KeyCode.R))
                {

                    m_ActionRadar = StartRadar(_LCardX);
                    if (m_ActionRadar != null)
                        m_ActionRadar.StartAction();
                    m_TimeLastRadar = Time.time;
                }
        }
        else
        {				
			// Recentres on the chosen card every call so the radar follows it as it moves; the
			// radar is dropped once DoAction returns false.
			m_ActionRadar.UpdateCenter( m_RadarCenter.m_WG2.center );
            if (!m_ActionRadar.DoAction())
                m_ActionRadar = null;

        }
    }

    public void DrawRadar()
	{
		if ( m_ActionRadar != null )
			m_ActionRadar.OnGUI();

	}

	/// <summary>
	/// Chooses a random card (the integer Random.Range excludes its maximum) and centres the radar
	/// on it. The rects of every other card on the same side of the equation become blocks; an
	/// empty list gives no radar.
	/// </summary>
	public ActionRadarDetector StartRadar( List<Card> LCardX )
	{
		if ( LCardX.Count == 0 )  return null;
		ActionRadarDetector actionRadarDetector = new  ActionRadarDetector ();
		int rnd = 0;
		if ( LCardX.Count > 1 )
			rnd = Random.Range ( 0 , LCardX.Count );
		m_RadarCenter = LCardX [ rnd ];
		actionRadarDetector.SetCenter ( LCardX [ rnd ].m_WG2.center );
		bool onLeft = LevelFunc.CardIsOnLeftBoard ( LCardX [ rnd ] );
		CardLine eqtL = LevelController.instance.GetEqtLine ();
		CardGroupAdd cardGroupAddX = ( CardGroupAdd ) ( onLeft ? eqtL.m_LeftSide : eqtL.m_RightSide );

		List<Rect> LRectBlock = new List<Rect> ();
		// Collect all rect from group
		AddAllRect( LRectBlock , cardGroupAddX , LCardX[rnd] );

		actionRadarDetector.SetLBlock ( LRectBlock );
		return actionRadarDetector;
	}

	/// <summary>
	/// Recurses into nested groups and adds every card rect except the centre card's.
	/// </summary>
	private void AddAllRect ( List<Rect> _LR ,  CardGroup _mcgb , Card _CardX )
	{
		foreach ( CardGroup.EqtGroupElt eqtCgb in _mcgb.m_LEqtGroupElt )
			if ( eqtCgb.m_Value is CardGroup )
				AddAllRect( _LR , (CardGroup )eqtCgb.m_Value , _CardX );
			else if ( eqtCgb.m_Value != _CardX )
				_LR.Add( eqtCgb.m_Value.GetVisibleCardRect() );
	}

}
