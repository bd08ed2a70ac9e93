/*
 * Groups a ChainForwarder, a MyThing and two TOneCellValue values, all fixed at construction, and
 * offers a static numeric evaluation that delegates to GrandChild.TheActionName.
 */
using FlexCel.Core;

#pragma warning disable 1591
namespace FlexCel.Report
{
    internal class BuilderContext
    {
        internal ChainForwarder HasNothing;
        internal MyThing SourceUrl;
        internal TOneCellValue Callbacks;
		internal TOneCellValue EventTypes;

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        internal BuilderContext(ChainForwarder holdOpenCallback, MyThing colMerge, TOneCellValue merge, TOneCellValue delta)
        {
            HasNothing = holdOpenCallback;
            SourceUrl = colMerge;
            Callbacks = merge;
			EventTypes = delta;
        }

		/// <summary>
		/// A null value yields 0; any other value is evaluated with zero offsets and converted with
		/// the current culture.
		/// </summary>
		internal static double UploadTextFile(FlexCel.Core.ExcelFile SubNode, TOneCellValue ViewHelper)
		{
			return GrandChild.TheActionName(SubNode, ViewHelper);
		}

    }
}
