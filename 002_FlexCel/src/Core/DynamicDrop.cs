using FlexCel.Core;
using System;
using System.Diagnostics.CodeAnalysis;

#pragma warning disable CA2201,CA1303 //Do not raise reserved exception types, Review logic
namespace FlexCel.Core
{
	internal class DynamicDrop: MenuAuto
	{
		internal int ErrorMessage;
		internal int StartingFrom;
		internal short Builders;
		internal short ResolverType;
		internal bool OverloadViewer;
		internal bool KeyField;
		internal bool Ldvirtftn;
		internal bool KillCursors;

		internal DynamicDrop(SortHelpers ChildSpaces, int DoubleProperty, int IsAllDay, bool ServerCount, bool IsLinkMetaData, int TypeCharacter, int Statement, bool LastWarning, bool CanToggle)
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

		internal override object HashSettings(BaseClass ReplicaSetName, InsertMarker Collection, CastTask WMajority, StopOption AcceptChanges, MyEnum2 ListItemValue)
		{
			// A reference already flagged invalid evaluates to #REF! without resolving its
			// corners.
			if (BuildIntroCard()) return TFlxFormulaErrorValue.ErrRef;

			// Each corner is resolved against the evaluation context, so a relative corner follows
			// the cell being evaluated.
			int cas3_1_1 = CloseElement(ErrorMessage, OverloadViewer, OverloadViewer, Collection);
			int cas3_1_2 = RegisterSkills(Builders, KeyField, KeyField, Collection);

			int cas3_2_1 = CloseElement(StartingFrom, Ldvirtftn, Ldvirtftn, Collection);
			int cas3_2_2 = RegisterSkills(ResolverType, KillCursors, KillCursors, Collection);

			// Both corners must be valid on the current sheet; if either lands outside it, the
			// whole area gives #REF!.
			if (!AddTaskAsync(Collection, Collection.ARGLIST, cas3_1_1, cas3_1_2)) return TFlxFormulaErrorValue.ErrRef;
			if (!AddTaskAsync(Collection, Collection.ARGLIST, cas3_2_1, cas3_2_2)) return TFlxFormulaErrorValue.ErrRef;

			// The resolved indexes are zero-based and the callee takes one-based rows and columns,
			// hence the +1 on every corner.
			return WMajority.TestNear(Collection, "", Collection.ARGLIST, Collection.ARGLIST, cas3_1_1 + 1, cas3_1_2 + 1, cas3_2_1 + 1, cas3_2_2 + 1, AcceptChanges, ListItemValue);
		}

		internal override object SwapPoints(BaseClass IsMono, InsertMarker Commands, StopOption SequenceID, MyEnum2 UnsafeToken)
		{
			if (BuildIntroCard()) return TFlxFormulaErrorValue.ErrRef;

			int cas4_1_1 = CloseElement(ErrorMessage, OverloadViewer, OverloadViewer, Commands);
			int cas4_1_2 = RegisterSkills(Builders, KeyField, KeyField, Commands);

			int cas4_2_1 = CloseElement(StartingFrom, Ldvirtftn, Ldvirtftn, Commands);
			int cas4_2_2 = RegisterSkills(ResolverType, KillCursors, KillCursors, Commands);

			if (!AddTaskAsync(Commands, Commands.ARGLIST, cas4_1_1, cas4_1_2)) return TFlxFormulaErrorValue.ErrRef;
			if (!AddTaskAsync(Commands, Commands.ARGLIST, cas4_2_1, cas4_2_2)) return TFlxFormulaErrorValue.ErrRef;

			// Each corner becomes its own one-cell reference, so callers get both ends of the area
			// rather than one range.
			return new EventQuery[2] { new EventQuery(Commands.HeadersIndex, Commands.ARGLIST, cas4_1_1 + 1, cas4_1_2 + 1), new EventQuery(Commands.HeadersIndex, Commands.ARGLIST, cas4_2_1 + 1, cas4_2_2 + 1) };
		}

		internal override bool StartPeek(CheckIdWindow ControlPoints)
		{
			if (!base.StartPeek(ControlPoints)) return false;
			DynamicDrop cas5_1_1 = ControlPoints as DynamicDrop;
			if (cas5_1_1 == null) return false;

			// Two areas are equal only if all eight corner fields match, including the flags, so a
			// relative and an absolute reference to the same cells differ.
			if (cas5_1_1.ErrorMessage != ErrorMessage || cas5_1_1.Builders != Builders || cas5_1_1.OverloadViewer != OverloadViewer || cas5_1_1.KeyField != KeyField) return false;
			if (cas5_1_1.StartingFrom != StartingFrom || cas5_1_1.ResolverType != ResolverType || cas5_1_1.Ldvirtftn != Ldvirtftn || cas5_1_1.KillCursors != KillCursors) return false;
			return true;
		}
		#endregion

