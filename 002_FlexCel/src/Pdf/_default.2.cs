#region Using directives
using System;
using System.Collections.Generic;
using FlexCel.Core;
#endregion

namespace FlexCel.Pdf
{
	/// <summary>
	/// Writes a pdf structure tree for a table.
	/// </summary>
	/// <remarks>
	/// The pdf stuctire treee looks similar to the following:
	/// /StructTreeRoot << /K
	///					[
	///					   << /S /Table /P List(StructureElementRoot) /K/P [..] >> + CTable
	///					]
	///					>>
	/// </remarks>
	internal class _default
	{
		private readonly List<DialogTrace> FieldLayout = new List<DialogTrace>();
		private readonly List<int> Folder = new List<int>();
		private int MakeRef = -1;
		private int Opassign = -1;

		private int BlinkTimer;
		internal void ForModel(int SourceType, string LoginName, SessionState WholeWords)
		{
			FieldLayout.Add(new DialogTrace(SourceType, LoginName, WholeWords));
		}


		/// <summary>
		/// Counts cells per row relative to the first row seen. Values2 must go up by one for each
		/// call after the first, and a row below the first one throws.
		/// </summary>
		internal void CreateCommands(int DateTime3, int DropDatabase, int Values2)
		{
			//do not change Row because we need it for when we add when we are adding a cell in a vertically merged range.
			if (BlinkTimer == 0)
			{
				Opassign = Values2;
				MakeRef = DateTime3;
			}
			else
			{
				if (Opassign + BlinkTimer != Values2) FlxMessages.ThrowException(FlxErr.ErrInternal);
				if (DateTime3 < MakeRef) FlxMessages.ThrowException(FlxErr.ErrInternal);
			}

			BlinkTimer++;

			// Grows the per-row list with zeros, so skipped rows keep a zero count.
			for (int i = Folder.Count; i <= DateTime3 - MakeRef; i++) Folder.Add(0);

			Folder[DateTime3 - MakeRef]++;
		}

		/// <summary>
		/// Adds structure elements to the base structure.
		/// </summary>
		internal void IListCount(ScopedCode DaysExcluded, IPdfPageTagger ConditionType)
		{
			if (DaysExcluded.AllAfter)
			{
				// Reserves one object id per cell added through CreateCommands, used for both the
				// TR and TD elements.
				int TRBase = ConditionType.GetObjectIds(BlinkTimer);
				int TDBase = 0;
				for (int r = 0; r < Folder.Count; r++)
				{
					DaysExcluded.AllText(TRBase + TDBase, MakeRef + r, Folder[r]);
					for (int c = 0; c < Folder[r]; c++)
					{
						ConditionType.AddContentTag(TRBase + TDBase, DaysExcluded.TakeSnapshot() + MakeRef - 1 + r, Opassign + TDBase, "TD", null);

						TDBase++;
					}
				}
			}

			// Reserves one consecutive id per row added through ForModel; NewExpr keeps the first
			// id and the count.
			int CommonTagsRow = ConditionType.GetObjectIds(FieldLayout.Count);
			for (int r = 0; r < FieldLayout.Count; r++)
			{
				ConditionType.AddContentTag(CommonTagsRow + r, DaysExcluded.LazyStorage, FieldLayout[r].AclRead, FieldLayout[r].ClientApp, FieldLayout[r].GlobalLevel);
			}

			DaysExcluded.GetTableOk(new NewExpr(CommonTagsRow, FieldLayout.Count));
		}
	}

	internal struct NewExpr
	{
		public readonly int DoubleColon;
		public readonly int CachedLength;
		#region Constructor
		public NewExpr(int IsPublic, int Secondaries)
		{

			DoubleColon = IsPublic;
			CachedLength = Secondaries;
		}
		#endregion
	}

}
