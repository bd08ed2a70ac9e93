/*
 * Maps each TPdfToken value to its text, loaded once from the embedded pdftokens resource when the
 * class is first used; GetString then indexes that table by the enum's integer value.
 */
namespace FlexCel.Pdf
{
    [FlexCel.Core.Keep]
    internal static class TPdfTokens
    {
        public static string GetString(TPdfToken Code)
        {
            return Tokens[(int)Code];
        }

        private static string[] InitTokens()
        {
            System.Resources.ResourceManager Names = new System.Resources.ResourceManager("FlexCel.Pdf.pdftokens", FlexCel.Core.AssemblyHelper.GetFlexCelAssembly());
            var codes = FlexCel.Core.BaseType.EnumGetValues<TPdfToken>();

            // Every TPdfToken value must be below 342, or this indexing throws.
            string[] res = new string[342];
            foreach (TPdfToken code in codes)
            {
                string token = Names.GetString(code.ToString());
                // A missing entry throws during static initialization, so the class becomes
                // unusable.
                if (token == null) throw new System.Exception("Token not found: " + code.ToString());
                res[(int)code] = token;
            }
            return res;
        }

        private static readonly string[] Tokens = InitTokens();

        internal static readonly string NewLine = '\n'.ToString();
    }
}