		internal int ShouldExist(int BookName)
		{
			return MakeArc(ErrorMessage, OverloadViewer, OverloadViewer, BookName, 0);
		}

		internal int FindTypeOrNull(int FauxResultPath)
		{
			return FindOneByIdAs(Builders, KeyField, KeyField, FauxResultPath, 0);
		}

		internal int VerifyFileHash(int Offset)
		{
			return MakeArc(StartingFrom, Ldvirtftn, Ldvirtftn, Offset, 0);
		}

		internal int AcceptJson(int History)
		{
			return FindOneByIdAs(ResolverType, KillCursors, KillCursors, History, 0);
		}

		internal override void FindWord4()
		{
			if (BuildIntroCard()) return;
			// Moving the token kind up by 6 marks this area as an invalid reference, which the
			// BuildIntroCard guards above then detect.
			IpRight = (SortHelpers)((int)IpRight + 6);
		}
		internal void MakeResult(int CancelRoute, int AllEndpoints, int ZipCode, bool KeyContainer)
		{
			MultiModules(ref ErrorMessage, CancelRoute, AllEndpoints, ZipCode, KeyContainer);
		}

		internal void GetIndexOf(int SasToken, int ButtonText, int Workspaces, bool UserSetupUrl)
		{
			int intU = Builders;
			MultiModules(ref intU, SasToken, ButtonText, Workspaces, UserSetupUrl);
			Builders = (short)intU;
		}

		internal void GetJson(int Flatten, int SkipFinally, int ReleaseNotes, bool ImExplicit)
		{
			MultiModules(ref StartingFrom, Flatten, SkipFinally, ReleaseNotes, ImExplicit);
		}

		internal void GetIdMemberMap(int IsResuming, int DefaultSize, int Datetime, bool IsOverridable)
		{
			int intU = ResolverType;
			MultiModules(ref intU, IsResuming, DefaultSize, Datetime, IsOverridable);
			ResolverType = (short)intU;
		}

		internal void AsStream(int AsBsonMinKey, int OffLabel, TXlsCellRange CheckpointTag)
		{
			// When AlphaOnly is set, rows are shifted only if both row corners carry their flag.
			if (AlphaOnly && (!OverloadViewer || !Ldvirtftn)) return;

			// The area starts at or after the insert point, so the whole area moves or shrinks.
			if (ShouldExist(AsBsonMinKey) >= CheckpointTag.Top)
			{
				// With a negative count, meaning a deletion, an area that ends before Top plus the
				// deleted row count lies fully inside the deleted rows and becomes invalid.
				if (VerifyFileHash(AsBsonMinKey) < CheckpointTag.Top + CheckpointTag.RowCount * (0 - OffLabel))
				{
					FindWord4();
					return;
				}
				// The first row moves by OffLabel times RowCount, but never above Top, so a partly
				// deleted area is clipped at the deletion edge.
				MakeResult(CheckpointTag.Top, Math.Max(CheckpointTag.Top - ShouldExist(AsBsonMinKey), OffLabel * CheckpointTag.RowCount), FlxConsts.Max_Rows, false);
				// The last row is shifted only while it stays below Max_Rows.
				if (VerifyFileHash(AsBsonMinKey) < FlxConsts.Max_Rows) GetJson(CheckpointTag.Top, OffLabel * CheckpointTag.RowCount, FlxConsts.Max_Rows, false);
			}
			else
			{
				// A last row already at or past Max_Rows, meaning a whole-column area, keeps its
				// size.
				if (VerifyFileHash(AsBsonMinKey) >= FlxConsts.Max_Rows) return;
				if (VerifyFileHash(AsBsonMinKey) >= CheckpointTag.Top)
				{
					// Only the last row moves when the insertion falls inside the area, so the
					// area grows or shrinks from its bottom edge.
					GetJson(CheckpointTag.Top, Math.Max(CheckpointTag.Top - VerifyFileHash(StartingFrom) - 1, OffLabel * CheckpointTag.RowCount), FlxConsts.Max_Rows, false);
				}
			}
		}

		internal void IntSpecGroups(int VolumeInfo, int Master, TXlsCellRange CurrentHealth)
		{
			// This is the column version of AsStream, using Left, ColCount and Max_Columns in
			// place of the row values.
			if (FindTypeOrNull(VolumeInfo) >= CurrentHealth.Left)
			{
				if (AcceptJson(VolumeInfo) < CurrentHealth.Left + CurrentHealth.ColCount * (0 - Master))
				{
					FindWord4();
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
		internal override CheckIdWindow AppendVDir()
		{
			return new DynamicDrop(IpRight, ErrorMessage, Builders, OverloadViewer, KeyField, StartingFrom, ResolverType, Ldvirtftn, KillCursors);
		}
	}
}
