/*
 * Small data holders and lookups for report processing: image placement, named values with a mark
 * flag, an object list with a position, and autofit defaults. The dictionaries all compare keys
 * ignoring case. NewDictionary.Find and the SqlParameterList indexer report a missing key through
 * FlxMessages.ThrowException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using FlexCel.Core;

namespace FlexCel.Report
{
	#region ImagePosition
	internal class ImagePosition
	{
		internal MvxConsoleView VAlign;
		internal ConstructorMap HAlign;
		internal TOneCellValue RowOffset;
		internal TOneCellValue ColOffset;

		internal ImagePosition(MvxConsoleView AVAlign, ConstructorMap AHAlign, TOneCellValue ARowOffset, TOneCellValue AColOffset)
		{
			VAlign = AVAlign;
			HAlign = AHAlign;
			RowOffset = ARowOffset;
			ColOffset = AColOffset;
		}

		/// <summary>
		/// Delegates the conversion of an offset expression to a number to TBandType.TypedCreate.
		/// </summary>
		internal static double GetOffset(ExcelFile Xls, TOneCellValue Value)
		{
			return TBandType.TypedCreate(Xls, Value);
		}
	}
	#endregion

	#region NamedValues
	internal class NamedValues
	{
		internal string[] Names;
		internal object Value;
		internal bool Marked;

		public NamedValues(string[] ANames, object AValue)
		{
			Names = ANames;
			Value = AValue;
			Marked = false;
		}

		public NamedValues(string[] ANames, object AValue, bool AMarked)
		{
			Names = ANames;
			Value = AValue;
			Marked = AMarked;
		}

		/// <summary>
		/// Returns a new marked instance that shares the same Names array and Value. The original
		/// stays unmarked.
		/// </summary>
		internal NamedValues CloneMarked()
		{
			return new NamedValues(Names, Value, true);
		}
	}
	#endregion

	#region ObjectListHolder
	/// <summary>
	/// A struct created with the parameterless constructor has null Objects, so use the int
	/// constructor, whose argument is ignored. Copies share Objects but each keeps its own
	/// Position.
	/// </summary>
	internal struct ObjectListHolder
	{
		internal int Position;
		internal TExcelObjectList Objects;

		internal ObjectListHolder(int ADummy)
		{
			Position = 0;
			Objects = new TExcelObjectList(true);
		}

		internal long[] GetOrder()
		{
			return Objects.LocateOrder(Position);
		}
	}
	#endregion

	#region AutofitSettings
	internal class AutofitSettings
	{
		internal FakeModule Kind;
		internal double Adjustment;
		internal int AdjustmentFixed;
		internal bool Enabled;
		internal TAutofitMerged MergedMode;

		/// <summary>
		/// Adjustment starts at 1. AdjustmentFixed keeps its default of 0.
		/// </summary>
		internal AutofitSettings()
		{
			Kind = FakeModule.NonCasDemand;
			Adjustment = 1;
			Enabled = true;
			MergedMode = TAutofitMerged.OnLastCell;
		}
	}
	#endregion

	internal sealed class NewDictionary: Dictionary<string, BehaviorNode>
	{
		public NewDictionary(): base(StringComparer.OrdinalIgnoreCase)
		{}

		/// <summary>
		/// The lookup ignores case, so "Money" finds a key stored as "MONEY".
		/// </summary>
		public BehaviorNode Find(string key)
		{
			BehaviorNode ret;
			if (!TryGetValue(key, out ret))
				FlxMessages.ThrowException(FlxErr.ErrInvalidFormat, key);

			return ret;
		}
	}

	#region CalcTable
	internal sealed class CalcTable: Dictionary<string,TFlexCelUserFunction>
	{
		public CalcTable(): base(StringComparer.OrdinalIgnoreCase)
		{}
	}
#endregion

	internal sealed class NamedValuesDictionary: Dictionary<string, NamedValues>
	{
		public NamedValuesDictionary(): base(StringComparer.OrdinalIgnoreCase)
		{}
	}

	#region SqlParameterList
	internal class SqlParameterList: System.Collections.IEnumerable, IEnumerable<string>
	{
		private Dictionary<string, IDbDataParameter> Parameters;

		internal SqlParameterList()
		{
			Parameters = new Dictionary<string, IDbDataParameter>(StringComparer.OrdinalIgnoreCase);
		}

		internal void Clear()
		{
			Parameters.Clear();
		}

		internal void Add(string Name, IDbDataParameter Param)
		{
			// The indexer replaces a parameter already stored under the same name in any casing,
			// instead of throwing as Dictionary.Add would.
			Parameters[Name] = Param;
		}

		internal IDbDataParameter this[string Name]
		{
			get
			{
				IDbDataParameter ret = null;
				if (!Parameters.TryGetValue(Name, out ret))
					FlxMessages.ThrowException(FlxErr.ErrSqlParameterNotFound, Name);

				return ret;
			}
		}

		internal int Count
		{
			get
			{
				return Parameters.Count;
			}
		}

		#region IEnumerable<string> Members

		/// <summary>
		/// Yields only the parameter names, in dictionary order.
		/// </summary>
		public IEnumerator<string> GetEnumerator()
		{
			return Parameters.Keys.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return Parameters.Keys.GetEnumerator();
		}

		#endregion
	}
	#endregion
}
