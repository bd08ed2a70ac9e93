/*
 * Font fallback choice: an unlicensed-font action and an optional font name, where a null or empty
 * name resolves to Arial.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal struct Method
    {
        public TUnlicensedFontAction PftPositive;
        public string BaseDate;

        internal string GetHRESULT()
        {
            if (!string.IsNullOrEmpty(BaseDate))
                return BaseDate;

            return "Arial";
        }

        internal static Method SkipCString()
        {
            // The default raises an error and carries no name.
            return new Method() { PftPositive = TUnlicensedFontAction.Error, BaseDate = null };
        }
    }
}
