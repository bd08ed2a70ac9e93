/*
 * Writes a tagged pdf's structure tree root, then the parent tree and the role map as separate
 * objects after it. It keeps the root's object id and its kid ids between calls: kids are queued
 * with Donate, and WriteJson can hand out the root id before the root is written. EmitToField
 * writes the root with its K, ParentTree, ParentTreeNextKey and RoleMap entries and closes it. It
 * then writes the parent tree as a Nums array built from OutputCount, and finally the role map,
 * whose entries come from the IPdfTagActions.
 */
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Writes the structure tree root of a tagged pdf, with its parent tree and role map.
	/// </summary>
	internal class InsightWindow
	{
		/// <summary>
		/// Object id of the root; it is -1 until WriteJson first takes one from TestMin, and every
		/// later call returns that same id.
		/// </summary>
		private int IfMatch = -1;
		/// <summary>
		/// Kid ids in the order Donate received them; they are written as the root's K entry.
		/// </summary>
		private readonly List<int> KidIds = new List<int>();

		public InsightWindow()
		{
		}

		public void EmitToField(ComponentDTO GroupType, CatchClause TextSnapshot, YieldReturn OutputCount, IPdfTagActions LastLine)
		{
			GroupType.TypesEqual(TextSnapshot);
			WriteJson(TextSnapshot);
			GeneralDTO.Test0x0x0(TextSnapshot, GroupType, IfMatch);
			AQueryClause.RegisterLocal(GroupType);
			TestCast(GroupType, KidIds);
			// The parent tree and role map ids are taken before the root is closed, because the
			// root must refer to them; the objects themselves are written after it.
			int parentTreeId = TextSnapshot.TestMin();
			// ParentTreeNextKey is one more than OutputCount.WidthPattern.
			RightsFor(GroupType, TextSnapshot, parentTreeId, OutputCount.WidthPattern + 1);
			int roleMapId = TextSnapshot.TestMin();
			UpdateSize(GroupType, TextSnapshot, roleMapId);
			AQueryClause.IsComAttribute(GroupType, TPdfToken.TypeName, TPdfToken.StructTreeRootName);
			AQueryClause.FindMembers(GroupType);
			GeneralDTO.CreatePointer(GroupType);
			AddRouteAlias(GroupType, TextSnapshot, parentTreeId, OutputCount);
			IsAmbiguous(GroupType, TextSnapshot, roleMapId, LastLine);
			GroupType.ItemEqual3(TextSnapshot);
		}

		/// <summary>
		/// Writes nothing for a null or empty list, a single reference for one id, and an array for
		/// more. For ids 5, 7, 9 it writes KName and OpenArray, then 5 and 7 through DeleteFold2 as
		/// each next id arrives, then 9 through ModifyBy, then CloseArray. For id 5 alone it writes
		/// KName, a space, then 5.
		/// </summary>
		internal static void TestCast(ComponentDTO ClassSize, IEnumerable<int> VisualLength)
		{
			if (VisualLength == null) return;

			int count = 0;
			int last = 0;
			foreach (int id in VisualLength)
			{
				if (count == 0)
				{
					SeatsReserved.ModifyBy(ClassSize, TGsubTable.IsVisible(TPdfToken.KName));
				}
				if (count > 0)
				{
					if (count == 1)
					{
						SeatsReserved.ModifyBy(ClassSize, TGsubTable.IsVisible(TPdfToken.OpenArray));
					}
					SeatsReserved.DeleteFold2(ClassSize, GeneralDTO.GetKeyNames(last));
				}
				last = id;
				count++;
			}

			if (count == 1)
			{
				SeatsReserved.ModifyBy(ClassSize, " ");
			}
			if (count > 0)
			{
				SeatsReserved.ModifyBy(ClassSize, GeneralDTO.GetKeyNames(last));
			}
			if (count > 1)
			{
				SeatsReserved.ModifyBy(ClassSize, TGsubTable.IsVisible(TPdfToken.CloseArray));
			}
		}

		private void RightsFor(ComponentDTO StartIndex, CatchClause CaseSensitive, int ZOrder, int LogsDir)
		{
			AQueryClause.IntersectWith(StartIndex, TPdfToken.ParentTreeName, GeneralDTO.GetKeyNames(ZOrder));
			AQueryClause.TryGetIndex(StartIndex, TPdfToken.ParentTreeNextKeyName, LogsDir);
		}

		/// <summary>
		/// Writes one key and reference pair for each OutputCount entry whose CompileTasks and
		/// Inherited are both zero or more; every other entry is left out.
		/// </summary>
		private void AddRouteAlias(ComponentDTO CaretDisplay, CatchClause NoElement, int IsMatch, YieldReturn EventName)
		{
			GeneralDTO.Test0x0x0(NoElement, CaretDisplay, IsMatch);
			AQueryClause.RegisterLocal(CaretDisplay);
			SeatsReserved.ModifyBy(CaretDisplay, TGsubTable.IsVisible(TPdfToken.NumsName));
			SeatsReserved.ModifyBy(CaretDisplay, TGsubTable.IsVisible(TPdfToken.OpenArray));
			for (int i = 0; i < EventName.SiteUrl; i++)
			{
				FileSystem entry = EventName[i];
				if (entry.CompileTasks >= 0 && entry.Inherited >= 0)
				{
					SeatsReserved.ModifyBy(CaretDisplay, entry.CompileTasks.ToString(CultureInfo.InvariantCulture) + " ");
					SeatsReserved.DeleteFold2(CaretDisplay, GeneralDTO.GetKeyNames(entry.Inherited));
				}
			}
			SeatsReserved.ModifyBy(CaretDisplay, TGsubTable.IsVisible(TPdfToken.CloseArray));
			AQueryClause.FindMembers(CaretDisplay);
			GeneralDTO.CreatePointer(CaretDisplay);
		}

		private void UpdateSize(ComponentDTO EnergyOffset, CatchClause OnceProp, int Venues)
		{
			AQueryClause.IntersectWith(EnergyOffset, TPdfToken.RoleMapName, GeneralDTO.GetKeyNames(Venues));
		}

		/// <summary>
		/// The role map body comes entirely from PresetBorder.DefineRoles, which writes through an
		/// OAuthStrings built on CursorIds.
		/// </summary>
		private void IsAmbiguous(ComponentDTO CursorIds, CatchClause SpecificName, int Employer, IPdfTagActions PresetBorder)
		{
			GeneralDTO.Test0x0x0(SpecificName, CursorIds, Employer);
			AQueryClause.RegisterLocal(CursorIds);
			PresetBorder.DefineRoles(new OAuthStrings(CursorIds));
			AQueryClause.FindMembers(CursorIds);
			GeneralDTO.CreatePointer(CursorIds);
		}

		internal int WriteJson(CatchClause Object1)
		{
			if (IfMatch < 0)
			{
				IfMatch = Object1.TestMin();
			}
			return IfMatch;
		}

		/// <summary>
		/// Kids added after EmitToField has run are not written by that call.
		/// </summary>
		internal void Donate(int Gearboxratios)
		{
			KidIds.Add(Gearboxratios);
		}
	}
}
