using System;
namespace FlexCel.Core
{
    internal static class RegisterModel
    {
        /// <summary>
        /// Finds all matches of a very simple regular expresion.
        /// </summary>
        /// <param name="regExp">Only supports ? and *, where * only can appear once.</param>
        /// <param name="s">String to search.</param>
        /// <param name="start">Start index.</param>
        /// <param name="withTilde">Array of bools that says if the string to search at one position start a '~'.</param>
        private static AXmlObject FindRefExp(string regExp, string s, int start, bool[] withTilde)
        {
            AXmlObject Strings = new AXmlObject();
            // Tries every start where the whole pattern still fits inside s; each match records
            // inclusive first and last positions.
            for (int j = start; j < s.Length - regExp.Length + 1; j++)
            {
                bool found = true;
                for (int i = 0; i < regExp.Length; i++)
                {
                    // A '?' matches any character unless a '~' marked it, in which case it must
                    // match literally.
                    if (withTilde[i] || regExp[i] != '?')
                        if (regExp[i] != s[j + i]) { found = false; break; }
                }

                if (found) Strings.Add(new CustomDateTime(j, j + regExp.Length - 1));
            }
            return Strings;
        }

        /// <summary>
        /// Finds the regExp in s. RegExp uses *, ?, *  only once.
        /// </summary>
        /// <returns>The positions of all the matches.</returns>
        private static AXmlObject FindCaps(string regExp, string s, int start)
        {
            bool[] withTilde = new bool[regExp.Length];
            int i = 0;
            while (i < regExp.Length)
            {
                // The tilde is removed, and the index then steps past the escaped character.
                // withTilde keeps indexes of the pattern without tildes, so only the escaped
                // character's slot is marked.
                if (regExp[i] == '~')
                {
                    withTilde[i] = true;
                    regExp = regExp.Remove(i, 1);
                    i++;
                    continue;
                }

                if (regExp[i] == '*')
                {
                    // The text before the first '*' is matched literally, the rest is matched
                    // recursively, and pairs are joined only when the tail starts after the head
                    // ends.
                    AXmlObject part1 = FindRefExp(regExp.Substring(0, i), s, start, withTilde);
                    AXmlObject part2 = FindCaps(regExp.Substring(i + 1), s, start);

                    AXmlObject Strings = new AXmlObject();
                    for (int j = 0; j < part1.Count; j++)
                        for (int k = 0; k < part2.Count; k++)
                            if (part1[j].ReconnInfo < part2[k].Ifaces)
                                Strings.Add(new CustomDateTime(part1[j].Ifaces, part2[k].ReconnInfo));
                    return Strings;
                }
                i++;
            }

            return FindRefExp(regExp, s, start, withTilde);
        }

        internal static int FromUrl(string pattern, string searchForIn, int fromIndex)
        {
            AXmlObject matches = FindCaps(pattern, searchForIn, fromIndex);
            if (matches.Count > 0) return matches[0].Ifaces;
            return -1;
        }

        internal static bool GetMetadata(string pattern, string searchIn)
        {
            AXmlObject startMatches = FindCaps(pattern, searchIn, 0);
            for (int i = 0; i < startMatches.Count; i++)
            {
                if (startMatches[i].Ifaces > 0) return false;
                // A whole match must start at 0 and end at the last character; any match starting
                // later rules out every remaining one.
                if (startMatches[i].ReconnInfo == searchIn.Length - 1) return true;
            }
            return false;
        }
    }
}
