/*
 * Holds a shape-option record whose buffer ThrowOnStop starts with 6-byte option headers, their
 * count kept in the upper bits of Wrapper, followed by the data of options whose header has bit
 * 0x8000 set, in header order. The getters parse the buffer lazily through ReadShape, which reads
 * the hyperlink hint text and, when present, loads the embedded shape definition through a
 * DotClass workbook session into cached fields. SetAttribute and SetHlinkClick edit the buffer by
 * removing, replacing or inserting a header and its data. Each edit rebuilds the array, updates
 * CurPos and AccessResult, and clears shapeRead so the next getter parses again. ClearTypeMap
 * hands the parsed values to a pending EdgeDetectData once.
 */
using System;
using System.Text;
using FlexCel.Core;
using System.IO;

namespace FlexCel.XlsAdapter
{
	internal class SystemStart: CultureChange
	{
		/// <summary>
		/// Set by the getters after ReadShape runs and cleared by each buffer edit, so cached
		/// values are parsed again after any change.
		/// </summary>
		private bool shapeRead;
		private bool dropShape;
		private string hlinkClick;
		private PortSetting clientTextBox;
		private string title;
		private string altText;
		private SimpleJob2 shapeSheetDef;
		private TShapeFont shapeFont;
		private TShapeLine lineDef;
		private TShapeFill fillDef;
		private TShapeEffects effectsDef;
		private TShapeOptionList shapeProps;
		private TShapeType shapeType;
		private EdgeDetectData pendingData;
		private TChildAnchor childAnchor;
		private TTextHorzOverflow? horzOverflow;
		private TTextVertOverflow? vertOverflow;

		internal SystemStart(ClassWithGuid aId, KayakRegistry aRow, DatabaseSchema aCol, OpenImagesPad contents):
			base(aId, aRow, aCol, contents)
		{
		}

		internal SystemStart(ClassWithGuid aId, KayakRegistry aRow, DatabaseSchema aCol, OpenImagesPad contents, EdgeDetectData pendingData):
			base(aId, aRow, aCol, contents)
		{
			this.pendingData = pendingData;
		}

		internal override void ClearTypeMap(ExcelFile xls)
		{
			base.ClearTypeMap(xls);

			// The pending data receives every parsed value and is then dropped, so this handoff
			// runs at most once.
			if (pendingData != null)
			{
				pendingData.PageRight(GetShapeType(xls), GetShapeFill(xls), GetShapeLine(xls), GetClientTextBox(xls), GetShapeFont(xls), GetShapeEffects(xls), GetShapeOptionList(xls), GetClientAnchor(xls), GetBatchRequest(xls), false, horzOverflow, vertOverflow);
				pendingData = null;
			}
		}

		#region Shape

		/// <summary>
		/// Every getter below follows the same pattern: parse on first use, then return the cached
		/// field.
		/// </summary>
		internal bool GetDropShape(ExcelFile xls)
		{
			if (!shapeRead)
			{
				ReadShape(xls);
			}
			shapeRead = true;
			return dropShape;
		}

		internal string GetTitle(ExcelFile xls)
		{
			if (!shapeRead)
			{
				ReadShape(xls);
			}
			shapeRead = true;
			return title;
		}


		internal SimpleJob2 GetSimpleJob(ExcelFile xls)
		{
			if (!shapeRead)
			{
				ReadShape(xls);
			}
			shapeRead = true;
			return shapeSheetDef;
		}

		internal TShapeFont GetShapeFont(ExcelFile xls)
		{
			if (!shapeRead)
			{
				ReadShape(xls);
			}
			shapeRead = true;
			return shapeFont;
		}

		internal TShapeLine GetShapeLine(ExcelFile xls)
		{
			if (!shapeRead)
			{
				ReadShape(xls);
			}
			shapeRead = true;
			return lineDef;
		}

		internal TShapeFill GetShapeFill(ExcelFile xls)
		{
			if (!shapeRead)
			{
				ReadShape(xls);
			}
			shapeRead = true;
			return fillDef;
		}

		internal TShapeEffects GetShapeEffects(ExcelFile xls)
		{
			if (!shapeRead)
			{
				ReadShape(xls);
			}
			shapeRead = true;
			return effectsDef;
		}

