namespace FlexCel.Core
{
    /// <summary>
    /// Abstract base for two-argument functions that round a number to a given count of digits. A
    /// subclass supplies the integer rounding step in TestQueryNin, and ParseNew scales the number
    /// by powers of ten around that call.
    /// </summary>
    internal abstract class MyLogger: LambdaMethod
    {
        protected abstract double TestQueryNin(double BufferSize);

        internal MyLogger(TParsedTokenKind LevelOrdinal, TFunctionAndCache DefaultRadius): base(2, LevelOrdinal, DefaultRadius)
        {
        }

        protected override object ParseNew(double[] DBPassword, bool ZoomIn)
        {
            int ret;
            TFlxFormulaErrorValue err;
            // The first argument is the digit count; the second is the number to round.
            if (!TParsedToken.SpecTestSub(DBPassword[0], out ret, out err)) return err;

            double realNum = DBPassword[1];

            double num = realNum;
            double mult = 1;

            if (ret >= 0)
            {
                double ret1 = TestQueryNin(realNum);

                for (int i = 0; i < ret; i++)
                {
                    // Once the scaled value is already unchanged by TestQueryNin, the original is
                    // returned, so no further scaling is needed. With digits 2, value 1.234 and a
                    // truncating subclass, the steps are 1, 12, 123, and the result is 123 * 0.01
                    // = 1.23.
                    if (ret1 == num) return realNum;

                    num *=10;
                    mult /=10;
                    ret1 = TestQueryNin(num);
                }
                return ret1 * mult;
            }

            // A negative digit count rounds left of the decimal point. With digits -2 the number
            // is divided by 100 before TestQueryNin, and the result is multiplied by 100.
            for (int i = 0; i > ret; i--)
            {
                num /=10;
                mult *=10;
            }

            return TestQueryNin(num) * mult;
        }
    }
}
