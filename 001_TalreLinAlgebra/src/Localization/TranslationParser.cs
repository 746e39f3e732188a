/*
 * Turns the text of a translation file into a key-to-text map, with one key=value entry per line
 * and lines starting with # or //, or left blank, skipped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

namespace TalreLin.Algebra.Localization
{
    public class TranslationParser
    {
        static readonly char[] SEP = new char[] { '=' };

        internal static Dictionary<string, string> parse(string text)
        {
            Dictionary<string, string> map = new Dictionary<string, string>();
            StringReader reader = new StringReader(text);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                if (line.StartsWith("#") || line.StartsWith("//") || line.Trim().Length == 0)
                {
                    // Ignore this
                }
                else
                {
                    // Splits at the first '=' only, so values may contain '='; keys and values are
                    // kept untrimmed.
                    string[] parts = line.Split(SEP, 2);
                    if (parts.Length != 2)
                    {
                        Debug.Log("Failed to parse <" + line + ">");
                    }
                    else
                    {
                        if (map.ContainsKey(parts[0]))
                        {
                            // A duplicate key throws and stops the loading of the whole file.
                            throw new Exception("Duplicated key " + parts[0]);
                        }
                        // A backslash followed by n in the value becomes a real newline.
                        map.Add(parts[0], parts[1].Replace("\\n", "\n"));
                    }
                }
            }
            return map;
        }
    }
}
