/*
 * String helpers for parsing expressions: they strip whitespace, split off the first parenthesised
 * block, and split parameters on ';' outside parentheses.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace TalreLin.Algebra.Utilities
{
    //  quick hack to replace Regex
    public class StringUtility
    {
        public static string RemoveAllWhite(string _str)
        {
            if (_str == null)
            {
                return null;
            }

            StringBuilder strBldr = new StringBuilder(_str.Length);
            foreach (char c in _str)
            {
                // Only space, tab and newline are dropped; a carriage return or other Unicode
                // whitespace is kept.
                if (c != ' ' && c != '\t' && c != '\n')
                {
                    strBldr.Append(c);
                }
            }
            return strBldr.ToString();
        }

        //  _before, rien si le premier char est '('
        //  on prend tous dans ce cas la.
        //  _inside
        //  _after
        //  parse le '(' ')'
        public static bool FindBracketBloc(ref string _before, ref string _inside, ref string _after, string _str)
        {
            // The first '(' starts the block, and a depth counter finds its matching ')':
            // "a(b(c))d" gives before "a", inside "b(c)" and after "d". _before is already set
            // when false is returned for an unclosed block, while the other two are left
            // untouched.
            int id = _str.IndexOf('(');

            if (id == -1)
            {
                return false;
            }

            _before = _str.Substring(0, id);
            id++;
            StringBuilder builder = new StringBuilder();
            int nbLevelIn = 1;
            while (id < _str.Length)
            {
                if (_str[id] == '(')
                {
                    nbLevelIn++;
                }
                if (_str[id] == ')')
                {
                    nbLevelIn--;
                    if (nbLevelIn == 0)
                    {
                        break;
                    }
                }
                builder.Append(_str[id]);
                id++;
            }
            // With no matching ')', the bloc is not closed and false is returned.
            if (nbLevelIn != 0)
            {
                return false;
            }
            id++;
            _inside = builder.ToString();
            // After a closing ')' at the very end, id equals the length, which Substring accepts,
            // giving an empty _after.
            _after = _str.Substring(id);
            return true;
        }

        /// <summary>
        /// Splits on ';' only at depth 0: "a;f(b;c);d" gives "a", "f(b;c)" and "d". An empty string
        /// yields one empty item, and a trailing ';' adds an empty last item.
        /// </summary>
        public static List<string> FindParam(string _str)
        {
            List<string> Param = new List<string>();
            string param;
            int cr = 0;
            int find = 0;

            for (int i = 0; i < _str.Length; i++)
            {
                if (_str[i] == '(')
                {
                    cr++;
                }
                if (_str[i] == ')')
                {
                    cr--;
                }
                if (_str[i] == ';' && cr == 0)
                {
                    param = _str.Substring(find, i - find);
                    Param.Add(param);
                    find = i + 1;

                }
            }

            param = _str.Substring(find, _str.Length - find);
            Param.Add(param);

            return Param;
        }
    }
}
