/*
 * Keeps a list of chart series (Arrays) and a list of linked label entries (IsOriginalFile), each
 * entry identified by a 64-bit Navigation id. DeleteTaskTest appends one series for a chart type
 * and, for most types, calls ShowText, which either reuses an existing id pair or creates a fresh
 * linked pair through BoundLerp. The chosen pair is then stored on the new series. AddVirtuals and
 * CreateLookupY find which entries are in use by reading those stored ids back from the series.
 * ShiftLeftTest copies the whole structure element by element.
 */
using System; using System.IO;
using System.Collections; using System.Collections.Generic; using System.Collections.ObjectModel;
using System.Data; using System.Data.Common;
using System.Drawing;
using FlexCel.Core;
namespace FlexCel.XlsAdapter
{

	internal class BoxedDateTime
	{
		internal List<TypeRankPair> Arrays = new List<TypeRankPair>();
		internal PrepareResult ViewEngineHost;
		internal List<HttpFile> IsOriginalFile = new List<HttpFile>();
		internal GatherVisitor Narrowing;
		internal TObjectProperties Vector;
		public MemberRefProps MyRuntime;
		/// <summary>
		/// Each instance has its own generator, used only by BoundLerp to draw candidate ids.
		/// </summary>
		private readonly Random ItemsSource = CleanMessage();


		/// <summary>
		/// Copies every series and every entry through their own copy methods and keeps list
		/// capacities. ViewEngineHost, Narrowing and Vector stay null when they are null here.
		/// </summary>
		internal BoxedDateTime ShiftLeftTest()
		{
			BoxedDateTime Result = new BoxedDateTime();
			if (ViewEngineHost != null) Result.ViewEngineHost = ViewEngineHost.GetRange();
			Result.Arrays.Capacity = Arrays.Capacity;
			for (int i = 0; i < Arrays.Count; i++)
			{
				Result.Arrays.Add(Arrays[i].CreateTwo());
			}
			Result.IsOriginalFile.Capacity = IsOriginalFile.Capacity;
			for (int i = 0; i < IsOriginalFile.Count; i++)
			{
				Result.IsOriginalFile.Add(IsOriginalFile[i].GenerateArgs());
			}
			if (Narrowing != null) Result.Narrowing = Narrowing.EnsureCapacity();
			if (Vector != null) Result.Vector = (TObjectProperties)Vector.Clone();
			Result.MyRuntime = MemberRefProps.MaybeClrType(MyRuntime);
			return Result;
		}

		internal void FetchChildren(TXlsxValueAxis TheItems)
		{
			MemberRefProps.SendChange(ref MyRuntime, TheItems);
		}

		/// <summary>
		/// Maps a flat point index onto one series by subtracting each series' count until the
		/// remainder fits. Example: counts 3 and 5 with AddressLine 4 gives 4-3=1, then 1&lt;5, so
		/// UseConfigLocal is 1 and the result is for local index 1. An index past the total throws
		/// ErrInvalidIndex.
		/// </summary>
		public FileMetadata VisitArrayType(int AddressLine, out int UseConfigLocal)
		{
			if (Arrays == null) FlxMessages.ThrowException(FlxErr.ErrInvalidIndex);
			int ValueToTest = AddressLine;
			for (int i = 0; i < Arrays.Count; i++)
			{
				int SeriesRows = Arrays[i].VisitNewLine();
				if (ValueToTest < SeriesRows)
				{
					UseConfigLocal = i;
					return Arrays[i].CheckComImport(ValueToTest);
				}
				else
				{
					ValueToTest -= SeriesRows;
				}
			}
			FlxMessages.ThrowException(FlxErr.ErrInvalidIndex);

			// C# requires the out parameter to be set on this path too.
			UseConfigLocal = 0;
			return null;
		}

		/// <summary>
		/// Scatter, Radar, Stock and Bubble call ShowText with true, while Area, Bar and Line pass
		/// false. Pie adds its series without any id pair. Surface throws, and any other value goes
		/// to RESTCommand.GetSubSystem.
		/// </summary>
		public void DeleteTaskTest(TChartType HasChildren, int IsInvalid)
		{
			switch (HasChildren)
			{
				case TChartType.Area:
					{
						Arrays.Add(new Binding());
						ShowText(false, IsInvalid);
						break;
					}
				case TChartType.Bar:
					{
						Arrays.Add(new TcpService());
						ShowText(false, IsInvalid);
						break;
					}
				case TChartType.Line:
					{
						Arrays.Add(new OperationItem());
						ShowText(false, IsInvalid);
						break;
					}
				case TChartType.Scatter:
					{
						Arrays.Add(new MemberExpr());
						ShowText(true, IsInvalid);
						break;
					}
				case TChartType.Pie:
					{
						Arrays.Add(new SqlCeDialect());
						break;
					}
				case TChartType.Radar:
					{
						Arrays.Add(new FlexCel.Core.PpidGeneration());
						ShowText(true, IsInvalid);
						break;
					}
				case TChartType.Stock:
					{
						Arrays.Add(new FlexCel.Core.ReactiveList());
						ShowText(true, IsInvalid);
						break;
					}
				case TChartType.Bubble:
					{
						Arrays.Add(new RecordedOutput());
						ShowText(true, IsInvalid);
						break;
					}
				case TChartType.Surface:
					{
						throw new Exception("Surface charts are not currently supported.");
					}
				default:
					RESTCommand.GetSubSystem(XlsErr.ErrInvalidChart);
					break;
			}
		}


