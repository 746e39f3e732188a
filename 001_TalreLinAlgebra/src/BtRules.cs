/*
 * Shows a toggleable panel of on/off buttons, one per distinct rule name gathered from every tool
 * in RlRuleMgr, plus an AllRules master toggle. The toggles stay hidden and inactive until the
 * panel opens. While the panel is open, they are updated and drawn each frame, and any press
 * outside the panel closes it. Closing writes the rule info of every toggle back into the edited
 * level prototype.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Core.Rules;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Core.Actions.ActionMisc;

public class BtRules : DBButton
{
    private bool m_Open;

    private Texture2D m_TxtPanneau;

    private Texture2D m_CloseTxt;

    private Texture2D m_OpenTxt;

    /// <summary>
    /// One toggle per distinct rule name, in the order the rules were gathered.
    /// </summary>
    public List<BtToggleRules> m_LBtToggleRules;

    public BtToggle m_BtAllRules;

    private Vector2 m_PanneauPos;

    private Rect m_PanneauRect = new Rect(0f, 0f, 0f, 0f);

    /// <summary>
    /// Places the button near the left edge with its texture lifted above the anchor. The panel top
    /// is set 562 plus the button height plus 10 scaled pixels above the screen-height anchor. At
    /// scale 1 with a 60-pixel button, that is Screen.height - 632.
    /// </summary>
    public BtRules()
    {
        m_BtName = "BtRules";
        InputDown += Clicked;
        BTUpdate += UpdateBtRules;
        m_CloseTxt = Resources.Load("Images/Editor/btnRegle") as Texture2D;
        m_OpenTxt = Resources.Load("Images/Editor/btnRegleHOVER") as Texture2D;
        m_Texture = m_CloseTxt;
        m_GreyedTexture = Resources.Load("Images/Editor/btnRegle") as Texture2D;
        m_Greyed = false;
        m_Size.x = m_Texture.width;
        m_Size.y = m_Texture.height;
        m_Position = new Vector2(0.05f, 1f);
        m_BtPixelInset.x = 0f;
        m_BtPixelInset.y -= m_Texture.height;
        ButtonManager.Instance.AddButton(this);
        m_Open = false;
        m_TxtPanneau = Resources.Load("Images/Editor/fondRegles") as Texture2D;
        m_PanneauPos = new Vector2(m_Position.x * (float)Screen.width, m_Position.y * (float)Screen.height - (float)(562 + m_Texture.height) * ScPlayEditor2.m_AdaptToScreen);
        m_PanneauPos.y -= 10f * ScPlayEditor2.m_AdaptToScreen;
        // Init runs after m_PanneauPos is set, because the toggles are positioned from it.
        Init();
        m_PanneauRect = new Rect(m_PanneauPos.x, m_PanneauPos.y, 720f * ScPlayEditor2.m_AdaptToScreen, 562f * ScPlayEditor2.m_AdaptToScreen);
    }

    /// <summary>
    /// Matches by rule name only, so two rule objects sharing a name count as the same rule.
    /// </summary>
    private bool ContainsRule(RlRuleBase _rl)
    {
        for (int i = 0; i < m_LBtToggleRules.Count; i++)
        {
            if (m_LBtToggleRules[i].m_RuleToggled.m_Name == _rl.m_Name)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Builds the toggles in columns of 12 rows. Insets are in unscaled pixels from the panel
    /// origin: x = 30 + 240 * column and y = 80 + 40 * row. The 13th rule lands in column 1, row 0,
    /// at inset (270, 80).
    /// </summary>
    public void Init()
    {
        int num = 0;
        int num2 = 0;
        float num3 = 30f;
        float num4 = 80f;
        float num5 = 40f;
        int num6 = 12;
        m_LBtToggleRules = new List<BtToggleRules>();
        List<RlRuleBase> list = new List<RlRuleBase>();
        for (int i = 0; i < RlRuleMgr.m_Inst.m_ToolMgr.m_LTool.Count; i++)
        {
            list.AddRange(RlRuleMgr.m_Inst.m_ToolMgr.m_LTool[i].GetAllRules());
        }
        foreach (RlRuleBase item in list)
        {
            // The first rule with a given name wins; later duplicates get no toggle and keep their
            // m_IsAutomatic value.
            if (!ContainsRule(item))
            {
                BtToggleRules btToggleRules = new BtToggleRules(item);
                item.m_IsAutomatic = false;
                btToggleRules.m_Position = Vector2.zero;
                btToggleRules.m_Position.x = m_PanneauPos.x / (float)Screen.width;
                btToggleRules.m_Position.y = m_PanneauPos.y / (float)Screen.height;
                btToggleRules.m_BtPixelInset = Vector2.zero;
                btToggleRules.m_BtPixelInset.x += num3;
                btToggleRules.m_BtPixelInset.y += num4;
                btToggleRules.m_BtPixelInset.x += (float)num2 * 240f;
                btToggleRules.m_BtPixelInset.y += (float)num * num5;
                btToggleRules.setFontSize(2);
                m_LBtToggleRules.Add(btToggleRules);
                num++;
                if (num >= num6)
                {
                    num2++;
                    num = 0;
                }
            }
        }
        m_BtAllRules = new BtToggle("AllRules", false);
        m_BtAllRules.m_Position = Vector2.zero;
        m_BtAllRules.m_Position.x = m_PanneauPos.x / (float)Screen.width;
        m_BtAllRules.m_Position.y = m_PanneauPos.y / (float)Screen.height;
        m_BtAllRules.m_BtPixelInset = Vector2.zero;
        m_BtAllRules.m_BtPixelInset.x += 40f;
        m_BtAllRules.m_BtPixelInset.y += 25f;
        m_BtAllRules.InputDown += BTAllRulesClicked;
        // Starts hidden and inactive so the toggles ignore input until the panel opens.
        ShowHideListBt(_value: false);
    }

    /// <summary>
    /// Brings every toggle whose state differs from the master into line with it and sets the
    /// rule's m_IsActive to the master's state. Toggles already matching the master are skipped.
    /// </summary>
    private void BTAllRulesClicked()
    {
        for (int i = 0; i < m_LBtToggleRules.Count; i++)
        {
            if (m_LBtToggleRules[i].m_Toggle != m_BtAllRules.m_Toggle)
            {
                // m_Activated is forced true around Clicked and restored afterwards, so hidden or
                // inactive toggles are still processed.
                bool flag = !m_LBtToggleRules[i].m_Activated;
                if (flag)
                {
                    m_LBtToggleRules[i].m_Activated = true;
                }
                m_LBtToggleRules[i].Clicked();
                m_LBtToggleRules[i].m_RuleToggled.m_IsActive = m_BtAllRules.m_Toggle;
                if (flag)
                {
                    m_LBtToggleRules[i].m_Activated = false;
                }
            }
        }
    }

    /// <summary>
    /// Sets visibility and the m_Activated flag together on every toggle and on the master.
    /// </summary>
    private void ShowHideListBt(bool _value)
    {
        for (int i = 0; i < m_LBtToggleRules.Count; i++)
        {
            m_LBtToggleRules[i].m_Visible = _value;
            m_LBtToggleRules[i].m_Activated = _value;
        }
        m_BtAllRules.m_Activated = _value;
        m_BtAllRules.m_Visible = _value;
    }

    private void UpdateBtRules()
    {
        if (m_Open)
        {
            ActionBlockInput.ForceBlockInput();
            // The outside-press check runs before the child updates; if it closes the panel, the
            // now inactive toggles are still updated once this frame.
            if (MouseFingerAdv.InputButtonDown() && !MouseFingerAdv.InputButtonDown(m_PanneauRect) && !MouseFingerAdv.InputButtonDown(GetTrueRect()))
            {
                Clicked();
            }
            for (int i = 0; i < m_LBtToggleRules.Count; i++)
            {
                m_LBtToggleRules[i].Update();
            }
            m_BtAllRules.Update();
        }
    }

    private void Clicked()
    {
        m_Open = !m_Open;
        if (m_Open)
        {
            m_Texture = m_OpenTxt;
            ShowHideListBt(_value: true);
        }
        else
        {
            ShowHideListBt(_value: false);
            ActionBlockInput.ForceUnblockInput();
            m_Texture = m_CloseTxt;
            // The level's rule list is replaced on every close, in toggle order, so changes reach
            // the level prototype only when the panel closes.
            ScPlayEditor2.m_LvlPtoEdition.m_LRule.Clear();
            for (int i = 0; i < m_LBtToggleRules.Count; i++)
            {
                ScPlayEditor2.m_LvlPtoEdition.m_LRule.Add(m_LBtToggleRules[i].m_RuleToggled.GetRlInfo());
            }
        }
    }

    /// <summary>
    /// The panel background is drawn first, then each toggle, with the master last so it sits on
    /// top.
    /// </summary>
    public override void Draw()
    {
        base.Draw();
        if (m_Open)
        {
            GUI.DrawTexture(m_PanneauRect, m_TxtPanneau);
            for (int i = 0; i < m_LBtToggleRules.Count; i++)
            {
                m_LBtToggleRules[i].Draw();
            }
            m_BtAllRules.Draw();
        }
    }
}
