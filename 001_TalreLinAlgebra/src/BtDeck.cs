/*
 * Implements an editor toggle button that opens a panel for choosing how the level's deck is
 * formed: every card, cards computed from the board equation, or a hand-picked set. The
 * constructor builds six catalogues of number and letter cards in three card types, then pre-picks
 * the catalogue cards whose names match the current deck. Draw shows three mode buttons and, while
 * the picker is open, a scrolling grid where clicks move cards between a positive and a negative
 * pick list. Closing, by the button or by a press outside the panels, writes the deck's card names
 * into the edited level, prefixing turned cards with "-".
 */
using System.Collections.Generic;
using UnityEngine;

using TalreLin.Algebra;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.App;

public class BtDeck : DBButton
{
	public Texture2D m_PanneauTxt;
	public Vector2 m_PanneauPos;
	public Rect m_PanneauRect;
	public Texture2D m_PanneauTxt2;
	public Vector2 m_PanneauPos2;
	public Rect m_PanneauRect2;

	/// <summary>
	/// Catalogue cards shown in the picker, one list per value kind and card type; the pick lists
	/// below hold references to these cards, not to deck cards.
	/// </summary>
	private List<Card> m_LNumberPk;
	private List<Card> m_LNumberT;
	private List<Card> m_LNumberL;

	private List<Card> m_LLetterPk;
	private List<Card> m_LLetterT;
	private List<Card> m_LLetterL;

	/// <summary>
	/// A card is held in at most one of these two lists when it is picked through ShowAllCards,
	/// since picking one face removes the other.
	/// </summary>
	private List<Card> m_SelectedCardsPositiv;
	private List<Card> m_SelectedCardsNegativ;

	public LevelPrototype.DeckMode m_DeckMode = LevelPrototype.DeckMode.Selected;

	/// <summary>
	/// m_Open shows the mode panel; m_Open2 shows the card picker beneath it.
	/// </summary>
	private bool m_Open;
	private bool m_Open2;
	private Texture2D m_CloseTxt;
	private Texture2D m_OpenTxt;
	private Texture2D m_GauffreTxt;

	private Vector2 m_ScrollValue = Vector2.zero;

	public BtDeck()
	{
		m_BtName = "BtDeck";
		InputDown += Clicked;
		BTUpdate += UpdateBtDeck;

		m_CloseTxt = Resources.Load("Images/Editor/btnCartes") as Texture2D;
		m_OpenTxt = Resources.Load("Images/Editor/btnCartesHOVER") as Texture2D;
		m_Texture = m_CloseTxt;
		m_GreyedTexture = Resources.Load("Images/Editor/btnCartesHOVER") as Texture2D;
		m_Greyed = false;

		m_Size.x = m_Texture.width ;
		m_Size.y = m_Texture.height ;
		m_Position = new Vector2(0.05f, 1.0f);
		m_BtPixelInset = Vector2.zero;
		m_BtPixelInset.x += m_Texture.width ;
		m_BtPixelInset.y -= m_Texture.height ;

		ButtonManager.Instance.AddButton(this);

		m_PanneauTxt = Resources.Load("Images/Editor/fondCartes1") as Texture2D;
		// The mode panel sits below the button, 65 scaled pixels tall, with a further 10-pixel gap
		// and a 5-pixel indent. Example: scale 1, screen height 1080, texture height 50 gives y =
		// 1080 - 115 - 10 = 955.
		m_PanneauPos = new Vector2(m_Position.x*Screen.width, m_Position.y*Screen.height - (65 + m_Texture.height) * ScPlayEditor2.m_AdaptToScreen);
		m_PanneauPos.y -= 10 * ScPlayEditor2.m_AdaptToScreen;
		m_PanneauPos.x += 5 * ScPlayEditor2.m_AdaptToScreen;
		m_PanneauTxt2 = Resources.Load("Images/Editor/fondCartes2", typeof(Texture2D)) as Texture2D;
		// The picker panel is 570 scaled pixels tall and starts 570 above the mode panel, so with
		// the example above it spans 385 to 955 and ends where the mode panel begins.
		m_PanneauPos2 = new Vector2(m_PanneauPos.x, m_PanneauPos.y -  570 * ScPlayEditor2.m_AdaptToScreen);
		m_PanneauRect = new Rect(m_PanneauPos.x, m_PanneauPos.y, 300 * ScPlayEditor2.m_AdaptToScreen, 65 * ScPlayEditor2.m_AdaptToScreen);
		m_PanneauRect2 = new Rect(m_PanneauPos2.x, m_PanneauPos2.y, 874 * ScPlayEditor2.m_AdaptToScreen, 570 * ScPlayEditor2.m_AdaptToScreen);
		m_Open = false;

		m_LLetterPk = new List<Card>();
		m_LLetterT = new List<Card>();
		m_LLetterL = new List<Card>();
		m_LNumberT = new List<Card>();
		m_LNumberL = new List<Card>();
		m_LNumberPk = new List<Card>();

		m_SelectedCardsPositiv = new List<Card>();
		m_SelectedCardsNegativ = new List<Card>();

		for (int nbNombre = 0 ; nbNombre < 10 ; ++nbNombre)
		{
			m_LNumberT.Add(new CardElementNumber(nbNombre, CardPrototype.CardType.Transparent));
			m_LNumberPk.Add(new CardElementNumber(nbNombre, CardPrototype.CardType.Pokemon));
			m_LNumberL.Add(new CardElementNumber(nbNombre, CardPrototype.CardType.Letter));
		}

		// Eleven letters per type; the transparent list also starts with the bubble card, so it
		// holds twelve.
		char[] vLetter = { 'a', 'b', 'c', 'd', 'e', 'f', 'g', 'h', 'i', 'j', 'x' };
		m_LLetterT.Add(CardPrototypeBank.m_CardBubble);
		for (int nbLettre = 0 ; nbLettre < vLetter.Length ; ++nbLettre)
		{
			m_LLetterT.Add(new CardElementString(vLetter[nbLettre].ToString(), CardPrototype.CardType.Transparent));
			m_LLetterPk.Add(new CardElementString(vLetter[nbLettre].ToString(), CardPrototype.CardType.Pokemon));
			m_LLetterL.Add(new CardElementString(vLetter[nbLettre].ToString(), CardPrototype.CardType.Letter));
		}

		m_GauffreTxt = Resources.Load("Images/Editor/filtreSelec") as Texture2D;

		// Must run after the catalogues are filled, because picks are found by matching against
		// them.
		InitSelected(LevelController.instance.m_CardGroupDeck.GetLCardDeck());
	}

