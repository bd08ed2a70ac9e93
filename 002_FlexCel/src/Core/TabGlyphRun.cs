/*
 * Rounds a number to a multiple of a significance with StringCAPS.ReturnJob, with the flag fixed
 * false. It takes one or two arguments.
 */
namespace FlexCel.Core
{
    internal sealed class TabGlyphRun : DefTypeParser
    {
        internal TabGlyphRun(int ContextColumn, TParsedTokenKind NativeType, TFunctionAndCache IndentChars) : base(ContextColumn, NativeType, IndentChars) { }
        protected override object BinaryFold(double[] CONFUSED, bool MethodToken)
        {
            double number;
            double significance = 1;

            // Arguments are reversed: with two, index 1 is the number and index 0 the
            // significance. With one, the significance stays 1.
            if (CONFUSED.Length > 1)
            {
                number = CONFUSED[1];
                significance = CONFUSED[0];
            }
            else
            {
                number = CONFUSED[0];
            }

            // A zero significance or number gives 0 before ReturnJob divides. A number of 7 with
            // significance 2 gives 6, and -7 gives -8.
            if (significance == 0) return 0d;
            if (number == 0) return 0d;

            return StringCAPS.ReturnJob(significance, number, false);
        }
    }
}
