/*
 * Toggles card destruction on and off, writing its state to
 * RlRuleCardDestruction.m_CardDestructionActivated on each press and showing the colour texture
 * when on and the grey one when off. It starts off, grey, visible and active.
 */
using UnityEngine;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Core.Rules;
public class BtRubber : DBButton
{
    Texture2D m_TextureCol;
    Texture2D m_TextureGrey;
    bool m_RubberActive;

    public BtRubber() : base("BtRubber")
    {
        InputDown += new BtEvent(Clicked);

        m_TextureCol = Resources.Load("Images/Editor/Rubber") as Texture2D;
        m_TextureGrey = Resources.Load("Images/Editor/RubberGrey") as Texture2D;
        m_Texture = m_TextureGrey;

        m_Size.x = m_Texture.width;
        m_Size.y = m_Texture.height;

        m_Position = new Vector2(0.24f, 0.95f); // NE positif x=>gauche
        m_BtPixelInset = Vector2.zero;// NE positif x=>droite

        ButtonManager.Instance.AddButton(this);

        m_Activated = true;
        m_Visible = true;
    }


    // toggle Rubber
    public void Clicked()
    {
        m_RubberActive = !m_RubberActive;
        if (m_RubberActive)
        {
            m_Texture = m_TextureCol;
        }
        else
        {
            m_Texture = m_TextureGrey;

        }
        // The static is set from m_RubberActive, which starts false, so the first press always
        // turns destruction on.
        RlRuleCardDestruction.m_CardDestructionActivated = m_RubberActive;

    }

    public void UpdateBtRubber()
    {
    }





}
