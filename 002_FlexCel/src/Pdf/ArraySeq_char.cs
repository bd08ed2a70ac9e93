/*
 * Writes the PDF structure tree root and its two helper objects. TypedCreate starts tag buffering
 * on the writer, reserves the root id through IsAddEvent, and writes the root dictionary with /K,
 * /ParentTree, /ParentTreeNextKey, /RoleMap and /Type. It then writes the parent tree object and
 * the role map object, and flushes the buffer at the end. Kid ids come from earlier CanUse calls,
 * and the root id stays fixed once reserved.
 */
# region Using directives
using FlexCel.Core;
using System.Globalization;
using System.Collections.Generic;

# endregion

namespace FlexCel.Pdf
{
	/// <summary>
	/// Writes a Pdf Struct tree Root.
	/// </summary>
	internal class ArraySeq_char
	{
		private int CategoryMode = -1;
		private readonly List<int> DllName = new List<int>();


		public void TypedCreate(FloatParser ToolToolBar, ReadingMode SubClassMaps, ScopeEncoder EventMinute, IPdfTagActions AsBsonValue)
		{

			// Flushes any tag buffer already open on the writer and starts a new one, unless the
			// PDF version is None.
			ToolToolBar.GetArgNames(SubClassMaps);

			// Reserves the root id before writing it, so any id already handed out by IsAddEvent
			// is reused.
			IsAddEvent(SubClassMaps);

			//root
			FragmentEffect.DeleteLayer(SubClassMaps, ToolToolBar, CategoryMode);
				MemberAccess.EnsurePositive(ToolToolBar);

				//K
				AlterSettings(ToolToolBar, DllName);

				//ParentTree
				int ParentTreeRS = SubClassMaps.AssertJArray();
				// ParentTreeNextKey is one past TheOutputCache.
				WriteLabelList(ToolToolBar, SubClassMaps, ParentTreeRS, EventMinute.TheOutputCache + 1);

				//rolemap
				int RoleMapRS = SubClassMaps.AssertJArray();
				LogsFor(ToolToolBar, SubClassMaps, RoleMapRS);

                MemberAccess.AddEffect(ToolToolBar, TPdfToken.TypeName, TPdfToken.StructTreeRootName);
                MemberAccess.StartComment(ToolToolBar);
				FragmentEffect.InlineDefaults(ToolToolBar);

			//parent tree
			IsNumeric(ToolToolBar, SubClassMaps, ParentTreeRS, EventMinute);

			//rolemap
			FillProperty(ToolToolBar, SubClassMaps, RoleMapRS, AsBsonValue);

			// Flushes the tag buffer opened above; without this call the buffered bytes never
			// reach the stream.
			ToolToolBar.OnRowChanged(SubClassMaps);

		}

		#region Write Objects
		/// <summary>
		/// Writes nothing for a null or empty list. One id is written as "/K id". More ids form an
		/// array, because writing lags one item behind. For example, ids 5,7,9 give /K, then "["
		/// and 5 when 7 arrives, then 7 when 9 arrives, and 9 and "]" after the loop.
		/// </summary>
		internal static void AlterSettings(FloatParser IsToken, IEnumerable<int> IsExtension)
		{
			if (IsExtension == null) return;
			int Nested = 0;
			int ItemId = 0;

			foreach (int ObjId in IsExtension)
			{
				if (Nested == 0) LineCurveTool.LogProc(IsToken, Output1.FullUrl(TPdfToken.KName));
				if (Nested > 0)
				{
					if (Nested == 1)
					{
						LineCurveTool.LogProc(IsToken, Output1.FullUrl(TPdfToken.OpenArray));
					}
					LineCurveTool.RemoveChild(IsToken, FragmentEffect.HandleDrop(ItemId));
				}
				ItemId = ObjId;
				Nested++;
			}

			if (Nested == 1) LineCurveTool.LogProc(IsToken, " ");
			if (Nested > 0) LineCurveTool.LogProc(IsToken, FragmentEffect.HandleDrop(ItemId));
			if (Nested > 1) LineCurveTool.LogProc(IsToken, Output1.FullUrl(TPdfToken.CloseArray));
		}
		/// <summary>
		/// InsertMode is written as the ParentTreeNextKey number.
		/// </summary>
		private void WriteLabelList(FloatParser ConnectionName, ReadingMode LabelToken, int PairwiseUnique, int InsertMode)
		{
			MemberAccess.GetMean(ConnectionName, TPdfToken.ParentTreeName, FragmentEffect.HandleDrop(PairwiseUnique));
			MemberAccess.Capture(ConnectionName, TPdfToken.ParentTreeNextKeyName, InsertMode);
		}

		private void IsNumeric(FloatParser FunctionToken, ReadingMode CountChanging, int ObjectsToParse, ScopeEncoder AttemptedValue)
		{                                
			FragmentEffect.DeleteLayer(CountChanging, FunctionToken, ObjectsToParse);
			MemberAccess.EnsurePositive(FunctionToken);

			LineCurveTool.LogProc(FunctionToken, Output1.FullUrl(TPdfToken.NumsName));
			LineCurveTool.LogProc(FunctionToken, Output1.FullUrl(TPdfToken.OpenArray));

			for (int i = 0; i < AttemptedValue.NotIncluded; i++)
			{
				UnamespaceSym ac = AttemptedValue[i];
				// Entries with a negative key or a negative object id are skipped, so they never
				// appear in /Nums.
				if (ac.RuleSetDict >= 0 && ac.StandardValues >= 0)
				{
					// The invariant culture keeps the key free of locale-specific digits or
					// separators.
					LineCurveTool.LogProc(FunctionToken, ac.RuleSetDict.ToString(CultureInfo.InvariantCulture) + " ");
					LineCurveTool.RemoveChild(FunctionToken, FragmentEffect.HandleDrop(ac.StandardValues));
				}
			}

			LineCurveTool.LogProc(FunctionToken, Output1.FullUrl(TPdfToken.CloseArray));
            MemberAccess.StartComment(FunctionToken);
			FragmentEffect.InlineDefaults(FunctionToken);
		}


		private void LogsFor(FloatParser AddedItems, ReadingMode CamelCased, int CursorIds)
		{
			MemberAccess.GetMean(AddedItems, TPdfToken.RoleMapName, FragmentEffect.HandleDrop(CursorIds));
		}

		private void FillProperty(FloatParser DBUserName, ReadingMode Escaped, int RecentData, IPdfTagActions Clustered)
		{
			FragmentEffect.DeleteLayer(Escaped, DBUserName, RecentData);
			MemberAccess.EnsurePositive(DBUserName);

			// The role map body is written entirely by the supplied IPdfTagActions, through an
			// HtmlOptions that wraps the writer.
			Clustered.DefineRoles(new HtmlOptions(DBUserName));

            MemberAccess.StartComment(DBUserName);
			FragmentEffect.InlineDefaults(DBUserName);
		}

		#endregion

		internal int IsAddEvent(ReadingMode Reporting)
		{
			// -1 means no id yet. The first call allocates one, and later calls return the same
			// id.
			if (CategoryMode < 0) CategoryMode = Reporting.AssertJArray();
			return CategoryMode;
		}

		internal void CanUse(int RandomGuid)
		{
			// Order is kept and duplicates are not removed. The list becomes the root's /K entry.
			DllName.Add(RandomGuid);
		}

	}
}