		internal TShapeOptionList GetShapeOptionList(ExcelFile xls)
		{
			if (!shapeRead)
			{
				ReadShape(xls);
			}
			shapeRead = true;
			return shapeProps;
		}

		internal BatchRequest GetBatchRequest(ExcelFile xls)
		{
			if (!shapeRead)
			{
				ReadShape(xls);
			}
			shapeRead = true;
			return shapeSheetDef.ConfirmNumber;
		}

		internal TShapeType GetShapeType(ExcelFile xls)
		{
			if (!shapeRead)
			{
				ReadShape(xls);
			}
			shapeRead = true;
			return shapeType;
		}

		internal TChildAnchor GetClientAnchor(ExcelFile xls)
		{
			if (!shapeRead)
			{
				ReadShape(xls);
			}
			shapeRead = true;
			return childAnchor;
		}

		internal TTextHorzOverflow? GetTextHorzOverflow(ExcelFile xls)
		{
			if (!shapeRead)
			{
				ReadShape(xls);
			}
			shapeRead = true;
			return horzOverflow;
		}

		internal TTextVertOverflow? GetTextVertOverflow(ExcelFile xls)
		{
			if (!shapeRead)
			{
				ReadShape(xls);
			}
			shapeRead = true;
			return vertOverflow;
		}

		internal string GetAltText(ExcelFile xls)
		{
			if (!shapeRead)
			{
				ReadShape(xls);
			}
			shapeRead = true;
			return altText;
		}

		internal string GetHlinkClick(ExcelFile xls)
		{
			if (!shapeRead)
			{
				ReadShape(xls);
			}
			shapeRead = true;
			return hlinkClick;
		}

		internal PortSetting GetClientTextBox(ExcelFile xls)
		{
			if (!shapeRead)
			{
				ReadShape(xls);
			}
			shapeRead = true;
			return clientTextBox;
		}

		private void ReadShape(ExcelFile xls)
		{
			// The upper bits of Wrapper give the number of headers; the data area begins right
			// after the 6-byte headers, so with 3 options it starts at byte 18.
			int shapeCount = Wrapper >> 4;
			int textOffset = shapeCount * 6;
			int definitionSize = -1;
			bool hasDefinition = false;
			int drPos = 0;

			// All cached values are reset first, so parsing again after an edit drops values of
			// options that are gone.
			hlinkClick = string.Empty;
			clientTextBox = null;
			title = string.Empty;
			altText = string.Empty;
			shapeSheetDef = default(SimpleJob2);
			shapeFont = null;
			lineDef = null;
			fillDef = null;
			effectsDef = null;
			shapeProps = null;
			shapeType = TShapeType.NotPrimitive;
			dropShape = false;
			childAnchor = null;
			vertOverflow = null;
			horzOverflow = null;

			for (int i = 0; i < shapeCount; i++)
			{
				// A header running past CurPos means the count and the buffer disagree, and it is
				// reported as a load error.
				if (drPos + 6 > CurPos)
				{
					XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);
				}

				int nextHeaderType = FlexCel.Core.Preferences.CreateField(ThrowOnStop, drPos);
				// The low 14 bits of the first 2 bytes are the option id; bit 0x8000 tells whether
				// the option owns bytes in the data area.
				TShapeOption opid = (TShapeOption)(nextHeaderType & 0x3FFF);

				if (opid == TShapeOption.xlsxShapeDefinition)
				{
					hasDefinition = true;
					// textOffset now points at the definition's data, since the sizes of all
					// earlier options with data were added to it; the loop stops here, so options
					// after it are not looked at.
					definitionSize = (int)EdgeDetectData.UploadTextFile(opid, ThrowOnStop, drPos + 2, textOffset);
					break;
				}

				if (opid == TShapeOption.hyperlinkHint)
				{
					int count = (int)EdgeDetectData.UploadTextFile(opid, ThrowOnStop, drPos + 2, textOffset);
					// The last two bytes are left out of the text, and a hint of 2 bytes or fewer
					// leaves hlinkClick empty.
					if (count > 2) hlinkClick = Encoding.Unicode.GetString(ThrowOnStop, textOffset, count - 2);
				}

				// Only options with this flag own bytes in the data area, so only they move
				// textOffset forward.
				if ((nextHeaderType & 0x8000) != 0)
				{
					textOffset += (int)EdgeDetectData.UploadTextFile(opid, ThrowOnStop, drPos + 2, textOffset); // pass binary data
				}

				drPos += 6;
			}

