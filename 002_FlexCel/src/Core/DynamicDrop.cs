/*
 * Holds a two-corner cell area on the current sheet, and shifts or drops it when given a row or
 * column range and a multiplier. Each corner has a row (ErrorMessage, StartingFrom), a short
 * column (Builders, ResolverType) and one flag per coordinate, and each flag is passed to GoAfter,
 * Intersects, TestDivRem and AddTerminal. Evaluate and ReadResolution resolve both corners against
 * the formula context and check them with LessThanTest before handing them on one-based. AsStream
 * and IntSpecGroups compare the resolved corners with the range edges, then either call
 * DeleteAsync or change the coordinates through GetIntensity.
 */
using FlexCel.Core;
using System;
using System.Diagnostics.CodeAnalysis;

#pragma warning disable CA2201,CA1303 //Do not raise reserved exception types, Review logic
namespace FlexCel.Core
{
	internal class DynamicDrop: MenuAuto
	{
		/// <summary>
		/// Rows of the two corners; AsStream compares them with range tops and FlxConsts.Max_Rows.
		/// </summary>
		internal int ErrorMessage;
		internal int StartingFrom;
		/// <summary>
		/// Columns are stored as short, so GetIndexOf and GetIdMemberMap go through an int copy to
		/// change them.
		/// </summary>
		internal short Builders;
		internal short ResolverType;
		/// <summary>
		/// Flags in the order row1, col1, row2, col2; each is passed as both boolean arguments when
		/// its coordinate is resolved.
		/// </summary>
		internal bool OverloadViewer;
		internal bool KeyField;
		internal bool Ldvirtftn;
		internal bool KillCursors;

		/// <summary>
		/// Arguments arrive grouped per corner (row, column, row flag, column flag), and TestNoLock
		/// clones in that same order; the base receives 0 and the token kind.
		/// </summary>
		internal DynamicDrop(TParsedTokenKind ChildSpaces, int DoubleProperty, int IsAllDay, bool ServerCount, bool IsLinkMetaData, int TypeCharacter, int Statement, bool LastWarning, bool CanToggle)
			: base(0, ChildSpaces)
		{
			ErrorMessage = DoubleProperty;
			Builders = (short)IsAllDay;
			OverloadViewer = ServerCount;
			KeyField = IsLinkMetaData;
			StartingFrom = TypeCharacter;
			ResolverType = (short)Statement;
			Ldvirtftn = LastWarning;
			KillCursors = CanToggle;
		}

		#region Abstract Methods

		/// <summary>
		/// Resolves both corners and returns ErrRef when GetRowType holds or either corner fails
		/// LessThanTest on the current sheet; otherwise the aggregator gets the area with an empty
		/// name and the current sheet as both first and last sheet.
		/// </summary>
		internal override object Evaluate(TParsedTokenList ReplicaSetName, TFormulaCellContext Collection, TRangeAggregator WMajority, TEvalState AcceptChanges, TEvaluationId ListItemValue)
		{
			if (GetRowType()) return TFlxFormulaErrorValue.ErrRef;

			int cas3_1_1 = GoAfter(ErrorMessage, OverloadViewer, OverloadViewer, Collection);
			int cas3_1_2 = Intersects(Builders, KeyField, KeyField, Collection);

			int cas3_2_1 = GoAfter(StartingFrom, Ldvirtftn, Ldvirtftn, Collection);
			int cas3_2_2 = Intersects(ResolverType, KillCursors, KillCursors, Collection);

			if (!LessThanTest(Collection, Collection.Sheet, cas3_1_1, cas3_1_2)) return TFlxFormulaErrorValue.ErrRef;
			if (!LessThanTest(Collection, Collection.Sheet, cas3_2_1, cas3_2_2)) return TFlxFormulaErrorValue.ErrRef;

			// Every resolved coordinate is raised by one before it leaves this token, so a
			// resolved row 0 and column 2 reach OnFailed as 1 and 3.
			return WMajority.OnFailed(Collection, "", Collection.Sheet, Collection.Sheet, cas3_1_1 + 1, cas3_1_2 + 1, cas3_2_1 + 1, cas3_2_2 + 1, AcceptChanges, ListItemValue);
		}

