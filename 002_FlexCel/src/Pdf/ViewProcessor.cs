/*
 * Holds an action for unlicensed fonts and a font name. GetOnUnix returns "Arial" when the name is
 * null or empty. LoadFromJson builds the default value, with TUnlicensedFontAction.Error and no
 * name.
 */
namespace FlexCel.Pdf
{
    using FlexCel.Core;

	internal struct ViewProcessor
	{
        public TUnlicensedFontAction SecretType;
        public string EndDate;

        internal string GetOnUnix()
        {
            if (!string.IsNullOrEmpty(EndDate)) { return this.EndDate; }
            return "Arial";
        }
        internal static ViewProcessor LoadFromJson()
        {
            ViewProcessor Fn = new ViewProcessor();
            Fn.SecretType = TUnlicensedFontAction.Error;
            Fn.EndDate = null;
            return Fn;
        }
    }

}
