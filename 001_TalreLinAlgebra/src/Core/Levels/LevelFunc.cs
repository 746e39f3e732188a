/*
 * Static helpers that read the equation line held by LevelController.instance and answer questions
 * about it: where the x cards are, whether the level is won, where a card sits on the board, and
 * which groups are bubbles. Almost every call fetches the current CardLine again and walks its
 * left and right sides, so results always reflect the equation at the moment of the call and the
 * class keeps no state of its own. Board position tests depend on Card.CountLevel and GetParent
 * depth, with depth 3 marking a term that sits directly on a side. The win check and the
 * x-elimination checks build on the shared x lookups.
 */
using System.Collections.Generic;
using TalreLin.Algebra.Core.Equations;
using System.Linq;



namespace TalreLin.Algebra.Core.Levels
{

  public class LevelFunc
  {

    /// <summary>
    /// Callback signature used by ApplyFuncToAllEqtCard, which invokes it once for each card that
    /// GetEqCard returns.
    /// </summary>
    public delegate void EqtFunc(Card _card);

    ////////////////////////////////////////////
    //                                        //
    //           Eqt Level Func               //
    //                                        //
    ////////////////////////////////////////////


    public static CardLine GetEqtLine()
    {
      // Every equation query in this class resolves the line through this call, so all of them see
      // the same line the controller currently holds.
      return LevelController.instance.GetEqtLine();
    }

    public static void ComputeParentHood()
    {
      Card l_Eqt = GetEqtLine();
      // Does nothing when no equation line is loaded.
      if (l_Eqt != null)
        l_Eqt.ComputeParenthood(null);
    }

    public static bool IsXAlone(CardGroupAdd mcga)
    {
      // Only a side made of exactly one positive term can qualify. For example, "-x" fails because
      // m_Positiv is false, and "x + 2" fails because the count is 2.
      if (mcga.m_LEqtGroupElt.Count == 1 && mcga.m_LEqtGroupElt[0].m_Positiv == true)
      {
        Card l_card = mcga.Get(0);
        if (l_card is CardElementString)
        {
          CardElementString l_cl = (CardElementString)l_card;
          // This is an exact match, so only "x" and "xL" pass. IsCardX, by contrast, accepts any
          // value that contains "x".
          if (l_cl.m_StrValue == "x" || l_cl.m_StrValue == "xL")
            return true;
        }
      }

      return false;
    }

    public static bool IsWon()
    {
      CardLine l_Eqt = GetEqtLine();
      int i = 0;
      // The count i accumulates over both sides. The level is won only when the whole equation
      // holds exactly one key card and that card stands alone on one side. For "x = 3" the count
      // is 1 and the left side is a lone positive x, so the result is true. For "x = x + 1" the
      // count is 2, so the result is false.
      l_Eqt.m_LeftSide.CountCard(ref i, CardPrototypeBank.m_CardKey, true);
      l_Eqt.m_RightSide.CountCard(ref i, CardPrototypeBank.m_CardKey, true);
      if (i != 1)
        return false;
      if (IsXAlone(l_Eqt.m_LeftSide))
        return true;
      if (IsXAlone(l_Eqt.m_RightSide))
        return true;
      return false;
    }



    public static bool IsCardX(Card _card)
    {
      CardElementString l_cs = _card as CardElementString;
      if (l_cs != null)
        if (l_cs.m_StrValue.Contains("x"))
          return true;
      return false;
    }

    public static Card FindXOneSide(CardGroupAdd mcga)
    {
      // Scans only the direct terms of the side, not nested groups, and returns the first match.
      for (int i = 0; i < mcga.m_LEqtGroupElt.Count; ++i)
      {
        Card l_c = mcga.m_LEqtGroupElt[i].m_Value;
        if (IsCardX(l_c) == true)
          return l_c;
      }
      return null;
    }

    public static Card FindX()
    {
      CardLine l_Eqt = GetEqtLine();
      // The left side is searched before the right one, so when both sides hold an x, the left one
      // is returned.
      Card l_x = FindXOneSide(l_Eqt.m_LeftSide);
      if (l_x != null)
        return l_x;
      return FindXOneSide(l_Eqt.m_RightSide);
    }