  /// <summary>
  /// Compares every CardElementString in the deck with every catalogue card by prototype name and
  /// adds each match to the positive or negative list by the deck card's m_IsRecto. Other deck
  /// cards are ignored, and nothing checks for an existing entry, so a name appearing twice in the
  /// deck adds the catalogue card twice.
  /// </summary>
  public void InitSelected(List<Card> _ListCb)
	{
    	List<Card> listAllCard = new List<Card>();
    	listAllCard.AddRange(m_LLetterL);
    	listAllCard.AddRange(m_LLetterPk);
    	listAllCard.AddRange(m_LLetterT);
    	listAllCard.AddRange(m_LNumberL);
    	listAllCard.AddRange(m_LNumberT);
    	listAllCard.AddRange(m_LNumberPk);

        foreach (var item in _ListCb)
        {
			foreach (var item2 in listAllCard)
			{
				if (item is CardElementString || IsSubclassUtility.IsSubclassOf(item.GetType(), typeof(CardElementString)))
				{
					if ((item as CardElementString).prototype.m_CardName == (item2 as CardElementString).prototype.m_CardName)
					{
						if (item.m_IsRecto)
						{
							m_SelectedCardsPositiv.Add(item2);
						}
						else
						{
							m_SelectedCardsNegativ.Add(item2);
						}
					}
				}
			}
        }
	}

