#pragma warning disable CAC001 //Just because a method does not return a value

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Container record that keeps its child records in CommandCaches and forwards copying, sizing,
	/// range changes, renaming and saving to each of them.
	/// </summary>
	internal class TContainerRecord : TDrawingRecord
	{
		internal InfoNode CommandCaches;

		internal TContainerRecord(TDrawingRecordHeader pipeline, TDrawingGroupCache info, TDrawingContext textBox, TContainerRecord parent) :
			base(pipeline, info, textBox, parent)
		{
			// The list is created before any override can use it; the copy path creates it again
			// for the clone.
			TestFieldName();
		}

		private void TestFieldName()
		{
			CommandCaches = new InfoNode();
		}

		internal override void Close2()
		{
			base.Close2();
			// Children are closed after the container itself.
			CommandCaches.DoSquare();
		}


		protected override TDrawingRecord GetTestBitmap(int firstIndex, int secondIndex, TDrawingContext textBox, TDrawingGroupCache info, TCopyContext workflow)
		{
			// The base copy yields an TContainerRecord; it gets a new empty list here and the children
			// are then copied into it from this container's list.
			TContainerRecord cs = (TContainerRecord)base.GetTestBitmap(firstIndex, secondIndex, textBox, info, workflow);
			cs.TestFieldName();
			cs.CommandCaches.BaseImplements(firstIndex, secondIndex, this.CommandCaches, textBox, info, workflow);
			return cs;
		}

		
		internal InfoNode CacheList
		{
			get { return this.CommandCaches; }
		}

		internal override void TestAddGet(IXlsStreamWriter alias, TSaveData applicable, DummyTool tool)
		{
			base.TestAddGet(alias, applicable, tool);
			CommandCaches.TryHandleCut(alias, applicable, tool);
		}

		internal override long ToPerson()
		{
			// Total size is this record plus the sizes of all children.
			return base.ToPerson() + CommandCaches.NewBrowser();
		}
		
		internal override bool InsertAll(ref TAwaitedObjectRecord logManager)
		{
			// An empty container has nothing to insert and reports false instead of going through
			// LastCache, which would throw.
			if (CommandCaches.p9851b6453f5d40edb1c6e2a6d281ce89 == 0)
				return false;

			// Only the last child handles insertion.
			return LastCache.InsertAll(ref logManager);
		}

		
		internal override void CountRead(TObjectData target, bool flag)
		{
			LastCache.CountRead(target, flag);
		}

		internal override bool ReadTestData()
		{
			// Returns true as soon as any child returns true; an empty list gives false.
			for (int i = 0; i < CommandCaches.p9851b6453f5d40edb1c6e2a6d281ce89; i++)
				if (CommandCaches[i].ReadTestData())
					return true;
			return false;
		}

		internal override void VerifyMembers(byte[] data)
		{
		}

		/// <summary>
		/// Last child in the list; throws ErrLoadingEscher when the list is empty, so callers must
		/// check the count first.
		/// </summary>
		internal TDrawingRecord LastCache
		{
			get {
				if (CommandCaches.p9851b6453f5d40edb1c6e2a6d281ce89 == 0)
					XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);

				return CommandCaches[CommandCaches.p9851b6453f5d40edb1c6e2a6d281ce89 - 1];
			}
		}

		internal override void RunImmortal(FlexCel.Core.ExcelFile workbook, ref int value1, ref int value2, ref int value3, DummyTool tool, int index1, int index2)
		{
			base.RunImmortal(workbook, ref value1, ref value2, ref value3, tool, index1, index2);
			// Children are processed after the container, in list order, sharing the same ref
			// counters.
			for (int i = 0; i < CommandCaches.p9851b6453f5d40edb1c6e2a6d281ce89; i++)
				CommandCaches[i].RunImmortal(workbook, ref value1, ref value2, ref value3, tool, index1, index2);
		}
		
		internal override void GetBottom(FlexCel.Core.TXlsCellRange cellRange, int count1, int count2, TCopyContext workflow, bool flag)
		{
			base.GetBottom(cellRange, count1, count2, workflow, flag);
			for (int i = 0; i < CommandCaches.p9851b6453f5d40edb1c6e2a6d281ce89; i++)
				CommandCaches[i].GetBottom(cellRange, count1, count2, workflow, flag);
		}

		
		internal override void NewString(FlexCel.Core.TXlsCellRange cellRange, int count1, int count2, TCopyContext workflow)
		{
			base.NewString(cellRange, count1, count2, workflow);
			for (int i = 0; i < CommandCaches.p9851b6453f5d40edb1c6e2a6d281ce89; i++)
				CommandCaches[i].NewString(cellRange, count1, count2, workflow);
		}

		
		internal override void TestTicks(string oldName, string newName)
		{
			base.TestTicks(oldName, newName);
			for (int i = 0; i < CommandCaches.p9851b6453f5d40edb1c6e2a6d281ce89; i++)
				CommandCaches[i].TestTicks(oldName, newName);
		}
		
		internal override T GetListRoot<T>()
		{
			// Returns the first child in list order that is a T, or null when there is none.
			for (int i = 0; i < CommandCaches.p9851b6453f5d40edb1c6e2a6d281ce89; i++)
			{
				T cs = CommandCaches[i] as T;
				if (cs != null)
					return cs;
			}
			return null;
		}

		
		internal override bool RemoveEnd()
		{
			return true;
		}

		/// <summary>
		/// The records this container holds, under the name a sheet's drawing uses.
		/// </summary>
		internal InfoNode CompilerMagic => CommandCaches;
		internal InfoNode ribbonType => CommandCaches;
		internal InfoNode CruxFamilies => CommandCaches;
		internal InfoNode PageLength => CommandCaches;
		internal InfoNode Items => CommandCaches;
		internal InfoNode LinkHandler => CommandCaches;

		/// <summary>
		/// The group that holds this record, or null when the record is at the top of its drawing (its
		/// container is the drawing's top group), as deleting an object from inside a group needs.
		/// </summary>
		internal TContainerRecord ParentStack
		{
			get
			{
				TContainerRecord p = Parent;
				if (p == null || (InlineField != null && p == InlineField.Payment)) return null;
				return p;
			}
		}

		/// <summary>
		/// The records this container holds, under the name the drawing reader (NullTarget) fills
		/// them by.
		/// </summary>
		internal InfoNode Children => CommandCaches;

		/// <summary>
		/// The last record this container holds, the one the drawing reader is filling; see
		/// LastCache.
		/// </summary>
		internal TDrawingRecord LastChild => LastCache;
	}
}
