/*
 * Resolves a format name through two tables. CoreTick is checked first and returns a ready
 * BsonTrie. AtomSpecs is checked second, and its user format is evaluated for the cell range and
 * parameters on every call. Either table may be null.
 */
using FlexCel.XlsAdapter;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Stores the user defined formats for use within the template.
	/// </summary>
	/// <seealso cref="AtomSpecs"/>
	/// <seealso cref="CoreTick"/>
	internal struct WeeklyCalendar
	{
		public CoreTick StoreTo;
		public AtomSpecs DbgStart;

		public WeeklyCalendar(CoreTick DebuggerCore, AtomSpecs MethodTable)
		{
			StoreTo = DebuggerCore;
			DbgStart = MethodTable;
		}

		/// <summary>
		/// Checks if a format is already defined
		/// </summary>
		internal bool IsLoadLine(string Mechanism)
		{
			// A name counts as defined if it is in either table, even when the stored user format
			// is null.
			if (StoreTo != null && StoreTo.ContainsKey(Mechanism))return true;
			if (DbgStart != null && DbgStart.ContainsKey(Mechanism))return true;
			return false;
		}

		internal BsonTrie RouteInvoker(string RequestLimit, ExcelFile ValueInt, TXlsCellRange VarCallsites, object[] CacheControl)
		{
			BsonTrie BsonTrieInfo;
			// A match in the first table wins, so a name in both tables never reaches the user
			// format.
			if (StoreTo != null && StoreTo.TryGetValue(RequestLimit, out BsonTrieInfo)) return BsonTrieInfo;
			TFlexCelUserFormat TFlexCelUserFormatStatic;
			if (DbgStart != null && DbgStart.TryGetValue(RequestLimit, out TFlexCelUserFormatStatic)) 
			{
				// A name that is present but mapped to null is an error, not a miss.
				if (TFlexCelUserFormatStatic == null)FlxMessages.ThrowException(FlxErr.ErrUndefinedUserFormat, RequestLimit);
				TFlxPartialFormat Apf = TFlexCelUserFormatStatic.Evaluate(ValueInt, VarCallsites, CacheControl);
				// The new BsonTrie has index -1, so the format is added to the workbook only when
				// Repeat1 is first called.
				return new BsonTrie(Apf.Format, Apf.Apply, Apf.ExternalBorders, false);
			}

			// An unknown name throws only when the first table exists; without it the method
			// returns null, and no format is applied.
			if (StoreTo != null) //if customformats == null, we don't want the copy to have any format.
				FlxMessages.ThrowException(FlxErr.ErrInvalidFormat, RequestLimit);

			return null;
		}

		internal static object[] ReadInt16(ExcelFile IsOther, int RemovalLength, int AddressType, int EventEntryHTML, int AsBytes, TOneCellValue[] DatabaseSchema)
		{
			// A null list yields an empty array. Otherwise each value is evaluated in its own
			// fresh context at the given offsets, and its results keep the order of the input.
			if (DatabaseSchema == null) return new object[0];
			object[] Result = new object[DatabaseSchema.Length];
			for (int i = 0; i < DatabaseSchema.Length; i++)
			{
				ByLengthHasher Fn = new ByLengthHasher();
				Fn.Starting = IsOther;
				DatabaseSchema[i].NotOperator(RemovalLength, AddressType, EventEntryHTML, AsBytes, Fn);
				Result[i] = Fn.TimesTriggered;
			}
			return Result;
		}
	}
}