	private void Clicked()
	{
		// Opening only swaps the texture; all deck work happens when the panel closes.
		m_Open = !m_Open;
		if (m_Open)
		{
			m_Texture = m_OpenTxt;
		}
		else
		{
			// Captured before m_Open2 is cleared, so closing with the picker open still applies
			// the picks.
			bool applyPicks = m_Open2;
			m_Open2 = false;
			m_Texture = m_CloseTxt;

			// UpdateBtDeck blocks input on every frame while open, so the block is lifted here on
			// close.
			ActionBlockInput.ForceUnblockInput();

			// The edited level's name list is rebuilt from scratch each close, from the built deck
			// when picks apply and from the controller's current deck otherwise. Writing from the
			// built list means the saved names do not depend on when the queued ActionChangeDeck
			// runs.
			ScPlayEditor2.m_LvlPtoEdition.m_LDeckCardStr.Clear();
			List<Card> listDeck;
			if (applyPicks)
			{
				// Closing the panel with the picker open applies the picks as the Choix button does.
				listDeck = BuildSelectedDeck();
				ScPlayBase.m_CurrentScene.actionManager.Add(new ActionChangeDeck(listDeck));
			}
			else
			{
				listDeck = LevelController.instance.m_CardGroupDeck.GetLCardDeck();
			}
			for (int i = 0; i < listDeck.Count; ++i)
			{
				// Null slots and cards that are not CardElementString add no name.
				if (listDeck[i] == null)
					continue;
				if (listDeck[i] is CardElementString || listDeck[i].GetType().IsSubclassOf(typeof(CardElementString)))
				{
					if (listDeck[i].m_IsRecto)
					{
						ScPlayEditor2.m_LvlPtoEdition.m_LDeckCardStr.Add((listDeck[i] as CardElementString).prototype.m_CardName);
					}
					else
					{
						ScPlayEditor2.m_LvlPtoEdition.m_LDeckCardStr.Add("-" + (listDeck[i] as CardElementString).prototype.m_CardName);
					}
				}
			}
		}

	}

	/// <summary>
	/// Clones the negative picks, calls Turn on each clone, then appends clones of the positive
	/// picks, so catalogue cards shown in the picker are never handed to the deck. Example:
	/// positive {a}, negative {3} gives [turned copy of 3, copy of a].
	/// </summary>
	private List<Card> BuildSelectedDeck()
	{
		List<Card> tmpList = new List<Card>();
		for (int i = 0; i < m_SelectedCardsNegativ.Count; ++i)
		{
			tmpList.Add(m_SelectedCardsNegativ[i].Clone());
		}
		for (int i = 0; i < tmpList.Count; ++i)
		{
			tmpList[i].Turn();
		}
		for (int i = 0; i < m_SelectedCardsPositiv.Count; ++i)
		{
			tmpList.Add(m_SelectedCardsPositiv[i].Clone());
		}
		return tmpList;
	}

