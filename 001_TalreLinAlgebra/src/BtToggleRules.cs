/*
 * A BtToggle bound to one rule: its label and initial state come from the rule, and each press
 * inverts the rule's m_IsActive.
 */
using UnityEngine;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Rules;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Utilities;
public class BtToggleRules : BtToggle
{
    public RlRuleBase m_RuleToggled;

    public BtToggleRules(RlRuleBase _rule) : base(_rule.m_Name, _rule.m_IsActive)
    {
        m_RuleToggled = _rule;
        InputDown += new DBButton.BtEvent(delegate ()
        {
            m_RuleToggled.m_IsActive = !m_RuleToggled.m_IsActive;
        });
    }

}