		/// <summary>
		/// Same checks as Evaluate, but returns both corners as TCellRef values in the current
		/// workbook and sheet instead of aggregating them.
		/// </summary>
		internal override object ReadResolution(TParsedTokenList IsMono, TFormulaCellContext Commands, TEvalState SequenceID, TEvaluationId UnsafeToken)
		{
			if (GetRowType()) return TFlxFormulaErrorValue.ErrRef;

			int cas4_1_1 = GoAfter(ErrorMessage, OverloadViewer, OverloadViewer, Commands);
			int cas4_1_2 = Intersects(Builders, KeyField, KeyField, Commands);

			int cas4_2_1 = GoAfter(StartingFrom, Ldvirtftn, Ldvirtftn, Commands);
			int cas4_2_2 = Intersects(ResolverType, KillCursors, KillCursors, Commands);

			if (!LessThanTest(Commands, Commands.Sheet, cas4_1_1, cas4_1_2)) return TFlxFormulaErrorValue.ErrRef;
			if (!LessThanTest(Commands, Commands.Sheet, cas4_2_1, cas4_2_2)) return TFlxFormulaErrorValue.ErrRef;

			return new TCellRef[2] { new TCellRef(Commands.Workbook, Commands.Sheet, cas4_1_1 + 1, cas4_1_2 + 1), new TCellRef(Commands.Workbook, Commands.Sheet, cas4_2_1 + 1, cas4_2_2 + 1) };
		}

		/// <summary>
		/// The base must agree and the other token must be a DynamicDrop; a null or another type
		/// fails the as-cast. All four coordinates and all four flags must then match.
		/// </summary>
		internal override bool GetCursorPos(TParsedToken ControlPoints)
		{
			if (!base.GetCursorPos(ControlPoints)) return false;
			DynamicDrop cas5_1_1 = ControlPoints as DynamicDrop;
			if (cas5_1_1 == null) return false;

			if (cas5_1_1.ErrorMessage != ErrorMessage || cas5_1_1.Builders != Builders || cas5_1_1.OverloadViewer != OverloadViewer || cas5_1_1.KeyField != KeyField) return false;
			if (cas5_1_1.StartingFrom != StartingFrom || cas5_1_1.ResolverType != ResolverType || cas5_1_1.Ldvirtftn != Ldvirtftn || cas5_1_1.KillCursors != KillCursors) return false;
			return true;
		}
		#endregion

		/// <summary>
		/// ShouldExist, FindTypeOrNull, ConvertToBson and AcceptJson resolve row1, col1, row2 and
		/// col2 with the given extra argument and a final 0.
		/// </summary>
		internal int ShouldExist(int BookName)
		{
			return TestDivRem(ErrorMessage, OverloadViewer, OverloadViewer, BookName, 0);
		}

		internal int FindTypeOrNull(int FauxResultPath)
		{
			return AddTerminal(Builders, KeyField, KeyField, FauxResultPath, 0);
		}

		internal int ConvertToBson(int Offset)
		{
			return TestDivRem(StartingFrom, Ldvirtftn, Ldvirtftn, Offset, 0);
		}

		internal int AcceptJson(int History)
		{
			return AddTerminal(ResolverType, KillCursors, KillCursors, History, 0);
		}

		/// <summary>
		/// Moves the token kind six values on, but not when GetRowType holds.
		/// </summary>
		internal override void DeleteAsync()
		{
			if (GetRowType()) return;
			BloggerTab = (TParsedTokenKind)((int)BloggerTab + 6);
		}
		internal void MakeResult(int CancelRoute, int AllEndpoints, int ZipCode, bool KeyContainer)
		{
			GetIntensity(ref ErrorMessage, CancelRoute, AllEndpoints, ZipCode, KeyContainer);
		}

		/// <summary>
		/// A short field cannot bind to a ref int parameter, so the column is copied into intU and
		/// narrowed back after GetIntensity.
		/// </summary>
		internal void GetIndexOf(int SasToken, int ButtonText, int Workspaces, bool UserSetupUrl)
		{
			int intU = Builders;
			GetIntensity(ref intU, SasToken, ButtonText, Workspaces, UserSetupUrl);
			Builders = (short)intU;
		}

		internal void GetJson(int Flatten, int SkipFinally, int ReleaseNotes, bool ImExplicit)
		{
			GetIntensity(ref StartingFrom, Flatten, SkipFinally, ReleaseNotes, ImExplicit);
		}

