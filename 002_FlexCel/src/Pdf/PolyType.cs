/*
 * Looks up a Scanbeam in a three-level table and applies it. The three indexes come from the class
 * of a found item, a value from the first item, and the first item's class via its VaryByResource
 * entry. TryAddArity, SelectAll, CreateMany and AddAcceptType size and fill the table in that
 * order, LineString supplies the VaryByResource entries, and Standard and BlockBlob must be set
 * before IsWhitespace runs.
 */
using System;
using FlexCel.Core;


namespace FlexCel.Pdf
{
	internal class PolyType : DualConverter
    { 
        public SetupFixture Standard;
        public SetupFixture BlockBlob;
        private VaryByResource[] TheContentType;
        private Scanbeam[][][] PluginType;
        internal void TryAddArity(int ProviderTypes)
        {
            PluginType = new Scanbeam[ProviderTypes][][];
        }
        internal void SelectAll(int CorDebug, int RegisterText)
        {
            PluginType[CorDebug] = new Scanbeam[RegisterText][];
        }
        internal void CreateMany(int NameKey, int WhenEmpty, int IsPreserveSig)
        {
            PluginType[NameKey][WhenEmpty] = new Scanbeam[IsPreserveSig];
        }
        internal void AddAcceptType(int Headliner, int MessageLog, int IndexCounters, Scanbeam OptionName)
        {
            PluginType[Headliner][MessageLog][IndexCounters] = OptionName;
        }
        internal void LineString(VaryByResource[] ShowTitleBar)
        {
            TheContentType = ShowTitleBar;
        }
        public override bool IsWhitespace(IconBarMargin Supplier, TypeCast NamespaceCount, int ItemBox, int[] EmptyMember, int WrappedMap, Int32Enum NoConflicts, ushort ValueIndex)
        {
            int ImageToken;
            // FromDocument with 8 puts into ImageToken the position of the item whose BlockBlob
            // class selects the outer table level; if it fails, there is no match.
            if (!Supplier.FromDocument(NoConflicts, 8, out ImageToken))
            {
                return false;
            }

            int DataSequences = BlockBlob.Normalize(Supplier.StaleQueries(ImageToken));
            if (DataSequences < 0 || DataSequences >= PluginType.Length)
            {
                return false;
            }

            // The first item's index in Standard picks the VaryByResource entry, which supplies
            // both the innermost index and the Scanbeam that is passed on.
            int PostDelayTime = Standard.Normalize(Supplier.StaleQueries(0));
            if (PostDelayTime < 0 || PostDelayTime >= TheContentType.Length)
            {
                return false;
            }

            ushort ShowTitleBar = TheContentType[PostDelayTime].InvalidMinute;
            OperatorInfo SizeArray = Supplier.StreamCopyTo(0);
            // Every index is range-checked so that bad data gives false rather than an exception;
            // ShowTitleBar is a ushort, so it only needs the upper-bound check.
            if (SizeArray.Underscores < 0 || SizeArray.Underscores >= PluginType[DataSequences].Length)
            {
                return false;
            }

            if (ShowTitleBar >= PluginType[DataSequences][SizeArray.Underscores].Length)
            {
                return false;
            }

            Scanbeam LoadColorState = PluginType[DataSequences][SizeArray.Underscores][ShowTitleBar];
            Scanbeam FontEncoding = TheContentType[PostDelayTime].StateExpandUp;
            // The chosen Scanbeam runs with StateExpandUp, the integer that
            // BitAccess.GetIntProperty derives from the item at ImageToken, WrappedMap, and
            // ImageToken.
            LoadColorState.MoveViewDown(FontEncoding, Supplier, BitAccess.GetIntProperty(Supplier.StaleQueries(ImageToken), EmptyMember), WrappedMap, ImageToken);
            return true;
        
        }
	}
}
