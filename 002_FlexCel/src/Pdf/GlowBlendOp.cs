/*
 * Looks up the text of each TPdfToken in a table that is filled once, at type initialization, from
 * the pdftokens resource. It also supplies the single line-feed string used as the line break in
 * output.
 */
using System;
using System.Text;

namespace FlexCel.Pdf
{
    internal static class GlowBlendOp
    {
        public static string TestRed(TPdfToken IsRemoveOn)
        {
            return AllExpressions[(int)IsRemoveOn];
        }

        private static string[] MapArea()
        {
            System.Resources.ResourceManager rm = new System.Resources.ResourceManager("FlexCel.Pdf.pdftokens", FlexCel.Core.CloudQueue.CloneStream());
            Array allAbreviations = FlexCel.Core.RequireJs.Redden(typeof(FlexCel.Pdf.TPdfToken));
            // Slots are indexed by token value, so every token value must be below 330; tokens
            // with no resource entry stay null.
            string[] allOps = new string[330];

            foreach (FlexCel.Pdf.TPdfToken t in allAbreviations)
            {
                string s = rm.GetString(t.ToString());
                allOps[(int)t] = s;
            }

            return allOps;
        }

        private static readonly string[] AllExpressions = MapArea();

        internal static readonly string InlineSwitch = '\n'.ToString();
    }
}