    public static List<Card> FindAllX()
    {
      CardLine l_Eqt = GetEqtLine();
      List<Card> l_Lc = new List<Card>();
      // Key-prototype cards from both sides go into one list, with the left side's cards first.
      l_Eqt.m_LeftSide.CountCard(l_Lc, CardPrototypeBank.m_CardKey, false);
      l_Eqt.m_RightSide.CountCard(l_Lc, CardPrototypeBank.m_CardKey, false);
      return l_Lc;
    }

    public static List<Card> FindAllXIncludingCpx()
    {
      var eqt = GetEqtLine();
      List<Card> l_Lc = new List<Card>();
      eqt.m_LeftSide.CountCard(l_Lc, CardPrototypeBank.m_CardKey, false);
      eqt.m_RightSide.CountCard(l_Lc, CardPrototypeBank.m_CardKey, false);
      // Boxes on both sides are gathered next, and their inner values are counted into the same
      // list, so x cards hidden inside boxes are included too.
      var complexCards = new List<CardElementComplex>();
      LevelController.instance.GetEqtLine().m_LeftSide.GetLGpCpx(ref complexCards);
      LevelController.instance.GetEqtLine().m_RightSide.GetLGpCpx(ref complexCards);
      foreach (var card in complexCards)
        card.m_CardValue.CountCard(l_Lc, CardPrototypeBank.m_CardKey, true);
      return l_Lc;
    }

    public static List<Card> FindAllGroupWithoutX(bool _LeftSide)
    {
      List<Card> l_lc = new List<Card>();
      CardLine l_Eqt = GetEqtLine();
      CardGroupAdd l_cga = l_Eqt.m_RightSide as CardGroupAdd;
      if (_LeftSide == true)
        l_cga = l_Eqt.m_LeftSide as CardGroupAdd;

      for (int i = 0; i < l_cga.m_LEqtGroupElt.Count; ++i)
      {
        int j = 0;
        // Key cards are counted separately for each term. Only terms with a count of zero are
        // kept, such as constant terms.
        l_cga.m_LEqtGroupElt[i].m_Value.CountCard(ref j, CardPrototypeBank.m_CardKey, false);
        if (j != 0)
          continue;
        l_lc.Add(l_cga.m_LEqtGroupElt[i].m_Value);
      }
      return l_lc;
    }

    ////////////////////////////////////////////
    //                                        //
    //           Bracket Functions            //
    //                                        //
    ////////////////////////////////////////////

    public static List<Card> FindAllBrackets()
    {
      CardLine l_Eqt = GetEqtLine();
      List<Card> l_Lc = new List<Card>();
      // Cards carrying brackets are collected from both sides, left side first.
      l_Eqt.m_LeftSide.CountCardWithBracket(l_Lc);
      l_Eqt.m_RightSide.CountCardWithBracket(l_Lc);
      return l_Lc;
    }

    public static List<Card> FindAllBubbleBrackets()
    {
      CardLine l_Eqt = GetEqtLine();
      List<Card> l_Lc = new List<Card>();
      l_Eqt.m_LeftSide.CountCardWithBubbleBracket(l_Lc);
      l_Eqt.m_RightSide.CountCardWithBubbleBracket(l_Lc);
      return l_Lc;
    }


    ////////////////////////////////////////////
    //                                        //
    //           Gauffres Functions           //
    //                                        //
    ////////////////////////////////////////////
    public static List<Card> FindAllGauffres()
    {
      List<Card> l_LcLeft = new List<Card>();
      List<Card> l_LcRight = new List<Card>();
      // The right side is collected before the left, but the merge below appends left then right,
      // so the result is ordered left to right.
      LevelController.instance.GetEqtLine().m_RightSide.CountCard(l_LcRight, CardPrototypeBank.m_CardGauffre, false);
      LevelController.instance.GetEqtLine().m_LeftSide.CountCard(l_LcLeft, CardPrototypeBank.m_CardGauffre, false);
      List<Card> l_res = new List<Card>();
      foreach (Card gauf in l_LcLeft)
      {
        l_res.Add(gauf);
      }

      foreach (Card gauf in l_LcRight)
      {
        l_res.Add(gauf);
      }
      return l_res;
    }

    ////////////////////////////////////////////
    //                                        //
    //        Function useful for UI          //
    //                                        //
    ////////////////////////////////////////////


    public static bool CardsAreOnSameSide(Card _Card1, Card _Card2)
    {
      // Cards at side depth or above belong to neither side, so two such cards give false.
      if ((CardIsOnLeftBoard(_Card1) && CardIsOnLeftBoard(_Card2))
          || (CardIsOnRightBoard(_Card1) && CardIsOnRightBoard(_Card2)))
        return true;
      return false;
    }


