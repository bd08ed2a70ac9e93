/*
 * Turns one sheet's recorded table cells and chart or figure groups into tagged structure entries.
 * NoopConsumer collects cells in MCID order through ForbiddenIfNot and groups through EmptyToNull.
 * AddWhitespace then emits a "TD" tag for each cell and one tag for each group, and stores the
 * groups' id range in the AttributeRoute. That route's CaptureCookies writes the sheet element,
 * listing those ids as its children.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class OutputCache
    {
		public readonly int AfterMapCount;
		public readonly string Keyboard;
		public readonly FakeLogger Definitions;

		public OutputCache(int SelectionEnd, string IsOnce, FakeLogger VisualLine)
        {
			AfterMapCount = SelectionEnd;
			Keyboard = IsOnce;
			Definitions = VisualLine;
        }

        public string CommandType => OnActivated(Definitions);

        /// <summary>
        /// Only FakeLogger.VariableRefB maps to "Chart"; any other kind maps to "Figure".
        /// </summary>
        public static string OnActivated(FakeLogger Foreground)
        {
            switch (Foreground)
            {
                case FakeLogger.VariableRefB:
                    return "Chart";
                default:
                    return "Figure";
            }
        }
    }

	/// <summary>
	/// Counts the amount and calculates the end MCID of groups of elements in the page tree. Note that the algorithm used here asumes
	/// that groups are on the same document order as elements.
	/// </summary>
	internal class NoopConsumer
    {
		#region Variables
		private readonly List<OutputCache> ColumnExpires = new List<OutputCache>();
		/// <summary>
		/// Cell counts per row, indexed by row minus MaxLine.
		/// </summary>
		private readonly List<int> ColumnStrProp3 = new List<int>();
		/// <summary>
		/// Number of cells recorded so far; while it is zero, the next ForbiddenIfNot call sets
		/// MaxLine and AnalyzedEvent.
		/// </summary>
		private int FloorTypeName;
		private int MaxLine = -1;
		private int AnalyzedEvent = -1;
		#endregion

		#region Methods
		internal void EmptyToNull(int CharacterSet, string ApprovedScope, FakeLogger ScrollViewer)
        {
			ColumnExpires.Add(new OutputCache(CharacterSet, ApprovedScope, ScrollViewer));
        }

		/// <summary>
		/// Throws an internal error unless the MCID equals AnalyzedEvent plus the number of cells
		/// already recorded, and unless the row is not above MaxLine. Example: the calls (row 3,
		/// MCID 10), (3, 11), (5, 12) give MaxLine 3, AnalyzedEvent 10 and counts [2, 0, 1].
		/// </summary>
		internal void ForbiddenIfNot(int MetaReadRole, int ShowLines, int UriFormatText)
		{
			if (FloorTypeName == 0)
			{
				AnalyzedEvent = UriFormatText;
				MaxLine = MetaReadRole;
			}
			else
			{
				if (AnalyzedEvent + FloorTypeName != UriFormatText)
				{
					FlxMessages.ThrowException(FlxErr.ErrInternal);
				}

				if (MetaReadRole < MaxLine) FlxMessages.ThrowException(FlxErr.ErrInternal);
			}
			FloorTypeName++;
			// Pads with zeros so that rows skipped between cells still keep an entry.
			for (int i = ColumnStrProp3.Count; i <= MetaReadRole - MaxLine; i++)
			{
				ColumnStrProp3.Add(0);
			}
			ColumnStrProp3[MetaReadRole - MaxLine]++;
		}

		/// <summary>
		/// With counts [2, 0, 1], ids MidEvent and MidEvent+1 become TD tags for MCIDs 10 and 11 in
		/// row 3, and MidEvent+2 becomes the tag for MCID 12 in row 5. EmitAddressOf receives each
		/// row's first id, its row and its count.
		/// </summary>
		internal void AddWhitespace(AttributeRoute Favorited, IPdfPageTagger IfToken)
		{
			if (Favorited.TheTextBox)
			{
				int MidEvent = IfToken.GetObjectIds(FloorTypeName);
				int idx = 0;
				for (int i = 0; i < ColumnStrProp3.Count; i++)
				{
					Favorited.EmitAddressOf(MidEvent + idx, MaxLine + i, ColumnStrProp3[i]);
					for (int j = 0; j < ColumnStrProp3[i]; j++)
					{
						IfToken.AddContentTag(MidEvent + idx, Favorited.TryDeleteIndex() + MaxLine - 1 + i, AnalyzedEvent + idx, "TD", null);
						idx++;
					}
				}
			}

			//Groups need to be added at the end because we need to know the range of indexes
			//ofr the cell when passing the row.

			//Groups
			int groupKey = IfToken.GetObjectIds(ColumnExpires.Count);

			// Each group becomes a child of the sheet element ScriptPacks, with its own MCID, its
			// Chart or Figure type, and its text as alternate text.
			for (int i = 0; i < ColumnExpires.Count; i++)
			{
				IfToken.AddContentTag(groupKey + i, Favorited.ScriptPacks, ColumnExpires[i].AfterMapCount, ColumnExpires[i].CommandType, ColumnExpires[i].Keyboard);
			}
			Favorited.PersistReload(new CustomAssert(groupKey, ColumnExpires.Count));
		}
		#endregion
	}

	/// <summary>
	/// Start object id and count of a run of consecutive structure elements.
	/// </summary>
	internal struct CustomAssert
    {
		public readonly int Terminate;
		public readonly int PermitOnly;
		public CustomAssert(int DisabledMode, int DesiredHeight)
        {
			Terminate = DisabledMode;
			PermitOnly = DesiredHeight;
        }
    }

	/// <summary>
	/// Groups all the info we need to do a structelem in a page tree.
	/// </summary>
	internal class AttributeRoute
    {
		#region Variables
		public readonly int ScriptPacks;
		private readonly TClassRangeComparer Plugin;
		private readonly TSheetType DivInteger;
		public List<CustomAssert>ServiceName = new List<CustomAssert>();
		#endregion

		#region Constructors
		internal AttributeRoute(int TimeDelta, int Encyclopedia, int IsProcessing, int ForeachToken, int TimeToLive, bool IssueDate, TSheetType StreamRevision)
		{
			ScriptPacks = TimeDelta;
			DivInteger = StreamRevision;
			// Without a positive first argument no TClassRangeComparer is built, so TheTextBox is
			// false and no cells are tagged.
			if (Encyclopedia > 0) Plugin = new TClassRangeComparer(Encyclopedia, IsProcessing, ForeachToken, TimeToLive, IssueDate);
		}
		#endregion

		#region Methods
		internal void PersistReload(CustomAssert OnErrorHook)
        {
			ServiceName.Add(OnErrorHook);
        }

		/// <summary>
		/// Call this after every PersistReload, because the children come from IListCount, which
		/// reads ServiceName only when it is enumerated.
		/// </summary>
		internal void CaptureCookies(int ElseBlock, IPdfTagger IsAggregate)
		{
			if (Plugin != null) Plugin.GetAllRoutes(ScriptPacks, IsAggregate);
			IsAggregate.AddStructTag(ScriptPacks, ElseBlock, IListCount(), ReadFileRecord(), null);
		}

        private string ReadFileRecord()
        {
            switch (DivInteger)
            {
                
				case TSheetType.Chart:
					return "Chartsheet";
                case TSheetType.Dialog:
                    return "Dialogsheet";
                case TSheetType.Macro:
                    return "Macrosheet";
                default:
					return "Worksheet";
			}
		}

		/// <summary>
		/// Yields Plugin's C0Table ids starting at Resource1, then each stored range in the order
		/// it was added.
		/// </summary>
		private IEnumerable<int> IListCount()
        {
			int i;
			if (Plugin != null)
            {
				for (i = 0; i < Plugin.C0Table; i++)
				{
					yield return Plugin.Resource1 + i;
				}
			}

			for (i = 0; i < ServiceName.Count; i++)
			{
				for (int k = 0; k < ServiceName[i].PermitOnly; k++)
				{
					yield return ServiceName[i].Terminate + k;
				}
			}
		}

		/// <summary>
		/// Only valid when TheTextBox is true, which AddWhitespace checks before calling it.
		/// </summary>
		internal int TryDeleteIndex()
		{
			return Plugin.Jersey;
		}

		internal void EmitAddressOf(int MyProperty, int Lexeme, int NeedDuration)
		{
			if (NeedDuration == 0 || Plugin == null) return;

			Plugin.IsThisAssigned(MyProperty, Lexeme, NeedDuration);
		}
		#endregion

		#region Properties
		public bool TheTextBox
        {
			get { return Plugin != null; }
        }
		#endregion
	}
}
