/*
 * Rounds a number to a multiple of a significance through TFChunkWriter.ParseOn. It takes one, two
 * or three arguments.
 */
namespace FlexCel.Core
{
    internal sealed class SomeInput : DefTypeParser
    {
        internal SomeInput(int StateMachine, TParsedTokenKind Producttitle, TFunctionAndCache Hotels) : base(StateMachine, Producttitle, Hotels) { }
        protected override object BinaryFold(double[] SourcePath, bool Parent)
        {
            double number;
            double significance = 1;
            bool roundUp = false;

            // Arguments are reversed. With three, index 2 is the number, 1 the significance and 0
            // the flag. With two, the flag stays false. With one, the significance stays 1.
            if (SourcePath.Length > 2)
            {
                number = SourcePath[2];
                significance = SourcePath[1];
                roundUp = SourcePath[0] != 0;
            }
            else if (SourcePath.Length > 1)
            {
                number = SourcePath[1];
                significance = SourcePath[0];
            }
            else
            {
                number = SourcePath[0];
            }

            // A zero significance or zero number gives 0 before ParseOn, which divides by the
            // significance.
            if (significance == 0) return 0d;
            if (number == 0) return 0d;

            // ParseOn takes the significance first. A number of 7 with significance 2 gives 8,
            // because a positive number always selects its away-from-zero branch.
            return TFChunkWriter.ParseOn(significance, number, roundUp);
        }
    }
}