    /*!\brief Check if a card is on the deck
     * 
     * \param _Card The card to check
     * 
     */
    public static bool CardIsOnDeck(Card _Card)
    {
      if (_Card.GetParent(-1) == LevelController.instance.m_CardGroupDeck)
        return true;
      return false;
    }

    /*!\brief Check if a card is on the left or right board.
    * 
    * \param _Card The card to check
    * 
    */
    public static bool CardIsLeftOrRightBoard(Card _Card)
    {

      // Only the depth is compared here, not which side the card is on. CardIsOnLeftBoard and
      // CardIsOnRightBoard reject this same depth through their <= 2 test.
      int l_CountLevel = _Card.CountLevel();
      return l_CountLevel == 2;
    }

    /*!\brief Check if a card is on the left board.
     * 
     * \param _Card The card to check
     * 
     */
    public static bool CardIsOnLeftBoard(Card _Card)
    {
      CardLine l_Eqt = GetEqtLine();
      if (l_Eqt == null || _Card == null)
        return false;

      int l_CountLevel = _Card.CountLevel();
      // A card needs at least one level below the side for the ancestor lookup below to be
      // meaningful.
      if (l_CountLevel <= 2)
        return false;
      // The ancestor at index level - 2 is compared with the side. For a depth-3 card this is
      // GetParent(1), the case that CardIsOnTopOfBoard treats as a term sitting directly on the
      // side.
      if (_Card.GetParent(l_CountLevel - 2) == l_Eqt.m_LeftSide)
        return true;
      return false;
    }

    /*!\brief Check if a card is on the right board
     * 
     * \param _Card The card to check
     * 
     */
    public static bool CardIsOnRightBoard(Card _Card)
    {
      CardLine l_Eqt = GetEqtLine();
      if (l_Eqt == null || _Card == null)
        return false;

      int l_CountLevel = _Card.CountLevel();
      if (l_CountLevel <= 2)
        return false;
      if (_Card.GetParent(l_CountLevel - 2) == l_Eqt.m_RightSide)
        return true;
      return false;
    }

    /*!\brief Check if a card is on the board
     * 
     */
    public static bool CardIsOnTopOfBoard(Card _Card)
    {
      if (CardIsOnLeftBoard(_Card) == true || CardIsOnRightBoard(_Card) == true)
      {
        int l_CountLevel = _Card.CountLevel();
        // Depth 3 is the shallowest depth that passes the side tests, so this accepts only terms
        // placed directly on a side, not cards nested inside them.
        if (l_CountLevel == 3)
          return true;
      }
      return false;
    }

    /*!\brief Check if a card is located on the top of the left board.
     * 
     */
    public static bool CardIsOnTopOfLeftBoard(Card _Card)
    {
      if (CardIsOnLeftBoard(_Card) == true)
      {
        int l_CountLevel = _Card.CountLevel();
        if (l_CountLevel == 3)
          return true;
      }
      return false;
    }

    /*!\brief Check if a card is located on the top of the right board
     * 
     */
    public static bool CardIsOnTopOfRightBoard(Card _Card)
    {
      if (CardIsOnRightBoard(_Card) == true)
      {
        int l_CountLevel = _Card.CountLevel();
        if (l_CountLevel == 3)
          return true;
      }
      return false;
    }

    /*!\brief Find the top parent card on the board. 
     * 
     */
    public static Card GetParentOnBoard(Card _Card)
    {
      if (_Card == null || _Card.parent == null)
        return null;


      // Climbs the parent chain until it reaches the card whose parent is a side, and returns that
      // top-level term. If the chain ends without reaching a side, the result is null.
      if (_Card.parent == GetEqtLine().m_RightSide || _Card.parent == GetEqtLine().m_LeftSide)
        return _Card;

      return GetParentOnBoard(_Card.parent);
    }

    public static bool IsCardBubbleBracket(Card _Card)
    {
      CardGroupAdd l_CGPBackupCenter = _Card as CardGroupAdd;
      // A bubble is a CardGroupAdd whose m_CanSimplify is false. Null or non-add cards give false,
      // which lets callers pass unchecked casts.
      if (l_CGPBackupCenter != null && l_CGPBackupCenter.m_CanSimplify == false)
        return true;
      return false;
    }

    public static bool IsCardInBubble(Card _Card)
    {
      return GetCardBubbleBracket(_Card) != null;
    }

