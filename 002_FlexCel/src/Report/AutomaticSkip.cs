/*
 * Helper types used while a report is built. ErrorCodeProc carries offsets, and
 * AbstractMargin.CacheMidpoints adds them to its own coordinates, deletes a one-row cell range and
 * reports the removal to a SourceFile. NonceRow collects ExecuteMethod items and applies a pending
 * update to each item once. TypePair.Addition turns a cell value into a double. The dictionary
 * wrappers compare string keys without regard to case, and CSharpUtil maps names to SQL
 * parameters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Data;
using System.Globalization;

using FlexCel.Core;
using FlexCel.Render;


namespace FlexCel.Report
{
	#region Helper classes

	/// <summary>
	/// Plain holder of six offsets. In this file only ExecutingJobs (added to the row) and
	/// ServiceUri (added to the columns) are read.
	/// </summary>
	internal class ErrorCodeProc
	{
		internal int ExecutingJobs;
        internal int ServiceUri;
        internal int Adaptor;
        internal int AskArguments;
        internal int UsedNamespaces;
		internal int HttpFactory;
		internal ErrorCodeProc(int TypeOfToken, int DocumentLength, int MetadataName, int NoSpellCheck, int AsToken, int Greeting)
		{
			ExecutingJobs = TypeOfToken;
			ServiceUri = DocumentLength;
			Adaptor = MetadataName;
			AskArguments = NoSpellCheck;
			UsedNamespaces = AsToken;
			HttpFactory = Greeting;
		}
	}

	internal class AbstractMargin: TokenRole
	{
		/// <summary>
		/// Last column of the span that CacheMidpoints removes, before the ServiceUri offset is
		/// added.
		/// </summary>
		internal int MimeMapping;
		internal AbstractMargin(int Coordinates, int IsMainAssembly, int ILRanges):base(BenchEngine.NonMethod, Coordinates, IsMainAssembly)
		{
			MimeMapping = ILRanges;
		}

		/// <summary>
		/// Deletes the single row MarshalInfo+ExecutingJobs across columns Finallyblock+ServiceUri
		/// to MimeMapping+ServiceUri. For example, MarshalInfo 4, Finallyblock 2, MimeMapping 6 and
		/// offsets 10 and 1 delete row 14, columns 3 to 7. HandleInclude then gets -1 and the same
		/// column span, and LoopSym drops by one.
		/// </summary>
		internal override void CacheMidpoints(ExcelFile FieldsToSend, ErrorCodeProc SnapshotAge, SourceFile IdentityInsert)
		{
			FieldsToSend.DeleteRange(new TXlsCellRange(MarshalInfo + SnapshotAge.ExecutingJobs, Finallyblock + SnapshotAge.ServiceUri, MarshalInfo + SnapshotAge.ExecutingJobs, MimeMapping + SnapshotAge.ServiceUri), TFlxInsertMode.ShiftRangeDown);
			IdentityInsert.HandleInclude(-1, Finallyblock + SnapshotAge.ServiceUri, MimeMapping + SnapshotAge.ServiceUri, SnapshotAge.ServiceUri);

			IdentityInsert.LoopSym --;
		}

	}

	internal class NonceRow : IEnumerable<ExecuteMethod>
	{
		private List<ExecuteMethod> FNoDbgInfo;

		/// <summary>
		/// Setting the AutoHeight on a band will take effect immediately on the drawing, not on the rows created afterwards.
		/// This may not be the intended behaviour in some cases.
		/// We could block changing the height, but that could also break bands with static width * dynamic height.
		/// This variable is acting as a pointer to the first row that has not been moved to take the new height.
		/// Then, when creating each new row, the row is updated for all previous actions.
		/// </summary>
		private int FrontModel;

		internal NonceRow()
		{
			FNoDbgInfo = new List<ExecuteMethod>();
			FrontModel = 0;
		}

		/// <summary>
		/// Stores the item returned by ApplyPaging, not NameToken itself, so later updates act on
		/// that result.
		/// </summary>
		internal void VerifyFormat(ExecuteMethod NameToken)
		{
			FNoDbgInfo.Add(NameToken.ApplyPaging());
		}

		/// <summary>
		/// Calls BinaryGcd only on items added since the previous call, then moves FrontModel to
		/// the end. With 3 items the first call updates items 0 to 2; after 2 more are added, the
		/// next call updates only items 3 and 4.
		/// </summary>
		internal void UpdateTrigger(int NumberToLimit, int Employer)
        {
			int Cnt = FNoDbgInfo.Count;
			for (int r = FrontModel; r < Cnt; r++)
			{
				FNoDbgInfo[r].BinaryGcd(NumberToLimit, Employer);
			}
			FrontModel = Cnt;
        }

	#region IEnumerable<TDrawingRow> Members

		/// <summary>
		/// A foreach over a NonceRow variable binds to this public non-generic method, so its items
		/// come out typed as object.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return FNoDbgInfo.GetEnumerator();
		}

		IEnumerator<ExecuteMethod> IEnumerable<ExecuteMethod>.GetEnumerator()
		{
			return FNoDbgInfo.GetEnumerator();
		}
		#endregion
	}

	internal class TypePair
	{
		internal SpinFunction ChunksCount;
		internal SpinFunction Replies;
		internal TOneCellValue PixDock;
		internal TOneCellValue Method1;

		internal TypePair(SpinFunction Product, SpinFunction FullJobName, TOneCellValue SomeStrings, TOneCellValue MTA2STA)
		{
			ChunksCount = Product;
			Replies = FullJobName;
			PixDock = SomeStrings;
			Method1 = MTA2STA;
		}

		/// <summary>
		/// Returns 0 for a null Content. Otherwise it evaluates Content into a fresh Ordering bound
		/// to TokenLength and converts QueryString with the current culture. A null result gives 0,
		/// and text that cannot be parsed throws.
		/// </summary>
		internal static double Addition(ExcelFile TokenLength, TOneCellValue Content)
		{
			if (Content == null) return 0;

			Ordering vres = new Ordering();
			vres.TcpEndpoint = TokenLength;

			Content.ReadUndefined(0, 0, 0, 0, vres);
			return Convert.ToDouble(vres.QueryString, CultureInfo.CurrentCulture);
		}
	}

	internal class OutputCache
	{
		internal DelayedOption FirstPage;
		internal double YySindex;
		internal int DebuggerError;
		internal bool CompiledType;
		internal TAutofitMerged NodePool;

		internal OutputCache()
		{
			FirstPage = DelayedOption.RequireSsl;
			YySindex = 1;
			CompiledType = true;
			NodePool = TAutofitMerged.OnLastCell;
		}
	}

	internal class LeafTypeServer
	{
	    internal int BlockIndex;
		internal int Automatic;
		internal OutputCache ImageProperty;

		/// <summary>
		/// Both indexes start at -1, and each instance gets its own OutputCache.
		/// </summary>
		internal LeafTypeServer()
		{
			BlockIndex = -1;
			Automatic = -1;
			ImageProperty = new OutputCache();
		}

	}

	/// <summary>
	/// Ordinal, case-insensitive keys, so "Name" and "NAME" reach the same entry.
	/// </summary>
	[Serializable]
	[SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
	internal sealed class JobRunShell: Dictionary<string, object>
	{
		public JobRunShell()
			: base(StringComparer.OrdinalIgnoreCase)
		{
		}


	}

	[Serializable]
	[SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
	internal sealed class RunStrategy: Dictionary<string, string>
	{
		public RunStrategy()
			: base(StringComparer.OrdinalIgnoreCase)
		{
		}
	}

	/// <summary>
	/// Registry of SQL parameters by name, ignoring case. Enumeration yields the names, not the
	/// parameters.
	/// </summary>
	internal class CSharpUtil: IEnumerable<String>

	{
		private Dictionary<string, IDbDataParameter> CaseLabelRole;


		internal CSharpUtil()
		{
			CaseLabelRole = new Dictionary<string, IDbDataParameter>(StringComparer.OrdinalIgnoreCase);
		}

		internal void Test3x3()
		{
			CaseLabelRole.Clear();
		}


		/// <summary>
		/// Adds or replaces, so registering a name twice keeps the last parameter.
		/// </summary>
		internal void GetViewType(string TheInt2, IDbDataParameter InsertionTime)
		{
			CaseLabelRole[TheInt2] = InsertionTime;
		}

		/// <summary>
		/// A missing name is reported as ErrSqlParameterNotFound through FlxMessages.ThrowException
		/// instead of returning null.
		/// </summary>
		internal IDbDataParameter this[string AsBoolean]
		{
			get
			{
				IDbDataParameter TheResult = null;
				if (!CaseLabelRole.TryGetValue(AsBoolean, out TheResult)) FlxMessages.ThrowException(FlxErr.ErrSqlParameterNotFound, AsBoolean);
				return TheResult;
			}

		}
		internal int AssetLinks
		{
			get{return CaseLabelRole.Count;}
		}
		#region IEnumerable<IDbDataParameter> Members

		public IEnumerator<string> GetEnumerator()
		{
			return CaseLabelRole.Keys.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return CaseLabelRole.Keys.GetEnumerator();
		}

		#endregion
	}
	#endregion
}
