/*
 * Reads and edits a drawing record whose payload is a table of 6-byte option entries (a 16-bit id
 * with flag bits, then a 32-bit value or length), followed by the data of entries flagged 0x8000.
 * The getters decode it lazily through ChangeData, which reads a UTF-16 hint string and parses the
 * xlsxShapeDefinition entry as Open XML into the cached shape fields. SendIdle and TestContrast go
 * through IsDims, which replaces, removes or inserts an entry in id order by rebuilding
 * Subscribed. IsDims also updates the entry count in IsAssigned and the size in OsFlavor and
 * ExtensionsOnly, and clears HasWidth so the next getter re-parses. CastAndInvoke hands the
 * decoded values to an importing options record once, and the static builders create records
 * holding a single entry.
 */
using System;
using System.IO;


using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class TExtraShapeOptionsRecord: TDrawingDataRecord
	{
		#region Private variables
		/// <summary>
		/// True while the cached fields below match Subscribed; ChangeData fills them, and every
		/// edit to the payload clears it.
		/// </summary>
		private bool HasWidth;
		private bool ExtraMetadata;
		private string AllowOneLine;
		private FlexCel.Core.TShapeGeometry StateDisplay;
		private string ProxyTypes;
		private string ColumnBucket;
		private TShapeTextBody ParamDef;
		private TShapeFont ConfigLoaded;
		private TShapeLine SELECT;
		private TShapeFill HostMetaLink;
		private TShapeEffects PostcodeRow;
		private TShapeOptionList TopMargin;
		private TShapeType PostDecrement;
		/// <summary>
		/// Options record given at construction that receives the decoded values in CastAndInvoke;
		/// it is cleared there so the hand-off happens once.
		/// </summary>
		private TShapeOptionsRecord IpNone;
		private TChildAnchor PopupSupported;
		private TTextHorzOverflow? JsType;
		private TTextVertOverflow? ConfirmYes;
		#endregion

		internal TExtraShapeOptionsRecord(TDrawingRecordHeader header, TDrawingGroupCache dwgGroupCache, TDrawingContext dwgCache, TContainerRecord parent)
			: base( header,  dwgGroupCache,  dwgCache,  parent)
		{
		}

		internal TExtraShapeOptionsRecord(TDrawingRecordHeader header, TDrawingGroupCache dwgGroupCache, TDrawingContext dwgCache, TContainerRecord parent, TShapeOptionsRecord importer)
			: base( header,  dwgGroupCache,  dwgCache,  parent)
		{ 
			IpNone = importer;
		}

		internal override void CastAndInvoke(ExcelFile xls)
		{
			base.CastAndInvoke(xls);
			if (IpNone == null) return;

			// Arguments are evaluated left to right, so ExceptionTest4 runs ChangeData before
			// JsType and ConfirmYes are read straight from their fields.
			IpNone.GetLoggerTest(ExceptionTest4(xls), CreateTextMap(xls), UseFormatter(xls), AddMemberMaps(xls), AsLine(xls), ToIPEndPoint(xls), IsPrimType(xls), ReadInt8(xls), VerifyProtocol(xls), false, JsType, ConfirmYes);
			IpNone = null;
		}

		/// <summary>
		/// Each getter decodes on first use only; later calls return the cached field until an edit
		/// clears HasWidth.
		/// </summary>
		internal bool GetBoolean(ExcelFile xls)
		{
			if(!HasWidth) ChangeData(xls); HasWidth = true; return ExtraMetadata;
		}

		internal string AddPlugin(ExcelFile xls)
		{
			if(!HasWidth) ChangeData(xls); HasWidth = true; return ProxyTypes;
		}

		internal TShapeTextBody EnumMemberRefs(ExcelFile xls)
		{
			if(!HasWidth) ChangeData(xls); HasWidth = true; return ParamDef;
		}

		internal TShapeFont AsLine(ExcelFile xls)
		{
			if(!HasWidth) ChangeData(xls); HasWidth = true; return ConfigLoaded;
		}
        
		internal TShapeLine UseFormatter(ExcelFile xls)
		{
			if(!HasWidth) ChangeData(xls); HasWidth = true; return SELECT;
		}

		internal TShapeFill CreateTextMap(ExcelFile xls)
		{
			if(!HasWidth) ChangeData(xls); HasWidth = true; return HostMetaLink;
		}

		internal TShapeEffects ToIPEndPoint(ExcelFile xls)
		{
			if(!HasWidth) ChangeData(xls); HasWidth = true; return PostcodeRow;
		}

		internal TShapeOptionList IsPrimType(ExcelFile xls)
		{
			if(!HasWidth) ChangeData(xls); HasWidth = true; return TopMargin;
		}

		internal SeatAssignment VerifyProtocol(ExcelFile xls)
		{
			// ChangeData starts ParamDef as an empty TShapeTextBody, so a record without a
			// definition entry still has a body to read through.
			if(!HasWidth) ChangeData(xls); HasWidth = true; return ParamDef.BodyProperties;
		}

		internal TTextHorzOverflow? ProcessStream(ExcelFile xls)
		{
			if(!HasWidth) ChangeData(xls); HasWidth = true; return JsType;
		}

		internal TTextVertOverflow? GetExtent(ExcelFile xls)
		{
			if(!HasWidth) ChangeData(xls); HasWidth = true; return ConfirmYes;
		}

		internal string ValidateIndex(ExcelFile xls)
		{
			if(!HasWidth) ChangeData(xls); HasWidth = true; return ColumnBucket;
		}

		internal string LoadDialogRoot(ExcelFile xls)
		{
			if(!HasWidth) ChangeData(xls); HasWidth = true; return AllowOneLine;
		}

		internal FlexCel.Core.TShapeGeometry AddMemberMaps(ExcelFile xls)
		{
			if(!HasWidth) ChangeData(xls); HasWidth = true; return StateDisplay;
		}

		internal TShapeType ExceptionTest4(ExcelFile xls)
		{
			if(!HasWidth) ChangeData(xls); HasWidth = true; return PostDecrement;
		}

		internal TChildAnchor ReadInt8(ExcelFile xls)
		{
			if(!HasWidth) ChangeData(xls); HasWidth = true; return PopupSupported;
		}

		#region Test

		private void ChangeData(ExcelFile xls)
		{
			// The upper 12 bits of IsAssigned hold the entry count, and variable data starts right
			// after the table, so with 3 entries dataPos begins at 18.
			int count = IsAssigned >> 4;
			int dataPos = checked(count * 6);

			int size = -1;
			bool found = false;
			int pos = 0;

			// Fields are reset first, so a record without the definition entry yields empty
			// strings, nulls, false and NotPrimitive.
			AllowOneLine = String.Empty;

			StateDisplay = null;
			ProxyTypes = String.Empty;
			ColumnBucket = String.Empty;

			ParamDef = new TShapeTextBody();
			ConfigLoaded = null;
			SELECT = null;
			HostMetaLink = null;
			PostcodeRow = null;
			TopMargin = null;
			PostDecrement = TShapeType.NotPrimitive;
			ExtraMetadata = false;
			PopupSupported = null;
			ConfirmYes = null;
			JsType = null;

			for (int i = 0; i < count; i = checked(i + 1))
			{
				// Each entry must fit within the record length held in OsFlavor before its 6 bytes
				// are read.
				if (checked(pos + 6) > OsFlavor)
					XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);

				int optionId = FlexCel.Core.ByteArrayConverter.GetUInt16(Subscribed, pos);
				// The low 14 bits are the option id; the top two bits are flags, and 0x8000 means
				// the value is a byte length of data stored at dataPos.
				TShapeOption option = (TShapeOption)(optionId & 0x3FFF);
				// Breaking here leaves dataPos at the start of this entry's data and size as its
				// length, which the stream below reads.
				if (option == TShapeOption.xlsxShapeDefinition)
				{
					found = true;
					size = checked((int)TShapeOptionsRecord.MergeTypes(option, Subscribed, pos + 2, dataPos));
					break;
				}
                if (option == TShapeOption.hyperlinkHint)
                {
                    // The stored length counts a 2-byte terminator, so a length of 10 yields 8
                    // bytes (four UTF-16 characters); a length of 2 or less leaves the string
                    // empty.
                    int len = checked((int)TShapeOptionsRecord.MergeTypes(option, Subscribed, pos + 2, dataPos));
                    if (len > 2)
                        AllowOneLine = System.Text.Encoding.Unicode.GetString(Subscribed, dataPos, checked(len - 2));
                }

				// Only flagged entries advance dataPos, keeping it at the data of the entry being
				// read.
				if ((optionId & 0x8000) != 0) dataPos = checked(dataPos + (int)TShapeOptionsRecord.MergeTypes(option, Subscribed, checked(pos + 2), dataPos));
				pos = checked(pos + 6);
			}

			if (!found) return;

			// Without the payload or a workbook there is no loader, and the reset defaults stay.
			if (Subscribed != null && Subscribed.Length > dataPos && xls != null)
			{

				using (MemoryStream ms = new MemoryStream(Subscribed, dataPos, size))
				{
					bool ignored = false;
					using (TOpenXmlReader reader = new TOpenXmlReader(ms, false, null, string.Empty, TExcelFileErrorActions.All, false, false, ref ignored))
					{
						// The workbook supplies the loader that fills props from the XML in the
						// stream.
						InstanceProxy loader = xls.SetGamma(reader);
						TObjectProperties props = new TObjectProperties(); 
						props.LpszClass = new TShapeProperties();
						props.LpszClass.ShapeOptions = new TShapeOptionList();
						loader.GetValueText(props);
						if (props.TextBody.BodyProperties != null)
						{
							ExtraMetadata = !props.TextBody.BodyProperties.MatchRegex;
						}
						StateDisplay = props.LpszClass.Geometry;
						ProxyTypes = props.Title;
						ParamDef = props.TextBody;
						JsType = props.YRepeat;
						ConfirmYes = props.SpinOrbitals;

						ColumnBucket = props.AltText;
						// Line and fill are kept only when the properties report no effects.
						if (props.TwitterReaders == null || props.TwitterReaders.Properties == null || !props.TwitterReaders.Properties.HasEffects)
						{
							SELECT = props.LayoutHeight;
							HostMetaLink = props.ShapeFill;
						}
						
						PostcodeRow = props.AllowedSchemes;
						TopMargin = props.LpszClass.ShapeOptions;
						PopupSupported = props.LpszClass.CurrentLayout;

						if (props.LpszClass != null)
						{
							ConfigLoaded = props.LpszClass.ShapeThemeFont;
							PostDecrement = props.LpszClass.ShapeType;
						}
					
						return;
					}
				}
			}
		}

		internal void SendIdle(string text)
		{
			// Null or empty text becomes null data, which IsDims treats as removing the hint
			// entry; the 2 extra bytes are room for the terminator.
			var bytes = string.IsNullOrEmpty(text) ? null : System.Text.Encoding.Unicode.GetBytes(text);
			
			IsDims(TShapeOption.hyperlinkHint, bytes, 2);
		}

		internal void IsDims(TShapeOption option, byte[] data, int extraLen)
		{
			// Same table walk as ChangeData, tracking dataPos so the matching entry's data offset
			// is known.
			int count = IsAssigned >> 4;
			int dataPos = checked(count * 6);

			int pos = 0;
			int insertPos = -1;
			int insertDataPos = -1;
		
			for (int i = 0; i < count; i = checked(i + 1))
			{
				if (checked(pos + 6) > OsFlavor)
					XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);

				int optionId = FlexCel.Core.ByteArrayConverter.GetUInt16(Subscribed, pos);
				TShapeOption currentOption = (TShapeOption)(optionId & 0x3FFF);
				if (currentOption == option)
				{
					if (data == null)
					{
						ExtensionTest2(currentOption, pos, dataPos);
						return;
					}

					PositionMenu(currentOption, pos, data, dataPos, extraLen);

					return;
				}
				
				// The first entry with a larger id, and its data offset, become the insertion
				// point, so new entries keep the table sorted by id.
				if (insertPos >= 0 || currentOption <= option)
				{
				}
				else
				{
					insertPos = pos;
					insertDataPos = dataPos;
				}

				if ((optionId & 0x8000) != 0) dataPos = checked(dataPos + (int)TShapeOptionsRecord.MergeTypes(currentOption, Subscribed, checked(pos + 2), dataPos));
				pos = checked(pos + 6);
			}

			// Removing an option that is not present changes nothing.
			if (data == null) return;

			// When no larger id exists, the entry goes after the last one and its data goes at the
			// end of the payload.
			if (insertPos < 0)
			{
				insertPos = checked(count * 6);
				insertDataPos = Subscribed.Length;
			}

			GetFlags(option, insertPos, data, insertDataPos, extraLen);
			// Adds one to the count and keeps the low four bits, so 0x33 becomes 0x43.
			IsAssigned = (checked(count + 1) << 4) | (IsAssigned & 0xF);
		}

		private void ExtensionTest2(TShapeOption option, int pos, int dataPos)
		{
			// len is the stored length minus 2; an entry whose stored length is below 2 is left in
			// place.
			int len = checked((int)TShapeOptionsRecord.MergeTypes(option, Subscribed, checked(pos + 2), dataPos) - 2);
			if (len < 0) return;

			// The new array drops the entry's 6 table bytes and its stored length of len + 2.
			byte[] newData = new byte[checked(Subscribed.Length - len - 2 - 6)];
			
			Array.Copy(Subscribed, newData, pos);
			// Table entries after pos and data before dataPos move back 6 bytes to close the gap
			// left by the removed entry.
			checked { Array.Copy(Subscribed, pos + 6, newData, pos, dataPos - pos - 6); }

			int afterPos = checked(dataPos + len + 2);
			if (afterPos < Subscribed.Length) { checked { Array.Copy(Subscribed, afterPos, newData, dataPos - 6, Subscribed.Length - afterPos); } }
			Subscribed = newData; 

			// Subtracts one from the count while keeping the low four bits, then shrinks the
			// record length by the same bytes removed.
			IsAssigned = (checked((IsAssigned >> 4) - 1) << 4) | (IsAssigned & 0xF);
			OsFlavor = checked(OsFlavor + (- len - 2 - 6));
			ExtensionsOnly = OsFlavor;
			HasWidth = false;
		}

		private void PositionMenu(TShapeOption option, int pos, byte[] data, int dataPos, int extraLen)
		{
			// oldLen excludes extraLen, so the size change is data.Length - oldLen; replacing a
			// hint of "ab" (stored length 6) with "abc" gives oldLen 4 and grows the payload by 2.
			int oldLen = checked((int)TShapeOptionsRecord.MergeTypes(option, Subscribed, checked(pos + 2), dataPos) - extraLen);
			if (oldLen < 0) oldLen = 0;

			byte[] newData = new byte[checked(Subscribed.Length + data.Length - oldLen)];
			Array.Copy(Subscribed, newData, dataPos);

			// The stored length again includes extraLen, matching what ChangeData subtracts.
			checked{ FlexCel.Core.ByteArrayConverter.SetUInt32(newData, pos + 2, data.Length + extraLen); }
			Array.Copy(data, 0, newData, dataPos, data.Length);

			int afterPos = checked(dataPos + oldLen + extraLen);
			// Trailing data moves past the new data and the extraLen bytes, which stay zero in the
			// fresh array as the terminator.
			if (afterPos < Subscribed.Length) { checked { Array.Copy(Subscribed, afterPos, newData, dataPos + data.Length + extraLen, Subscribed.Length - afterPos); } }
			Subscribed = newData;

			OsFlavor = checked(OsFlavor + (data.Length - oldLen));
			ExtensionsOnly = OsFlavor;
			HasWidth = false;
		}

		/// <summary>
		/// Inserts a 6-byte entry at pos flagged 0x8000 | 0x4000, with its data at dataPos + 6
		/// because the table itself grew by one entry.
		/// </summary>
		private void GetFlags(TShapeOption option, int pos, byte[] data, int dataPos, int extraLen)
		{
			byte[] newData = new byte[checked(Subscribed.Length + data.Length + extraLen + 6)];
			Array.Copy(Subscribed, newData, pos);

			FlexCel.Core.ByteArrayConverter.SetUInt16(newData, pos, (int)option | 0x8000 | 0x4000); 
			checked{ FlexCel.Core.ByteArrayConverter.SetUInt32(newData, pos + 2, data.Length + extraLen); }
			// Later table entries and all data before the insertion offset shift forward 6 bytes.
			checked{ Array.Copy(Subscribed, pos, newData, pos + 6, dataPos - pos); }
			Array.Copy(data, 0, newData, checked(dataPos + 6), data.Length);
	
			// Data after the insertion offset moves past the new bytes, leaving extraLen zero
			// bytes after the inserted data.
			if (dataPos < Subscribed.Length) { checked { Array.Copy(Subscribed, dataPos, newData, dataPos + data.Length + extraLen + 6, Subscribed.Length - dataPos); } }

			Subscribed = newData; 

			OsFlavor = checked(OsFlavor + (data.Length + extraLen + 6));
			ExtensionsOnly = OsFlavor;
			HasWidth = false;
		}
	
		#endregion

		#region Create

		/// <summary>
		/// Builds a record holding only a hyperlinkHint entry; the length covers the 6-byte entry,
		/// the text and a 2-byte terminator that is never written.
		/// </summary>
		internal static TExtraShapeOptionsRecord ConvertFinally(string text, TDrawingGroupCache dwgGroupCache, TDrawingContext dwgCache, TContainerRecord parent)
		{
			byte[] bytes = System.Text.Encoding.Unicode.GetBytes(text);

			// 0x13 >> 4 gives one entry, matching the single option written below.
			TExtraShapeOptionsRecord result = new TExtraShapeOptionsRecord(new TDrawingRecordHeader(0x13, 0xF122, checked(bytes.Length + 2 + 6)), 
				dwgGroupCache, dwgCache, parent);

			FlexCel.Core.ByteArrayConverter.SetUInt16(result.Subscribed, 0, (int)TShapeOption.hyperlinkHint | 0x8000 | 0x4000);
			FlexCel.Core.ByteArrayConverter.SetUInt32(result.Subscribed, 2, checked(bytes.Length + 2));
			Array.Copy(bytes, 0, result.Subscribed, 6, bytes.Length);

			// ExtensionsOnly mirrors the record length, as after every edit.
			result.ExtensionsOnly = result.OsFlavor;

			return result;
		}

		private static byte[] GetBitmap(ExcelFile xls, TSheet list, TShapeOptionsRecord importer)
		{
			return null;
		}

		/// <summary>
		/// Stores the produced bytes as the xlsxShapeDefinition entry with no terminator, replacing
		/// an existing one; null data leaves the record unchanged.
		/// </summary>
		internal void TestContrast(ExcelFile xls, TSheet list, TShapeOptionsRecord importer)
		{
			byte[] data = GetBitmap(xls, list, importer);

			if (data == null) return;

			IsDims(TShapeOption.xlsxShapeDefinition, data, 0);
		}

		/// <summary>
		/// Builds a record whose only entry is xlsxShapeDefinition, with a length of exactly the
		/// data, or returns null when no bytes are produced.
		/// </summary>
		internal static TDrawingRecord Autofac(ExcelFile xls, TSheet list, TShapeOptionsRecord importer, TDrawingGroupCache dwgGroupCache, TDrawingContext dwgCache, TContainerRecord parent)
		{
			byte[] data = GetBitmap(xls, list, importer);
			if (data == null) return null;

			TExtraShapeOptionsRecord result = new TExtraShapeOptionsRecord(new TDrawingRecordHeader(0x13, 0xF122, checked(data.Length + 6)),
				dwgGroupCache, dwgCache, parent);

			FlexCel.Core.ByteArrayConverter.SetUInt16(result.Subscribed, 0, (int)TShapeOption.xlsxShapeDefinition | 0x8000 | 0x4000);
			FlexCel.Core.ByteArrayConverter.SetUInt32(result.Subscribed, 2, data.Length);
			Array.Copy(data, 0, result.Subscribed, 6, data.Length);

			result.ExtensionsOnly = result.OsFlavor;
			return result;
		}
	    
		#endregion
	}

}