	public override void Draw()
	{
		base.Draw();
		GUISkin defaultSkin = GUI.skin;
		if (m_Open)
		{
			GUI.DrawTexture(m_PanneauRect, m_PanneauTxt);
			// Each mode button uses the green skin, with blue marking the current mode.
			GUI.skin = FontManager.instance.m_SkinCBOGreen;
			if (m_DeckMode == LevelPrototype.DeckMode.All)
			{
				GUI.skin = FontManager.instance.m_SkinCBOBlue;
			}
			// TOUTE
			if (GUI.Button(new Rect(m_PanneauPos.x + 4*ScPlayEditor2.m_AdaptToScreen, m_PanneauPos.y + 2*ScPlayEditor2.m_AdaptToScreen, 95*ScPlayEditor2.m_AdaptToScreen, 43*ScPlayEditor2.m_AdaptToScreen), "Toute"))
			{
				m_DeckMode = LevelPrototype.DeckMode.All;
				m_Open2 = false;
				// Leaving another mode for All sets the full-deck flag; the Board and Choix
				// buttons clear it only when leaving All.
				CardGroupDeck.setFullDeckValue(true);
				LevelController.instance.levelPrototype.m_DeckMode = LevelPrototype.DeckMode.All;
				ScPlayEditor2.m_LvlPtoEdition.m_DeckMode = LevelPrototype.DeckMode.All;
			}

			GUI.skin = FontManager.instance.m_SkinCBOGreen;
			if (m_DeckMode == LevelPrototype.DeckMode.Board)
			{
				GUI.skin = FontManager.instance.m_SkinCBOBlue;
			}
			// BOARD
			if (GUI.Button(new Rect(m_PanneauPos.x + 101*ScPlayEditor2.m_AdaptToScreen, m_PanneauPos.y + 2*ScPlayEditor2.m_AdaptToScreen, 95*ScPlayEditor2.m_AdaptToScreen, 43*ScPlayEditor2.m_AdaptToScreen), "Board"))
			{
				if (m_DeckMode == LevelPrototype.DeckMode.All)
				{
					CardGroupDeck.setFullDeckValue(false);
				}
				m_Open2 = false;
				// The deck is recomputed from the equation only when switching into Board, not
				// when Board is pressed again.
				if (m_DeckMode != LevelPrototype.DeckMode.Board)
				{
					ScPlayBase.m_CurrentScene.actionManager.Add(new ActionComputeDeckFromEq(ScPlayBase.m_CurrentScene));
					m_DeckMode = LevelPrototype.DeckMode.Board;
				}
				
				LevelController.instance.levelPrototype.m_DeckMode = LevelPrototype.DeckMode.Board;
				ScPlayEditor2.m_LvlPtoEdition.m_DeckMode = LevelPrototype.DeckMode.Board;
			}

			GUI.skin = FontManager.instance.m_SkinCBOGreen;
			if (m_DeckMode == LevelPrototype.DeckMode.Selected)
			{
				GUI.skin = FontManager.instance.m_SkinCBOBlue;
			}
			// SELECTED
			if (GUI.Button(new Rect(m_PanneauPos.x + 198*ScPlayEditor2.m_AdaptToScreen, m_PanneauPos.y + 2*ScPlayEditor2.m_AdaptToScreen, 95*ScPlayEditor2.m_AdaptToScreen, 43*ScPlayEditor2.m_AdaptToScreen), "Choix"))
			{
				if (m_DeckMode == LevelPrototype.DeckMode.All)
				{
					CardGroupDeck.setFullDeckValue(false);
				}
				m_DeckMode = LevelPrototype.DeckMode.Selected;
				// Choix toggles the picker; pressing it while the picker is open closes it and
				// applies the picks.
				m_Open2 = !m_Open2;
				if (!m_Open2)
				{
					ScPlayBase.m_CurrentScene.actionManager.Add(new ActionChangeDeck(BuildSelectedDeck()));
				}

				// The mode is mirrored in three places, this button, the running level prototype
				// and the edited prototype, and every button keeps them in step.
				LevelController.instance.levelPrototype.m_DeckMode = LevelPrototype.DeckMode.Selected;
				ScPlayEditor2.m_LvlPtoEdition.m_DeckMode = LevelPrototype.DeckMode.Selected;
			}
			GUI.skin = defaultSkin;
		}

		if (m_Open2)
		{
			GUI.skin = FontManager.instance.m_SkinCBOGreen;
			GUI.DrawTexture(m_PanneauRect2, m_PanneauTxt2);
			// Content is 1100 by 1200 scaled pixels inside an 854 by 550 viewport. Each of the six
			// catalogues takes a 200-pixel band, its front faces on top and its inverse faces 80
			// pixels lower.
			m_ScrollValue = GUI.BeginScrollView(new Rect(m_PanneauPos2.x + 20*ScPlayEditor2.m_AdaptToScreen, m_PanneauPos2.y + 20*ScPlayEditor2.m_AdaptToScreen,
				                                 854*ScPlayEditor2.m_AdaptToScreen, 550*ScPlayEditor2.m_AdaptToScreen),
			                                 m_ScrollValue, new Rect(0, 0, 1100*ScPlayEditor2.m_AdaptToScreen, 1200*ScPlayEditor2.m_AdaptToScreen));

			ShowAllCards(m_LNumberPk, Vector2.zero, 10);
			ShowAllCards(m_LNumberL, new Vector2(0,200*ScPlayEditor2.m_AdaptToScreen), 10);
			ShowAllCards(m_LNumberT, new Vector2(0,400*ScPlayEditor2.m_AdaptToScreen), 10);
			// A border of 0 packs the Pokemon letters with no spacing between cards; other rows
			// use 10.
			ShowAllCards(m_LLetterPk, new Vector2(0,600*ScPlayEditor2.m_AdaptToScreen), 0);
			ShowAllCards(m_LLetterL, new Vector2(0,800*ScPlayEditor2.m_AdaptToScreen), 10);
			ShowAllCards(m_LLetterT, new Vector2(0,1000*ScPlayEditor2.m_AdaptToScreen), 10);
			GUI.EndScrollView();
		}

		GUI.skin = defaultSkin;
	}

	public void UpdateBtDeck()
	{
		// While open, other input stays blocked, and any press outside the open panels closes the
		// panel through Clicked.
		if (m_Open)
		{
			ActionBlockInput.ForceBlockInput();
			if (MouseFingerAdv.InputButtonDown())
			{
				if (m_Open2)
				{
					// With the picker open, a press in either panel keeps it open; otherwise the
					// mode panel or the button's own rect counts.
					if (!(MouseFingerAdv.InputButtonDown(m_PanneauRect2) || MouseFingerAdv.InputButtonDown(m_PanneauRect)))
					{
						Clicked();
					}
				}
				else
				{
					if (!(MouseFingerAdv.InputButtonDown(m_PanneauRect)|| MouseFingerAdv.InputButtonDown(GetTrueRect())))
					{
						Clicked();
					}
				}
			}
		}
	}

