namespace FlexCel.Core
{
    /// <summary>
    /// CEILING.PRECISE and ISO.CEILING: rounds up, toward positive infinity, to a multiple of the
    /// significance, which defaults to 1; the sign of the significance does not matter. The two
    /// functions give the same results; FLOOR.PRECISE (TabGlyphRun) is the same rounding down.
    /// </summary>
    internal sealed class OutlineEffect : DefTypeParser
    {
        /// <summary>
        /// True for ISO.CEILING, false for CEILING.PRECISE.
        /// </summary>
        internal readonly bool IsIso;

        internal OutlineEffect(int ArgCount, TParsedTokenKind Token, TFunctionAndCache Func, bool aIsIso) : base(ArgCount, Token, Func)
        {
            IsIso = aIsIso;
        }

        protected override object BinaryFold(double[] Args, bool Dates1904)
        {
            double number;
            double significance = 1;

            // Arguments are in reverse order, so index 1 is the number.
            if (Args.Length > 1)
            {
                number = Args[1];
                significance = Args[0];
            }
            else
            {
                number = Args[0];
            }

            if (significance == 0) return 0d;
            if (number == 0) return 0d;

            // Up for a positive number, toward zero for a negative one, as CEILING rounds.
            return TFChunkWriter.ParseOn(significance, number, false);
        }
    }
}
