/*
 * Performer gives record classes a common base that adds nothing to TXlsRecord, and ExitStatement,
 * MvxException, VaryByResource, HostMetaProxy, JoinClause and MyObject derive from it, with only
 * ExitStatement reading its own fields. BatchSample holds up to five optional records of different
 * types and treats them as one unit when saving: DetermineRole gives their combined size and
 * ParseAstType writes them out. Both methods go over the same members in the same order and skip
 * the same null ones, so they stay in step.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class Performer:TXlsRecord
	{
		#region Constructors
		internal Performer(int aXFId, byte[] data, TContinueRecord aXfc): base(aXFId, data, aXfc)
		{}

		#endregion
	}

	internal class ExitStatement: Performer
	{
		internal ExitStatement(int aXFId, byte[] data, TContinueRecord aXfc): base(aXFId, data, aXfc){}

		/// <summary>
		/// The four properties read and write consecutive values at offsets 0, 2, 4 and 6 of the
		/// record data through GenericEnum and IsTable, so each value takes two bytes and they
		/// don't overlap.
		/// </summary>
		internal int MnemonicString 
		{
			get {return GenericEnum(0);}
			set {IsTable(0, value);}
		}

		internal int ImportBaseline
		{
			get {return GenericEnum(2);}
			set {IsTable(2, value);}
		}
		internal int ImportSpecialResult
		{
			get {return GenericEnum(4);}
			set {IsTable(4, value);}
		}

		internal int WindowName
		{
			get {return GenericEnum(6);}
			set {IsTable(6, value);}
		}
	}

	internal class MvxException: Performer
	{
		internal MvxException(int aXFId, byte[] data, TContinueRecord aXfc): base(aXFId, data, aXfc){}

	}

	internal class VaryByResource: Performer
	{
		internal VaryByResource(int aXFId, byte[] data, TContinueRecord aXfc): base(aXFId, data, aXfc){}
	}

	internal class HostMetaProxy: Performer
	{
		internal HostMetaProxy(int aXFId, byte[] data, TContinueRecord aXfc): base(aXFId, data, aXfc){}

	}

	internal class JoinClause: Performer
	{
		internal JoinClause(int aXFId, byte[] data, TContinueRecord aXfc): base(aXFId, data, aXfc){}

	}

	internal class MyObject: Performer
	{
		internal MyObject(int aXFId, byte[] data, TContinueRecord aXfc): base(aXFId, data, aXfc){}

	}

    class BatchSample
    {
        /// <summary>
        /// Each of these five members may be null; a null member is left out of both the size and
        /// the output.
        /// </summary>
        internal PropertySig Atypes;
        internal EmbossEffect TileSize;
        internal LookupTable WaitTimeout;
        internal MethodAction YuiLoaderHttp;
        internal LockQueueInfo BoundTabStrip;

        /// <summary>
        /// The PROT4REVPASS record (BoundTabStrip), under the name the record target sets it by.
        /// </summary>
        internal LockQueueInfo OrElse
        {
            get { return BoundTabStrip; }
            set { BoundTabStrip = value; }
        }


        /// <summary>
        /// Sums TotalStreamSize over the members that are set; null members add nothing, so an empty
        /// holder gives 0.
        /// </summary>
        internal int DetermineRole()
        {
            int result = 0;
            if (Atypes != null) result += Atypes.TotalStreamSize();
            if (TileSize != null) result += TileSize.TotalStreamSize();
            if (WaitTimeout != null) result += WaitTimeout.TotalStreamSize();
            if (YuiLoaderHttp != null) result += YuiLoaderHttp.TotalStreamSize();
            if (BoundTabStrip != null) result += BoundTabStrip.TotalStreamSize();
            return result;
        }

        /// <summary>
        /// Writes the set members in a fixed order (Atypes, TileSize, WaitTimeout, YuiLoaderHttp,
        /// BoundTabStrip), passing 0 as the last argument to each, and writes nothing when all are
        /// null.
        /// </summary>
        internal void ParseAstType(IXlsStreamWriter aCellIndexes, TSaveData   aFormulaDefinedNameIndexes)
        {
            if (Atypes != null) Atypes.SaveToStream(aCellIndexes, aFormulaDefinedNameIndexes, 0);
            if (TileSize != null) TileSize.SaveToStream(aCellIndexes, aFormulaDefinedNameIndexes, 0);
            if (WaitTimeout != null) WaitTimeout.SaveToStream(aCellIndexes, aFormulaDefinedNameIndexes, 0);
            if (YuiLoaderHttp != null) YuiLoaderHttp.SaveToStream(aCellIndexes, aFormulaDefinedNameIndexes, 0);
            if (BoundTabStrip != null) BoundTabStrip.SaveToStream(aCellIndexes, aFormulaDefinedNameIndexes, 0);
        }
    }
}