			if (!hasDefinition) return;
			// When no workbook is given or the buffer ends at or before the definition data,
			// nothing else is filled; the hyperlink text read above stays.
			if (ThrowOnStop == null || ThrowOnStop.Length <= textOffset || xls == null) return;

			// The stream covers only the definition bytes, read as a small workbook and retrieved
			// into a TObjectProperties whose SetterMethod and option list are created beforehand
			// for Retrieve to fill.
			using (MemoryStream st = new MemoryStream(ThrowOnStop, textOffset, definitionSize))
			{
				bool readFlag = false;
				using (DotClass wb = new DotClass(st, false, (MyThing)null, string.Empty, TExcelFileErrorActions.All, false, false, ref readFlag))
				{
					NullProxy ss = xls.BeginSession(wb);
					TObjectProperties returnValue = new TObjectProperties();
					returnValue.SetterMethod = new TShapeProperties();
					returnValue.SetterMethod.ShapeOptions = new TShapeOptionList();
					ss.Retrieve(returnValue);

					// dropShape is the opposite of Csharp3 and stays false when ConfirmNumber is
					// null.
					if (returnValue.FlagVirtual.ConfirmNumber != null) dropShape = !returnValue.FlagVirtual.ConfirmNumber.Csharp3;
					clientTextBox = returnValue.SetterMethod.UserStackFrame;
					title = returnValue.Title;
					shapeSheetDef = returnValue.FlagVirtual;
					horzOverflow = returnValue.SkillMode;
					vertOverflow = returnValue.PopCount;
					altText = returnValue.AltText;
					// Line and fill are kept only when the retrieved properties report no effects;
					// otherwise both stay null.
					if (returnValue.AutoHideSize == null || returnValue.AutoHideSize.Properties == null || !returnValue.AutoHideSize.Properties.HasEffects)
					{
						lineDef = returnValue.PrepareRecord;
						fillDef = returnValue.ShapeFill;
					}
					effectsDef = returnValue.PwdChar;

					shapeProps = returnValue.SetterMethod.ShapeOptions;
					childAnchor = returnValue.SetterMethod.DateTime2;
					if (returnValue.SetterMethod != null)
					{
						shapeFont = returnValue.SetterMethod.ShapeThemeFont;
						shapeType = returnValue.SetterMethod.ShapeType;
					}
				}
			}
		}

		internal void SetHlinkClick(string value)
		{
			// A null or empty value removes the hint; otherwise the UTF-16 text is stored with 2
			// padding bytes, the same 2 bytes ReadShape leaves off.
			byte[] sizeBytes = string.IsNullOrEmpty(value) ? null : Encoding.Unicode.GetBytes(value);

			SetAttribute(TShapeOption.hyperlinkHint, sizeBytes, 2);
		}

		internal void SetAttribute(TShapeOption aRecId, byte[] data, int dataPadding)
		{
			// Options are kept sorted by id: the scan replaces or removes a matching option, and
			// otherwise remembers the first header with a larger id, and the data offset at that
			// point, as the place to insert.
			int shapeCount = Wrapper >> 4;
			int drPos = 0;
			int textOffset = shapeCount * 6;
			int concatPos = -1;
			int concatTextOffset = -1;

			for (int i = 0; i < shapeCount; i++)
			{
				if (drPos + 6 > CurPos)
				{
					XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);
				}

				int nextHeaderType = FlexCel.Core.Preferences.CreateField(ThrowOnStop, drPos);
				TShapeOption opid = (TShapeOption)(nextHeaderType & 0x3FFF);			
	
				if (opid == aRecId)
				{
					if (data == null)
					{
						RemoveShapeOption(opid, drPos, textOffset);
						return;
					}
					else
					{
						ModifyShapeOption(opid, drPos, data, textOffset, dataPadding);
						return;
					}
				}

				// With ids 5 and 9 and aRecId 7, the new header goes where 9's header was and its
				// data goes where 9's data started.
				if (concatPos < 0 && (int)opid > (int)aRecId)
				{
					concatPos = drPos;
					concatTextOffset = textOffset;
				}

				if ((nextHeaderType & 0x8000) != 0)
				{
					textOffset += (int)EdgeDetectData.UploadTextFile(opid, ThrowOnStop, drPos + 2, textOffset); // pass binary data
				}

				drPos += 6;
			}