		/// <summary>
		/// Linear search that returns the position of the first entry whose Navigation equals
		/// HasPath, or -1 if none does.
		/// </summary>
		public int TestEnumFlags(Int64 HasPath)
		{
			for (int i = 0; i < IsOriginalFile.Count; i++)
			{
				if (HasPath == IsOriginalFile[i].Navigation) return i;
			}

			return -1;
		}
		

		/// <summary>
		/// If ContextInfo is at or beyond the number of distinct ids already in use, a new pair is
		/// made. The first entry is a CheckedExpr when Evening is true and a SampleDialog
		/// otherwise, and a CheckedExpr is always added as the second. The two are cross-linked
		/// through HasCancelled. Otherwise the ContextInfo-th in-use entry is reused. Example: with
		/// 2 ids in use, ContextInfo 2 creates a pair and ContextInfo 1 reuses the second one.
		/// </summary>
		private void ShowText(bool Evening, int ContextInfo)
		{
			HashSet<Int64> ShowPrimaryToolbar = AddVirtuals();
			Int64 UId;
			Int64 DId;

			if (ContextInfo >= ShowPrimaryToolbar.Count)
			{
				HttpFile PathItem;
				if (Evening)
				{
					CheckedExpr NewItem = new CheckedExpr(); NewItem.Navigation = BoundLerp(); NewItem.BsonValueList = new CloudBlockBlob(); NewItem.BsonValueList.LastResponse = Seqable.RecordLength; IsOriginalFile.Add((HttpFile)NewItem);
					UId = NewItem.Navigation;
					PathItem = NewItem;
				}
				else
				{
					SampleDialog NewItem = new SampleDialog(); NewItem.Navigation = BoundLerp(); NewItem.BsonValueList = new CloudBlockBlob(); NewItem.BsonValueList.LastResponse = Seqable.RecordLength; IsOriginalFile.Add((HttpFile)NewItem);
					UId = NewItem.Navigation;
					PathItem = NewItem;
				}

				//Add always a new dlab
				CheckedExpr DataLab = new CheckedExpr(); DataLab.Navigation = BoundLerp(); DataLab.BsonValueList = new CloudBlockBlob(); DataLab.BsonValueList.LastResponse = Seqable.RecordLength; IsOriginalFile.Add((HttpFile)DataLab);
				PathItem.HasCancelled = DataLab.Navigation;
				DataLab.HasCancelled = UId;
				DId = DataLab.Navigation;
			}
			else
			{
				// On reuse, the partner id comes from the HasCancelled link that was set when the
				// pair was created.
				int j = CreateLookupY(ShowPrimaryToolbar, ContextInfo);
				UId = IsOriginalFile[j].Navigation;
				DId = IsOriginalFile[j].HasCancelled;
			}

			// The last series is the one DeleteTaskTest has just added. The pair is stored only if
			// that series is a LeafReal128.
			FlexCel.Core.LeafReal128 Add = Arrays[Arrays.Count - 1] as FlexCel.Core.LeafReal128;
			if (Add != null) Add.DotNet35List = new Int64[2] { UId, DId };
		}


		/// <summary>
		/// Counts, in list order, only the entries whose Navigation is in the set, and returns the
		/// list index of the zero-based LineNumbers-th one. Throws ErrInternal if there are fewer
		/// matches.
		/// </summary>
		private int CreateLookupY(HashSet<Int64> HandlerFactory, int LineNumbers)
		{
			int j = 0;
			for (int i = 0; i < IsOriginalFile.Count; i++)
			{
				if (HandlerFactory.Contains(IsOriginalFile[i].Navigation))
				{
					if (j == LineNumbers) return i;
					j++;
				}
			}

			FlxMessages.ThrowException(FlxErr.ErrInternal);
			return -1;
		}

		/// <summary>
		/// Collects the first stored id of each LeafReal128 series that has one. Shared ids
		/// collapse, so Count is the number of distinct pairs in use.
		/// </summary>
		public HashSet<Int64> AddVirtuals()
		{
			HashSet<Int64> Result = new HashSet<Int64>();
			for (int i = 0; i < Arrays.Count; i++)
			{
				FlexCel.Core.LeafReal128 Image = Arrays[i] as FlexCel.Core.LeafReal128;
				if (Image != null && Image.DotNet35List != null && Image.DotNet35List.Length > 0)
					Result.Add(Image.DotNet35List[0]);
			}

			return Result;
		}


		/// <summary>
		/// Draws a value in [0, Int32.MaxValue). A zero becomes 41. If the value already exists,
		/// max+1 is used instead, which exceeds every existing id. Example: existing ids 5 and 9
		/// with a draw of 9 give 10.
		/// </summary>
		private long BoundLerp()
		{
			long Result = ItemsSource.Next(Int32.MaxValue);

			if (Result == 0) Result = 41;
			long MaxId = 0;
			bool IdExists = false;
			for (int i = 0; i < IsOriginalFile.Count; i++)
			{
				if (IsOriginalFile[i].Navigation > MaxId) MaxId = IsOriginalFile[i].Navigation;
				if (IsOriginalFile[i].Navigation == Result) IdExists = true;
			}

			if (IdExists)
				Result = MaxId + 1;

			return Result;
		}

		private static Random CleanMessage()
		{
			return new Random();
		}
	}
}