    public static bool IsCardInArmoredBubble(Card _Card)
    {
      CardFuncBracket.Bracket bubble = GetCardBubbleBracket(_Card);
      return bubble != null && bubble.IsArmored();
    }

    public static CardFuncBracket.Bracket GetCardBubbleBracket(Card _Card)
    {
      // Only the nearest CardGroupAdd ancestor is checked. When there is none, the null check in
      // IsCardBubbleBracket returns false.
      CardGroupAdd l_CGPCenter = _Card.GetParent(typeof(CardGroupAdd)) as CardGroupAdd;
      if (IsCardBubbleBracket(l_CGPCenter))
        return l_CGPCenter.m_Bracket;
      return null;
    }

    //Return the group if we find a CardGroupAdd that is a bubble in a CardGroupMult. If none, return null
    public static CardGroupAdd GetGrpAddIfMultGroupContainsBubble(Card _card)
    {
      CardGroupMult gm = _card as CardGroupMult;
      if (gm == null)
        return null;
      // Only direct children of the mult group are checked, and the first bubble found is
      // returned.
      foreach (CardGroup.EqtGroupElt elt in gm.m_LEqtGroupElt)
      {
        if (IsCardBubbleBracket(elt.m_Value))
          return elt.m_Value as CardGroupAdd;
      }
      return null;

    }

    //should only return true if its a Group Mult that contains a bubble
    public static bool MultGroupContainsBubble(Card _card)
    {
      return GetGrpAddIfMultGroupContainsBubble(_card) != null;
    }

    public static bool IsCardInMultGroupWithBubble(Card _Card)
    {
      // Looks only at the ancestor returned by GetParent(1) and goes no further up the tree.
      CardGroupMult l_CGPCenter = _Card.GetParent(1) as CardGroupMult;
      if (l_CGPCenter != null)
      {
        if (MultGroupContainsBubble(l_CGPCenter))
          return true;
      }
      return false;
    }

    public static bool IsCardInsideMultGroupRecursive(Card _Card)
    {
      // The recursion stops at a top-of-board term, so that term's own parent, the side, is never
      // examined. The result is true at the first CardGroupMult parent found below that term.
      if (_Card == null || CardIsOnTopOfBoard(_Card) == true)
        return false;

      if (_Card.parent != null && _Card.parent is CardGroupMult)
        return true;

      return IsCardInsideMultGroupRecursive(_Card.parent);
    }

    public static bool IsCardInsideArmoredBubbleRecursive(Card _Card)
    {
      if (_Card == null || CardIsOnTopOfBoard(_Card) == true)
        return false;

      // At each step the nearest add-group ancestor of the current card is tested, then the search
      // moves up one parent.
      if (IsCardInArmoredBubble(_Card))
        return true;

      return IsCardInsideArmoredBubbleRecursive(_Card.parent);
    }

    public static bool IsCardEmptyBubble(Card _CardToCheck)
    {
      CardGroupAdd l_CGPBackupCenter = _CardToCheck as CardGroupAdd;
      // The && operator short-circuits, so a failed cast (null) never reaches the Count access.
      if (IsCardBubbleBracket(l_CGPBackupCenter) && l_CGPBackupCenter.m_LEqtGroupElt.Count == 0)
        return true;
      return false;
    }

    public static void ApplyFuncToAllEqtCard(EqtFunc _func)
    {
      List<Card> l_LCard = LevelController.instance.GetEqtLine().GetEqCard();
      for (int i = 0; i < l_LCard.Count; ++i)
        _func(l_LCard[i]);
    }


    public static bool ShouldRespawnZero(Card _Card)
    {
      CardLine eqt = LevelController.instance.GetEqtLine();
      // The result is true when the card belongs to a side holding a single term and sits no
      // deeper than m_BoardLevel + 1, checked separately for each side.
      if (CardIsOnLeftBoard(_Card) == true && eqt.m_LeftSide.m_LEqtGroupElt.Count == 1 && _Card.CountLevel() <= Card.m_BoardLevel + 1)
        return true;
      if (CardIsOnRightBoard(_Card) == true && eqt.m_RightSide.m_LEqtGroupElt.Count == 1 && _Card.CountLevel() <= Card.m_BoardLevel + 1)
        return true;
      return false;
    }


