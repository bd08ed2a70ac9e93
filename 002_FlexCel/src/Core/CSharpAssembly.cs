/*
 * Rounds a number to a multiple of a significance through StringCAPS.ReturnJob. It takes one, two
 * or three arguments.
 */
namespace FlexCel.Core
{
    internal sealed class CSharpAssembly : DefTypeParser
    {
        internal CSharpAssembly(int Validator, TParsedTokenKind OnlyInC, TFunctionAndCache InSendBytes) : base(Validator, OnlyInC, InSendBytes) { }
        protected override object BinaryFold(double[] LineNumbers, bool Warning)
        {
            double number;
            double significance = 1;
            bool roundUp = false;

            // Arguments are reversed. With three, index 2 is the number, 1 the significance and 0
            // the flag. With two, the flag stays false. With one, the significance stays 1.
            if (LineNumbers.Length > 2)
            {
                number = LineNumbers[2];
                significance = LineNumbers[1];
                roundUp = LineNumbers[0] != 0;
            }
            else if (LineNumbers.Length > 1)
            {
                number = LineNumbers[1];
                significance = LineNumbers[0];
            }
            else
            {
                number = LineNumbers[0];
            }

            // A zero significance or zero number gives 0 before ReturnJob, which divides by the
            // significance.
            if (significance == 0) return 0d;
            if (number == 0) return 0d;

            // ReturnJob takes the significance first. A number of 7 with significance 2 gives 6,
            // because a positive number always selects its flooring branch.
            return StringCAPS.ReturnJob(significance, number, roundUp);
        }
    }
}
