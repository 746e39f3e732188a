/*
 * Cycles through a list of strings, one step per press with wrap-around to the first, and draws
 * "name : value" as a GUI label sized to the current value. m_ActualIndex selects the shown entry,
 * so the list must hold at least one value before Update or Draw index into it.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Utilities;

public class BtPresetValue : DBButton
{
    public Font m_Font;
    public List<string> m_LStrValue;
    public int m_ActualIndex;

    public BtPresetValue(string _name):base(_name)
    {
        m_Position= Vector2.zero;// NE positif x=>gauche
        m_BtPixelInset= Vector2.zero;// NE positif x=>droite
        m_LStrValue = new List<string>();

        // Width starts at 15 px per name character, before any value exists.
        m_Size = new Vector2(_name.Length * 15, 40);

        m_Font = FontManager.GetFontTuto(2).font;
        m_Greyed = false;
        m_Texture = null;
        m_GreyedTexture = null;
        InputDown += new BtEvent(Clicked);
        BTUpdate += new BtEvent(UpdateBtPreset);
        
        m_BtPixelInset.x = m_BtName.Length * 15;
    }
    void UpdateBtPreset()
    {
        // Example: an 8-letter name showing a 5-letter value gives 8*15 + 5*20 = 220 px, and the
        // inset is half of that, 110.
        m_Size.x = m_BtName.Length * 15+ m_LStrValue[m_ActualIndex].Length * 20;
        m_BtPixelInset.x = (m_BtName.Length * 15 + m_LStrValue[m_ActualIndex].Length * 20)/2f;
    }

    public void Clicked()
    {
        m_ActualIndex++;
        // Example with 3 values: index 2 steps to 3, which exceeds 2, so it wraps to 0.
        if (m_ActualIndex > m_LStrValue.Count-1)
        {
            m_ActualIndex = 0;
        }
    }
    public void AddStrValue(string _value)
    {
        m_LStrValue.Add(_value);
    }
    public void SetLValues(List<string> _Lvalue)
    {
        // Keeps the caller's list itself, and m_ActualIndex is not reset to fit it.
        m_LStrValue = _Lvalue;
    }
    public void AddLValues(List<string> _Lvalue)
    {
        m_LStrValue.AddRange(_Lvalue);
    }

    /// <summary>
    /// Returns the first matching index, or -1 when the value is absent.
    /// </summary>
    public int getIndexFromValue(string _value)
    {
        for (int i = 0; i < m_LStrValue.Count; i++)
        {
            if (m_LStrValue[i] == _value)
            {
                return i;
            }
        }
        return -1;
    }
    public bool setValueFromIndex(int _index)
    {
        // An out-of-range index returns false and keeps the current selection.
        if (_index >= 0 && _index < m_LStrValue.Count)
        {
            m_ActualIndex = _index;
            return true;
        }
        return false;
    }
    public bool setToValue(string _value)
    {
        for (int i = 0; i < m_LStrValue.Count; i++)
        {
            if (m_LStrValue[i]==_value)
            {
                m_ActualIndex = i;
                return true;
            }
        }
        return false;
    }
            
    void SetLabelsize()
    {
        m_Size.x = m_BtName.Length* 15 + m_LStrValue[0].Length * 20 ;
        m_BtPixelInset.x = (m_BtName.Length* 15 + m_LStrValue[0].Length * 20)/2f;
    }
    public override void Draw()
    {
        base.Draw();
        Rect r = GetTrueRect();
        GUI.depth = m_Layer;
        // The skin font is saved and restored so later GUI drawing keeps its own font.
        Font bFont = GUI.skin.font;
        GUI.skin.font = m_Font;

        GUI.Label(r, m_BtName+" : "+ m_LStrValue[m_ActualIndex]);
        GUI.skin.font = bFont;
    }
    public void setFontSize(int _fontSize)
    {
        m_Font = FontManager.GetFontTuto(_fontSize).font;
    }
    public string getActualValue()
    {
        return m_LStrValue[m_ActualIndex];
    }
}
