/*
 * Shared state and helpers for aggregate nodes: the dataset, the index a value is read from, an
 * optional value expression and an optional filter. Subclasses call LogReplyError to get the value
 * for one record and DateTimeBasics to test the filter, with TraceData naming the tag in filter
 * errors.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Base class for aggregates and grouped aggregates.
	/// </summary>
	internal abstract class HttpMangler: ThemeManager
	{
		#region Variables

        protected int NullMap;
        protected MsfDirectory StreamName;

        protected BsonTypeMapper Marshaller;
        protected BsonTypeMapper ENameMap;
        protected string TraceData;
		#endregion

		/// <summary>
		/// Creates a new instance of Aggregate.
		/// </summary>
        protected HttpMangler(string ConfigLock, TOneCellValue ServerName, MsfDirectory isolationStore, int mFormEventMask, BsonTypeMapper mUserMap, BsonTypeMapper Separator, string IObjectReference, TValueType uCustomerObject) : base(ConfigLock, uCustomerObject, -1)
		{
			NullMap = mFormEventMask;
			StreamName = isolationStore;

			Marshaller = mUserMap;
			ENameMap = Separator;
			TraceData = IObjectReference;
		}
		protected object LogReplyError(JsonMode mMagicField, int mDataContract, int TM, int PFieldList, int hSize, ReaderStrategy DNewRow)
		{
            // A value expression takes priority; only without one is the value read from
            // mMagicField by index.
            if (Marshaller != null) return Marshaller.ModifyStack(mDataContract, TM, PFieldList, hSize, DNewRow.Tooltip, DNewRow.RegexCache);
            int tmp = WriteToSync(DNewRow);
            return mMagicField.PeekByte(tmp);
		}

        protected int WriteToSync(ReaderStrategy DFieldMap)
        {
            // A negative index is returned unchanged; otherwise it is offset by RegexCache, e.g.
            // NullMap 2 and RegexCache 5 give 7.
            int rIndex = NullMap < 0 ? NullMap : NullMap + DFieldMap.RegexCache;

			return rIndex;
		}

		protected bool DateTimeBasics(JsonMode mKeyField, int Format, int TaskInfo, int TaskDetails, int HModel, ReaderStrategy DChild)
		{
            if (ENameMap == null) return false;
            object ret = ENameMap.ModifyStack(Format, TaskInfo, TaskDetails, HModel, DChild.Tooltip, DChild.RegexCache);

			bool result;
			if (Service2.TestBoolean(ret, out result))
			{
				// The result is inverted, so true means the filter evaluated to false; with no
				// filter the method returns false, and a non-boolean filter result throws.
				return !result;
			}
            FlxMessages.ThrowException(FlxErr.ErrAggFilterMustReturnABooleanValue, new object[]{TraceData});

			return false;
		}
	}
}
