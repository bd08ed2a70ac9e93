using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The drawing record (client data, id 0xF011) after which the file keeps the data of an
	/// object in a record of its own: the object record of a shape or control, or the text record
	/// of a text box (<see cref="TClientTextBox"/>). It holds that data (<see cref="Thisadjust"/>), is
	/// listed in its drawing's client data list, and passes each change of the sheet on to the data.
	/// </summary>
	internal class TClientData : TDrawingRecord
	{
		/// <summary>
		/// The id of the record that holds the drawing records; the records after an object's
		/// data start a new one.
		/// </summary>
		private const int DrawingRecordId = 236;

		/// <summary>
		/// The data of the object, read from the record after this one or given when the object
		/// was made; null until then.
		/// </summary>
		internal TObjectData Thisadjust;

		#region Constructors
		internal TClientData(TDrawingRecordHeader header, TDrawingGroupCache owner, TDrawingContext context, TContainerRecord parent)
			: base(header, owner, context, parent)
		{
			AddToDrawing();
		}

		/// <summary>
		/// A new, empty record (Pre 0, Id 0xF011, Size 0) that counts as loaded.
		/// </summary>
		internal TClientData(TDrawingGroupCache owner, TDrawingContext context, TContainerRecord parent)
			: base(new TDrawingRecordHeader(0, 0xF011, 0L), owner, context, parent)
		{
			ExtensionsOnly = 0;
			AddToDrawing();
		}

		/// <summary>
		/// Each record made, read or copied is listed in its drawing's client data list and option button
		/// groups (TOptionButtonGroups), when the drawing has them.
		/// </summary>
		private void AddToDrawing()
		{
			if (InlineField != null && InlineField.RandomLock != null) InlineField.RandomLock.ReadData(this);
			if (InlineField != null && InlineField.IsEnumerated != null) InlineField.IsEnumerated.Add(this);
		}
		#endregion

		#region Object data
		/// <summary>
		/// The number of the object, which the client data list finds it by; 0 when there is no
		/// data or the data has no number.
		/// </summary>
		internal int Handle
		{
			get { return Thisadjust == null ? 0 : Thisadjust.ObjectId; }
		}

		/// <summary>
		/// The number of the object, under the name the drawing reads it by.
		/// </summary>
		internal int v3f9c5ce8b1b7499f94631281ece2a8b8 => Handle;

		/// <summary>
		/// The shape container that holds this record, under the name the option-button group
		/// lookup of the drawing reads it by.
		/// </summary>
		internal TContainerRecord Count => Parent;

		/// <summary>
		/// Takes the data of the object. The drawing's last object number is kept at the largest
		/// number seen, so numbers given to new objects do not repeat loaded ones.
		/// </summary>
		internal override void CountRead(TObjectData target, bool flag)
		{
			Thisadjust = target;
			if (Thisadjust != null && InlineField != null && Thisadjust.ObjectId > InlineField.ImportLess)
			{
				InlineField.ImportLess = Thisadjust.ObjectId;
			}
		}

		/// <summary>
		/// The record waits for the object record after it while it is loaded and has no data.
		/// </summary>
		internal override bool InsertAll(ref TAwaitedObjectRecord state)
		{
			state = TAwaitedObjectRecord.ObjectRecord;
			return AddMatcher() && Thisadjust == null;
		}
		#endregion

		#region Delete and copy
		/// <summary>
		/// A record deleted leaves its drawing's client data list.
		/// </summary>
		internal override void Close2()
		{
			base.Close2();
			if (InlineField != null && InlineField.RandomLock != null) InlineField.RandomLock.DllMethod(this);
			if (InlineField != null && InlineField.IsEnumerated != null) InlineField.IsEnumerated.Remove(this);
		}

		/// <summary>
		/// The copy gets a copy of the data, with the next object number of the drawing it goes to
		/// when the data has a number, and its references moved by the offsets of the copy.
		/// </summary>
		protected override TDrawingRecord GetTestBitmap(int rowOffset, int colOffset, TDrawingContext context, TDrawingGroupCache owner, TCopyContext workflow)
		{
			TClientData result = (TClientData)base.GetTestBitmap(rowOffset, colOffset, context, owner, workflow);
			result.Thisadjust = null;
			result.AddToDrawing();

			TObjectData data = TObjectData.CopyOf(Thisadjust, workflow);
			if (data != null && data.ObjectId > 0 && context != null)
			{
				context.ImportLess++;
				data.ObjectId = context.ImportLess;
			}
			result.CountRead(data, true);

			if (data != null) data.CompileResults(rowOffset, colOffset, workflow);
			return result;
		}
		#endregion

		#region Write
		/// <summary>
		/// Writes the record, then the data's own record after it; the bytes of that record are
		/// outside the drawing records, so tool moves past them.
		/// </summary>
		internal override void TestAddGet(IXlsStreamWriter writer, TSaveData applicable, DummyTool tool)
		{
			base.TestAddGet(writer, applicable, tool);
			long start = writer.yb6f990049d2e49088d77bc784cedeed5;
			if (Thisadjust != null)
			{
				Thisadjust.Test2x2x1(writer, applicable);
			}
			tool.AddImpl(checked((int)(writer.yb6f990049d2e49088d77bc784cedeed5 - start)));
		}

		/// <summary>
		/// Adds the size of the data's record; the drawing records after it start a new record.
		/// </summary>
		internal override void RunImmortal(ExcelFile workbook, ref int position, ref int totalSize, ref int pendingId, DummyTool tool, int recordId, int headerSize)
		{
			base.RunImmortal(workbook, ref position, ref totalSize, ref pendingId, tool, recordId, headerSize);
			if (Thisadjust != null) totalSize = checked(totalSize + (int)Thisadjust.IsCompatible(workbook));
			pendingId = DrawingRecordId;
		}

		/// <summary>
		/// A client data record has no bytes of its own to read: its data is the record after it.
		/// </summary>
		internal override void VerifyMembers(byte[] data)
		{
		}
		#endregion

		#region Changes of the sheet
		internal override void GetBottom(TXlsCellRange range, int rowCount, int colCount, TCopyContext workflow, bool flag)
		{
			base.GetBottom(range, rowCount, colCount, workflow, flag);
			if (Thisadjust != null) Thisadjust.HwndHook(range, rowCount, colCount, workflow);
		}

		internal override void NewString(TXlsCellRange range, int newRow, int newCol, TCopyContext workflow)
		{
			base.NewString(range, newRow, newCol, workflow);
			if (Thisadjust != null) Thisadjust.RenameTeam(range, newRow, newCol, workflow);
		}

		internal override void TestTicks(string oldName, string newName)
		{
			base.TestTicks(oldName, newName);
			if (Thisadjust != null) Thisadjust.UpdateChooser(oldName, newName);
		}
		#endregion
	}
}
