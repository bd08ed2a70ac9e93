/*
 * Builds and reads a payload laid out as a flag at offset 0, a value at offset 2 and encoded text
 * from offset 4. The four-argument constructor sizes the array from the encoded text and sets the
 * flag. It then fills offset 2 from Address.CharArray or TCondFmtTemplate.DelayAction, depending
 * on AddressFamily, and writes the text last.
 */
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.XlsAdapter
{
    internal class NoOpJob : HexFixture
    {
        internal NoOpJob(int CommandSuffix, byte[] Version2, BindingInit MsGraphToken) 
            :base(CommandSuffix, Version2, MsGraphToken)
        {
        }

        internal NoOpJob(bool Orderer, string FirstRun, string CustomerName, bool AddressFamily)
            :base(91, FlexCel.Core.Combinator.SetItemsSource<byte>(), null)
        {
            if (CustomerName == null) CustomerName = string.Empty;
            QnAMakerResult dParam = new QnAMakerResult(Attendee.DumpResponse, CustomerName, null, false);
            // The array has to exist at full size before any TestDistinctId write. The 4 bytes
            // cover the fields at offsets 0 and 2.
            GrfStateBits = new byte[4 + dParam.SpecAbsTests()];


            OrderType = Orderer;

            if (AddressFamily)
            {
                // Null or empty writes 0. Text longer than four characters leaves offset 2 at the
                // zero the new array was created with.
                if (FirstRun == null || FirstRun.Length == 0)
                {
                    TestDistinctId(2, 0);
                }
                else
                    if (FirstRun.Length <= 4)
                    {
                        TestDistinctId(2, FlexCel.Core.Address.CharArray(FirstRun));
                    }
            }
            else
            {
                TrimRight(FirstRun);
            }
            dParam.TestNaN(GrfStateBits, 4);
        }

        internal bool OrderType
        {
            // Only the stored value 1 counts as true.
            get { return CreateMatch(0) == 1; }
            set
            {
                if (value)
                {
                    TestDistinctId(0, 1);
                    return;
                }
                TestDistinctId(0, 0);
            }
        }

        internal void TrimRight(string Param2)
        {
            if (Param2 == null || Param2.Length == 0) { TestDistinctId(2, 0); return; }
            TestDistinctId(2, TCondFmtTemplate.DelayAction(Param2));
        }

        internal int NameList
        {
            get { return CreateMatch(2); }
        }

        internal string SendEmails
        {
            get
            {
                string value; long charsRead;
                DoubleClass.CountOfOneItem(true, GrfStateBits, 4, false, 0, out value, out charsRead);
                return value;
            }
        }
    }

}
