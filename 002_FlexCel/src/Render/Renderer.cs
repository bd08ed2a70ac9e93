/*
 * Supports chart label placement and category ordering. A two-level lookup files data-label
 * handlers by series or by chart-option default, then by point index, and copies defaults for a
 * series the first time that series asks. A sorter ranks the numeric category values and rounds or
 * steps date values by day, month or year using the workbook's 1904 setting. A bounded list of
 * placed rectangles answers overlap and segment-crossing queries and computes shifts that move a
 * new rectangle clear of the last one.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

using FlxFile = FlexCel.Core.ExcelFile;
#pragma warning disable 1591

namespace FlexCel.Render
{
	/// <summary>
	/// Keys pair a series index with a chart-option index, with one of the two set to -1. The key
	/// (series, -1) holds the labels tied to a series, and (-1, option) holds a chart option's
	/// default label. Each value maps point indices to handlers.
	/// </summary>
	internal class PrepareAck: Dictionary <EpochRecord, WriterChoice>
	{
		/// <summary>
		/// Default labels go in first, with both indices reset to -1 so they apply to any point of
		/// any series. Then each label linked as a data label is filed under its own series.
		/// </summary>
		internal PrepareAck(TDataLabel[] CurrentExtents, TChartOptions[] Spec)
		{
			for (int i = 0; i < Spec.Length; i++)
				if (Spec[i].DefaultLabel != null)
				{
					Spec[i].DefaultLabel.DataPointIndex = -1;
					Spec[i].DefaultLabel.SeriesIndex = -1;
					AddAfterStop(-1, new CommandHandler(TUIRectangle.Empty, Spec[i].DefaultLabel, 0), i);
				}

			foreach (TDataLabel l in CurrentExtents)
			{
				if (l.LinkedTo == TLinkOption.DataLabel) AddAfterStop(l.SeriesIndex, new CommandHandler(TUIRectangle.Empty, l, 0), -1);
			}
		}

		
		/// <summary>
		/// Reuses the map that HasValues returns, which for a series may be a per-series copy of
		/// the defaults. An empty map is filed under the exact key only when none exists. A second
		/// handler for the same point index throws, as Dictionary.Add does.
		/// </summary>
		private void AddAfterStop(int Controls, CommandHandler FullSystemPath, int EncodedValue)
		{
			WriterChoice Lab = HasValues(Controls, EncodedValue);
			
			if (Lab == null) 
			{
				Lab = new WriterChoice();
				Add(new EpochRecord(Controls, EncodedValue), Lab);
			}
			Lab. VerifyFileHash(FullSystemPath.D2sLookupX.DataPointIndex, FullSystemPath);
		}

		/// <summary>
		/// The series' own map wins. Otherwise the option's default map is copied once for this
		/// series. Returns null when neither exists.
		/// </summary>
		internal WriterChoice HasValues(int ModuleCompiled, int BodyString)
		{
			WriterChoice Lab;

			if (TryGetValue(new EpochRecord(ModuleCompiled, -1), out Lab)) return Lab;

			if (TryGetValue(new EpochRecord(-1, BodyString), out Lab) && Lab != null)
			{
				WriterChoice Lab2 = new WriterChoice();

				foreach (int i in Lab.Keys)
				{
					// Each handler is duplicated so that setting the series index below does not
					// alter the shared default.
					CommandHandler l = Lab[i].Duplicate();
					if (l.D2sLookupX != null) l.D2sLookupX.SeriesIndex = ModuleCompiled;
					Lab2. VerifyFileHash(i, l);
				}
				Lab = Lab2;
				// Caching the copy under (series, -1) means later calls find it at the first
				// lookup, and later additions for this series go into the copy.
				Add(new EpochRecord(ModuleCompiled, -1), Lab);
				return Lab;
			}
   			return null;
		}
	}

	/// <summary>
	/// Maps a point index to its label handler.
	/// </summary>
	internal class WriterChoice: Dictionary <int, CommandHandler> //point index, Label
	{
		/// <summary>
		/// Highest point index added so far. It starts at 0, so the -1 index of default labels
		/// never lowers it.
		/// </summary>
		internal int Launched;

		/// <summary>
		/// Hides the base indexer so that a missing point index yields null instead of throwing
		/// KeyNotFoundException.
		/// </summary>
		internal new CommandHandler this[int HasFixedSize]
		{
			get
			{
				CommandHandler l;
				if (!TryGetValue(HasFixedSize, out l)) return null;
				return l;
			}
		}

		internal void VerifyFileHash(int UpdatedTime, CommandHandler InMemorySize)
		{
			if (UpdatedTime > Launched) Launched = UpdatedTime;
			Add(UpdatedTime, InMemorySize);
		}

	}


	/// <summary>
	/// Working state for one label: its rectangle, the label, a number, and further options that
	/// the constructor sets to defaults.
	/// </summary>
	internal class CommandHandler
	{
		internal TUIRectangle StreamIdIndex;
		internal TDataLabel D2sLookupX;
		internal double Sharded;
		internal bool EventStreamId;
		internal ChartLineOptions Success;
		internal ThisVariable Subtype;
		internal DirtyFlagMap FilenameRegex; //We can not use only one position here, because there may be two labels pointing to the same point. E.g. a high low label and a close label.
		internal double InField;
		internal double Chosen;
		internal TPointF ItemsAdded;
		internal AtomicLong FnDo14;
		internal AtomicLong ProxyAuthorize;
		internal ThisIsNoJoke ContextMock;

		internal CommandHandler(TUIRectangle Int64Value, TDataLabel PersistIfNull, double AllVariables)
		{
			StreamIdIndex = Int64Value;
			D2sLookupX = PersistIfNull;
			Sharded = AllVariables;
			Subtype = ThisVariable.BufferStream;
			FilenameRegex = DirtyFlagMap.SearchRaw;
		}

		/// <summary>
		/// Makes a shallow copy with MemberwiseClone, then clones the label and the line options so
		/// that edits to the copy, such as the series index set in HasValues, do not reach the
		/// original. ContextMock is replaced by the result of its DeleteFiles method. Other
		/// reference fields stay shared.
		/// </summary>
		public CommandHandler Duplicate()
		{
			CommandHandler l = (CommandHandler) MemberwiseClone();
			if (D2sLookupX != null) l.D2sLookupX = (TDataLabel)D2sLookupX.Clone();
			if (Success != null) l.Success = (ChartLineOptions)Success.Clone();
			if (ContextMock != null) l.ContextMock = ContextMock.DeleteFiles();

			return l;
		}


	}

	/// <summary>
	/// Plain container of point arrays, flag arrays, a number and drop-bar options, with no
	/// behaviour of its own.
	/// </summary>
	internal class TagController
	{
		internal TPointF[] Friendly;
		internal TPointF[] Navigator;
		internal TPointF[] ASCENDING;
		internal TPointF[] PortCount;

		internal bool[] VersionString;
		internal bool[] ExtensionsOnly;
		internal double PUBLIC;
		internal TChartDropBars WritesQueue;
	}

	/// <summary>
	/// Bundles a series with its point array, its options and two AtomicLong values, all set
	/// together by the constructor.
	/// </summary>
	internal struct ToUnixTime
	{
		internal ChartSeries ConstantValue;
		internal TPointF[] Mapped2;
		internal ChartSeriesOptions CmdLineArgsVar;
		internal AtomicLong OnMethod;
		internal AtomicLong IsPressed;

		internal ToUnixTime(ChartSeries SourceColumn, TPointF[] PipelineHooks, ChartSeriesOptions OpenIdChannel, AtomicLong FirstInWins, AtomicLong ParsedValue)
		{
			ConstantValue = SourceColumn;
			Mapped2 = PipelineHooks;
			CmdLineArgsVar = OpenIdChannel;
			OnMethod = FirstInWins;
			IsPressed = ParsedValue;
		}
	}

	/// <summary>
	/// Pairs an original position with a value. CompareTo looks only at the value, so List.Sort,
	/// which is unstable, may reorder entries with equal values.
	/// </summary>
	internal struct TrackWrapper: IComparable
	{
		internal int ImportRole;
		internal double InvalidCursor;

		internal TrackWrapper(int RequestQueue, double Hometown)
		{
			ImportRole = RequestQueue;
			InvalidCursor = Hometown;
		}

		public int CompareTo(object ConfigManager)
		{
			return InvalidCursor.CompareTo(((TrackWrapper)ConfigManager).InvalidCursor);
		}
	}


	internal class TypeExpression
	{
		/// <summary>
		/// ModelParent maps an original index to its sorted rank, and PlWithMeta maps a rank to its
		/// original index. Both hold -1 where there is no mapping.
		/// </summary>
		int[] ModelParent;
		int[] PlWithMeta;
		readonly FlxFile Graph;

		/// <summary>
		/// Smallest and largest grouped value seen by NestedType. IsForwardRef is their difference.
		/// </summary>
		internal double LpszClass;
		internal double Setters;

		internal TypeExpression(FlxFile JoinKeyword)
		{
			Graph = JoinKeyword;
		}

		/// <summary>
		/// Returns true when every non-null entry is a double, which includes the case where all
		/// are null. Null input returns false and leaves the maps untouched. Only doubles are
		/// ranked. Example: [3.0, null, 1.0, "x"] sorts to (2,1.0),(0,3.0), gives PlWithMeta =
		/// [2,0,-1,-1] and ModelParent = [1,-1,0,-1], and returns false.
		/// </summary>
		internal bool NestedType(ChartSeries ScriptName, Defines HasRows, object[] AllRules)
		{
			if (AllRules == null) return false;
			bool IsOnlyText = true;

			List<TrackWrapper> TrackingId =  new List<TrackWrapper>(AllRules.Length);

			bool First = true;
			for (int i = 0; i < AllRules.Length; i++)
			{
				if (AllRules[i] == null) continue;
				if (!(AllRules[i] is double)) IsOnlyText = false;
				else
				{
					double d = (double)AllRules[i];
					TrackingId.Add(new TrackWrapper(i, d));
					if (First) 
					{
						// Min and max are taken after grouping through StatusMessage2, while the
						// sort below uses the raw values. If no double is found, both keep their
						// earlier values.
						LpszClass = StatusMessage2(d, HasRows);
						Setters = LpszClass;
                        First = false;
					}
					else 
					{
						double dd = StatusMessage2(d, HasRows);
						if (dd < LpszClass) LpszClass = dd;
						if (dd > Setters) Setters = dd;
					}

				}
			}

			TrackingId.Sort();

            ModelParent = new int[AllRules.Length];
			PlWithMeta = new int[AllRules.Length];

			// Every slot starts marked -1. Slots not filled below keep it, so the lookups return
			// their input unchanged for them.
			for (int i = 0; i < ModelParent.Length; i++)
			{
				ModelParent[i] = -1;
				PlWithMeta[i] = -1;
			}

			for (int i = 0; i < TrackingId.Count; i++)
			{
				PlWithMeta[i] = TrackingId[i].ImportRole;
				ModelParent[TrackingId[i].ImportRole] = i;
			}
			return IsOnlyText;
		}

		/// <summary>
		/// Maps a sorted rank back to its original position. Ranks that are too large or unmapped
		/// come back unchanged.
		/// </summary>
		internal int TriggersFired(int AssemblyId)
		{
			if (PlWithMeta == null) return AssemblyId;
			if (AssemblyId >= PlWithMeta.Length) return AssemblyId;
			if (PlWithMeta[AssemblyId] < 0) return AssemblyId;
			return PlWithMeta[AssemblyId];
		}

		/// <summary>
		/// Inverse of TriggersFired: turns an original position into its sorted rank, with the same
		/// pass-through fallbacks.
		/// </summary>
		internal int OnOrderUpdated(int LinkedId)
		{
			if (ModelParent == null) return LinkedId;
			if (LinkedId >= ModelParent.Length) return LinkedId;
			if (ModelParent[LinkedId] < 0) return LinkedId;
			return ModelParent[LinkedId];
		}

		internal double IsForwardRef
		{
			get
			{
				return Setters - LpszClass;
			}
		}

		/// <summary>
		/// Rounds an OLE Automation date down to the start of its day, month or year, depending on
		/// the grouping. Other groupings return the value as is. Example: 45000.75 floors to 45000
		/// under InvalidBlockId.
		/// </summary>
		internal double StatusMessage2(double MyProperty, Defines SubSomething)
		{
			switch (SubSomething)
			{
                case Defines.InvalidBlockId:
					return Math.Floor(MyProperty);

				case Defines.Probing:
					DateTime d = FlxDateTime.FromOADate(MyProperty, Graph.OptionsDates1904);
					return FlxDateTime.ToOADate(new DateTime(d.Year, d.Month, 1), Graph.OptionsDates1904);

				case Defines.RetryPolicy:
					return FlxDateTime.ToOADate(new DateTime(FlxDateTime.FromOADate(MyProperty, Graph.OptionsDates1904).Year, 1, 1), Graph.OptionsDates1904);

				default:
					return MyProperty;
			}
		}

		/// <summary>
		/// Steps an OLE Automation date by NavigatePage days, months or years, with SelectionLayer
		/// as the 1904 flag. The arithmetic runs on DateTime, so month lengths and leap years are
		/// respected.
		/// </summary>
		internal static double ReadXml(double BreakAfter, Defines UnderlyingName, int NavigatePage, bool SelectionLayer)
		{
			switch (UnderlyingName)
			{
				case Defines.InvalidBlockId:
					return FlxDateTime.ToOADate(FlxDateTime.FromOADate(BreakAfter, SelectionLayer).AddDays(NavigatePage), SelectionLayer);

				case Defines.Probing:
					return FlxDateTime.ToOADate(FlxDateTime.FromOADate(BreakAfter, SelectionLayer).AddMonths(NavigatePage), SelectionLayer);
 
				case Defines.RetryPolicy:
					return FlxDateTime.ToOADate(FlxDateTime.FromOADate(BreakAfter, SelectionLayer).AddYears(NavigatePage), SelectionLayer);

				default:
					return BreakAfter;
			}
		}

		/// <summary>
		/// Rough length in days of one grouping unit: 30 for months, 365 for years and 1 otherwise.
		/// </summary>
		internal static int GetMappings(Defines FirstName)
		{
			switch (FirstName)
			{
				case Defines.Probing:
					return 30;

				case Defines.RetryPolicy:
					return 365;

				default:
					return 1;
			}
		}
	}


	/// <summary>
	/// Keeps up to 30 placed rectangles and answers overlap queries against them.
	/// </summary>
	internal class AttributesBag
	{
		private  List<TUIRectangle> Log4netLogger;

		internal AttributesBag()
		{
            Log4netLogger = new List<TUIRectangle>();
        }

        internal void Described(TUIRectangle MovedItems)
        {
            Log4netLogger.Add(MovedItems);
            // Removing index 1 rather than 0 keeps the first rectangle ever added, which KeyDown3
            // also preserves.
            if (Log4netLogger.Count > 30) Log4netLogger.RemoveAt(1); //Arbitrarily 30 undo operations here. We need to store some because there may be some drawings that don't overlap the current one.
        }

        internal bool WithDialect()
		{
			return Log4netLogger.Count > 0;
		}

        internal bool ResetDatabase(TUIRectangle ModuleType)
		{
            for (int i = 0; i < Log4netLogger.Count; i++)
            {
                if (SetRange(Log4netLogger[i], ModuleType)) return true;
            }

			return false;
        }


        /// <summary>
        /// Axis-aligned overlap test with inclusive edges, so rectangles that only touch count as
        /// overlapping.
        /// </summary>
        private bool SetRange(TUIRectangle PrimaryKeySql, TUIRectangle Artist)
		{
			if (PrimaryKeySql.Left > Artist.Right) return false;
			if (Artist.Left > PrimaryKeySql.Right) return false;
			if (PrimaryKeySql.Top > Artist.Bottom) return false;
            if (Artist.Top > PrimaryKeySql.Bottom) return false;
			return true;
        }

		/// <summary>
		/// Computes how far to move ExpectedUser so that it sits 2 units clear of the most recently
		/// added rectangle. Only one output is set and the other stays 0. The side is chosen from
		/// where that rectangle's center lies relative to (AsBsonArray, AcceptUrl) and from which
		/// axis distance is smaller. The list must not be empty.
		/// </summary>
		internal void ReferenceLocal(double AsBsonArray, double AcceptUrl, TUIRectangle ExpectedUser, out double Jobname, out double FilteredItems, bool InQueryString)
		{
			Jobname = 0;
			FilteredItems = 0;

			TUIRectangle Ext = Log4netLogger[Log4netLogger.Count - 1];
			double CenterX = Ext.X + Ext.Width / 2;
			double CenterY = Ext.Y + Ext.Height / 2;

			if (InQueryString && CenterX >= AsBsonArray)
			{
				if (CenterY < AcceptUrl) // Upper Left
				{
					// Example: Ext.Right 100 and ExpectedUser.Left 90 give Jobname 12, which puts
					// the left edge at 102.
					if (CenterX - AsBsonArray < AcceptUrl - CenterY) Jobname = Ext.Right - ExpectedUser.Left + 2; //better that .Width, because Width is not exact (may have rounding errors), and always decreases as the thread position advances.
					else FilteredItems = Ext.Bottom - ExpectedUser.Top + 2;
				}
				else
				{//LowerLeft
					if (CenterX - AsBsonArray < CenterY - AcceptUrl) Jobname = Ext.Left - ExpectedUser.Width - 2 - ExpectedUser.Left; //better that .Width, because Width is not exact (may have rounding errors), and always decreases as the thread position advances.
					else FilteredItems =  Ext.Bottom - ExpectedUser.Top + 2;
				}
			}
			else
			{
				if (CenterY < AcceptUrl) // Upper Right
				{
					// A Jobname of Ext.Left - Width - 2 - Left puts the right edge 2 units left of
					// Ext. The vertical form puts the bottom edge 2 units above Ext.Top.
					if (CenterX - AsBsonArray < AcceptUrl - CenterY) Jobname = Ext.Left - ExpectedUser.Width - 2 - ExpectedUser.Left;
					else FilteredItems =  Ext.Top - ExpectedUser.Height - 2 - ExpectedUser.Top;
				}
				else
				{//LowerRight
					if (CenterX - AsBsonArray < CenterY - AcceptUrl) Jobname = Ext.Left - ExpectedUser.Width - 2 - ExpectedUser.Left;
					else FilteredItems = Ext.Top - ExpectedUser.Height - 2 - ExpectedUser.Top ;
				}
			}
		}

		/// <summary>
		/// Returns 1 if the segment between the two points crosses the second-to-last stored
		/// rectangle, else 0. With fewer than two rectangles nothing is tested.
		/// </summary>
		internal int DownloadText(TPointF ExternalHttpIp, TPointF DocumentLength)
		{
			if (Log4netLogger.Count < 2) return 0;
			if (Deactivate(Log4netLogger[Log4netLogger.Count - 2], ExternalHttpIp, DocumentLength)) return 1;
			return 0;
		}

		/// <summary>
		/// A bounding-box test rejects first. Then the segment's line is evaluated at the
		/// rectangle's left and right edges, and it misses only if both heights lie above Top or
		/// both lie below Bottom.
		/// </summary>
		private bool Deactivate(TUIRectangle ViewType, TPointF ReplaceBanner, TPointF RawOptions)
		{
			double Right = Math.Max(ReplaceBanner.X, RawOptions.X);
			double Left = Math.Min(ReplaceBanner.X, RawOptions.X);
			double Bottom = Math.Max(ReplaceBanner.Y, RawOptions.Y);
			double Top = Math.Min(ReplaceBanner.Y, RawOptions.Y);

			if (ViewType.Left > Right) return false;
			if (ViewType.Right < Left) return false;
			if (ViewType.Top > Bottom) return false;
			if (ViewType.Bottom < Top) return false;
            
            // A vertical segment that passes the box test must cross, and returning here avoids
            // dividing by zero when the slope is computed.
            if (ReplaceBanner.X == RawOptions.X) return true;
			double m = (RawOptions.Y - ReplaceBanner.Y) / (RawOptions.X - ReplaceBanner.X);
			// Example: from (0,0) to (10,10) against left 4, right 6, top 0 and bottom 1, the
			// heights are 4 and 6. Both exceed Bottom, so the result is false.
			double CoordenateLeft = m * (ViewType.Left - ReplaceBanner.X) + ReplaceBanner.Y;
			double CoodenateRight = m * (ViewType.Right - ReplaceBanner.X) + ReplaceBanner.Y;
			if (CoordenateLeft < ViewType.Top && CoodenateRight < ViewType.Top) //both are up
				return false;
			if (CoordenateLeft > ViewType.Bottom && CoodenateRight > ViewType.Bottom)//both are Down
				return false;

			return true;
		}

		/// <summary>
		/// Drops every rectangle except the first, the same entry that the 30-item trim protects.
		/// </summary>
		internal void KeyDown3()
		{
            if (WithDialect())
            {
                TUIRectangle l = Log4netLogger[0];
                Log4netLogger.Clear();
                Log4netLogger.Add(l);
            }
        }

    }

}
#pragma warning restore 1591
