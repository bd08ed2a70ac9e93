/*
 * Defines a rule-table entry and the rule kinds stored in it. TypeInfoSpecs holds an ordered
 * NotResponded array of SomethingC rules, plus two values that are passed along when the rules
 * run. Each OutRec kind first maps element 0 of the MailService through Previous and declines on a
 * negative result. After that, ConcreteObject adds a delta, GreenFoo substitutes a value,
 * CommentBug hands over an array, and JsonObject matches a following sequence through GetCommand.
 */
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Pdf
{
internal class TypeInfoSpecs
    {
                internal ushort MarkerPen;
        internal ushort CurrentCall;
        internal SomethingC[] NotResponded;

                /// <summary>
                /// Replaces any existing rules; DeleteEmail must come after this, and slots left
                /// unset stay null, which callers skip.
                /// </summary>
                public void HasInterfaces(int QueryResult) => NotResponded = new SomethingC[QueryResult];

                        public void DeleteEmail(int ItemType, SomethingC Co2emission) => NotResponded[ItemType] = Co2emission;

                /// <summary>
                /// True only when the caller passes true and MarkerPen is exactly 8; Indexed uses
                /// this to choose its traversal loop.
                /// </summary>
                public bool CreateSubList(bool OnceOnly) => OnceOnly && MarkerPen == 8;
            }

internal abstract class SomethingC
    {
        /// <summary>
        /// Nesting limit: MyClass throws once the depth exceeds 100, so depth 100 still runs.
        /// </summary>
        public const int SearchTextBox = 100;

                    /// <summary>
                    /// Both defaults decline, so a subclass that overrides only one method never
                    /// matches through the other.
                    /// </summary>
                    public virtual bool AfterStart(MailService MergeLayerDown, OneExtension QueueCount, int HasFields, CloudsEffect PolicyUrl, ushort CurrentPalette) => false;

                    public virtual bool GetJsonText(MailService DailyToken, OneExtension SUCCEEDED, int BaseUrl,
            int[] BlargMinus2, int BeginRegexType, CloudsEffect PrimaryKey, ushort IsRoot) => false;
            }

internal abstract class OutRec : SomethingC
    {
        /// <summary>
        /// Tested against element 0 by each subclass here; most of them also use the non-negative
        /// result as an index into their own table.
        /// </summary>
        internal BoolLiteral Previous;
        }
internal class ConcreteObject : OutRec
    {
        public int RelyingParty;

        public override bool AfterStart(MailService TotalSize, OneExtension RotateCCW, int HasSetter, CloudsEffect NumberOfHits, ushort SetOnly)
        {
            var TheType = Previous.EchoEntry(TotalSize.GetIndexer(0));
            if (TheType < 0) return false;

            // The ushort cast wraps in the default unchecked context: element 0 at 65535 plus a
            // RelyingParty of 2 stores 1.
            TotalSize.Substitute2(0, (ushort)(TotalSize.GetIndexer(0) + RelyingParty));
            return true;
        }
    }
internal class GreenFoo : OutRec
    {
        private int[] PrepareAck;

                internal void FatalTest(int RootNode) => PrepareAck = new int[RootNode];

                internal void AssertMap(int RequestedScope, short BodyExpression) => PrepareAck[RequestedScope] = BodyExpression;

        public override bool AfterStart(MailService LongValue, OneExtension SubProp, int RefireCount, CloudsEffect IsCaptured, ushort SystemState)
        {
            var UsedType = Previous.EchoEntry(LongValue.GetIndexer(0));
            // An index past the size set by FatalTest declines the rule instead of throwing; a
            // stored short such as -1 is written as 65535.
            if (UsedType < 0 || UsedType >= PrepareAck.Length) return false;

            LongValue.Substitute2(0, (ushort)PrepareAck[UsedType]);
            return true;
        }
    }
internal class CommentBug : OutRec
    {
        private ushort[][] FixedVariable;

                internal void OptionalAmount(int StaticName) => FixedVariable = new ushort[StaticName][];

                internal void CreateLogger(int DialogName, ushort[] ByKeyword) => FixedVariable[DialogName] = ByKeyword;

        public override bool AfterStart(MailService Password, OneExtension ConnectFailure, int WhereKeyword, CloudsEffect CharValue, ushort IsReuseSlot)
        {
            var LoggedType = Previous.EchoEntry(Password.GetIndexer(0));
            if (LoggedType < 0 || LoggedType >= FixedVariable.Length) return false;

            Password.ReadInt16(0, FixedVariable[LoggedType]);
            return true;
        }
    }

internal struct GetCommand
    {
        public ushort LoRange;
        public ushort[] NoStartDate;

        public GetCommand(ushort[] WhatsNearby, ushort UserInfo)
        {
            LoRange = UserInfo;
            NoStartDate = WhatsNearby;
        }

        /// <summary>
        /// Matches NoStartDate from position BreakAfter onward, stepping over positions where
        /// MaskAvg is true without consuming pattern elements. The length counts from position 0:
        /// with BreakAfter 1, a two-element pattern and one skipped position in between, iStr ends
        /// at 3 and the length is 3 - 1 + 2 = 4.
        /// </summary>
        internal bool ReadOverrides(MailService DesiredWidth, int BreakAfter, CloudsEffect EndCount, ushort ActiveDocument, out int UndoPrimitives)
            {
                UndoPrimitives = 0;
                // Early rejection that assumes no skipped positions; ResponseRead returning true
                // at any checked position fails the match.
                if (DesiredWidth.ResponseRead(BreakAfter + NoStartDate.Length - 1)) return false;
                int bIndex = 0;
                int iStr = BreakAfter - 1;
                while (bIndex < NoStartDate.Length)
                {
                    ++iStr;
                    if (DesiredWidth.ResponseRead(iStr)) return false;
                    ushort ch = DesiredWidth.GetIndexer(iStr);
                    if (EndCount.MaskAvg(ch, ActiveDocument))
                    {
                        continue;
                    }
                    if (NoStartDate[bIndex] != ch) return false;
                    bIndex++;
                }

                UndoPrimitives = iStr - BreakAfter + 2;
                return true;
            }
    }
internal class JsonObject : OutRec
    {
        private GetCommand[][] SourceBinding;

                /// <summary>
                /// Setup order: GetKeyword first, then ListFromYaml for each group, then HoldItem
                /// for each command.
                /// </summary>
                internal void GetKeyword(int PocoProperty) => SourceBinding = new GetCommand[PocoProperty][];
        internal void ListFromYaml(int FinalValue, int KnownTypeCode) => SourceBinding[FinalValue] = new GetCommand[KnownTypeCode];
        internal void HoldItem(int Restore, int SpaDeepTissue, ushort[] ZoomComboBox, ushort Nester) => SourceBinding[Restore][SpaDeepTissue] = new GetCommand(ZoomComboBox, Nester);

        public override bool AfterStart(MailService IsDictionary, OneExtension IsNestedFamily, int WrittenEvents, CloudsEffect SyntaxErrors, ushort CheckpointData)
        {
            var TheFieldType = Previous.EchoEntry(IsDictionary.GetIndexer(0));
            if (TheFieldType < 0 || TheFieldType >= SourceBinding.Length) return false;

            GetCommand[] g = SourceBinding[TheFieldType];
            for (int i = 0; i < g.Length; i++)
            {
                int newPos;
                // Matching starts at position 1, and the first command that matches wins, so
                // command order sets priority.
                if (g[i].ReadOverrides(IsDictionary, 1, SyntaxErrors, CheckpointData, out newPos))
                {
                    // The span passed is element 0 plus the pattern, while newPos also counts any
                    // skipped positions.
                    IsDictionary.ReOpenDb(0, newPos, g[i].NoStartDate.Length + 1, g[i].LoRange, SyntaxErrors, CheckpointData);
                    return true;
                }
            }
            return false;
        }
    }

}