    public static void ExploseAllCardCpx(CardLine _eqt)
    {
      List<Card> l_lc = new List<Card>();
      l_lc = _eqt.GetEqCard();
      for (int i = 0; i < l_lc.Count; ++i)
      {
        // Exploding a box changes the equation's cards. The list is therefore fetched again, and i
        // is set to -1 so that ++i restarts the scan at 0. The loop ends only after a full pass
        // finds no CardElementComplex.
        if (l_lc[i] is CardElementComplex)
        {
          ((CardElementComplex)l_lc[i]).Explose();
          l_lc = _eqt.GetEqCard();
          i = -1;
        }
      }
    }

    public static bool HasParentHood(Card _ParentCard, Card _Card)
    {
      // The parent chain is walked upward, giving true if _ParentCard is any ancestor and false
      // once the root is passed. A card is never counted as its own ancestor.
      if (_Card.parent == _ParentCard)
        return true;
      if (_Card.parent != null)
        return HasParentHood(_ParentCard, _Card.parent);
      return false;
    }

    /// <summary>
    /// Checks if a group contains the last remaining instances of x, independant of levels and what boxes are there
    /// </summary>
    public static bool GroupContainsLastRemainingXInstances(CardGroup group)
    {
      // Example: the equation holds 3 x cards, the group holds 2 directly and 1 inside a box.
      // Except removes the 2 direct ones, the box loop removes the third, and the result is true.
      // An equation with no x gives false.
      var xInstances = FindAllXIncludingCpx();
      var xInstancesBeforeRemovingCards = xInstances.Count;
      var groupCards = new List<Card>();
      group.CountCard(groupCards, CardPrototypeBank.m_CardKey, true);
      
      //removes from level, would remove from box so different than above
      xInstances = xInstances.Except(groupCards).ToList(); 
            
      // Removes one occurrence of each x found inside the group's boxes.
      foreach (var x in RetrieveXsInGroupInsideBoxes(group))
        xInstances.Remove(x);

      return xInstancesBeforeRemovingCards > 0 && xInstances.Count == 0;
    }

    /// <summary>
    /// Checks if dragging a card onto another card will remove the last instances of x from the Level
    /// </summary>
    public static bool XDivXEliminatesLastRemainingXInstances(Card draggedCard, Card dragTargetCard)
    {
      // The boxes are looked up in the target's container, since both the dragged and target cards
      // are expected to be its members there.
      var dragTargetCardContainer = dragTargetCard.parent as CardGroup;

      var xInstances = FindAllXIncludingCpx();
      var xInstancesBeforeRemovingCards = xInstances.Count;

      // Each Remove drops at most one matching occurrence and does nothing when the card is not
      // itself in the list, such as a box.
      xInstances.Remove(draggedCard); 
      xInstances.Remove(dragTargetCard);
      var xInstancesAfterRemovingCards = xInstances.Count;

      var cpxs = new List<CardElementComplex>();
      dragTargetCardContainer.GetLGpCpx(ref cpxs);
      
      foreach(var cpx in cpxs)
      {
        // When the dragged or target card is a box, the key cards inside it are subtracted as
        // well. Example: total 2, where the dragged card is a box holding one x and the target is
        // a plain x. Removing the target gives 1, subtracting the box's 1 gives 0, and the result
        // is true.
        if (cpx == draggedCard)
        {
          xInstancesAfterRemovingCards -= CountCardsInsideBoxes(cpx);
        }else if(cpx == dragTargetCard)
        {
          xInstancesAfterRemovingCards -= CountCardsInsideBoxes(cpx);
        }
      }
      return xInstancesBeforeRemovingCards > 0 && xInstancesAfterRemovingCards == 0;
    }

    static int CountCardsInsideBoxes(CardElementComplex box)
    {
      var cards = new List<Card>();
      // Counts the key cards held in the box's value, using the same true flag as
      // GroupContainsLastRemainingXInstances.
      box.m_CardValue.CountCard(cards, CardPrototypeBank.m_CardKey, true); ;
      return cards.Count;
    }

    public static List<Card> RetrieveXsInGroupInsideBoxes(CardGroup group)
    {
      var xsFound = new List<Card>();
      var allBoxes = new List<CardElementComplex>();
      // Collects the boxes found by GetLGpCpx in this group, then gathers the key cards from each
      // box's value into one list.
      group.GetLGpCpx(ref allBoxes);
      foreach (var card in allBoxes)
        card.m_CardValue.CountCard(xsFound, CardPrototypeBank.m_CardKey, false);
      return xsFound;
    }
  }
}
