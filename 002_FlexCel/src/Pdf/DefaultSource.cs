/*
 * Writes key/value entries of PDF dictionaries on top of the ListComparer byte writers. Invert and
 * ProcessSend open and close the dictionary, and the entries written between them add no line
 * breaks of their own.
 */
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Helper methods to write a pdf dictionary.
    /// </summary>
    internal class DefaultSource : ListComparer
    {
        #region Methods
        public static void Invert(ModuleWriter stw)
        {
            ListComparer.GetStartOfRun(stw, TPdfTokens.GetString(TPdfToken.StartDictionary));
        }

        public static void ProcessSend(ModuleWriter stw)
        {
            ListComparer.UpdateRelease(stw, TPdfTokens.GetString(TPdfToken.EndDictionary));
        }

        public static void InitResolver(ModuleWriter stw, TPdfToken key, string value)
        {
            ListComparer.GetStartOfRun(stw, TPdfTokens.GetString(key) + " " + value);
        }

        public static void RemoveLine(ModuleWriter stw, TPdfToken key, string value)
        {
            // The value goes between the open and close string tokens through XMLBody, so text
            // with any character above 127 is written as UTF-16.
            ListComparer.GetStartOfRun(stw, TPdfTokens.GetString(key) + TPdfTokens.GetString(TPdfToken.OpenString));

            ListComparer.XMLBody(stw, value);

            ListComparer.GetStartOfRun(stw, TPdfTokens.GetString(TPdfToken.CloseString));
        }

        public static void CloneAndSet(ModuleWriter stw, TPdfToken key, int value)
        {
            InitResolver(stw, key, OtherDest.EmitSideEffect(value));
        }
        internal static void TestOneMinute(ModuleWriter stw, TPdfToken key, TPdfToken value)
                {
                    string s1 = TPdfTokens.GetString(key);
                    string s2 = TPdfTokens.GetString(value);
                    // A value token whose text starts with '/' follows the key directly, as in a
                    // pair of names; any other value gets a separating space. s2 must not be
                    // empty.
                    if (s2[0] != '/') s1 += " ";
                    ListComparer.GetStartOfRun(stw, s1 + s2);
                }
       #endregion

    }
}