	/// <summary>
	/// Every card in the list is cast to CardElementString, so lists passed here must hold only
	/// such cards. The first loop draws front faces and toggles positive picks; the second draws
	/// inverse faces below and toggles negative picks. Turn is called once per card in each loop,
	/// twice per call in all.
	/// </summary>
	public void ShowAllCards(List<Card> _LCdBase, Vector2 _pos, float _border)
	{
		float XPos = 0;
		GUIStyle btnStyleNoBackground = new GUIStyle();

		float border = _border;
		float width = 0;
		float height = 0;
		float additionalHeight = 0;
		for (int i = 0; i < _LCdBase.Count; ++i)
		{
			width = _LCdBase[i].m_Tex.width*ScPlayEditor2.m_AdaptToScreen;
			height = _LCdBase[i].m_Tex.height*ScPlayEditor2.m_AdaptToScreen;
			// Zero and bubble cards get no inverse button, so their front is shifted down by half
			// of (height + 10). Example: height 60 moves it 35 pixels.
			if (((CardElementString)_LCdBase[i]).m_StrValue == "0" || ((CardElementString)_LCdBase[i]).m_StrValue == "Bubble")
			{
				additionalHeight = (height + 10)/2;
			}
			if (GUI.Button(new Rect(_pos.x + 10 + XPos,_pos.y + border + additionalHeight,width, height), _LCdBase[i].m_Tex, btnStyleNoBackground))
			{
				// Clicking a picked front unpicks it; otherwise the card leaves the negative list
				// and joins the positive one.
				if (m_SelectedCardsPositiv.Contains(_LCdBase[i]))
				{
					m_SelectedCardsPositiv.Remove(_LCdBase[i]);
				}
				else
				{
					if (m_SelectedCardsNegativ.Contains(_LCdBase[i]))
					{
						m_SelectedCardsNegativ.Remove(_LCdBase[i]);
					}
					m_SelectedCardsPositiv.Add(_LCdBase[i]);
				}
			}
			if (m_SelectedCardsPositiv.Contains(_LCdBase[i]))
			{
				GUI.DrawTexture(new Rect(_pos.x + 10 + XPos,_pos.y + border + additionalHeight,width, height), m_GauffreTxt);
			}
			// Reset so the offset applies only to the card that set it.
			additionalHeight = 0;
			// Cards advance left to right by their scaled width plus the border.
			XPos += border + width;
			_LCdBase[i].Turn();
		}
		XPos = 0;
		for (int i = 0; i < _LCdBase.Count; ++i)
		{
			width = _LCdBase[i].m_Tex.width*ScPlayEditor2.m_AdaptToScreen;
			height = _LCdBase[i].m_Tex.height*ScPlayEditor2.m_AdaptToScreen;
			// This skip uses Contains for the bubble name, while the first loop compares for exact
			// equality.
			if (((CardElementString)_LCdBase[i]).m_StrValue != "0" && 
				!((CardElementString)_LCdBase[i]).m_StrValue.Contains("Bubble"))
			{
				if (GUI.Button(new Rect(_pos.x + 10 + XPos,_pos.y + border +  80*ScPlayEditor2.m_AdaptToScreen, width, height), ((CardElementString)_LCdBase[i]).prototype.m_TexInv, btnStyleNoBackground))
				{
					if (m_SelectedCardsNegativ.Contains(_LCdBase[i]))
					{
						m_SelectedCardsNegativ.Remove(_LCdBase[i]);
					}
					else
					{
						if (m_SelectedCardsPositiv.Contains(_LCdBase[i]))
						{
							m_SelectedCardsPositiv.Remove(_LCdBase[i]);
						}
						m_SelectedCardsNegativ.Add(_LCdBase[i]);
					}
				}
				// The overlay texture marks a card picked with its inverse face.
				if (m_SelectedCardsNegativ.Contains(_LCdBase[i]))
				{
					GUI.DrawTexture(new Rect(_pos.x + 10 + XPos,_pos.y + border +  80*ScPlayEditor2.m_AdaptToScreen, width, height), m_GauffreTxt);
				}
			}
			XPos += border + width;
			_LCdBase[i].Turn();
		}
	}
}
