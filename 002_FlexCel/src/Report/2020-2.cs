/*
 * Holds the lookup tables a report run uses: case-insensitive dictionaries of named formats, user
 * formats, values, functions and operators, plus registries of adapters or commands and of SQL
 * parameters. CV_SIGNATURE joins the named-format and user-format tables, so one name resolves
 * either to a stored ETagTuple or to one built by evaluating a user format. ETagTuple then
 * converts lazily between a workbook format index and a TFlxFormat. MessageHeader keeps a sorted
 * map from a starting row to the row shift in effect from that row.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace FlexCel.Report
{
	/// <summary>
	/// Describes a cell format either by its index in a workbook or by a TFlxFormat value, together
	/// with an apply mask and two flags. Whichever form is missing is filled in on demand and
	/// cached in the object.
	/// </summary>
	internal class ETagTuple
	{
		/// <summary>
		/// Workbook format index; -1 means the format has not been added to a workbook yet.
		/// </summary>
		internal int DefaultParser;
		internal TFlxFormat GetByOid;
		internal TFlxApplyFormat SomeUtcTime;
		internal bool AsKeywordRole;
		internal bool Produced;

		internal ETagTuple(int ospos, TFlxApplyFormat mask, bool useTemplateFormat)
		{
			DefaultParser = ospos;
			GetByOid = null;
			SomeUtcTime = mask;
			AsKeywordRole = useTemplateFormat;
			Produced = false;
		}

		internal ETagTuple(TFlxFormat format, TFlxApplyFormat mask, bool useTemplateFormat, bool discard)
		{
			DefaultParser = -1;
			GetByOid = format;
			SomeUtcTime = mask;
			AsKeywordRole = useTemplateFormat;
			Produced = discard;
		}

		/// <summary>
		/// Returns the format index, adding GetByOid to the workbook the first time it is needed.
		/// Later calls reuse the cached index, so that index belongs to the workbook seen on the
		/// first call.
		/// </summary>
		internal int ToTextRun(ExcelFile reloadPage)
		{
			if (DefaultParser < 0)
			{
				DefaultParser = reloadPage.AddFormat(GetByOid);
			}
			return DefaultParser;
		}

		/// <summary>
		/// Reverse of ToTextRun: reads the format at DefaultParser from the workbook once and
		/// caches it.
		/// </summary>
		internal TFlxFormat DoDisable(ExcelFile DeleteSinglePicture)
		{
			if (GetByOid == null)
			{
				GetByOid = DeleteSinglePicture.GetFormat(DefaultParser);
			}
			return GetByOid;
		}

		/// <summary>
		/// True when at least one of the two forms is known, so ToTextRun or DoDisable has
		/// something to start from.
		/// </summary>
		internal bool ParseSnippet()
		{
			return GetByOid != null || DefaultParser >= 0;
		}
	}

	/// <summary>
	/// Named formats keyed with ordinal, case-insensitive comparison, so "Total" and "TOTAL" find
	/// the same entry.
	/// </summary>
	internal sealed class ChromeNode:	Dictionary<string, ETagTuple>
	{
		public ChromeNode():base(StringComparer.OrdinalIgnoreCase)
		{

		}

		/// <summary>
		/// Finds a named cell format.
		/// </summary>
		public ETagTuple PrepareEmit(string buf)
		{
			ETagTuple Fi;
			// An unknown name throws ErrInvalidFormat with that name instead of returning.
			if (!TryGetValue(buf, out Fi)) FlxMessages.ThrowException(FlxErr.ErrInvalidFormat, buf);
			return Fi;
		}
	}

	internal sealed class SimpleMessage :	Dictionary<string, TFlexCelUserFormat>
	{
		public SimpleMessage():base(StringComparer.OrdinalIgnoreCase)
		{

		}
	}

	/// <summary>
	/// Joins the fixed named formats and the user-defined formats so both can be searched by one
	/// name; either table may be null.
	/// </summary>
	internal struct CV_SIGNATURE
	{
		public ChromeNode SeqRange3;
		public SimpleMessage PrivateField;

		public CV_SIGNATURE(ChromeNode validLengths, SimpleMessage validStarts)
		{
			this.SeqRange3 = validLengths;
			this.PrivateField = validStarts;
		}

		/// <summary>
		/// True if the name is in either table; a null table counts as empty.
		/// </summary>
		internal bool ReloadState(string nam)
		{
			if (SeqRange3 != null && SeqRange3.ContainsKey(nam)) return true;
			if (PrivateField != null && PrivateField.ContainsKey(nam)) return true;
			return false;
		}


		/// <summary>
		/// Fixed formats take priority; otherwise a user format is evaluated for this workbook,
		/// range and arguments into a new ETagTuple that has no index yet. An unknown name throws
		/// ErrInvalidFormat when the fixed table exists, and returns null when that table is null.
		/// </summary>
		internal ETagTuple Connect(string formatName, ExcelFile workbook, TXlsCellRange cellRange, object[] arguments)
		{
			ETagTuple Fi;
			if (SeqRange3 != null && SeqRange3.TryGetValue(formatName, out Fi))
			{
				return Fi;
			}

			TFlexCelUserFormat rUserFormat;
			if (PrivateField != null && PrivateField.TryGetValue(formatName, out rUserFormat))
			{
				// A user-format name that is present with a null value throws
				// ErrUndefinedUserFormat rather than falling through to the next check.
				if (rUserFormat == null) FlxMessages.ThrowException(FlxErr.ErrUndefinedUserFormat, formatName);
				TFlxPartialFormat pf = rUserFormat.Evaluate(workbook, cellRange, arguments);
				// ExternalBorders becomes the useTemplateFormat flag. A new tuple is built on
				// every call because the result depends on the range and the arguments.
				return new ETagTuple(pf.Format, pf.Apply, pf.ExternalBorders, false);
			}

			if (SeqRange3 != null) FlxMessages.ThrowException(FlxErr.ErrInvalidFormat, formatName);
			return null;
		}

        /// <summary>
        /// Evaluates each custom parameter at the given cell and sheet, each with its own evaluator
        /// bound to the workbook, and returns the results in parameter order. A null array yields
        /// Tracer.PhaseOne&lt;object&gt;() instead of an evaluated list.
        /// </summary>
        internal static object[] DataTypesTest(ExcelFile workbook, int row, int column, int sheet, int sheetCount, TOneCellValue[] customParameters)
        {
            if (customParameters == null) return Tracer.PhaseOne<object>();
            object[] values = new object[customParameters.Length];
            for (int i = 0; i < customParameters.Length; i++)
            {
                CaseStatement evaluator = new CaseStatement();
                evaluator.InsertMarker = workbook;
                customParameters[i].LoadModules(row, column, sheet, sheetCount, evaluator);
                values[i] = evaluator.ToolbarTop;
            }
            return values;
        }

	}

	/// <summary>
	/// Like the other dictionary types here, this one compares keys ordinally and ignores case.
	/// </summary>
	internal sealed class RepositoryStub:	Dictionary<string, object>
	{
		public RepositoryStub():base(StringComparer.OrdinalIgnoreCase)
		{
		}
	}

	internal sealed class MessageHandler:	Dictionary<string, TOneCellValue>
	{
		public MessageHandler():base(StringComparer.OrdinalIgnoreCase)
		{
		}
	}

	internal sealed class NewLineFinder:	Dictionary<string, TFlexCelUserFunction>
	{
		public NewLineFinder():base(StringComparer.OrdinalIgnoreCase)
		{
		}
	}

	internal sealed class BundlePipeline:	Dictionary<string, QueryOperator>
	{
		public BundlePipeline():base(StringComparer.OrdinalIgnoreCase)
		{

		}
	}

	internal class FileActions
	{
		internal int OutIdx;
		internal MessageHandler ImContext;

		internal FileActions(int Hashtoken, MessageHandler Format2)
		{
			OutIdx = Hashtoken;
			ImContext = Format2;
		}
	}

	/// <summary>
	/// Holds either a data adapter or a command, depending on which constructor is used, and the
	/// other field stays null. Both constructors set the culture and the flag.
	/// </summary>
	internal class OptionsBase
	{
		internal IDbDataAdapter SizeOfData;
		internal IDbCommand Diminfo;
		internal CultureInfo OriginalEnd;
		internal bool StateStack;

		internal OptionsBase(IDbDataAdapter adapter, CultureInfo CurrentCulture, bool preTestingSql)
		{
			this.SizeOfData = adapter;
			this.OriginalEnd = CurrentCulture;
			this.StateStack = preTestingSql;
		}

		internal OptionsBase(IDbCommand command, CultureInfo CurrentCulture, bool preTestingSql)
		{
			this.Diminfo = command;
			this.OriginalEnd = CurrentCulture;
			this.StateStack = preTestingSql;
		}
	}

	/// <summary>
	/// Registry of OptionsBase entries by case-insensitive name. Adding an existing name replaces
	/// its entry, and looking up an unknown name returns null rather than throwing.
	/// </summary>
	internal class ToolBarLabel: IEnumerable<string>
	{
		private readonly Dictionary<string, OptionsBase> DefaultValue;

		internal ToolBarLabel()
		{
			DefaultValue = new Dictionary<string, OptionsBase>(System.StringComparer.OrdinalIgnoreCase);
		}

		internal void IsShiftPressed()
		{
			DefaultValue.Clear();
		}

		internal void TestAuthSource(string RefNum, OptionsBase Variance)
		{
			DefaultValue[RefNum] = Variance;
		}

		internal OptionsBase this[string application]
		{
			get
			{
				OptionsBase Adapter = null;
				if (DefaultValue.TryGetValue(application, out Adapter)) return Adapter;
				return null;
			}
		}

		internal int ProfileFields
		{
            get
            {
                return DefaultValue.Count;
            }
        }


		#region IEnumerable<string> Members

		IEnumerator<string> IEnumerable<string>.GetEnumerator()
		{
			return DefaultValue.Keys.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return DefaultValue.Keys.GetEnumerator();
		}

		#endregion
	}


	/// <summary>
	/// Registry of SQL parameters by case-insensitive name. Unlike ToolBarLabel, its indexer throws
	/// ErrSqlParameterNotFound for an unknown name.
	/// </summary>
	internal class DefaultRules:IEnumerable<string>
	{
		private readonly Dictionary<string, IDbDataParameter> CacheMRUList;

		internal DefaultRules()
		{
			CacheMRUList = new Dictionary<string, IDbDataParameter>(StringComparer.OrdinalIgnoreCase);
		}

		internal void HasLineInfo()
		{
			CacheMRUList.Clear();
		}

		internal void HasAttribute(string RequestGender, IDbDataParameter IsLaunchingNew)
		{
			CacheMRUList[RequestGender] = IsLaunchingNew;
		}


        internal IDbDataParameter this[string name]
        {
            get
            {
                IDbDataParameter listener;
                if (!CacheMRUList.TryGetValue(name, out listener)) FlxMessages.ThrowException(FlxErr.ErrSqlParameterNotFound, name);
                return listener;
            }
        }

		internal int ScopeVariables
		{
			get
			{
				return CacheMRUList.Count;
			}
		}


		#region IEnumerable<string> Members

		public IEnumerator<string> GetEnumerator()
		{
			return ((System.Collections.Generic.IEnumerable<string>)CacheMRUList.Keys).GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return ((System.Collections.Generic.IEnumerable<string>)CacheMRUList.Keys).GetEnumerator();
		}

		#endregion


	}

	/// <summary>
	/// Sorted map from a starting row to the row shift that applies from that row on; the
	/// constructor seeds rowOffset with shift 0.
	/// </summary>
	internal class MessageHeader
	{
		private readonly SortedList<int, int> BlobElement;

		public MessageHeader(int rowOffset)
		{
			BlobElement = new SortedList<int, int>();
			BlobElement.Add(rowOffset, 0);
		}

		/// <summary>
		/// Adds shiftRows to the band from rowShift to maxRow. It first pins maxRow+1 to the shift
		/// in effect just before it, so rows after the band keep that shift. It then pins rowShift
		/// the same way and adds shiftRows to every key from rowShift through maxRow. Example,
		/// starting from {5:0}: FulfillAsync(10, 20, 3) inserts 21:0, then 10:0, raises 10 to 3 and
		/// stops at 21, giving {5:0, 10:3, 21:0}.
		/// </summary>
		public void FulfillAsync(int rowShift, int maxRow, int shiftRows)
		{
			// A zero shift would only insert breakpoints without changing any shift, so the call
			// returns at once.
			if (shiftRows == 0) return;

			if (!BlobElement.ContainsKey(maxRow + 1))
			{
				BlobElement.Add(maxRow + 1, 0); //Must be before, as it could change the Keys.Count
				int p = BlobElement.IndexOfKey(maxRow + 1);
				// A new key inherits the shift of the nearest lower key. At index 0 there is no
				// lower key, so it keeps 0.
				if (p > 0) BlobElement[maxRow + 1] = BlobElement.Values[p - 1];
			}

			int current = 0;
			if (!BlobElement.TryGetValue(rowShift, out current))
			{
                BlobElement[rowShift] = 0; //Must be before, as it could change the Keys.Count
				int p = BlobElement.IndexOfKey(rowShift);
				if (p > 0) BlobElement[rowShift] = BlobElement.Values[p - 1];
			}

            BlobElement[rowShift] += shiftRows;

			for (int t = BlobElement.IndexOfKey(rowShift) + 1; t < BlobElement.Count; t++)
			{
                if (BlobElement.Keys[t] > maxRow) break;
				BlobElement[BlobElement.Keys[t]] += shiftRows;
			}
		}

		/// <summary>
		/// Returns 0 for rows before the first key; otherwise returns the largest shift among keys
		/// at or below the row. With {5:0, 10:3, 21:0}, row 7 gives 0 and row 12 gives 3.
		/// </summary>
		public int ConvertToUInt(int skippedRow)
		{
			if (BlobElement.Count == 0) return 0;
			if (BlobElement.Keys[0] > skippedRow) return 0;
			int ret = BlobElement.Values[0];
			for (int t = 1; t < BlobElement.Count; t++)
			{
				if (BlobElement.Values[t] > ret && BlobElement.Keys[t] <= skippedRow)
				{
					ret = BlobElement.Values[t];
				}
			}
			return ret;
		}

		/// <summary>
		/// Index-based access in ascending key order: GetViewType reads keys, HandleResize reads
		/// values, and DataTokens gives the count.
		/// </summary>
		public int GetViewType(int index)
		{
			return BlobElement.Keys[index];
		}
		
		public int HandleResize(int index)
		{
			return BlobElement.Values[index];
		}

		public int DataTokens
		{
			get
			{
				return BlobElement.Count;
			}
		}
	}
}
