/*
 * Picks and applies an UpdateCommand from a two-level table. GetJsonText finds an earlier position
 * through FromMemtable and maps that element's id through Enterprise to choose a row. It maps
 * element 0 through AutoSort to choose a QuartzThread record, whose Descendents chooses the
 * column, then calls ReadMapping with the record's NamedArguments. CreateContext, CheckIndices,
 * InternalDrop and IgnoreOutput must set up the table and records first.
 */
using FlexCel.Core;

#nullable disable

namespace FlexCel.Pdf
{
    internal class FnReader : SomethingC
    {
        public bool TheHeaders;
        public BoolLiteral AutoSort;
        public BoolLiteral Enterprise;
        QuartzThread[] SomeLocalTime;
        UpdateCommand[][] Status;

        internal FnReader(bool IsPublicAPI) : base()
        {

            TheHeaders = IsPublicAPI;
        }
        internal void CreateContext(int CurrentVal)
        {

            Status = new UpdateCommand[CurrentVal][];
        }
        internal void CheckIndices(int XamlSource, int OAuthVersion)
        {

            Status[XamlSource] = new UpdateCommand[OAuthVersion];
        }
        internal void InternalDrop(int HttpsRequired, int IsBsonNull, UpdateCommand IsPrimitive)
        {

            Status[HttpsRequired][IsBsonNull] = IsPrimitive;
        }
        internal void IgnoreOutput(QuartzThread[] TestContext)
        {

            SomeLocalTime = TestContext;
        }
        public override bool GetJsonText(MailService RevertToSelf, OneExtension Seconds, int SkipLockedRows, int[] Tenant, int LeftMost, CloudsEffect ElseToken, ushort IsNonUserCode)
        {

            // Each miss below, whether from FromMemtable or from any out-of-range index, returns
            // false before ReadMapping runs.
            if (!RevertToSelf.FromMemtable(ElseToken, IsNonUserCode, out int NewElement))
                return false;
            int i = Enterprise.EchoEntry(RevertToSelf.GetIndexer(NewElement));

            if (i < 0 || i >= Status.Length)
            {
                return false;
            }

            int i2 = AutoSort.EchoEntry(RevertToSelf.GetIndexer(0));

            if (i2 < 0 || i2 >= SomeLocalTime.Length)
            {
                return false;
            }

            ushort descendents = SomeLocalTime[i2].Descendents;

            // Rows can differ in length, since CheckIndices sizes each row separately.
            if (descendents >= Status[i].Length)
            {
                return false;
            }

            UpdateCommand command = Status[i][(int)descendents];
            UpdateCommand namedArguments = SomeLocalTime[i2].NamedArguments;
            command.ReadMapping(namedArguments, RevertToSelf, CryptoKeyRow.CanBeCloned(RevertToSelf.GetIndexer(NewElement), Tenant), LeftMost, NewElement);

            return true;
        }

    }
}