			if (data == null) return; //can't add nil when it does not exists.

			// With no larger id, the header is appended after the last one and the data at the end
			// of the buffer.
			if (concatPos < 0)
			{
				concatPos = shapeCount * 6;
				concatTextOffset = ThrowOnStop.Length;
			}

			AddShapeOption(aRecId, concatPos, data, concatTextOffset, dataPadding);
			// The count in the upper bits goes up by one while the low 4 bits of Wrapper are kept.
			Wrapper = ((shapeCount + 1) << 4) | (Wrapper & 0x0F);
		}

		private void RemoveShapeOption(TShapeOption opid, int xc, int oc)
		{
			// xc is the header position and oc the start of its data; the new buffer leaves out
			// the 6-byte header and dataSize data bytes, so a 30-byte buffer with the header at 0
			// and 10 data bytes at 12 becomes 14 bytes, keeping bytes 6 to 11 and 22 to 29.
			uint dataSize = EdgeDetectData.UploadTextFile(opid, ThrowOnStop, xc + 2, oc);
			int pad = (int)dataSize - 2;

			// An option whose stored size is below 2 is left in place.
			if (pad < 0) return;
			byte[] newArray = new byte[ThrowOnStop.Length - pad - 2 - 6];
			Array.Copy(ThrowOnStop, newArray, xc); //copy whole first part;

			Array.Copy(ThrowOnStop, xc + 6, newArray, xc, oc - xc - 6);
			int newOc = oc + pad + 2;

			if (newOc < ThrowOnStop.Length)
			{
				Array.Copy(ThrowOnStop, newOc, newArray, oc - 6, ThrowOnStop.Length - newOc);
			}

			this.ThrowOnStop = newArray;
			// The count drops by one and CurPos by the removed bytes, so later header scans stop
			// at the new end.
			this.Wrapper = (((this.Wrapper >> 4) - 1) << 4) | (this.Wrapper & 0x0F);
			this.CurPos += -pad - 2 - 6;
			this.AccessResult = this.CurPos;
			this.shapeRead = false;		
		}

		private void ModifyShapeOption(TShapeOption opid, int xc, byte[] data, int oc, int pad)
		{
			// len is the payload part of the old size, the rest being pad bytes, and the buffer
			// changes by data.Length - len: replacing a 10-byte hint (8 text bytes plus 2 padding)
			// with 12 text bytes makes it 4 bytes longer.
			uint dataSize = EdgeDetectData.UploadTextFile(opid, ThrowOnStop, xc + 2, oc);			
			int len = (int)dataSize - pad;
			if (len < 0)
			{
				len=0;
			}

			byte[] newArray = new byte[ThrowOnStop.Length + data.Length - len];
			Array.Copy(ThrowOnStop, newArray, oc); //copy whole first part;

			// The new size, payload plus padding, goes into the header copied above, and the
			// padding bytes stay zero because a new C# array starts zeroed.
			FlexCel.Core.Preferences.EnforceMerge(newArray, xc + 2, data.Length + pad);
			
			//this data is in place of old data now.
			Array.Copy(data, 0, newArray, oc, data.Length);

			int newOc = oc + len + pad;
			if (newOc < ThrowOnStop.Length)
			{
				// Bytes after the old option's data move to follow the new data and its padding.
				Array.Copy(ThrowOnStop, newOc, newArray, oc + data.Length + pad, ThrowOnStop.Length - newOc);
			}

			this.ThrowOnStop = newArray;
			this.CurPos += data.Length - len; 
			this.AccessResult = this.CurPos;
			this.shapeRead = false;		
		}

		private void AddShapeOption(TShapeOption opId, int xc, byte[] data, int oc, int pad)
		{
			// Room is made for a 6-byte header, the data and its padding; the header at xc gets
			// bit 0x8000 so ReadShape treats the data as stored in the data area.
			byte[] newArray = new byte[ThrowOnStop.Length + data.Length + pad + 6];
			Array.Copy(ThrowOnStop, newArray, xc); //copy whole first part;

			FlexCel.Core.Preferences.InsertAt(newArray, xc, (int)opId | 0x8000 | 0x4000); //insert in order.
			
			FlexCel.Core.Preferences.EnforceMerge(newArray, xc + 2, data.Length + pad);
			
			// Later headers and earlier options' data shift 6 bytes for the new header; the new
			// data goes at oc + 6 and the rest follows after its zeroed padding.
			Array.Copy(ThrowOnStop, xc, newArray, xc + 6, oc - xc);

			//this data is in place of old data now.
			Array.Copy(data, 0, newArray, oc + 6, data.Length);

			if (oc < ThrowOnStop.Length)
			{
				Array.Copy(ThrowOnStop, oc, newArray, oc + data.Length + pad + 6, ThrowOnStop.Length - oc);
			}

			this.ThrowOnStop = newArray;
			this.CurPos += data.Length + pad + 6; 
			this.AccessResult = this.CurPos;
			this.shapeRead = false;		
		}

		internal static SystemStart CreateWithHyperlinkHint(string aAddedName, KayakRegistry aRow, DatabaseSchema aCol, OpenImagesPad contents)
		{
			// Builds a record with one option header: the size at offset 2 counts the UTF-16 text
			// plus 2 padding bytes, and the text starts at offset 6 with the padding left
			// unwritten after it.
			byte[] strData = Encoding.Unicode.GetBytes(aAddedName);

			SystemStart ret = new SystemStart(new ClassWithGuid(19, 0xF122, strData.Length + 2 + 6), aRow, aCol, contents);
			FlexCel.Core.Preferences.InsertAt(ret.ThrowOnStop, 0, 0xC38D); //Insert RecHeader
			FlexCel.Core.Preferences.EnforceMerge(ret.ThrowOnStop, 2, strData.Length + 2);

			Array.Copy(strData, 0, ret.ThrowOnStop, 6, strData.Length);

			ret.AccessResult = ret.CurPos;
			return ret;
		}
		#endregion
				
		
		private static byte[] SerializeIfNeeded(ExcelFile xls, MainResponses obj, EdgeDetectData pendingData)
		{
			return null;
		}

		internal void UpdateShapeDefinition(ExcelFile xls, MainResponses obj, EdgeDetectData pendingData)
		{
			// Nothing changes when no serialized definition is produced; otherwise the
			// xlsxShapeDefinition option is replaced or inserted with no padding.
			byte[] sizeBytes = SerializeIfNeeded(xls, obj, pendingData);
			if (sizeBytes == null) return;
			
			SetAttribute(TShapeOption.xlsxShapeDefinition, sizeBytes, 0);		
		}

		internal static MvxSourceStep SerializeSize(ExcelFile xls, MainResponses obj, EdgeDetectData pendingData, KayakRegistry aRow, DatabaseSchema aCol, OpenImagesPad contents)
		{
			byte[] sizeBytes = SerializeIfNeeded(xls, obj, pendingData);
			// Returns null when there are no bytes; otherwise builds a record holding one header
			// whose size field equals the byte count, followed by the bytes.
			if (sizeBytes == null) return null;

			SystemStart ret = new SystemStart(new ClassWithGuid(19, 0xF122, sizeBytes.Length + 6), aRow, aCol, contents);
			FlexCel.Core.Preferences.InsertAt(ret.ThrowOnStop, 0, 0xC3A9); //Insert RecHeader
			FlexCel.Core.Preferences.EnforceMerge(ret.ThrowOnStop, 2, sizeBytes.Length);

			Array.Copy(sizeBytes, 0, ret.ThrowOnStop, 6, sizeBytes.Length);

			ret.AccessResult = ret.CurPos;
			return ret;
		}
	}
}
