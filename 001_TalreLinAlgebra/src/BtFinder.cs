/*
 * Shows a toggleable editor panel for browsing a chapters data folder. In directory mode it lists
 * subfolders of dI; in file mode it lists the shared m_LPto prototypes by their printed equation
 * line. While the panel is open, UpdateBtFinder blocks other input and closes the panel on any
 * press outside it. Draw renders the panel, the optional edit buttons and the list for the current
 * mode. A pick takes two clicks: the first highlights a row, and a second click on that row enters
 * the folder or closes the panel and raises the matching event.
 */
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class BtFinder : DBButton
{
    /// <summary>
    /// Handler type for the events that receive a full directory or file path.
    /// </summary>
    public delegate void FinderFunc(string _sz);

    /// <summary>
    /// Handler type for the event raised when a prototype from m_LPto is picked.
    /// </summary>
    public delegate void FinderFuncPto(LevelPrototype _lvlPto);

    public bool m_Open;

    /// <summary>
    /// When true, the header button still draws but ignores clicks, so the user cannot climb above
    /// the starting folder.
    /// </summary>
    public bool m_BlockRootDirectory;

    /// <summary>
    /// Mode flag: true lists subfolders of dI, false lists m_LPto. It also decides which event each
    /// edit button raises.
    /// </summary>
    public bool m_SelectDirectory = true;

    /// <summary>
    /// When true, Draw adds the Nouveau, Dupliquer and Supprimer buttons at the bottom of the
    /// panel.
    /// </summary>
    public bool m_EditionOption;

    public Texture2D m_OpenTxt;

    public Texture2D m_CloseTxt;

    public Texture2D m_PanneauTxt;

    /// <summary>
    /// Prototypes listed in file mode. This class never fills the list. It is static, so all
    /// instances share it.
    /// </summary>
    public static List<LevelPrototype> m_LPto = new List<LevelPrototype>();

    /// <summary>
    /// Row index highlighted in whichever list is shown, or -1 for none. It is static and reused by
    /// both modes, and every mode change resets it to -1.
    /// </summary>
    public static int m_IndexSelected = -1;

    public DirectoryInfo dI;

    /// <summary>
    /// Full path of the selected file, written only by setIndex and ParcourFichier. Dupliquer and
    /// Supprimer pass it in file mode.
    /// </summary>
    public static string m_SelectedPath = "";

    private static string m_SelectedFileName = "";

    private Vector2 m_PanneauPos = Vector2.zero;

    private Rect m_PanneauRect = new Rect(0f, 0f, 0f, 0f);

    private Vector2 m_ScrollPos = Vector2.zero;

    private Rect m_RectBtDossier = new Rect(0f, 0f, 0f, 0f);

    private Rect m_ScrollViewRect = new Rect(0f, 0f, 0f, 0f);

    private Rect m_ScrollRectPos = new Rect(0f, 0f, 0f, 0f);

    private Rect m_RectBtNouveau = new Rect(0f, 0f, 0f, 0f);

    private Rect m_RectBtDupliquer = new Rect(0f, 0f, 0f, 0f);

    private Rect m_RectBtSupprimer = new Rect(0f, 0f, 0f, 0f);

    private Rect m_RectBtRename = new Rect(0f, 0f, 0f, 0f);

    public bool m_RestartScene;

    public event FinderFunc m_SelectDirectorySelectionFunc;

    public event FinderFunc m_SelectFileSelectionFunc;

    public event FinderFuncPto m_SelectLvlPto;

    public event FinderFunc m_NewFile;

    public event FinderFunc m_DelFile;

    public event FinderFunc m_DuplicateFile;

    public event FinderFunc m_NewDirectory;

    public event FinderFunc m_DelDirectory;

    public event FinderFunc m_DuplicateDirectory;

    /// <summary>
    /// Lays out the button and panel in pixels scaled by ScPlayEditor2.m_AdaptToScreen. The button
    /// sits at half screen width, and the 410 by 502 panel is shifted 205 left to centre under it.
    /// The list area starts 100 below the panel top and is 200 shorter than the panel.
    /// </summary>
    public BtFinder(string _path = "")
    {
        m_BtName = "BtFinder";
        InputDown += Clicked;
        BTUpdate += UpdateBtFinder;
        m_OpenTxt = Resources.Load("Images/Editor/btnExplorateurHOVER") as Texture2D;
        m_CloseTxt = Resources.Load("Images/Editor/btnExplorateur") as Texture2D;
        m_PanneauTxt = Resources.Load("Images/Editor/fondExplorateur") as Texture2D;
        m_Texture = m_CloseTxt;
        m_GreyedTexture = Resources.Load("Images/Editor/btnExplorateurHOVER") as Texture2D;
        m_Greyed = false;
        // Size comes from the closed texture, so that resource must load for construction to
        // succeed.
        m_Size.x = m_Texture.width;
        m_Size.y = m_Texture.height;
        m_Position = new Vector2((float)Screen.width / 2f / (float)Screen.width, (float)m_Texture.height * ScPlayEditor2.m_AdaptToScreen / 2f / (float)Screen.height);
        m_BtPixelInset = Vector2.zero;
        m_PanneauPos = new Vector2(m_Position.x * (float)Screen.width - 205f * ScPlayEditor2.m_AdaptToScreen, m_Position.y * (float)Screen.height);
        m_PanneauPos.y += 10f * ScPlayEditor2.m_AdaptToScreen;
        m_PanneauRect = new Rect(m_PanneauPos.x, m_PanneauPos.y, 410f * ScPlayEditor2.m_AdaptToScreen, 502f * ScPlayEditor2.m_AdaptToScreen);
        m_RectBtDossier = m_PanneauRect;
        m_RectBtDossier.x += 20f * ScPlayEditor2.m_AdaptToScreen;
        m_RectBtDossier.y += 40f * ScPlayEditor2.m_AdaptToScreen;
        m_RectBtDossier.width -= 40f * ScPlayEditor2.m_AdaptToScreen;
        m_RectBtDossier.height = 40f * ScPlayEditor2.m_AdaptToScreen;
        m_ScrollRectPos = m_PanneauRect;
        m_ScrollRectPos.x += 20f * ScPlayEditor2.m_AdaptToScreen;
        m_ScrollRectPos.y += 100f * ScPlayEditor2.m_AdaptToScreen;
        m_ScrollRectPos.width -= 40f * ScPlayEditor2.m_AdaptToScreen;
        m_ScrollRectPos.height -= 200f * ScPlayEditor2.m_AdaptToScreen;
        // The 1000 height is only a start value; each list method resets it to fit its rows before
        // drawing.
        m_ScrollViewRect = new Rect(20f * ScPlayEditor2.m_AdaptToScreen, 0f, m_ScrollRectPos.width - 40f * ScPlayEditor2.m_AdaptToScreen, 1000f);
        ButtonManager.Instance.AddButton(this);
        m_Open = false;
        // The bottom row holds three buttons, each a third of the panel width minus 20, spaced 10
        // apart. At scale 1 they start 20, 146.67 and 273.33 from the panel's left edge and are
        // 116.67 wide, so the row ends 20 short of the right edge.
        m_RectBtNouveau = m_PanneauRect;
        m_RectBtNouveau.y += m_PanneauRect.height - 50f * ScPlayEditor2.m_AdaptToScreen;
        m_RectBtNouveau.x += 20f * ScPlayEditor2.m_AdaptToScreen;
        m_RectBtNouveau.width = m_PanneauRect.width / 3f - 20f * ScPlayEditor2.m_AdaptToScreen;
        m_RectBtNouveau.height = 40f * ScPlayEditor2.m_AdaptToScreen;
        m_RectBtDupliquer = m_RectBtNouveau;
        m_RectBtDupliquer.x += m_RectBtNouveau.width + 10f * ScPlayEditor2.m_AdaptToScreen;
        m_RectBtSupprimer = m_RectBtDupliquer;
        m_RectBtSupprimer.x += m_RectBtDupliquer.width + 10f * ScPlayEditor2.m_AdaptToScreen;
        // The rename rect sits one button height plus 5 above Dupliquer.
        m_RectBtRename = m_RectBtDupliquer;
        m_RectBtRename.y -= m_RectBtDupliquer.height + 5f * ScPlayEditor2.m_AdaptToScreen;
        Init(_path);
    }

    /// <summary>
    /// An empty path roots the finder at Target/ChaptersData beside the extern data path, creating
    /// that folder if needed, and keeps the current mode. An existing path opens straight in file
    /// mode. A non-empty path that does not exist leaves dI and the mode unchanged.
    /// </summary>
    private void Init(string _path = "")
    {
        if (_path == "")
        {
            if (!Directory.Exists(FileUtility.GetExternDataPath() + "/../Target/ChaptersData/"))
            {
                Directory.CreateDirectory(FileUtility.GetExternDataPath() + "/../Target/ChaptersData/");
            }

            dI = new DirectoryInfo(FileUtility.GetExternDataPath() + "/../Target/ChaptersData/");
        }
        else if (Directory.Exists(_path))
        {
            dI = new DirectoryInfo(_path);
            m_SelectDirectory = false;
        }
    }

    /// <summary>
    /// Flips m_Open and swaps the button texture to match.
    /// </summary>
    private void Clicked()
    {
        m_Open = !m_Open;
        if (m_Open)
        {
            m_Texture = m_OpenTxt;
        }
        else
        {
            // Input is unblocked only here on closing; while the panel is open, UpdateBtFinder
            // re-blocks input every frame.
            ActionBlockInput.ForceUnblockInput();
            m_Texture = m_CloseTxt;
        }
    }

    private void UpdateBtFinder()
    {
        if (m_Open)
        {
            ActionBlockInput.ForceBlockInput();
            // Presses on the button itself are excluded, so only the button's own InputDown
            // handler acts on them and the panel is not toggled twice.
            if (MouseFingerAdv.InputButtonDown() && !MouseFingerAdv.InputButtonDown(m_PanneauRect) && !MouseFingerAdv.InputButtonDown(GetTrueRect()))
            {
                Clicked();
            }
        }
    }

    /// <summary>
    /// Sets the shared selection, scrolls near that row and, in file mode, resolves the path. Index
    /// 3 at scale 1 scrolls to y 120. An index beyond the file count sets the index but leaves the
    /// path as it was. Passing -1 clears the path and the name.
    /// </summary>
    public void setIndex(int _index)
    {
        m_IndexSelected = _index;
        if (_index != -1)
        {
            m_ScrollPos.y = _index * (40f * ScPlayEditor2.m_AdaptToScreen);
            if (!m_SelectDirectory)
            {
                // The index is matched against GetFiles order in the current folder.
                FileInfo[] files = dI.GetFiles();
                if (_index < files.Length)
                {
                    m_SelectedPath = files[_index].FullName;
                }
            }
        }
        else
        {
            m_SelectedPath = "";
            m_SelectedFileName = "";
        }
    }

    /// <summary>
    /// Draws the panel only while open, using the green skin, and restores the caller's skin at the
    /// end.
    /// </summary>
    public override void Draw()
    {
        base.Draw();
        GUISkin skin = GUI.skin;
        GUI.skin = FontManager.instance.m_SkinCBOGreen;
        if (m_Open)
        {
            GUI.DrawTexture(m_PanneauRect, m_PanneauTxt);
            if (m_EditionOption)
            {
                // Nouveau passes the current folder path to the new-directory or new-file event,
                // depending on the mode.
                if (GUI.Button(m_RectBtNouveau, "Nouveau"))
                {
                    if (m_SelectDirectory)
                    {
                        if (m_NewDirectory != null)
                        {
                            m_NewDirectory(dI.FullName);
                        }
                    }
                    else if (m_NewFile != null)
                    {
                        m_NewFile(dI.FullName);
                    }
                }
                // Dupliquer and Supprimer are greyed out while nothing is selected. GUI.enabled is
                // set back to true after them so the list stays clickable.
                if (m_IndexSelected == -1)
                {
                    GUI.enabled = false;
                }
                if (GUI.Button(m_RectBtDupliquer, "Dupliquer"))
                {
                    if (m_SelectDirectory)
                    {
                        if (m_DuplicateDirectory != null)
                        {
                            // In directory mode the current folder's path is passed, not the
                            // highlighted subfolder's.
                            m_DuplicateDirectory(dI.FullName);
                        }
                    }
                    else if (m_DuplicateFile != null)
                    {
                        // In file mode the path comes from m_SelectedPath; selecting a row in
                        // ParcourListePto does not update it.
                        m_DuplicateFile(m_SelectedPath);
                    }
                }
                if (GUI.Button(m_RectBtSupprimer, "Supprimer"))
                {
                    if (m_SelectDirectory)
                    {
                        if (m_DelDirectory != null)
                        {
                            m_DelDirectory(dI.FullName);
                        }
                    }
                    else if (m_DelFile != null)
                    {
                        m_DelFile(m_SelectedPath);
                    }
                }
                GUI.enabled = true;
            }
            if (!m_SelectDirectory)
            {
                ParcourListePto();
            }
            else
            {
                ParcourDossier();
            }
        }
        GUI.skin = skin;
    }

    /// <summary>
    /// Lists the .txt level files in dI. It reads and parses every file on each call, so the work
    /// grows with file count on every GUI pass.
    /// </summary>
    private void ParcourFichier()
    {
        // The header shows the folder name; clicking it moves up to the parent folder, returns to
        // directory mode and clears the selection and scroll.
        if (GUI.Button(m_RectBtDossier, dI.Name) && !m_BlockRootDirectory)
        {
            m_SelectDirectory = true;
            m_SelectedPath = "";
            m_IndexSelected = -1;
            m_ScrollPos.y = 0f;
            dI = dI.Parent;
        }
        FileInfo[] files = dI.GetFiles();
        // Content height leaves one spare row: 4 files at scale 1 give 5 * 50 = 250.
        m_ScrollViewRect.height = (files.Length + 1) * (50f * ScPlayEditor2.m_AdaptToScreen);
        m_ScrollPos = GUI.BeginScrollView(m_ScrollRectPos, m_ScrollPos, m_ScrollViewRect, alwaysShowHorizontal: false, alwaysShowVertical: false);
        for (int i = 0; i < files.Length; i++)
        {
            if (i == m_IndexSelected)
            {
                GUI.skin = FontManager.instance.m_SkinCBOBlue;
            }
            bool flag = false;
            // Each file must hold a JSON object with a "config" object; its data fills a fresh
            // prototype used only for the row label.
            Dictionary<string, object> dictionary = (Dictionary<string, object>)((Dictionary<string, object>)Json.Deserialize(FileUtility.LoadFileInTxt(files[i].FullName, false)))["config"];
            LevelPrototype levelPrototype = new LevelPrototype();
            levelPrototype.SetDataFromJson(dictionary, true);
            // Each row has an index button and a label button at a 50-pixel pitch; either one
            // counts as a click on the row.
            if (GUI.Button(new Rect(20f * ScPlayEditor2.m_AdaptToScreen, 10f * ScPlayEditor2.m_AdaptToScreen + (float)i * (50f * ScPlayEditor2.m_AdaptToScreen), 30f * ScPlayEditor2.m_AdaptToScreen, 40f * ScPlayEditor2.m_AdaptToScreen), i.ToString()))
            {
                flag = true;
            }
            if (GUI.Button(new Rect(60f * ScPlayEditor2.m_AdaptToScreen, 10f * ScPlayEditor2.m_AdaptToScreen + (float)i * (50f * ScPlayEditor2.m_AdaptToScreen), m_ScrollRectPos.width - 90f * ScPlayEditor2.m_AdaptToScreen, 40f * ScPlayEditor2.m_AdaptToScreen), levelPrototype.m_EqtLine.Print()))
            {
                flag = true;
            }
            if (flag)
            {
                if (m_IndexSelected != i)
                {
                    m_IndexSelected = i;
                    m_SelectedPath = files[i].FullName;
                    m_SelectedFileName = files[i].Name;
                    // The stored name drops ".txt" but is otherwise the file name as found.
                    m_SelectedFileName = m_SelectedFileName.Replace(".txt", "");
                }
                else
                {
                    // A second click on the selected row closes the panel first, then reports the
                    // chosen file's full path.
                    Clicked();
                    if (m_SelectFileSelectionFunc != null)
                    {
                        m_SelectFileSelectionFunc(files[i].FullName);
                    }
                }
            }
            // The blue skin set for the selected row is switched back to green after it, so only
            // that row is highlighted.
            if (i == m_IndexSelected)
            {
                GUI.skin = FontManager.instance.m_SkinCBOGreen;
            }
        }
        GUI.EndScrollView();
    }

    /// <summary>
    /// Lists m_LPto with the same header, layout and two-click selection as ParcourFichier. A
    /// second click closes the panel and hands the prototype object itself to m_SelectLvlPto.
    /// </summary>
    private void ParcourListePto()
    {
        if (GUI.Button(m_RectBtDossier, dI.Name) && !m_BlockRootDirectory)
        {
            m_SelectDirectory = true;
            m_SelectedPath = "";
            m_IndexSelected = -1;
            m_ScrollPos.y = 0f;
            dI = dI.Parent;
        }
        m_ScrollViewRect.height = (m_LPto.Count + 1) * (50f * ScPlayEditor2.m_AdaptToScreen);
        m_ScrollPos = GUI.BeginScrollView(m_ScrollRectPos, m_ScrollPos, m_ScrollViewRect);
        for (int i = 0; i < m_LPto.Count; i++)
        {
            if (i == m_IndexSelected)
            {
                GUI.skin = FontManager.instance.m_SkinCBOBlue;
            }
            bool flag = false;
            if (GUI.Button(new Rect(20f * ScPlayEditor2.m_AdaptToScreen, 10f * ScPlayEditor2.m_AdaptToScreen + (float)i * (50f * ScPlayEditor2.m_AdaptToScreen), 30f * ScPlayEditor2.m_AdaptToScreen, 40f * ScPlayEditor2.m_AdaptToScreen), i.ToString()))
            {
                flag = true;
            }
            if (GUI.Button(new Rect(60f * ScPlayEditor2.m_AdaptToScreen, 10f * ScPlayEditor2.m_AdaptToScreen + (float)i * (50f * ScPlayEditor2.m_AdaptToScreen), m_ScrollRectPos.width - 90f * ScPlayEditor2.m_AdaptToScreen, 40f * ScPlayEditor2.m_AdaptToScreen), m_LPto[i].m_EqtLine.Print()))
            {
                flag = true;
            }
            if (flag)
            {
                // A first click only moves the highlight; m_SelectedPath is not touched.
                if (m_IndexSelected != i)
                {
                    m_IndexSelected = i;
                }
                else
                {
                    Clicked();
                    if (m_SelectLvlPto != null)
                    {
                        m_SelectLvlPto(m_LPto[i]);
                    }
                }
            }
            if (i == m_IndexSelected)
            {
                GUI.skin = FontManager.instance.m_SkinCBOGreen;
            }
        }
        GUI.EndScrollView();
    }

    /// <summary>
    /// Lists the subfolders of dI, one label button per row. The header button is not drawn in this
    /// mode, so climbing up is possible only from file mode.
    /// </summary>
    private void ParcourDossier()
    {
        DirectoryInfo[] directories = dI.GetDirectories();
        m_ScrollViewRect.height = (directories.Length + 1) * (50f * ScPlayEditor2.m_AdaptToScreen);
        m_ScrollPos = GUI.BeginScrollView(m_ScrollRectPos, m_ScrollPos, m_ScrollViewRect);
        for (int i = 0; i < directories.Length; i++)
        {
            if (i == m_IndexSelected)
            {
                GUI.skin = FontManager.instance.m_SkinCBOBlue;
            }
            if (GUI.Button(new Rect(60f * ScPlayEditor2.m_AdaptToScreen, 10f * ScPlayEditor2.m_AdaptToScreen + (float)i * (50f * ScPlayEditor2.m_AdaptToScreen), m_ScrollRectPos.width - 90f * ScPlayEditor2.m_AdaptToScreen, 40f * ScPlayEditor2.m_AdaptToScreen), directories[i].Name))
            {
                if (i != m_IndexSelected)
                {
                    m_IndexSelected = i;

                }
                else
                {
                    // A second click enters the folder, switches to file mode, resets the
                    // selection and scroll, then reports the folder's full path.
                    dI = directories[i];
                    m_SelectDirectory = false;
                    m_IndexSelected = -1;
                    m_ScrollPos.y = 0f;
                    if (m_SelectDirectorySelectionFunc != null)
                    {
                        m_SelectDirectorySelectionFunc(dI.FullName);
                    }
                }
            }
            if (i == m_IndexSelected)
            {
                GUI.skin = FontManager.instance.m_SkinCBOGreen;
            }
        }
        GUI.EndScrollView();
    }
}
