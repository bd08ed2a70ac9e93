/*
 * Small holder classes used by the report engine. There is an options record with fixed defaults
 * and a record of three integers. WhereChildC holds a cell format either as a workbook format
 * index or as a TFlxFormat object. It creates the missing form from the workbook only when it is
 * first asked for it.
 */
using FlexCel.Core;

// ReSharper disable once CheckNamespace
namespace FlexCel.Report
{
	#region CV_PMFR32_NVMA
	class CV_PMFR32_NVMA
	{
		internal MyLogger TheBinder;
		internal double EButton;
		internal int LockerObj;
		internal bool YieldBlock;
		internal TAutofitMerged FPrivate;
		internal CV_PMFR32_NVMA()
		{
			// Defaults: TheBinder is ByReference, EButton is 1.0, YieldBlock is true and FPrivate
			// is OnLastCell, while LockerObj stays 0.
			TheBinder = MyLogger.ByReference;
			EButton = 1.0;
			YieldBlock = true;
			FPrivate = TAutofitMerged.OnLastCell;
		}
	}
	#endregion

    /// <summary>
    /// Plain record of three integers set once by the constructor; ChangePassword keeps lists of
    /// these in Boundary and Event5.
    /// </summary>
    class MetaReader
    {
        internal int SeqEnum;
        internal int NewType;
        internal int LongPrimitive;

        internal MetaReader(int sPlit, int maxValue, int lastOffset) { SeqEnum = sPlit; NewType = maxValue; LongPrimitive = lastOffset; }
    }

    class WhereChildC
    {
        /// <summary>
        /// A format index in the workbook, or -1 when only RealTrace is known so far.
        /// </summary>
        internal int ReplicaSet;
        internal TFlxFormat RealTrace;
        internal TFlxApplyFormat GcRequested;
        internal bool Ensures;
        internal bool PasswordKey;

        internal WhereChildC(int nPath, TFlxApplyFormat aus, bool oOrdinal)
        {
            ReplicaSet = nPath;
            // Index-based entry: RealTrace stays null until WriteGuidHeap reads it from the
            // workbook.
            RealTrace = null;
            GcRequested = aus;
            Ensures = oOrdinal;
            PasswordKey = false;
        }

        internal WhereChildC(TFlxFormat firstFormat, TFlxApplyFormat aus, bool pType, bool vValues)
        {
            // Object-based entry: the index stays -1 until RemoveHandlers adds the format to a
            // workbook.
            ReplicaSet = -1;
            RealTrace = firstFormat;
            GcRequested = aus;
            Ensures = pType;
            PasswordKey = vValues;
        }

        internal int RemoveHandlers(ExcelFile fileData)
        {
            // Adds the format only on the first call and caches the index, so repeated calls do
            // not add duplicate formats.
            if (ReplicaSet < 0)
                ReplicaSet = fileData.AddFormat(RealTrace);
            return ReplicaSet;
        }

        internal TFlxFormat WriteGuidHeap(ExcelFile fileData)
        {
            // Fetches the format object by index the first time it is needed and reuses it on
            // later calls.
            if (RealTrace == null)
                RealTrace = fileData.GetFormat(ReplicaSet); 
            return RealTrace;
        }

        internal bool ComputeWidth()
        {
            // True when at least one form is present. GenericArg checks this before calling
            // RemoveHandlers or WriteGuidHeap, because an entry with neither form has nothing to
            // apply.
            return (RealTrace != null || ReplicaSet >= 0);
        }
    }
}
