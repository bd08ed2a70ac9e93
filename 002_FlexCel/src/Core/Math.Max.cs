/*
 * Node with four integer fields, each paired with a flag; a set flag keeps its field fixed when
 * offsets are applied. The constructor passes the fields through TypeParameters.GetTitle or
 * MakeRequestFor. DoBothEdges returns a shifted CloudBlockBlob, MyMethod shifts this node in
 * place, and NtlmEmailTest copies it through the constructor again.
 */
using FlexCel.Core;
using System;

namespace FlexCel.Core
{
    internal sealed class CV_VTS_desc : CloudBlockBlob
    {
        internal CV_VTS_desc(FieldGetter IsEmptyChanged, int AliasToken, int ListenPort, bool DatabaseReset, bool ShadowSize, int ModulesFolder, int IsNLogPresent, bool ServerTimeout, bool NewImageHeight, PrimitiveType ListBox)
            : base(IsEmptyChanged, TypeParameters.GetTitle(AliasToken, DatabaseReset, ListBox), TypeParameters.MakeRequestFor(ListenPort, ShadowSize, ListBox), DatabaseReset, ShadowSize,
            TypeParameters.GetTitle(ModulesFolder, ServerTimeout, ListBox), TypeParameters.MakeRequestFor(IsNLogPresent, NewImageHeight, ListBox), ServerTimeout, NewImageHeight) { }


        /// <summary>
        /// With AllModes false, the three values are added and passed to AtomDollar3 with
        /// EpochManager. Example: 5, 2 and 1 are passed as 8.
        /// </summary>
        internal override int TraceTest(int AuthorSummary, bool AllModes, bool StatusCode, int Option, int CultureName)
        {
            if (AllModes) return base.TraceTest(AuthorSummary, AllModes, StatusCode, Option, CultureName);
            return TypeParameters.AtomDollar3(AuthorSummary + Option + CultureName, PrimitiveType.EpochManager);
        }


        /// <summary>
        /// Same rule as TraceTest, but through GetTableInfo, when ArgExpr is false.
        /// </summary>
        internal override int TestAppendText(int CatchToken, bool ArgExpr, bool ABoolean, int ParseUseMaster, int VimData)
        {
            if (ArgExpr) return base.TestAppendText(CatchToken, ArgExpr, ABoolean, ParseUseMaster, VimData); ;
            return TypeParameters.GetTableInfo(CatchToken + ParseUseMaster + VimData, PrimitiveType.EpochManager);
        }


        internal override bool RawImage { get { return true; } }
        /// <summary>
        /// Unless AddHorzJoin returns true, the kind moves two values down in FieldGetter's
        /// numbering.
        /// </summary>
        internal override void GetCurrentChar() { if (AddHorzJoin()) return; YyGindex = (FieldGetter)((int)YyGindex + -2); }
        /// <summary>
        /// The new kind is the current kind's byte value minus 8, so 50 becomes 42. Prefixes and
        /// Property2 move by AnotherThing, and WriteFloat and Services by ConnectionId, each only
        /// when its flag is clear.
        /// </summary>
        internal override TypeParameters DoBothEdges(int AnotherThing, int ConnectionId, PrimitiveType OptionalInput) { int g = (Byte)TypeMap + 37 - 45; int a = Indirect ? Prefixes : TypeParameters.AtomDollar3(Prefixes + AnotherThing, OptionalInput); int b = DotNet4List ? WriteFloat : TypeParameters.GetTableInfo(WriteFloat + ConnectionId, OptionalInput); int c = Finished ? Property2 : TypeParameters.AtomDollar3(Property2 + AnotherThing, OptionalInput); int e = Assemblies ? Services : TypeParameters.GetTableInfo(Services + ConnectionId, OptionalInput); return new CloudBlockBlob((FieldGetter)g, a, b, Indirect, DotNet4List, c, e, Finished, Assemblies); }
        /// <summary>
        /// Each field whose flag is clear takes its offset and goes through GetTitle or
        /// MakeRequestFor again; the change is made on this node.
        /// </summary>
        internal override void MyMethod(int TokenEndpoint, int OpenWindows, PrimitiveType DelegateType) { if (!Indirect) Prefixes = TypeParameters.GetTitle(Prefixes + TokenEndpoint, Indirect, DelegateType); if (!DotNet4List) WriteFloat = TypeParameters.MakeRequestFor(WriteFloat + OpenWindows, DotNet4List, DelegateType); if (!Finished) Property2 = TypeParameters.GetTitle(Property2 + TokenEndpoint, Finished, DelegateType); if (!Assemblies) Services = TypeParameters.MakeRequestFor(Services + OpenWindows, Assemblies, DelegateType); }
        internal override HomeAddress NtlmEmailTest() { return new CV_VTS_desc(YyGindex, Prefixes, WriteFloat, Indirect, DotNet4List, Property2, Services, Finished, Assemblies, PrimitiveType.EpochManager); }
    }
}
