/*
 * Static settings recording the selected Game and the menu names and suffix that go with it.
 * SetGame stores any value, but changes m_Game_MenuChapitre and m_Game_Suffix only for DB and
 * Dream; other values keep the previous strings.
 */
using UnityEngine;

public class PrefMgr
{
    public enum Game
    {
        DB,
        Dream,
        MISSION_OMI,
        CaisseMagique,
        Max
    }

    /// <summary>
    /// Holds Max until SetGame is called.
    /// </summary>
    public static Game m_Game = Game.Max;


    public static string m_Game_MenuChapitre="ScMenuChap";
    public static string m_Game_MenuChapPractice="ScMenuChapPractice";
    public static string m_Game_MenuLevelPractice="ScMenuLevelPractice";
    public static string m_Game_Suffix="";



    public static void SetGame(Game _game)
    {
        m_Game = _game;
        switch (_game)
        {
            case Game.DB:
                {
                    m_Game_MenuChapitre = "ScMenuChap";
                    m_Game_Suffix = "";
                }
                break;
            case Game.Dream:
                {
                    m_Game_MenuChapitre = "ScMenuChapitre_DB2";
                    m_Game_Suffix = "_DB2";
                }
                    break;
           
        }
    }
}
