/*
 * Keeps a TextMesh on the same object showing the localized text for Key. With m_UseTextMgr set,
 * Start fetches the text from the injected TextManager, and Update checks the current language
 * each frame and fetches it again only when the language changes. SetText wraps the text with
 * BreakLine before writing it.
 */
using UnityEngine;

namespace TalreLin.Algebra.Localization
{
    public class TextMeshLocalizer : MonoBehaviour
    {

        private void Start()
        {
            if (m_UseTextMgr)
            {
                m_LastTextMgrLanguage = appStatusManager.GetCurrentLanguage();
                SetText(textManager.Get(Key));
            }

        }

        /// <summary>
        /// Both fields are filled by Zenject injection, which must happen before Start uses them.
        /// </summary>
        [global::Zenject.Inject]
        private TalreLin.Algebra.App.AppStatusManager appStatusManager;
        [global::Zenject.Inject]
        private TalreLin.Algebra.Localization.TextManager textManager;

        private void Update()
        {
            TextManager.Language textMgrLanguage = appStatusManager.GetCurrentLanguage();
            if (m_UseTextMgr && textMgrLanguage != m_LastTextMgrLanguage)
            {
                m_LastTextMgrLanguage = appStatusManager.GetCurrentLanguage();
                SetText(textManager.Get(Key));
            }
        }

        public void SetText(string _Text)
        {
            string str = BreakLine(_Text, NbrMaxCharPerLine);
            GetComponent<TextMesh>().text = str;

        }

        public string Key = "";
        public bool m_UseTextMgr = true;


        /// <summary>
        /// With the default of 0, every space or newline becomes a line break in BreakLine.
        /// </summary>
        public int NbrMaxCharPerLine = 0;


        public string BreakLine(string text, int maxCharsInLine)
        {

            int numOfCharsInCurrLine = 0;
            System.Text.StringBuilder newStrBuilder = new System.Text.StringBuilder();

            int indexOfLine = 1;
            // Words are split on spaces and newlines; indexOfLine points at the word after the
            // current separator.
            string[] strArray = text.Split(new char[] { ' ', '\n' });

            for (int i = 0; i < text.Length; i++)
            {

                char currentChar = text[i];
                int nextWordSize = 0;
                if (strArray.Length > indexOfLine)
                {
                    nextWordSize = strArray[indexOfLine].Length;
                }
                if (char.IsWhiteSpace(currentChar))
                {
                    indexOfLine++;
                }

                if (char.IsWhiteSpace(currentChar) || currentChar == '\n')
                {
                    // A separator becomes a line break when the current line plus the next word
                    // reaches the limit: for "aa bb cc" with 5, the first space gives 2 + 2 = 4
                    // and stays, the second gives 5 + 2 = 7 and breaks, giving "aa bb" and "cc".
                    if (numOfCharsInCurrLine + nextWordSize >= maxCharsInLine)
                    {
                        AppendLine(newStrBuilder);
                        numOfCharsInCurrLine = 0;
                        continue;
                    }
                }

                if (currentChar == '\n')
                {
                    AppendLine(newStrBuilder);
                    numOfCharsInCurrLine = 0;
                }
                else
                {
                    newStrBuilder.Append(currentChar);
                    numOfCharsInCurrLine++;
                }


            }

            return newStrBuilder + "";
        }

        private static System.Text.StringBuilder AppendLine(System.Text.StringBuilder builder)
        {
            return builder.AppendLine();
        }

        TextManager.Language m_LastTextMgrLanguage;
    }
}
