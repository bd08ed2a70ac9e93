/*
 * Declares the abstract ConstantCast member set and an abstract factory, EventRecord, whose
 * LookupClassMap builds a ConstantCast from a NodeData and an ExcelFile. ArgbFixture implements
 * the factory by returning a new MyController given those two arguments plus two nulls.
 */
using System;


using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region BasicValueConverter
    [System.Runtime.InteropServices.ComVisible(false)]
    internal abstract class ConstantCast
    {
        internal abstract void ShowPreview(FlexCel.Core.TObjectProperties properties);

        internal abstract void TestTwoEs(TypeInfoSpecs stringValue, bool errorResult);

        internal abstract BeforePipeline DistinctBy();

        internal abstract void AppendCookie(NewImageDialog stringValue, int flags, string formatName, FieldGatherer sheet);

        internal abstract void GetAuthAsync(Projections value);

        #region methods
        internal abstract void Reparse(ThrowingAction action, int value);

        internal abstract FlexCel.Core.BlobReadStream WriteBySize();
        #endregion
    }
    #endregion

    #region BasicValueConverterType
    [System.Runtime.InteropServices.ComVisible(false)]
    internal abstract class EventRecord
    {
        internal abstract ConstantCast LookupClassMap(NodeData Rdr, FlexCel.Core.ExcelFile XlsFile);
    }
    #endregion

    #region Array Converter
    [System.Runtime.InteropServices.ComVisible(false)]
	internal class ArgbFixture: EventRecord
	{
        internal override ConstantCast LookupClassMap(NodeData Rdr, FlexCel.Core.ExcelFile XlsFile)
		{
            return new MyController(Rdr, XlsFile, null, null);
		}

        /// <summary>
        /// ArgbFixture declares no fields, so this one instance, created when the type initializes,
        /// can serve every caller.
        /// </summary>
        internal static readonly EventRecord DecodeOnceOnly = new ArgbFixture();
	}
    #endregion
}
