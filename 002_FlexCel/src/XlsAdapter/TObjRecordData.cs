using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The object record (OBJ) of a shape or form control: the common object data (ftCmo: the
	/// object type, its number in the sheet and its flags) and the sub-records that follow it
	/// (clipboard format, picture flags, check box, option button, scroll bar, list box, macro and
	/// linked-cell formulas), up to the end sub-record (ftEnd). Sub-records this class does not
	/// read are kept as they were and written back unchanged.
	/// </summary>
	internal class TObjRecordData : TObjectData
	{
		#region Sub-record kinds
		private const int ObjRecordId = 0x5D;

		private const int ftEnd = 0x00;
		private const int ftMacro = 0x04;
		private const int ftCf = 0x07;
		private const int ftPioGrbit = 0x08;
		private const int ftPictFmla = 0x09;
		private const int ftRbo = 0x0B;
		private const int ftSbs = 0x0C;
		private const int ftSbsFmla = 0x0E;
		private const int ftRboData = 0x11;
		private const int ftCblsData = 0x12;
		private const int ftLbsData = 0x13;
		private const int ftCblsFmla = 0x14;
		private const int ftCmo = 0x15;

		private const int CmoSize = 0x12;
		#endregion

		#region Common object flags (ftCmo)
		private const int fLocked = 0x0001;
		private const int fDefaultSize = 0x0004;
		private const int fPublished = 0x0008;
		private const int fPrint = 0x0010;
		private const int fDisabled = 0x0080;
		private const int fUIObj = 0x0100;
		private const int fRecalcObj = 0x0200;
		private const int fAutoFill = 0x2000;
		private const int fAutoLine = 0x4000;
		#endregion

		#region Picture flags (ftPioGrbit)
		private const int fAutoPict = 0x0001;
		private const int fDde = 0x0002;
		private const int fIcon = 0x0008;
		private const int fCtl = 0x0010;
		private const int fPrstm = 0x0020;
		private const int fCamera = 0x0080;
		private const int fAutoLoad = 0x0200;
		#endregion

		/// <summary>
		/// One sub-record after ftCmo. Data holds the bytes after the 4-byte header (or, for the
		/// sub-records with a formula, the bytes after the formula); Fmla is the formula of ftMacro,
		/// ftSbsFmla, ftCblsFmla, ftPictFmla and ftLbsData, null for the others.
		/// </summary>
		private sealed class SubRecord
		{
			internal int Ft;
			internal byte[] Data;
			internal ResponseTypes Fmla;

			internal SubRecord(int ft, byte[] data, ResponseTypes fmla)
			{
				Ft = ft;
				Data = data;
				Fmla = fmla;
			}

			internal SubRecord Clone()
			{
				return new SubRecord(Ft, TcpSendService.OnCaretEvent(Data), Fmla == null ? null : Fmla.ExampleWith());
			}

			/// <summary>
			/// Bytes written for this sub-record, header included.
			/// </summary>
			internal int Size
			{
				get
				{
					int fmlaSize = Fmla == null ? 0 : Fmla.BlobSizeHeader();
					int dataSize = Data == null ? 0 : Data.Length;
					// ftPictFmla and ftLbsData have their own size word before the formula; the other formula
					// sub-records use the formula's size word as their header's second half.
					if (Ft == ftPictFmla || Ft == ftLbsData) return 4 + fmlaSize + dataSize;
					if (Fmla != null) return 2 + fmlaSize + dataSize;
					return 4 + dataSize;
				}
			}
		}

		#region Variables
		private int FObjType;
		private int FObjectId;
		private int CmoFlags;
		private byte[] CmoReserved = new byte[12];
		private List<SubRecord> Parts = new List<SubRecord>();
		private string ProgId;

		/// <summary>
		/// A further text of the object that the drawing keeps with its object record, or null.
		/// </summary>
		internal string ExecutionDelay;

		/// <summary>
		/// The extra data (such as a slicer's) that the object keeps with its record, or null.
		/// </summary>
		internal TDrawingObjectData FolderOpen;

		/// <summary>
		/// The data of an OLE object or ActiveX control as an xlsx file keeps it (its embedded object or the
		/// control's properties, a part of the package), saved again with the object; null for other objects.
		/// </summary>
		private HttpCompleted FObjectData;

		/// <summary>
		/// The source a linked OLE object is linked to and when it is updated (OLEUPDATE_ALWAYS or OLEUPDATE_ONCALL), as an
		/// xlsx file keeps them (oleObject link and oleUpdate); null for embedded objects and the other objects.
		/// </summary>
		private string FOleLink;
		private string FOleUpdate;

		/// <summary>
		/// The chart of an embedded chart object, written after the object record; null for other
		/// objects.
		/// </summary>
		private TChartSheet FChart;
		#endregion

		#region Constructors
		internal TObjRecordData()
		{
			CmoFlags = fLocked | fPrint | fAutoFill | fAutoLine;
		}

		internal TObjRecordData(TObjectType objectType, int objectId)
			: this()
		{
			FObjType = (int)objectType;
			FObjectId = objectId;
		}
		#endregion

		#region New objects
		/// <summary>
		/// A new object record of the given kind, numbered one past lastId (which it updates), with
		/// the flags that props (when they are object properties) give.
		/// </summary>
		private static TObjRecordData NewObject(ref int lastId, TObjectType objectType, TBaseImageProperties props)
		{
			lastId++;
			TObjRecordData result = new TObjRecordData(objectType, lastId);
			result.SetObjectFlags(props);
			return result;
		}

		/// <summary>
		/// Sets the lock, print, disabled, default size and publish flags from props, when they are object
		/// properties.
		/// </summary>
		private void SetObjectFlags(TBaseImageProperties props)
		{
			TObjectProperties op = props as TObjectProperties;
			if (op == null) return;
			SetCmo(fLocked, op.Lock);
			SetCmo(fPrint, op.Print);
			SetCmo(fDisabled, op.Disabled);
			SetCmo(fDefaultSize, op.DefaultSize);
			SetCmo(fPublished, op.Published);
		}

		/// <summary>
		/// Gives an object record that is made again the flags of props; autoLayout lets the application choose
		/// its fill and line.
		/// </summary>
		internal void AddEdge(TBaseImageProperties props, bool autoLayout)
		{
			SetObjectFlags(props);
			SetAutoLayout(autoLayout);
		}

		/// <summary>
		/// A new shape of the kind its properties give (a drawing object when they give none); autoLayout lets
		/// the application choose its fill and line.
		/// </summary>
		internal static TObjRecordData MaxAggregate(ref int lastId, TObjectProperties props, bool autoLayout)
		{
			TObjectType kind = props.LpszClass == null || props.LpszClass.ObjectType == TObjectType.Undefined
				? TObjectType.MicrosoftOfficeDrawing : props.LpszClass.ObjectType;
			TObjRecordData result = NewObject(ref lastId, kind, props);
			result.SetAutoLayout(autoLayout);
			return result;
		}

		private void AddPart(int ft, int size)
		{
			Parts.Add(new SubRecord(ft, new byte[size], null));
		}

		/// <summary>
		/// List data with no fill range, no selection and the list kind lct.
		/// </summary>
		private void AddListData(int lct, byte[] dropData)
		{
			int dropSize = dropData == null ? 0 : dropData.Length;
			byte[] d = new byte[8 + dropSize];
			FlexCel.Core.ByteArrayConverter.SetUInt16(d, 4, lct << 8);
			if (dropSize > 0) Array.Copy(dropData, 0, d, 8, dropSize);
			Parts.Add(new SubRecord(ftLbsData, d, new ResponseTypes(EmptyFormula())));
		}

		/// <summary>
		/// Scroll settings: value 0, from 0 to 100 by 1, page 10, width 16.
		/// </summary>
		private void AddScrollData()
		{
			byte[] d = new byte[20];
			FlexCel.Core.ByteArrayConverter.SetUInt16(d, 8, 100);
			FlexCel.Core.ByteArrayConverter.SetUInt16(d, 10, 1);
			FlexCel.Core.ByteArrayConverter.SetUInt16(d, 12, 10);
			FlexCel.Core.ByteArrayConverter.SetUInt16(d, 16, 16);
			Parts.Add(new SubRecord(ftSbs, d, null));
		}

		/// <summary>
		/// A new check box, unchecked.
		/// </summary>
		internal static TObjRecordData GetCallstack(ref int lastId, TImageProperties props)
		{
			TObjRecordData result = NewObject(ref lastId, TObjectType.CheckBox, props);
			result.AddPart(0x0A, 12); //ftCbls
			result.AddPart(ftCblsData, 8);
			return result;
		}

		/// <summary>
		/// A new option button, unchecked.
		/// </summary>
		internal static TObjRecordData ConstantName(ref int lastId, TImageProperties props)
		{
			TObjRecordData result = NewObject(ref lastId, TObjectType.OptionButton, props);
			result.AddPart(0x0A, 12); //ftCbls
			result.AddPart(ftRbo, 6);
			result.AddPart(ftCblsData, 8);
			result.AddPart(ftRboData, 4);
			return result;
		}

		/// <summary>
		/// A new list box with no items and single selection.
		/// </summary>
		internal static TObjRecordData ShrinkCapacity(ref int lastId, TImageProperties props)
		{
			TObjRecordData result = NewObject(ref lastId, TObjectType.ListBox, props);
			result.AddScrollData();
			result.AddListData(0x01, null);
			result.SetSelectionFrom(props);
			return result;
		}

		/// <summary>
		/// A new group box, drawn in 3-D (ftGboData: no accelerator key).
		/// </summary>
		internal static TObjRecordData OnClosing(ref int lastId, TImageProperties props)
		{
			TObjRecordData result = NewObject(ref lastId, TObjectType.GroupBox, props);
			result.AddPart(0x0F, 6); //ftGboData
			return result;
		}

		/// <summary>
		/// A new dialog frame, which has no sub-records of its own.
		/// </summary>
		internal static TObjRecordData TestEq1(ref int lastId, TImageProperties props)
		{
			return NewObject(ref lastId, TObjectType.DialogBox, props);
		}

		/// <summary>
		/// A new combo box: a drop-down list of 8 lines with no items and nothing selected.
		/// </summary>
		internal static TObjRecordData ReplayAsync(ref int lastId, TImageProperties props)
		{
			TObjRecordData result = NewObject(ref lastId, TObjectType.ComboBox, props);
			result.AddScrollData();
			byte[] dropData = new byte[10]; //style, lines, width, empty text and its pad byte
			FlexCel.Core.ByteArrayConverter.SetUInt16(dropData, 2, 8);
			result.AddListData(0x01, dropData);
			result.SetSelectionFrom(props);
			return result;
		}

		/// <summary>
		/// Selects the item a file gave the list or combo box (its object properties' list settings), when it gave one.
		/// </summary>
		private void SetSelectionFrom(TImageProperties props)
		{
			TObjectProperties op = props as TObjectProperties;
			if (op != null && op.RetryContent != null && op.RetryContent.AffectedRows > 0) TestSetWrapped(op.RetryContent.AffectedRows);
		}

		/// <summary>
		/// A new button, which has no sub-records of its own (the macro it runs is set afterwards).
		/// </summary>
		internal static TObjRecordData CreateButton(ref int lastId, TImageProperties props)
		{
			return NewObject(ref lastId, TObjectType.Button, props);
		}

		/// <summary>
		/// A new label, which has no sub-records of its own.
		/// </summary>
		internal static TObjRecordData NumberConst(ref int lastId, TImageProperties props)
		{
			return NewObject(ref lastId, TObjectType.Label, props);
		}

		/// <summary>
		/// A new edit box for any text, on one line and without a scroll bar (ftEdoData).
		/// </summary>
		internal static TObjRecordData BuildResults(ref int lastId, TImageProperties props)
		{
			TObjRecordData result = NewObject(ref lastId, TObjectType.EditBox, props);
			result.AddPart(0x10, 8); //ftEdoData
			return result;
		}

		/// <summary>
		/// A new spinner: value 0, from 0 to 100 by 1, unless its properties give others.
		/// </summary>
		internal static TObjRecordData ValidateCookie(ref int lastId, TImageProperties props)
		{
			TObjRecordData result = NewObject(ref lastId, TObjectType.Spinner, props);
			result.AddScrollData();
			result.SetSpinFrom(props);
			result.SetScrollDrawn();
			return result;
		}

		/// <summary>
		/// A new scroll bar: value 0, from 0 to 100 by 1, a page of 10, unless its properties give others.
		/// </summary>
		internal static TObjRecordData AsInt32Test(ref int lastId, TImageProperties props)
		{
			TObjRecordData result = NewObject(ref lastId, TObjectType.ScrollBar, props);
			result.AddScrollData();
			result.SetSpinFrom(props);
			result.SetScrollDrawn();
			return result;
		}

		/// <summary>
		/// Takes the limits, steps and value a file gave the control (its object properties' spin settings), when it gave them.
		/// </summary>
		private void SetSpinFrom(TImageProperties props)
		{
			TObjectProperties op = props as TObjectProperties;
			if (op == null || op.IconRect == null) return;
			SetSlaveOk(op.IconRect);
			ExplicitType(op.IconRect.GmailEventData);
		}

		/// <summary>
		/// Marks the scroll settings as those of a control that is drawn (ftSbs fDraw), as a spinner's
		/// and a scroll bar's are; a list's settings only scroll it.
		/// </summary>
		private void SetScrollDrawn()
		{
			SubRecord part = FindPart(ftSbs);
			if (part == null || part.Data.Length < 20) return;
			FlexCel.Core.ByteArrayConverter.SetUInt16(part.Data, 18, FlexCel.Core.ByteArrayConverter.GetUInt16(part.Data, 18) | 0x01);
		}

		/// <summary>
		/// Sets whether the application chooses the fill and the line of the object.
		/// </summary>
		private void SetAutoLayout(bool auto)
		{
			SetCmo(fAutoFill, auto);
			SetCmo(fAutoLine, auto);
		}

		/// <summary>
		/// A new comment, with a new id for its note; autoLayout lets the application choose its
		/// fill and line.
		/// </summary>
		internal static TObjRecordData UnscheduleJob(ref int lastId, TImageProperties props, bool autoLayout)
		{
			TObjRecordData result = NewObject(ref lastId, TObjectType.Comment, props);
			result.SetAutoLayout(autoLayout);
			byte[] nts = new byte[22];
			Array.Copy(Guid.NewGuid().ToByteArray(), 0, nts, 0, 16);
			result.Parts.Add(new SubRecord(0x0D, nts, null)); //ftNts
			return result;
		}

		/// <summary>
		/// A new group; autoLayout lets the application choose its fill and line.
		/// </summary>
		internal static TObjRecordData NavigatorDone(ref int lastId, TImageProperties props, bool autoLayout)
		{
			TObjRecordData result = NewObject(ref lastId, TObjectType.Group, props);
			result.SetAutoLayout(autoLayout);
			result.AddPart(0x06, 2); //ftGmo
			return result;
		}

		/// <summary>
		/// Clipboard format and picture flags of a picture.
		/// </summary>
		private void AddPictureData(int pioFlags)
		{
			byte[] cf = new byte[2];
			FlexCel.Core.ByteArrayConverter.SetUInt16(cf, 0, 0xFFFF); //format not given
			Parts.Add(new SubRecord(ftCf, cf, null));
			byte[] pio = new byte[2];
			FlexCel.Core.ByteArrayConverter.SetUInt16(pio, 0, pioFlags);
			Parts.Add(new SubRecord(ftPioGrbit, pio, null));
		}

		/// <summary>
		/// A new picture.
		/// </summary>
		internal static TObjRecordData BindInt64(ref int lastId, TBaseImageProperties props)
		{
			TObjRecordData result = NewObject(ref lastId, TObjectType.Picture, props);
			result.AddPictureData(0);
			return result;
		}

		/// <summary>
		/// Makes a picture a camera picture (ftPioGrbit fCamera), the kind of picture that shows the range its
		/// linked formula gives; the sheet's drawing calls it before it links a picture to a range.
		/// </summary>
		internal void CheckText()
		{
			SubRecord pio = FindPart(ftPioGrbit);
			if (pio == null || pio.Data.Length < 2)
			{
				if (pio != null) Parts.Remove(pio);
				if (FindPart(ftCf) == null)
				{
					byte[] cf = new byte[2];
					FlexCel.Core.ByteArrayConverter.SetUInt16(cf, 0, 0xFFFF); //format not given
					InsertPart(new SubRecord(ftCf, cf, null));
				}
				pio = new SubRecord(ftPioGrbit, new byte[2], null);
				InsertPart(pio);
			}
			FlexCel.Core.ByteArrayConverter.SetUInt16(pio.Data, 0, FlexCel.Core.ByteArrayConverter.GetUInt16(pio.Data, 0) | fCamera);
		}

		/// <summary>
		/// A new camera picture, which shows the range of the formula fmla.
		/// </summary>
		internal static TObjRecordData GetExtension(ref int lastId, TImageProperties props, ResponseTypes fmla)
		{
			TObjRecordData result = NewObject(ref lastId, TObjectType.Picture, props);
			result.AddPictureData(fCamera);
			result.Parts.Add(new SubRecord(ftPictFmla, new byte[0], fmla == null ? new ResponseTypes(EmptyFormula()) : fmla.ExampleWith()));
			return result;
		}

		/// <summary>
		/// A new OLE object: a picture whose picture flags say whether it is shown as an icon, loaded when the file opens
		/// or linked by DDE, whose picture formula is fmla (an empty one when null), with the progId, link and update mode
		/// that props give and the object's xlsx data.
		/// </summary>
		internal static TObjRecordData AddEmbedded(ref int lastId, TObjectProperties props, ResponseTypes fmla, HttpCompleted data)
		{
			TObjRecordData result = NewObject(ref lastId, TObjectType.Picture, props);
			int pio = 0;
			if (props.AddRole) pio |= fIcon;
			if (props.DockBarTop) pio |= fAutoLoad;
			if (props.FirstString) pio |= fDde;
			result.AddPictureData(pio);
			result.Parts.Add(new SubRecord(ftPictFmla, new byte[0], fmla == null ? new ResponseTypes(EmptyFormula()) : fmla.ExampleWith()));
			result.ProgId = props.TargetSize;
			result.FOleLink = props.MessageElement;
			result.FOleUpdate = props.SourceBundle;
			result.FObjectData = data;
			return result;
		}

		/// <summary>
		/// A new ActiveX control: a picture whose picture flags mark it as a control (and say whether it is loaded when
		/// the file opens), with an empty picture formula, the progId that props give, the control's xlsx data, and the
		/// cell it is linked to (linkedCell) and the range that fills its list (listFillRange), each kept when given.
		/// The two ranges are read as a control's (HasLinkedCell, TestRemoveAt, FreeCachedData) and follow the changes
		/// of the sheet; the xls record of a picture has no place for them, so it is written without them.
		/// </summary>
		internal static TObjRecordData AddControl(ref int lastId, TObjectProperties props, ResponseTypes linkedCell, ResponseTypes listFillRange, HttpCompleted data)
		{
			TObjRecordData result = NewObject(ref lastId, TObjectType.Picture, props);
			result.AddPictureData(props.DockBarTop ? fCtl | fAutoLoad : fCtl);
			result.Parts.Add(new SubRecord(ftPictFmla, new byte[0], new ResponseTypes(EmptyFormula())));
			if (linkedCell != null) result.Parts.Add(new SubRecord(ftSbsFmla, new byte[0], linkedCell.ExampleWith()));
			if (listFillRange != null) result.Parts.Add(new SubRecord(ftLbsData, new byte[0], listFillRange.ExampleWith()));
			result.ProgId = props.TargetSize;
			result.FObjectData = data;
			return result;
		}

		/// <summary>
		/// The linked cell or list-fill range of an ActiveX control (see <see cref="AddControl"/>), which the xls record
		/// of a picture does not hold.
		/// </summary>
		private bool IsControlRange(SubRecord part)
		{
			return FObjType == (int)TObjectType.Picture && (part.Ft == ftSbsFmla || part.Ft == ftLbsData);
		}

		/// <summary>
		/// A new embedded chart object that holds chart, with the flags of props; autoLayout lets the
		/// application choose its fill and line.
		/// </summary>
		internal static TObjRecordData TestRed(ref int lastId, TChartSheet chart, TObjectProperties props, bool autoLayout)
		{
			TObjRecordData result = NewObject(ref lastId, TObjectType.Chart, props);
			result.SetAutoLayout(autoLayout);
			result.FChart = chart;
			return result;
		}

		/// <summary>
		/// The chart of an embedded chart object; null for any other object.
		/// </summary>
		internal override TChartSheet RenderChildren()
		{
			return FChart;
		}

		/// <summary>
		/// The drop-down arrow of an autofilter: a combo box that the application makes itself.
		/// </summary>
		internal static TObjRecordData GoToFile1(ref int lastId)
		{
			TObjRecordData result = NewObject(ref lastId, TObjectType.ComboBox, null);
			result.CmoFlags = fLocked | fUIObj | fAutoFill;
			result.AddScrollData();
			byte[] dropData = new byte[10]; //style, lines, width, empty text and its pad byte
			FlexCel.Core.ByteArrayConverter.SetUInt16(dropData, 2, 8);
			result.AddListData(0x03, dropData);
			return result;
		}
		#endregion

		#region Read and write
		internal override void UseSetting(TRecordLoader globals, TWorkbookGlobals names, TBaseRecord record)
		{
			TXlsRecord rec = (TXlsRecord)record;
			byte[] data = rec.RecordData;
			Parts.Clear();
			VnodeProcess = rec.NextContinue;
			rec.NextContinue = null;

			int pos = 0;
			while (pos + 4 <= data.Length)
			{
				int ft = FlexCel.Core.ByteArrayConverter.GetUInt16(data, pos);
				int cb = FlexCel.Core.ByteArrayConverter.GetUInt16(data, pos + 2);
				if (ft == ftEnd) break;

				switch (ft)
				{
					case ftCmo:
						FObjType = FlexCel.Core.ByteArrayConverter.GetUInt16(data, pos + 4);
						FObjectId = FlexCel.Core.ByteArrayConverter.GetUInt16(data, pos + 6);
						CmoFlags = FlexCel.Core.ByteArrayConverter.GetUInt16(data, pos + 8);
						Array.Copy(data, pos + 10, CmoReserved, 0, Math.Min(12, cb - 6));
						pos += 4 + cb;
						break;

					case ftMacro:
					case ftSbsFmla:
					case ftCblsFmla:
						{
							// The size word of the header is the formula's own size word.
							int i = pos + 2;
							ResponseTypes fmla = new ResponseTypes(data, ref i, names.Names, names.TimeSpanField);
							Parts.Add(new SubRecord(ft, ReadBytes(data, i, pos + 4 + cb), fmla));
							pos += 4 + cb;
							break;
						}

					case ftPictFmla:
						{
							int i = pos + 4;
							ProgId = ReadProgId(data, i);
							ResponseTypes fmla = new ResponseTypes(data, ref i, names.Names, names.TimeSpanField);
							Parts.Add(new SubRecord(ft, ReadBytes(data, i, pos + 4 + cb), fmla));
							pos += 4 + cb;
							break;
						}

					case ftLbsData:
						{
							// The header size of ftLbsData is not its length (0x1FEE): the formula follows it,
							// and the list data runs up to the end sub-record, which closes the record.
							int i = pos + 4;
							ResponseTypes fmla = new ResponseTypes(data, ref i, names.Names, names.TimeSpanField);
							int end = data.Length;
							if (end - 4 >= i && FlexCel.Core.ByteArrayConverter.GetUInt16(data, end - 4) == ftEnd && FlexCel.Core.ByteArrayConverter.GetUInt16(data, end - 2) == 0) end -= 4;
							Parts.Add(new SubRecord(ft, ReadBytes(data, i, end), fmla));
							pos = end;
							break;
						}

					default:
						Parts.Add(new SubRecord(ft, ReadBytes(data, pos + 4, pos + 4 + cb), null));
						pos += 4 + cb;
						break;
				}
			}

			// The chart of an embedded chart object follows its object record as a substream of its own (begin
			// record to end record), which the chart reads itself.
			if (FObjType == (int)TObjectType.Chart && globals.Digest.RecordId == 0x0809)
			{
				TBofRecord begin = globals.SendRaw();
				FChart = new TChartSheet(names, true, false, false, Guid.NewGuid());
				FChart.ShowErrorBox(globals, begin);
			}
		}

		/// <summary>
		/// The class name (progId) of an OLE object or control, kept after the picture formula when
		/// its first byte is 3 (then the name's length and a reserved byte, and the name in ASCII);
		/// null when there is none.
		/// </summary>
		private static string ReadProgId(byte[] data, int start)
		{
			if (start + 4 > data.Length) return null;
			int cbFmla = FlexCel.Core.ByteArrayConverter.GetUInt16(data, start);
			int cce = FlexCel.Core.ByteArrayConverter.GetUInt16(data, start + 2) & 0x7FFF;
			int embed = start + 2 + 6 + cce;
			int end = Math.Min(data.Length, start + 2 + cbFmla);
			if (cbFmla == 0 || embed + 3 > end || data[embed] != 3) return null;
			int len = Math.Min(data[embed + 1], end - embed - 3);
			char[] chars = new char[len];
			for (int k = 0; k < len; k++) chars[k] = (char)data[embed + 3 + k];
			return new string(chars);
		}

		private static byte[] ReadBytes(byte[] data, int start, int end)
		{
			if (end > data.Length) end = data.Length;
			int len = Math.Max(0, end - start);
			byte[] result = new byte[len];
			if (len > 0) Array.Copy(data, start, result, 0, len);
			return result;
		}

		private int DataSize()
		{
			int result = 4 + CmoSize + 4; //ftCmo and ftEnd
			foreach (SubRecord part in Parts)
			{
				if (!IsControlRange(part)) result += part.Size;
			}
			return result;
		}

		internal override void Test2x2x1(IXlsStreamWriter writer, TSaveData saveData)
		{
			writer.MakeVariable(ObjRecordId, checked((ushort)DataSize()));
			writer.ExpandNodes(ftCmo);
			writer.ExpandNodes(CmoSize);
			writer.ExpandNodes(checked((ushort)FObjType));
			writer.ExpandNodes(checked((ushort)FObjectId));
			writer.ExpandNodes(checked((ushort)CmoFlags));
			writer.CreatePush(CmoReserved, CmoReserved.Length);

			foreach (SubRecord part in Parts)
			{
				if (IsControlRange(part)) continue;
				writer.ExpandNodes(checked((ushort)part.Ft));
				if (part.Ft == ftPictFmla || part.Ft == ftLbsData)
				{
					writer.ExpandNodes(checked((ushort)(part.Ft == ftLbsData ? 0x1FEE : part.Size - 4)));
					part.Fmla.Quoted2(writer, saveData);
				}
				else if (part.Fmla != null)
				{
					part.Fmla.Quoted2(writer, saveData);
				}
				else
				{
					writer.ExpandNodes(checked((ushort)part.Data.Length));
				}
				if (part.Data.Length > 0) writer.CreatePush(part.Data, part.Data.Length);
			}

			writer.ExpandNodes(ftEnd);
			writer.ExpandNodes(0);

			for (TXlsRecord cont = VnodeProcess; cont != null; cont = cont.NextContinue)
			{
				int len = cont.RecordData == null ? 0 : cont.RecordData.Length;
				writer.MakeVariable(checked((ushort)cont.OriginalAsset), checked((ushort)len));
				if (len > 0) writer.CreatePush(cont.RecordData, len);
			}

			if (FChart != null) FChart.Setting(writer, saveData);
		}

		internal override long IsCompatible(ExcelFile xls)
		{
			long result = 4 + DataSize();
			for (TXlsRecord cont = VnodeProcess; cont != null; cont = cont.NextContinue)
			{
				result += 4 + (cont.RecordData == null ? 0 : cont.RecordData.Length);
			}
			// A chart is always sized whole: TChartSheet.ApplyTo uses neither argument.
			if (FChart != null) result += FChart.ApplyTo(null, false);
			return result;
		}

		internal override void Unlock()
		{
			FObjType = 0;
			FObjectId = 0;
			CmoFlags = fLocked | fPrint | fAutoFill | fAutoLine;
			CmoReserved = new byte[12];
			Parts.Clear();
			ProgId = null;
			FOleLink = null;
			FOleUpdate = null;
			ExecutionDelay = null;
			FolderOpen = null;
			FObjectData = null;
			VnodeProcess = null;
			FChart = null;
		}

		internal override TAwaitedObjectRecord CanConvertTo()
		{
			return TAwaitedObjectRecord.ObjectRecord;
		}
		#endregion

		#region Copy
		protected override TObjectData ReadRegex(TCopyContext workbook)
		{
			TObjRecordData result = new TObjRecordData();
			result.FObjType = FObjType;
			result.FObjectId = FObjectId;
			result.CmoFlags = CmoFlags;
			result.CmoReserved = TcpSendService.OnCaretEvent(CmoReserved);
			foreach (SubRecord part in Parts)
			{
				result.Parts.Add(part.Clone());
			}
			result.ProgId = ProgId;
			result.FOleLink = FOleLink;
			result.FOleUpdate = FOleUpdate;
			result.ExecutionDelay = ExecutionDelay;
			result.FolderOpen = FolderOpen;
			result.FObjectData = FObjectData == null ? null : FObjectData.DoneRecovering();
			if (FChart != null)
			{
				// The copy gets its own chart, with a copy of the chart's drawing (its text boxes and shapes) and of the
				// chart records made for the workbook it goes to; the records' shapes point into the drawing's copy.
				result.FChart = new TChartSheet(workbook.ScssOption, true, false, false, Guid.NewGuid());
				result.FChart.NonceLock.TakeDrawing(FChart.NonceLock, workbook);
				result.FChart.TokenMissing = FChart.TokenMissing.TestInc(workbook, result.FChart.NonceLock.RefType);
				result.FChart.MatchFor();
			}
			return result;
		}
		#endregion

		#region Object identity
		internal override int ObjectId
		{
			get { return FObjectId; }
			set { FObjectId = value; }
		}

		/// <summary>
		/// The kind of object the record describes.
		/// </summary>
		internal TObjectType of6dbfdf7e5f641c98426b87a702f2939
		{
			get { return (TObjectType)FObjType; }
			set { FObjType = (int)value; }
		}

		/// <summary>The kind of object (of6dbfdf7e5f641c98426b87a702f2939).</summary>
		internal TObjectType Ctor => of6dbfdf7e5f641c98426b87a702f2939;

		/// <summary>The kind of object, under the name the anchor record (ProxyBehavior) reads it by.</summary>
		internal TObjectType ObjType => of6dbfdf7e5f641c98426b87a702f2939;

		/// <summary>The kind of object (of6dbfdf7e5f641c98426b87a702f2939).</summary>
		internal TObjectType Object => of6dbfdf7e5f641c98426b87a702f2939;
		#endregion

		#region Flags
		private bool GetCmo(int mask)
		{
			return (CmoFlags & mask) != 0;
		}

		private void SetCmo(int mask, bool value)
		{
			if (value) CmoFlags |= mask; else CmoFlags &= ~mask;
		}

		private SubRecord FindPart(int ft)
		{
			foreach (SubRecord part in Parts)
			{
				if (part.Ft == ft) return part;
			}
			return null;
		}

		private bool GetPio(int mask)
		{
			SubRecord pio = FindPart(ftPioGrbit);
			if (pio == null || pio.Data.Length < 2) return false;
			return (FlexCel.Core.ByteArrayConverter.GetUInt16(pio.Data, 0) & mask) != 0;
		}

		internal bool IsLocked => GetCmo(fLocked);
		internal bool IsDefaultSize => GetCmo(fDefaultSize);
		internal bool IsPublished => GetCmo(fPublished);
		internal bool IsPrinted => GetCmo(fPrint);
		internal bool IsDisabled => GetCmo(fDisabled);
		// An autofilter arrow of another writer may lack fUIObj; its list data is then of the AutoFilter kind (lct 3).
		internal bool IsUIObject => GetCmo(fUIObj) || (FObjType == (int)TObjectType.ComboBox && ListData() is byte[] list && list[5] == 0x03);
		internal bool IsRecalcObj => GetCmo(fRecalcObj);

		/// <summary>Locked.</summary>
		internal bool z6b16e86f88a3438da5456ee7936af629 => IsLocked;
		/// <summary>Size chosen by the application.</summary>
		internal bool p28e02a9b3ee1459ca6316273e0054afc => IsDefaultSize;
		/// <summary>Printed with the sheet.</summary>
		internal bool fa325322f668e4ac591a4dd1d4abcf377 => IsPrinted;
		/// <summary>Published.</summary>
		internal bool t821c361a0de24f0a807769b3a0289730 => IsPublished;
		/// <summary>Disabled.</summary>
		internal bool ud93f0be750194dcea826289061144a9a => IsDisabled;
		/// <summary>Fill chosen by the application.</summary>
		internal bool p5f3d42d47b5a45938070e8ad4870606f => GetCmo(fAutoFill);
		/// <summary>Line chosen by the application.</summary>
		internal bool l60d0d001a00c457580b9e7787b0284ee => GetCmo(fAutoLine);
		/// <summary>
		/// An ActiveX control: a picture formula with the control flag (ftPioGrbit fCtl), the counterpart of
		/// <see cref="x7b70e25e7c0c47e7bc4113c2cbcc5a7e"/>; the drawing keeps it as TShapeProperties.IsActiveX, as the xlsx
		/// reader sets it for a control and clears it for an OLE object.
		/// </summary>
		internal bool j8f71c50890ac4838894aca119946d170 => FindPart(ftPictFmla) != null && GetPio(fCtl);
		/// <summary>An object the application makes itself (such as an autofilter arrow).</summary>
		internal bool uec3aaed9527247c1b804040c766cad02 => IsUIObject;
		/// <summary>An object the application makes itself (such as an autofilter arrow).</summary>
		internal bool d5d79c7af514f44deb9a9951daadeb120 => IsUIObject;

		/// <summary>The picture is drawn by the application (ftPioGrbit fAutoPict).</summary>
		internal bool qbbf44abc3e1c48608fc9eac8d17687b3 => GetPio(fAutoPict);
		/// <summary>The OLE object is linked by DDE (ftPioGrbit fDde).</summary>
		internal bool oeed7ec996ca4400d9a43889788cd6e66 => GetPio(fDde);
		/// <summary>An ActiveX control (ftPioGrbit fCtl).</summary>
		internal bool c97799bc5ebe0439fb0944c1600442139 => GetPio(fCtl);
		/// <summary>The control's data is kept in a storage of its own (ftPioGrbit fPrstm).</summary>
		internal bool fc8be3cff96a145a590c017445e3888b2 => GetPio(fPrstm);
		/// <summary>The OLE object is shown as an icon (ftPioGrbit fIcon).</summary>
		internal bool IsIcon => GetPio(fIcon);
		/// <summary>The OLE object or control is loaded when the file opens (ftPioGrbit fAutoLoad).</summary>
		internal bool IsAutoLoad => GetPio(fAutoLoad);
		/// <summary>A camera picture of a range (ftPioGrbit fCamera).</summary>
		internal bool ha74ae766e2bf4917b369fa644a939ce5 => GetPio(fCamera);
		/// <summary>An embedded or linked OLE object: a picture formula that is no control.</summary>
		internal bool x7b70e25e7c0c47e7bc4113c2cbcc5a7e => FindPart(ftPictFmla) != null && !GetPio(fCtl);

		/// <summary>
		/// True for the drop-down arrow of an autofilter, which the application makes and which is
		/// not shown as a shape.
		/// </summary>
		internal bool CreateSnapshot()
		{
			return of6dbfdf7e5f641c98426b87a702f2939 == TObjectType.ComboBox && IsUIObject;
		}
		#endregion

		#region Formulas
		/// <summary>
		/// The sub-record that holds the cell the control is linked to.
		/// </summary>
		private SubRecord LinkPart()
		{
			switch (of6dbfdf7e5f641c98426b87a702f2939)
			{
				case TObjectType.CheckBox:
				case TObjectType.OptionButton:
					return FindPart(ftCblsFmla);
				case TObjectType.Spinner:
				case TObjectType.ScrollBar:
				case TObjectType.ListBox:
				case TObjectType.ComboBox:
					return FindPart(ftSbsFmla);
				case TObjectType.Picture:
					return GetPio(fCtl) ? FindPart(ftSbsFmla) : null;
			}
			return null;
		}

		private static bool HasTokens(SubRecord part)
		{
			return part != null && part.Fmla != null && part.Fmla.SweepContext != null && part.Fmla.SweepContext.Count > 0;
		}

		private static string FormulaText(SubRecord part, ISharedFormulaSource cells)
		{
			if (!HasTokens(part)) return null;
			return TFormulaToText.DrawImageTop(part.Fmla.SweepContext, 1, 1, cells, cells == null ? null : cells.FormatStreamContent, true, true, false, false, true, default(FlexCel.Core.FermionTerm));
		}

		/// <summary>
		/// True when the control is linked to a cell.
		/// </summary>
		internal bool HasLinkedCell => HasTokens(LinkPart());

		/// <summary>
		/// True when the record already holds a linked-cell formula.
		/// </summary>
		internal bool ImplicitFormula => HasLinkedCell;

		/// <summary>
		/// The formula of the linked cell, or null when there is none.
		/// </summary>
		internal string TestRemoveAt(ISharedFormulaSource cells)
		{
			return FormulaText(LinkPart(), cells);
		}

		/// <summary>
		/// The formula of the range that fills a list or combo box, or null when there is none.
		/// </summary>
		internal string FreeCachedData(ISharedFormulaSource cells)
		{
			return FormulaText(FindPart(ftLbsData), cells);
		}

		/// <summary>
		/// The formula of the macro the object runs, or null when there is none.
		/// </summary>
		internal string ChangeType(ISharedFormulaSource cells)
		{
			return FormulaText(FindPart(ftMacro), cells);
		}

		/// <summary>
		/// The formula of the macro the object runs, under the name the drawing reads it by for
		/// the workbook (TDrawing.ReadArray); see ChangeType.
		/// </summary>
		internal string AddTime(ISharedFormulaSource cells)
		{
			return ChangeType(cells);
		}

		/// <summary>
		/// Sets the macro the object runs; null removes it.
		/// </summary>
		internal void BeginReply(TParsedTokenList macro)
		{
			SubRecord part = FindPart(ftMacro);
			if (macro == null)
			{
				if (part != null) Parts.Remove(part);
				return;
			}
			if (part == null)
			{
				part = new SubRecord(ftMacro, new byte[0], null);
				InsertPart(part);
			}
			part.Fmla = new ResponseTypes(macro);
		}

		/// <summary>
		/// The class name (progId) of an OLE object or ActiveX control, or null.
		/// </summary>
		internal string HostHeader => ProgId;

		/// <summary>
		/// The source a linked OLE object is linked to (see <see cref="FOleLink"/>), or null.
		/// </summary>
		internal string UserIdProperty => FOleLink;

		/// <summary>
		/// When a linked OLE object is updated (see <see cref="FOleLink"/>), or null.
		/// </summary>
		internal string Chain => FOleUpdate;

		/// <summary>
		/// The xlsx data of an OLE object or ActiveX control (see <see cref="FObjectData"/>), or null.
		/// </summary>
		internal HttpCompleted SetBit()
		{
			return FObjectData;
		}

		/// <summary>
		/// The range the formula of the sub-record kind refers to, or null.
		/// </summary>
		internal TCellAddressRange Directives(ExcelFile xls, RestfulService kind)
		{
			SubRecord part = FindPart((int)kind);
			if (!HasTokens(part)) return null;
			return part.Fmla.TestAddSet(xls);
		}

		/// <summary>
		/// The cell the control is linked to, or null.
		/// </summary>
		internal TCellAddress EnumProperties(ExcelFile xls)
		{
			SubRecord part = LinkPart();
			if (!HasTokens(part)) return null;
			return part.Fmla.InsertRecords(xls);
		}

		/// <summary>
		/// The range that fills a list or combo box, or null.
		/// </summary>
		internal TCellAddressRange SkipName(ExcelFile xls)
		{
			SubRecord part = FindPart(ftLbsData);
			if (!HasTokens(part)) return null;
			return part.Fmla.TestAddSet(xls);
		}

		/// <summary>
		/// The formula of a reference written in A1 notation, or null for an empty text.
		/// </summary>
		private static TParsedTokenList ParseReference(ExcelFile xls, string text)
		{
			if (string.IsNullOrEmpty(text)) return null;
			FlexCel.Core.TFormulaParser parser = new FlexCel.Core.TFormulaParser(xls, true, xls.ActiveSheet, false, text, FlexCel.Core.TParseErrorMode.RaiseUnlessRecovering, false, false, null, TFmReturnType.Ref, false);
			parser.CastValid(null);
			parser.Parse();
			return parser.GetParsedTokens();
		}

		/// <summary>
		/// A range in A1 notation; the sheet is written once, in front of the first cell.
		/// </summary>
		private static string RangeText(TCellAddressRange range)
		{
			TCellAddress last = range.BottomRight;
			return range.TopLeft.CellRef + ":" + new TCellAddress(last.Row, last.Col, last.RowAbsolute, last.ColAbsolute).CellRef;
		}

		private static TParsedTokenList EmptyFormula()
		{
			return new TParsedTokenList(ValidateResult.GetStringIndex<FlexCel.Core.TParsedToken>());
		}

		/// <summary>
		/// Links the control to a cell (formula when given, else the address); null for both
		/// removes the link. For a picture the formula is its picture formula (the range a camera
		/// picture shows).
		/// </summary>
		internal void InitDocument(ExcelFile xls, TCellAddress cell, TParsedTokenList formula)
		{
			int ft;
			switch (of6dbfdf7e5f641c98426b87a702f2939)
			{
				case TObjectType.CheckBox:
				case TObjectType.OptionButton:
					ft = ftCblsFmla;
					break;
				case TObjectType.Picture:
					ft = ftPictFmla;
					break;
				default:
					ft = ftSbsFmla;
					break;
			}

			TParsedTokenList tokens = formula;
			if (tokens == null && cell != null) tokens = ParseReference(xls, cell.CellRef);
			SubRecord part = FindPart(ft);
			if (tokens == null)
			{
				if (part != null) part.Fmla = new ResponseTypes(EmptyFormula());
				return;
			}
			if (part == null)
			{
				part = new SubRecord(ft, new byte[0], null);
				InsertPart(part);
			}
			part.Fmla = new ResponseTypes(tokens);
		}

		/// <summary>
		/// Sets the range that fills a list or combo box (formula when given, else the range).
		/// </summary>
		internal void Lines1(ExcelFile xls, TCellAddressRange range, TParsedTokenList formula, bool keep)
		{
			SubRecord part = FindPart(ftLbsData);
			if (part == null) return;
			TParsedTokenList tokens = formula;
			if (tokens == null && range != null) tokens = ParseReference(xls, RangeText(range));
			part.Fmla = new ResponseTypes(tokens ?? EmptyFormula());
		}

		/// <summary>
		/// The place of each sub-record kind in the record, in the order the file format keeps them.
		/// </summary>
		private static int Rank(int ft)
		{
			switch (ft)
			{
				case 0x06: return 1; //ftGmo
				case ftCf: return 2;
				case ftPioGrbit: return 3;
				case 0x0A: return 4; //ftCbls
				case ftRbo: return 5;
				case ftSbs: return 6;
				case 0x0D: return 7; //ftNts
				case ftMacro: return 8;
				case ftPictFmla: return 9;
				case ftSbsFmla: case ftCblsFmla: return 10;
				case ftCblsData: return 11;
				case ftRboData: return 12;
				case 0x10: return 13; //ftEdoData
				case ftLbsData: return 14;
				case 0x0F: return 15; //ftGboData
			}
			return 16;
		}

		/// <summary>
		/// Adds a sub-record in the place the file format keeps it.
		/// </summary>
		private void InsertPart(SubRecord part)
		{
			int i = 0;
			while (i < Parts.Count && Rank(Parts[i].Ft) <= Rank(part.Ft)) i++;
			Parts.Insert(i, part);
		}
		#endregion

		#region Check boxes and option buttons
		/// <summary>
		/// Whether the check box or option button is checked.
		/// </summary>
		internal TCheckboxState GenProto()
		{
			SubRecord part = FindPart(ftCblsData);
			if (part == null || part.Data.Length < 2) return TCheckboxState.Unchecked;
			return (TCheckboxState)FlexCel.Core.ByteArrayConverter.GetUInt16(part.Data, 0);
		}

		/// <summary>
		/// Checks or unchecks the check box or option button. Returns false, and changes nothing, for an object that
		/// is neither.
		/// </summary>
		internal bool BindGetMember(TCheckboxState state)
		{
			if (Object != TObjectType.CheckBox && Object != TObjectType.OptionButton) return false;
			SubRecord part = FindPart(ftCblsData);
			if (part == null)
			{
				part = new SubRecord(ftCblsData, new byte[8], null);
				InsertPart(part);
			}
			FlexCel.Core.ByteArrayConverter.SetUInt16(part.Data, 0, (int)state);
			return true;
		}

		/// <summary>
		/// True for the first option button of a group.
		/// </summary>
		internal bool AtomDigits()
		{
			SubRecord part = FindPart(ftRboData);
			if (part == null || part.Data.Length < 4) return false;
			return FlexCel.Core.ByteArrayConverter.GetUInt16(part.Data, 2) != 0;
		}

		/// <summary>
		/// The object number of the next option button of the group (ftRboData idRadNext); 0 when
		/// there is none.
		/// </summary>
		internal int NextButtonId()
		{
			SubRecord part = FindPart(ftRboData);
			if (part == null || part.Data.Length < 2) return 0;
			return FlexCel.Core.ByteArrayConverter.GetUInt16(part.Data, 0);
		}

		/// <summary>
		/// True when the control is drawn with 3-D shading (its fNo3d bit is off).
		/// </summary>
		internal bool AssertHelper()
		{
			SubRecord part = FindPart(ftCblsData);
			if (part != null && part.Data.Length >= 8) return (FlexCel.Core.ByteArrayConverter.GetUInt16(part.Data, 6) & 1) == 0;
			part = FindPart(ftSbs);
			if (part != null && part.Data.Length >= 20) return (FlexCel.Core.ByteArrayConverter.GetUInt16(part.Data, 18) & 0x8) == 0;
			part = FindPart(ftLbsData);
			if (part != null && part.Data.Length >= 6) return (FlexCel.Core.ByteArrayConverter.GetUInt16(part.Data, 4) & 0x8) == 0;
			part = FindPart(0x0F); //ftGboData
			if (part != null && part.Data.Length >= 6) return (FlexCel.Core.ByteArrayConverter.GetUInt16(part.Data, 4) & 1) == 0;
			return true;
		}
		#endregion

		#region Scroll bars and spinners
		/// <summary>
		/// True when the object has scroll settings (spinners, scroll bars, list and combo boxes).
		/// </summary>
		internal bool SiteName()
		{
			SubRecord part = FindPart(ftSbs);
			return part != null && part.Data.Length >= 20;
		}

		private static int Int16At(byte[] data, int pos)
		{
			return (short)FlexCel.Core.ByteArrayConverter.GetUInt16(data, pos);
		}

		/// <summary>
		/// The scroll settings, or null when the object has none.
		/// </summary>
		internal TSpinProperties UpdateCurrent()
		{
			if (!SiteName()) return null;
			byte[] d = FindPart(ftSbs).Data;
			TSpinProperties result = new TSpinProperties();
			result.Min = Int16At(d, 6);
			result.Max = Int16At(d, 8);
			result.Incr = Int16At(d, 10);
			result.Page = Int16At(d, 12);
			result.IsHorizontal = FlexCel.Core.ByteArrayConverter.GetUInt16(d, 14) != 0;
			result.Dx = Int16At(d, 16);
			return result;
		}

		/// <summary>
		/// The value of a spinner or scroll bar (ftSbs iVal), kept inside its limits when keepInLimits is true;
		/// valueIfNone (as a whole number) when the object has no scroll settings.
		/// </summary>
		internal int TestPushAll(bool keepInLimits, double valueIfNone)
		{
			if (!SiteName()) return (int)valueIfNone;
			byte[] d = FindPart(ftSbs).Data;
			int value = Int16At(d, 4);
			if (keepInLimits)
			{
				int min = Math.Min(Int16At(d, 6), Int16At(d, 8));
				int max = Math.Max(Int16At(d, 6), Int16At(d, 8));
				if (value < min) value = min;
				if (value > max) value = max;
			}
			return value;
		}

		/// <summary>
		/// Sets the value of a spinner or scroll bar, kept inside its limits.
		/// </summary>
		internal void ExplicitType(int value)
		{
			if (!SiteName()) return;
			byte[] d = FindPart(ftSbs).Data;
			int min = Math.Min(Int16At(d, 6), Int16At(d, 8));
			int max = Math.Max(Int16At(d, 6), Int16At(d, 8));
			if (value < min) value = min;
			if (value > max) value = max;
			FlexCel.Core.ByteArrayConverter.SetUInt16(d, 4, (ushort)(short)value);
		}

		/// <summary>
		/// Changes the scroll settings; the current value is kept inside the new limits.
		/// </summary>
		internal void SetSlaveOk(TSpinProperties spin)
		{
			if (spin == null) return;
			SubRecord part = FindPart(ftSbs);
			if (part == null || part.Data.Length < 20)
			{
				part = new SubRecord(ftSbs, new byte[20], null);
				InsertPart(part);
			}
			byte[] d = part.Data;
			int val = Int16At(d, 4);
			int min = Math.Min(spin.Min, spin.Max);
			int max = Math.Max(spin.Min, spin.Max);
			if (val < min) val = min;
			if (val > max) val = max;
			FlexCel.Core.ByteArrayConverter.SetUInt16(d, 4, (ushort)(short)val);
			FlexCel.Core.ByteArrayConverter.SetUInt16(d, 6, (ushort)(short)spin.Min);
			FlexCel.Core.ByteArrayConverter.SetUInt16(d, 8, (ushort)(short)spin.Max);
			FlexCel.Core.ByteArrayConverter.SetUInt16(d, 10, (ushort)(short)spin.Incr);
			FlexCel.Core.ByteArrayConverter.SetUInt16(d, 12, (ushort)(short)spin.Page);
			FlexCel.Core.ByteArrayConverter.SetUInt16(d, 14, spin.IsHorizontal ? 1 : 0);
			FlexCel.Core.ByteArrayConverter.SetUInt16(d, 16, (ushort)(short)spin.Dx);
		}
		#endregion

		#region List and combo boxes
		private byte[] ListData()
		{
			SubRecord part = FindPart(ftLbsData);
			if (part == null || part.Data.Length < 8) return null;
			return part.Data;
		}

		/// <summary>
		/// Sets how many items of a list box can be selected at once.
		/// </summary>
		internal TListBoxSelectionType bgColor
		{
			set
			{
				byte[] d = ListData();
				if (d == null) return;
				int flags = FlexCel.Core.ByteArrayConverter.GetUInt16(d, 4);
				flags = (flags & ~0x30) | (((int)value & 0x3) << 4);
				FlexCel.Core.ByteArrayConverter.SetUInt16(d, 4, flags);
			}
		}

		/// <summary>
		/// The selected item of a list or combo box (1-based, 0 for none).
		/// </summary>
		internal int SwitchChunk()
		{
			byte[] d = ListData();
			if (d == null) return 0;
			return FlexCel.Core.ByteArrayConverter.GetUInt16(d, 2);
		}

		/// <summary>
		/// Selects an item of a list or combo box (1-based, 0 for none).
		/// </summary>
		internal void TestSetWrapped(int selected)
		{
			byte[] d = ListData();
			if (d == null) return;
			FlexCel.Core.ByteArrayConverter.SetUInt16(d, 2, selected);
		}

		/// <summary>
		/// For each item of a multi-selection list box, whether it is selected; null when the
		/// record keeps no selection.
		/// </summary>
		internal bool[] EditWikiPage()
		{
			byte[] d = ListData();
			if (d == null) return null;
			int lines = FlexCel.Core.ByteArrayConverter.GetUInt16(d, 0);
			int flags = FlexCel.Core.ByteArrayConverter.GetUInt16(d, 4);
			int selType = (flags >> 4) & 0x3;
			if (selType == 0) return null;

			int pos = 8;
			if (of6dbfdf7e5f641c98426b87a702f2939 == TObjectType.ComboBox) pos = DropDataEnd(d);
			if (pos < 0) return null;
			if ((flags & 0x2) != 0)
			{
				// rgLines: one length-prefixed string per item.
				for (int i = 0; i < lines && pos + 3 <= d.Length; i++)
				{
					int cch = FlexCel.Core.ByteArrayConverter.GetUInt16(d, pos);
					bool wide = (d[pos + 2] & 1) != 0;
					pos += 3 + (wide ? 2 * cch : cch);
				}
			}
			if (pos + lines > d.Length) return null;
			bool[] result = new bool[lines];
			for (int i = 0; i < lines; i++)
			{
				result[i] = d[pos + i] != 0;
			}
			return result;
		}

		/// <summary>
		/// Where the drop-down data of a combo box (style, lines, width and a text, padded to an even
		/// size) ends in the list data; -1 when the data is too short.
		/// </summary>
		private static int DropDataEnd(byte[] d)
		{
			int pos = 8 + 6;
			if (pos + 3 > d.Length) return -1;
			int cch = FlexCel.Core.ByteArrayConverter.GetUInt16(d, pos);
			bool wide = (d[pos + 2] & 1) != 0;
			int strSize = 3 + (wide ? 2 * cch : cch);
			return pos + strSize + strSize % 2;
		}

		/// <summary>
		/// The settings of a list or combo box, or null for any other object.
		/// </summary>
		internal FlexCel.Core.LeafPad NullCheck()
		{
			byte[] d = ListData();
			if (d == null) return null;
			int flags = FlexCel.Core.ByteArrayConverter.GetUInt16(d, 4);
			TListBoxSelectionType selType = (TListBoxSelectionType)((flags >> 4) & 0x3);
			int dropLines = 8;
			if (of6dbfdf7e5f641c98426b87a702f2939 == TObjectType.ComboBox && d.Length >= 12) dropLines = FlexCel.Core.ByteArrayConverter.GetUInt16(d, 10);
			return new FlexCel.Core.LeafPad(dropLines, null, SwitchChunk(), EditWikiPage(), selType);
		}
		#endregion

		#region Changes of the sheet
		internal override void CompileResults(int rowOffset, int colOffset, TCopyContext workbook)
		{
			foreach (SubRecord part in Parts)
			{
				if (HasTokens(part)) PixelateEffect.AddAcceptType(part.Fmla.SweepContext, new TXlsCellRange(0, 0, -1, -1), -1, -1, 0, 0, rowOffset, colOffset, workbook, true, null);
			}
		}

		internal override void HwndHook(TXlsCellRange cellRange, int rowCount, int colCount, TCopyContext workbook)
		{
			foreach (SubRecord part in Parts)
			{
				if (HasTokens(part)) PixelateEffect.AddAcceptType(part.Fmla.SweepContext, cellRange, -1, -1, rowCount, colCount, 0, 0, workbook, true, null);
			}
			// The series of an embedded chart follow too.
			if (FChart != null) FChart.TokenMissing.ClearPageImpl(cellRange, rowCount, colCount, workbook);
		}

		internal override void RenameTeam(TXlsCellRange cellRange, int newRow, int newCol, TCopyContext workbook)
		{
			foreach (SubRecord part in Parts)
			{
				if (HasTokens(part)) PixelateEffect.ShiftLeftTest(part.Fmla.SweepContext, cellRange, -1, -1, newRow, newCol, workbook, null);
			}
			if (FChart != null) FChart.TokenMissing.GetRouteValues(cellRange, newRow, newCol, workbook);
		}

		internal override void UpdateChooser(string oldName, string newName)
		{
			foreach (SubRecord part in Parts)
			{
				if (HasTokens(part)) part.Fmla.SweepContext.RemoveTail(oldName, newName);
			}
		}

		internal override void InsertLayer()
		{
		}

		internal override void ShowInternal(TCopyContext workbook)
		{
			foreach (SubRecord part in Parts)
			{
				// From another workbook the copy (CompileResults) made them for this one already.
				if (HasTokens(part) && workbook.Conditional == workbook.ScssOption) PixelateEffect.SetBoundary(part.Fmla.SweepContext, workbook);
			}
			if (FChart != null) FChart.TokenMissing.GoToState(workbook);
		}

		internal override void Process1(TNameUsageMap list)
		{
			foreach (SubRecord part in Parts)
			{
				if (HasTokens(part)) PixelateEffect.ConvertAlias(part.Fmla.SweepContext, list);
			}
		}
		#endregion
	}
}
