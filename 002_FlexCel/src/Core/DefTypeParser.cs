/*
 * Base for the significance-rounding functions. Its InitVars hook ignores a null array and
 * otherwise writes 1 into the second-to-last slot.
 */
namespace FlexCel.Core
{
    internal abstract class DefTypeParser : PersonalInfo
    {
        internal DefTypeParser(int AskForTitle, TParsedTokenKind InvalidEmail, TFunctionAndCache IfMatch) : base(AskForTitle, InvalidEmail, IfMatch) { }
        protected override void InitVars(ref double[] IsMainAssembly)
        {
            if (IsMainAssembly == null) return;
            // In the subclasses' reversed layout, that slot holds the significance for both two
            // and three arguments, so its default is 1.
            if (IsMainAssembly.Length > 1) IsMainAssembly[IsMainAssembly.Length - 2] = 1;
        }
    }
}
