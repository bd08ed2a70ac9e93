using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Container that can insert a missing TShapeOptionsRecord child and that skips sizing and saving when a
	/// TClientData child's Thisadjust says so.
	/// </summary>
	internal class TShapeContainer : TContainerRecord
	{
		[Borrower]
		internal EventLogTarget ActionIds;

		[Borrower]
		internal TShapeOptionsRecord TexCoords;

		[Borrower]
		internal MvxFullBinding MethodCache;

		[Borrower]
		internal TableConstants ObjectArray;

		/// <summary>
		/// The container that holds this shape (a group, or the drawing), under the name the shape's
		/// options record reads it by.
		/// </summary>
		internal TContainerRecord LookupColors => Parent;

		internal TShapeContainer(TDrawingRecordHeader pipeline, TDrawingGroupCache info, TDrawingContext textBox, TContainerRecord parent) :
			base(pipeline, info, textBox, parent)
		{
		}

		internal override void CastAndInvoke(FlexCel.Core.ExcelFile workbook)
		{
			base.CastAndInvoke(workbook);
			GetBaseAddress();
		}

		private void GetBaseAddress()
		{
			// Nothing is inserted without ActionIds or when bit 4 of its flags is set.
			if (ActionIds == null || (ActionIds.k88ba954cfa8446509ea07703419336a0 & 4) != 0)
				return;

			// A TShapeOptionsRecord child already exists, so none is added.
			if (GetListRoot<TShapeOptionsRecord>() != null) return;

			TShapeOptionsRecord be = TShapeOptionsRecord.IsBaseEvent(this.NullRoleId, this.InlineField, this);

			// Finds the position of ActionIds; if it is absent, i ends at the count, so the new
			// record is appended at the end.
			int i = 0;
			while (i < CommandCaches.p9851b6453f5d40edb1c6e2a6d281ce89 && CommandCaches[i] != ActionIds) i++;

			// Inserted right after ActionIds.
			CommandCaches.Exactly(i + 1, be);
			be.DoRound();
		}

		
		internal int MethodTabPage
		{
			[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "No clue why this is being reported")]
			get
			{
				return MethodCache != null ? MethodCache.TabPage1 : 0;
			}
		}
		internal int MethodFormPost
		{
			[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "No clue why this is being reported")]
			get
			{
				return MethodCache != null ? MethodCache.FormPost : 0;
			}
		}

		/// <summary>
		/// The id of the shape this container holds, as its shape record (<see cref="ActionIds"/>) gives it, or 0
		/// when it has none.
		/// </summary>
		internal int ShapeId
		{
			get { return ActionIds == null ? 0 : checked((int)ActionIds.ShapeId); }
		}

		/// <summary>
		/// The position (from 0) of the object of this container among the objects of the sheet, or -1 when it isn't
		/// one of them.
		/// </summary>
		internal int ObjectIndex
		{
			get
			{
				if (MethodCache == null || InlineField.CompileTasks == null) return -1;
				for (int i = 0; i < InlineField.CompileTasks.Count; i++)
				{
					if (object.ReferenceEquals(InlineField.CompileTasks[i], MethodCache)) return i;
				}
				return -1;
			}
		}

		internal override void TestAddGet(IXlsStreamWriter alias, TSaveData applicable, DummyTool tool)
		{
			if (AsHandled())
				return;

			base.TestAddGet(alias, applicable, tool);
		}

		/// <summary>
		/// True only when a TClientData child with a non-null Thisadjust reports true from AddToBounds.
		/// </summary>
		private bool AsHandled()
		{
			TClientData at = GetListRoot<TClientData>();
			if (at == null || at.Thisadjust == null)
				return false;

			return at.Thisadjust.AddToBounds();
		}

		internal override void RunImmortal(FlexCel.Core.ExcelFile workbook, ref int value1, ref int value2, ref int value3, DummyTool tool, int index1, int index2)
		{
			if (AsHandled())
				return;

			base.RunImmortal(workbook, ref value1, ref value2, ref value3, tool, index1, index2);
		}

		internal override long ToPerson()
		{
			// A handled container adds no size, matching the skipped save in RunImmortal.
			if (AsHandled())
				return 0;

			return base.ToPerson();
		}
	}
}
