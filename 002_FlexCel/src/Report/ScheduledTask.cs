/*
 * Wraps a TOneCellValue as an AReference so it can run against a TypeContainer context.
 * ParseAndRun copies the context's settings and workbook into a new log. It then evaluates the
 * wrapped value at the context's position and offsets, and passes the result and AclMetaRead to
 * AReference.NotifyExited.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class ScheduledTask : AReference
    {
		internal override DifferentItem2 Products
		{
			get
			{
				return (DifferentItem2)255;
			}
		}

        TOneCellValue LiteralSingle;

        internal ScheduledTask(TOneCellValue aLiteral)
            : base(0)
        {
            LiteralSingle = aLiteral;
        }

        #region AReference Members


        internal override object ParseAndRun(TypeParser aParser, TypeContainer aContext, GeneralItem aItem, Wrapper aWrapper, MockDataReader aReader)
        {
			MyLogger valueLog = new MyLogger();
			valueLog.SpecOpts = aContext.ChunkFile;
			valueLog.PointerHover = aContext.BeforeRequest;
			valueLog.TextBufferImpl = aContext.CompleteLast;
			LiteralSingle.TestQuery(aContext.Tinfo, aContext.SymbolFile, aContext.Patterns, aContext.KeyLength, valueLog);
			return AReference.NotifyExited(valueLog.ObjectType, aContext.AclMetaRead);
        }

        internal TOneCellValue TestIgnored()
        {
            return LiteralSingle;
        }

        /// <summary>
        /// Returns false for every other reference, including one that wraps the same value.
        /// </summary>
        internal override bool Test2x2x0(AReference aOther)
        {

            return false;
        }

        #endregion
    }
}