		internal void GetIdMemberMap(int IsResuming, int DefaultSize, int Datetime, bool IsOverridable)
		{
			int intU = ResolverType;
			GetIntensity(ref intU, IsResuming, DefaultSize, Datetime, IsOverridable);
			ResolverType = (short)intU;
		}

		/// <summary>
		/// Handles a band of OffLabel * RowCount rows at CheckpointTag.Top; the row columns get the
		/// same treatment in IntSpecGroups.
		/// </summary>
		internal void AsStream(int AsBsonMinKey, int OffLabel, TXlsCellRange CheckpointTag)
		{
			// For AlphaOnly tokens the rows change only when both row flags are set.
			if (AlphaOnly && (!OverloadViewer || !Ldvirtftn)) return;

			// When row1 >= Top and row2 is under Top + RowCount * -OffLabel, the area lies in the
			// band and DeleteAsync replaces the shift; with Top 5, RowCount 3 and OffLabel -1 the
			// bound is 8, so rows 5..7 are dropped.
			if (ShouldExist(AsBsonMinKey) >= CheckpointTag.Top)
			{
				if (ConvertToBson(AsBsonMinKey) < CheckpointTag.Top + CheckpointTag.RowCount * (0 - OffLabel))
				{
					DeleteAsync();
					return;
				}
				// The amount for row1 is the larger of Top - row1 and OffLabel * RowCount. With
				// Top 5, RowCount 3, OffLabel -1 and row1 6 it is max(-1, -3) = -1; with OffLabel
				// 2 it is 6. Row2 is changed only while it is below Max_Rows.
				MakeResult(CheckpointTag.Top, Math.Max(CheckpointTag.Top - ShouldExist(AsBsonMinKey), OffLabel * CheckpointTag.RowCount), FlxConsts.Max_Rows, false);
				if (ConvertToBson(AsBsonMinKey) < FlxConsts.Max_Rows) GetJson(CheckpointTag.Top, OffLabel * CheckpointTag.RowCount, FlxConsts.Max_Rows, false);
			}
			else
			{
				// Row1 lies above Top here, so only row2 can change: not at Max_Rows or beyond,
				// and only once it reaches Top, with the amount bounded by Top - row2 - 1.
				if (ConvertToBson(AsBsonMinKey) >= FlxConsts.Max_Rows) return;
				if (ConvertToBson(AsBsonMinKey) >= CheckpointTag.Top)
				{
					GetJson(CheckpointTag.Top, Math.Max(CheckpointTag.Top - ConvertToBson(AsBsonMinKey) - 1, OffLabel * CheckpointTag.RowCount), FlxConsts.Max_Rows, false);
				}
			}
		}

		/// <summary>
		/// Column counterpart of AsStream using Left, ColCount and Max_Columns; it has no AlphaOnly
		/// check.
		/// </summary>
		internal void IntSpecGroups(int VolumeInfo, int Master, TXlsCellRange CurrentHealth)
		{
			if (FindTypeOrNull(VolumeInfo) >= CurrentHealth.Left)
			{
				if (AcceptJson(VolumeInfo) < CurrentHealth.Left + CurrentHealth.ColCount * (0 - Master))
				{
					DeleteAsync();
					return;
				}
				GetIndexOf(CurrentHealth.Left, Math.Max(CurrentHealth.Left - FindTypeOrNull(VolumeInfo), Master * CurrentHealth.ColCount), FlxConsts.Max_Columns, false);

				if (AcceptJson(VolumeInfo) < FlxConsts.Max_Columns) GetIdMemberMap(CurrentHealth.Left, Master * CurrentHealth.ColCount, FlxConsts.Max_Columns, false);
			}
			else
			{
				if (AcceptJson(VolumeInfo) >= FlxConsts.Max_Columns) return;

				if (AcceptJson(VolumeInfo) >= CurrentHealth.Left)
				{
					GetIdMemberMap(CurrentHealth.Left, Math.Max(CurrentHealth.Left - AcceptJson(VolumeInfo) - 1, Master * CurrentHealth.ColCount), FlxConsts.Max_Columns, false);
				}
			}
		}
		/// <summary>
		/// Copies the token with its current kind and all eight coordinate fields.
		/// </summary>
		internal override TParsedToken TestNoLock()
		{
			return new DynamicDrop(BloggerTab, ErrorMessage, Builders, OverloadViewer, KeyField, StartingFrom, ResolverType, Ldvirtftn, KillCursors);
		}
	}
}
