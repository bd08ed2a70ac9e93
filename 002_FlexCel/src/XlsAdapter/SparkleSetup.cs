/*
 * Converts an Excel formula token stream from one byte layout to another. The output is a list of
 * byte chunks plus a separate tail of array-constant data. EscapeUnicode walks the tokens. Runs
 * that need no change are copied as chunks, operand tokens are replaced by buffers built in
 * CreateHandle (StepRange) or PrepareRequest (StrongConnect), and some tokens are dropped or
 * padded. BuildCreator patches the token byte at the end of the newest chunk, so it only works
 * straight after that token has been flushed. Callers size a buffer with TotalLength and then fill
 * it with AddAfterStop. An instance only accumulates: a second conversion appends to the chunks of
 * the first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;

namespace FlexCel.XlsAdapter;

internal class SparkleSetup
{
	/// <summary>
	/// How a token stream is read: LogEnabled converts a whole formula of a BIFF2-4 file (StepRange),
	/// Continuous reads tokens until the first one below 3 and returns it (StrongConnect).
	/// </summary>
	private enum ReaderNode
	{
		LogEnabled,
		Continuous
	}

	/// <summary>
	/// Output pieces in order. Each is either a verbatim run of the source, a converted operand or
	/// a padding byte. BuildCreator requires the last entry to end with the token currently being
	/// converted.
	/// </summary>
	private readonly List<byte[]> AsyncOneWay;

	/// <summary>
	/// Bytes that follow the token area (from end to data.Length). Protect rewrites array constants
	/// here in place, and AddAfterStop writes it after all chunks.
	/// </summary>
	private byte[] CodeReplacer;

	internal SparkleSetup()
	{
		AsyncOneWay = new List<byte[]>();
		CodeReplacer = ValidateResult.GetStringIndex<byte>();
	}

	/// <summary>
	/// Widens a reference from row(2)[lastRow(2)]col(1)[lastCol(1)] to
	/// row(2)[lastRow(2)]col(2)[lastCol(2)], moving the two relative flags from the row's top bits
	/// into each column's high byte. Example: row word 0xC005 and column 3 become row 5 and column
	/// word 0xC003. That is 3 source bytes into 4, or 6 into 8.
	/// </summary>
	private static void GetNoneIntent(byte[] source, byte[] target, ref int sourcePos, ref int targetPos, bool isArea)
	{
		int rowRef = FlexCel.Core.ByteArrayConverter.GetUInt16(source, sourcePos);
		int lastRowRef = 0;
		FlexCel.Core.ByteArrayConverter.SetUInt16(target, targetPos, rowRef & 0x3FFF);
		targetPos += 2;
		sourcePos += 2;
		if (isArea)
		{
			lastRowRef = FlexCel.Core.ByteArrayConverter.GetUInt16(source, sourcePos);
			int lastRow = lastRowRef & 0x3FFF;
			// The 14-bit maximum row is stretched to the 16-bit maximum, so a whole-column area
			// keeps covering every row, unless FlxConsts.OriginalStream is set.
			if (lastRow == 16383 && !FlxConsts.OriginalStream)
			{
				lastRow = 65535;
			}
			FlexCel.Core.ByteArrayConverter.SetUInt16(target, targetPos, lastRow);
			targetPos += 2;
			sourcePos += 2;
		}
		target[targetPos] = source[sourcePos];
		targetPos++;
		sourcePos++;
		// The flag bits sit in the top of the row word, so shifting right by 8 and masking 0xC0
		// puts them at the top of the column's high byte.
		target[targetPos] = (byte)((rowRef >> 8) & 0xC0);
		targetPos++;
		if (isArea)
		{
			target[targetPos] = source[sourcePos];
			targetPos++;
			sourcePos++;
			target[targetPos] = (byte)((lastRowRef >> 8) & 0xC0);
			targetPos++;
		}
	}

	/// <summary>
	/// Writes the 2-byte sheet-reference slot of a 3D reference and skips the 14-byte header. A
	/// non-negative first word takes one path, a negative one is resolved through
	/// references.DoPurge.
	/// </summary>
	private void DownloadItem(bool keepToken, bool isSingle, TSheetRangeReferenceList references, byte token, byte[] source, byte[] target, ref int sourcePos, ref int targetPos)
	{
		// For a non-negative word the slot is left zero, and unless keepToken is set the token is
		// raised by 2 for either reference shape.
		if ((short)FlexCel.Core.ByteArrayConverter.GetUInt16(source, sourcePos) >= 0)
		{
			if (!keepToken)
			{
				if (isSingle)
				{
					BuildCreator(token + 2);
				}
				else
				{
					BuildCreator(token + 2);
				}
			}
			sourcePos += 14;
			targetPos += 2;
			return;
		}
		// For a negative word the two sheet words sit 10 bytes in and are passed to DoPurge. The 4
		// bytes after them leave sourcePos on the coordinates that GetNoneIntent reads next.
		sourcePos += 10;
		FlexCel.Core.ByteArrayConverter.SetUInt16(target, targetPos, references.DoPurge(FlexCel.Core.ByteArrayConverter.GetUInt16(source, sourcePos), FlexCel.Core.ByteArrayConverter.GetUInt16(source, sourcePos + 2)));
		sourcePos += 4;
		targetPos += 2;
	}

	/// <summary>
	/// Builds the operand bytes that follow an operand token. It advances sourcePos past the source
	/// operand and can rewrite the token through BuildCreator. tailPos threads the position of the
	/// next array constant in CodeReplacer between calls.
	/// </summary>
	private byte[] CreateHandle(TSheetRangeReferenceList references, GraphVizEdge names, byte token, byte[] source, ref int sourcePos, ref int tailPos, Encoding encoding, int version, bool forceExternal, int sheetIndex)
	{
		byte[] result;
		int targetPos = 0;
		FlexCel.Core.TParsedTokenKind tokenType = FlexCel.Core.TParsedToken.HasAggregates((FlexCel.Core.TParsedTokenKind)token);
		switch (tokenType)
		{
		case FlexCel.Core.TParsedTokenKind.Name:
			// sheetIndex is non-negative only after token 26 has set a sheet context. Without one,
			// the name index is copied into a 4-byte operand.
			if (sheetIndex >= 0)
			{
				if (names != null && references != null && !names.IsInputKey(sheetIndex))
				{
					if (names.EnsureBuffers(sheetIndex))
					{
						// token minus its kind keeps the class bits that HasAggregates strips, and
						// the new base is added to them. For example, a token 32 above its kind
						// becomes 32 + 57.
						BuildCreator(checked(token - (int)tokenType + 57));
						result = new byte[6];
						FlexCel.Core.ByteArrayConverter.SetUInt16(result, 0, references.DoPurge(0, 0));
						FlexCel.Core.ByteArrayConverter.SetUInt16(result, 2, FlexCel.Core.ByteArrayConverter.GetUInt16(source, sourcePos));
					}
					else
					{
						result = KeepRetrying(token, tokenType);
					}
				}
				else
				{
					result = KeepRetrying(token, tokenType);
				}
			}
			else
			{
				result = new byte[4];
				FlexCel.Core.ByteArrayConverter.SetUInt16(result, 0, FlexCel.Core.ByteArrayConverter.GetUInt16(source, sourcePos));
			}
			// How many source bytes a name operand takes depends on the file version. Any other
			// version reaches ErrInternal.
			switch (version)
			{
			case 2:
				sourcePos += 7;
				break;
			case 3:
			case 4:
				sourcePos += 10;
				break;
			case 5:
				sourcePos += 14;
				break;
			default:
				XlsMessages.ThrowException(XlsErr.ErrInternal);
				break;
			}
			return result;
		// Only the name index, read 10 bytes into the 24-byte source operand, is kept. The other
		// result bytes stay zero.
		case FlexCel.Core.TParsedTokenKind.ExternalName:
			result = new byte[6];
			FlexCel.Core.ByteArrayConverter.SetUInt16(result, 2, FlexCel.Core.ByteArrayConverter.GetUInt16(source, sourcePos + 10));
			sourcePos += 24;
			return result;
		case FlexCel.Core.TParsedTokenKind.CellReference:
		case FlexCel.Core.TParsedTokenKind.RelativeCellReference:
			// With a sheet context, or when forceExternal is set, a plain reference becomes a 3D
			// one: a 2-byte sheet slot from CreateNode plus the 4-byte widened cell.
			if (forceExternal || sheetIndex >= 0)
			{
				BuildCreator(checked(token - (int)tokenType + 58));
				result = new byte[6];
				CreateNode(references, names, sheetIndex, source, result, ref targetPos);
				GetNoneIntent(source, result, ref sourcePos, ref targetPos, isArea: false);
			}
			else
			{
				result = new byte[4];
				GetNoneIntent(source, result, ref sourcePos, ref targetPos, isArea: false);
			}
			return result;
		case FlexCel.Core.TParsedTokenKind.RangeReference:
		case FlexCel.Core.TParsedTokenKind.RelativeRangeReference:
			if (forceExternal || sheetIndex >= 0)
			{
				BuildCreator(checked(token - (int)tokenType + 59));
				result = new byte[10];
				CreateNode(references, names, sheetIndex, source, result, ref targetPos);
				GetNoneIntent(source, result, ref sourcePos, ref targetPos, isArea: true);
			}
			else
			{
				result = new byte[8];
				GetNoneIntent(source, result, ref sourcePos, ref targetPos, isArea: true);
			}
			return result;
		// An invalid reference carries no usable coordinates. Its source bytes are skipped and a
		// zeroed operand of the target size is returned, headed by 65535 when made 3D.
		case FlexCel.Core.TParsedTokenKind.InvalidCellReference:
			if (forceExternal || sheetIndex >= 0)
			{
				BuildCreator(checked(token - (int)tokenType + 60));
				result = new byte[6];
				FlexCel.Core.ByteArrayConverter.SetUInt16(result, targetPos, 65535);
				targetPos = checked(targetPos + 2);
				sourcePos += 3;
				return result;
			}
			sourcePos += 3;
			return new byte[4];
		case FlexCel.Core.TParsedTokenKind.InvalidRangeReference:
			if (forceExternal || sheetIndex >= 0)
			{
				BuildCreator(checked(token - (int)tokenType + 61));
				result = new byte[10];
				FlexCel.Core.ByteArrayConverter.SetUInt16(result, targetPos, 65535);
				targetPos = checked(targetPos + 2);
				sourcePos += 6;
				return result;
			}
			sourcePos += 6;
			return new byte[8];
		// 3D references keep their token kind. Only the sheet slot is recomputed and the
		// coordinates are widened: 14 + 3 source bytes give 6, and 14 + 6 give 10.
		case FlexCel.Core.TParsedTokenKind.CellReference3d:
		case FlexCel.Core.TParsedTokenKind.InvalidCellReference3d:
			result = new byte[6];
			DownloadItem(tokenType == FlexCel.Core.TParsedTokenKind.InvalidCellReference3d, isSingle: true, references, token, source, result, ref sourcePos, ref targetPos);
			GetNoneIntent(source, result, ref sourcePos, ref targetPos, isArea: false);
			return result;
		case FlexCel.Core.TParsedTokenKind.RangeReference3d:
		case FlexCel.Core.TParsedTokenKind.InvalidRangeReference3d:
			result = new byte[10];
			DownloadItem(tokenType == FlexCel.Core.TParsedTokenKind.InvalidRangeReference3d, isSingle: false, references, token, source, result, ref sourcePos, ref targetPos);
			GetNoneIntent(source, result, ref sourcePos, ref targetPos, isArea: true);
			return result;
		// The token's own operand is skipped and replaced with 7 zero bytes. The constant's values
		// live in CodeReplacer and are converted there by Protect.
		case FlexCel.Core.TParsedTokenKind.ArrayConst:
			switch (version)
			{
			case 2:
				sourcePos += 6;
				break;
			case 3:
			case 4:
			case 5:
				sourcePos += 7;
				break;
			default:
				XlsMessages.ThrowException(XlsErr.ErrInternal);
				break;
			}
			tailPos = Protect(tailPos, encoding);
			return new byte[7];
		default:
			XlsMessages.ThrowException(XlsErr.ErrBadToken, token);
			return null;
		}
	}

	/// <summary>
	/// Rewrites the token to the base-42 form and returns a zero 4-byte operand. It is used when a
	/// name cannot be tied to the current sheet context.
	/// </summary>
	private byte[] KeepRetrying(byte token, FlexCel.Core.TParsedTokenKind tokenType)
	{
		BuildCreator(checked(token - (int)tokenType + 42));
		return new byte[4];
	}

	private void CreateNode(TSheetRangeReferenceList references, GraphVizEdge names, int sheetIndex, byte[] source, byte[] target, ref int targetPos)
	{
		// With no sheet context, or when EnsureBuffers reports the sheet as local, the index is
		// taken from DoPurge(0, 0), or stays zero when there is no reference list. Otherwise it
		// is built from the book name and the sheet name, and the sheet name is passed twice for
		// a single-sheet range.
		if (references == null || names == null || sheetIndex < 0 || names.EnsureBuffers(sheetIndex))
		{
			if (references != null)
				FlexCel.Core.ByteArrayConverter.SetUInt16(target, targetPos, references.DoPurge(0, 0));
		}
		else
		{
			string bookName = names.WriteInt16(sheetIndex);
			string sheetName = names.MoveCaret(sheetIndex);
			FlexCel.Core.ByteArrayConverter.SetUInt16(target, targetPos, references.ApplyRules(bookName, sheetName, sheetName));
		}
		// The slot is always consumed, so it stays zero when there is no reference list.
		targetPos += 2;
	}

	/// <summary>
	/// Overwrites the last byte of the newest chunk. After AddChildUnsafe has flushed up to pos++,
	/// that byte is the token just read, so the chunk is never empty.
	/// </summary>
	private void BuildCreator(int newToken)
	{
		byte[] lastPart = AsyncOneWay[checked(AsyncOneWay.Count - 1)];
		checked
		{
			lastPart[lastPart.Length - 1] = (byte)newToken;
		}
	}

	/// <summary>
	/// Converts the array constant that starts at position in CodeReplacer and returns the position
	/// just past it, so consecutive ArrayConst tokens walk the tail in order.
	/// </summary>
	private int Protect(int position, Encoding encoding)
	{
		// A stored column count of 0 means 256 columns.
		int columns = CodeReplacer[position];
		if (columns == 0)
		{
			columns = 256;
		}
		// Both counts are decremented in CodeReplacer before it is copied into data, so the copy
		// carries them. The loops still use the original counts. Example: 3 rows are stored as 2,
		// yet all 3 rows are walked.
		CodeReplacer[position] = (byte)(columns - 1);
		int rows = FlexCel.Core.ByteArrayConverter.GetUInt16(CodeReplacer, checked(position + 1));
		checked
		{
			FlexCel.Core.ByteArrayConverter.SetUInt16(CodeReplacer, position + 1, rows - 1);
		}
		position += 3;
		// The list lets string values change size in place.
		List<byte> data = new List<byte>(CodeReplacer);
		for (int row = 0; row < rows; row++)
		{
			for (int col = 0; col < columns; col++)
			{
				byte valueType = data[position];
				position++;
				switch (valueType)
				{
				case 0:
					position += 8;
					continue;
				case 1:
					position += 8;
					continue;
				case 2:
				{
					// The source string has a one-byte length. It is re-encoded with a two-byte
					// length, and its length byte plus its stringLength bytes are replaced by the
					// new encoding.
					int stringLength = data[position];
					string text = TRecordStrings.NullSafeEquals(false, data.ToArray(), position, encoding);
					TXlsString writer = new TXlsString(TStringLengthType.TwoBytes, text, null, false);
					byte[] encoded = new byte[writer.OpenReadAsync()];
					writer.BuildKey(encoded, 0);
					data.RemoveRange(position, stringLength + 1);
					data.InsertRange(position, encoded);
					position += encoded.Length;
					continue;
				}
				case 4:
					position += 8;
					continue;
				case 16:
					position += 8;
					continue;
				// Type 3 and any unlisted type code fall out of the switch and reach ErrBadToken.
				case 3:
					break;
				}
				XlsMessages.ThrowException(XlsErr.ErrBadToken, valueType);
			}
		}
		CodeReplacer = data.ToArray();
		return position;
	}

	/// <summary>
	/// Narrows a reference from 2-byte row and 2-byte column to 2-byte row and 1-byte column, the
	/// reverse of GetNoneIntent. It returns false when a row is above 16383, which is the largest
	/// value that leaves the top two bits free for the flags.
	/// </summary>
	private static bool ReplaceNode(byte[] source, byte[] target, ref int sourcePos, ref int targetPos, bool isArea)
	{
		int firstRow = FlexCel.Core.ByteArrayConverter.GetUInt16(source, sourcePos);
		if (firstRow > 16383)
		{
			return false;
		}
		sourcePos += 2;
		int lastRow = 0;
		if (isArea)
		{
			lastRow = FlexCel.Core.ByteArrayConverter.GetUInt16(source, sourcePos);
			if (lastRow > 16383)
			{
				return false;
			}
			sourcePos += 2;
		}
		int firstCol = FlexCel.Core.ByteArrayConverter.GetUInt16(source, sourcePos);
		sourcePos += 2;
		int lastCol = 0;
		if (isArea)
		{
			lastCol = FlexCel.Core.ByteArrayConverter.GetUInt16(source, sourcePos);
			sourcePos += 2;
		}
		// The column's flag bits move into the row word. Example: row 5 and column word 0xC002
		// become row word 0xC005 and column byte 2.
		FlexCel.Core.ByteArrayConverter.SetUInt16(target, targetPos, firstRow & 0x3FFF | (firstCol & 0xC000));
		targetPos += 2;
		if (isArea)
		{
			FlexCel.Core.ByteArrayConverter.SetUInt16(target, targetPos, lastRow & 0x3FFF | (lastCol & 0xC000));
			targetPos += 2;
		}
		target[targetPos] = (byte)(firstCol & 0xFF);
		targetPos++;
		if (isArea)
		{
			target[targetPos] = (byte)(lastCol & 0xFF);
			targetPos++;
		}
		return true;
	}

	/// <summary>
	/// Writes the 14-byte 3D header: 65535, eight zero bytes, then the first and last sheet index.
	/// It returns false for an external book, an unmapped sheet (negative index) or an index of 255
	/// or more. The result is then discarded.
	/// </summary>
	private static bool ClearServers(TWorkbookGlobals globals, TExternalReferences externs, byte token, byte[] source, byte[] target, ref int sourcePos, ref int targetPos)
	{
		FlexCel.Core.ByteArrayConverter.SetUInt16(target, targetPos, 65535);
		targetPos += 2;
		Array.Clear(target, targetPos, 8);
		targetPos += 8;
		externs.ListBranches(FlexCel.Core.ByteArrayConverter.GetUInt16(source, sourcePos), out var bookIndex, out var sheetIndex, out var isExternal, out var bookName);
		if (isExternal)
		{
			return false;
		}
		externs.DequeueAsync(FlexCel.Core.ByteArrayConverter.GetUInt16(source, sourcePos), globals, out var firstSheet, out var lastSheet);
		sourcePos = checked(sourcePos + 2);
		int firstSheetIndex = globals.SheetList.e711527a3caed4833979afb6ee3337b0c[firstSheet];
		if (firstSheetIndex < 0)
		{
			return false;
		}
		int lastSheetIndex = globals.SheetList.e711527a3caed4833979afb6ee3337b0c[lastSheet];
		if (lastSheetIndex < 0)
		{
			return false;
		}
		if (firstSheetIndex >= 255 || lastSheetIndex >= 255)
		{
			return false;
		}
		FlexCel.Core.ByteArrayConverter.SetUInt16(target, targetPos, firstSheetIndex);
		targetPos = checked(targetPos + 2);
		FlexCel.Core.ByteArrayConverter.SetUInt16(target, targetPos, lastSheetIndex);
		targetPos = checked(targetPos + 2);
		return true;
	}

	/// <summary>
	/// Converts an operand for StrongConnect into the sizes CreateHandle reads for version 5: 14
	/// bytes for names, 24 for external names, 14 + 3 or 14 + 6 for 3D references. Null means the
	/// operand cannot be expressed, and the caller stops there.
	/// </summary>
	private static byte[] PrepareRequest(TWorkbookGlobals globals, TExternalReferences externs, byte token, byte[] source, ref int sourcePos)
	{
		byte[] result;
		switch (FlexCel.Core.TParsedToken.HasAggregates((FlexCel.Core.TParsedTokenKind)token))
		{
		default:
			return null;
		case FlexCel.Core.TParsedTokenKind.Name:
			result = new byte[14];
			FlexCel.Core.ByteArrayConverter.SetUInt16(result, 0, FlexCel.Core.ByteArrayConverter.GetUInt16(source, sourcePos));
			sourcePos += 4;
			return result;
		case FlexCel.Core.TParsedTokenKind.ExternalName:
			result = new byte[24];
			FlexCel.Core.ByteArrayConverter.SetUInt16(result, 0, 65535);
			FlexCel.Core.ByteArrayConverter.SetUInt16(result, 10, FlexCel.Core.ByteArrayConverter.GetUInt16(source, sourcePos + 2));
			sourcePos += 6;
			return result;
		case FlexCel.Core.TParsedTokenKind.CellReference:
		case FlexCel.Core.TParsedTokenKind.RelativeCellReference:
		{
			int targetPos = 0;
			result = new byte[3];
			if (!ReplaceNode(source, result, ref sourcePos, ref targetPos, isArea: false))
			{
				return null;
			}
			return result;
		}
		case FlexCel.Core.TParsedTokenKind.RangeReference:
		case FlexCel.Core.TParsedTokenKind.RelativeRangeReference:
		{
			int targetPos = 0;
			result = new byte[6];
			if (!ReplaceNode(source, result, ref sourcePos, ref targetPos, isArea: true))
			{
				return null;
			}
			return result;
		}
		case FlexCel.Core.TParsedTokenKind.InvalidCellReference:
			sourcePos += 4;
			return new byte[3];
		case FlexCel.Core.TParsedTokenKind.InvalidRangeReference:
			sourcePos += 8;
			return new byte[6];
		case FlexCel.Core.TParsedTokenKind.CellReference3d:
		case FlexCel.Core.TParsedTokenKind.InvalidCellReference3d:
		{
			int targetPos = 0;
			result = new byte[17];
			if (!ClearServers(globals, externs, token, source, result, ref sourcePos, ref targetPos))
			{
				return null;
			}
			if (!ReplaceNode(source, result, ref sourcePos, ref targetPos, isArea: false))
			{
				return null;
			}
			return result;
		}
		case FlexCel.Core.TParsedTokenKind.RangeReference3d:
		case FlexCel.Core.TParsedTokenKind.InvalidRangeReference3d:
		{
			int targetPos = 0;
			result = new byte[20];
			if (!ClearServers(globals, externs, token, source, result, ref sourcePos, ref targetPos))
			{
				return null;
			}
			if (!ReplaceNode(source, result, ref sourcePos, ref targetPos, isArea: true))
			{
				return null;
			}
			return result;
		}
		}
	}

	/// <summary>
	/// Copies data from start up to end as a new chunk and moves start to end. An empty range adds
	/// nothing.
	/// </summary>
	private void AddChildUnsafe(byte[] data, ref int start, int end)
	{
		if (start >= end)
		{
			return;
		}
		byte[] chunk = new byte[end - start];
		Array.Copy(data, start, chunk, 0, end - start);
		AsyncOneWay.Add(chunk);
		start = end;
	}

	/// <summary>
	/// Walks tokens from start to end, building AsyncOneWay. chunkStart marks the first source byte
	/// not yet flushed. A token is dropped by flushing before it and then moving chunkStart past
	/// it. It returns null on success, or a CountComparer holding the token where it stopped.
	/// </summary>
	private CountComparer EscapeUnicode(byte[] data, int start, int end, ReaderNode mode, TRecordLayout stringMode, TSheetRangeReferenceList references, GraphVizEdge names, TWorkbookGlobals globals, TExternalReferences externs, Encoding encoding, int version, bool forceExternal)
	{
		// When the token area ends before the array, the trailing bytes become the tail. Otherwise
		// CodeReplacer keeps its current value.
		if (end < data.Length)
		{
			CodeReplacer = new byte[data.Length - end];
			Array.Copy(data, end, CodeReplacer, 0, CodeReplacer.Length);
		}
		int tailPos = 0;
		int pos = start;
		int chunkStart = start;
		// Sheet context for the following references, set by token 26 and cleared by token 27. -1
		// means none.
		int sheetIndex = -1;
		while (pos < end)
		{
			byte token = data[pos];
			// In Continuous mode the first token below 3 ends the walk without a flush, so the
			// caller gets the chunks so far and that token.
			if (mode == ReaderNode.Continuous && token < 3)
			{
				return new CountComparer(token);
			}
			// One-byte operator tokens stay in the current chunk.
			if (token >= 3 && token <= 22)
			{
				pos++;
				continue;
			}
			if (BehaviorSpec.AddDetails(token))
			{
				pos++;
				AddChildUnsafe(data, ref chunkStart, pos);
				if (mode == ReaderNode.LogEnabled)
				{
					AsyncOneWay.Add(CreateHandle(references, names, token, data, ref pos, ref tailPos, encoding, version, forceExternal, sheetIndex));
				}
				else
				{
					byte[] converted = PrepareRequest(globals, externs, token, data, ref pos);
					// A token PrepareRequest cannot convert stops the walk. The token byte itself
					// has already been flushed.
					if (converted == null)
					{
						return new CountComparer(token);
					}
					AsyncOneWay.Add(converted);
				}
				chunkStart = pos;
				continue;
			}
			switch (token)
			{
			// In version 2 these tokens take 4 bytes. A zero padding byte brings them to the 5
			// bytes they are skipped by in later versions.
			case 1:
			case 2:
				if (version == 2)
				{
					pos += 4;
					AddChildUnsafe(data, ref chunkStart, pos);
					AsyncOneWay.Add(new byte[1]);
				}
				else
				{
					pos += 5;
				}
				break;
			// In StringUpper mode a one-byte-length string is re-encoded through TXlsString. pos
			// first moves onto the length byte, and after the copy it moves past the text.
			case 23:
				if (stringMode == TRecordLayout.StringUpper)
				{
					pos++;
					AddChildUnsafe(data, ref chunkStart, pos);
					string text = encoding.GetString(data, pos + 1, data[pos]);
					TXlsString writer = new TXlsString(TStringLengthType.OneByte, text, null, false);
					byte[] encoded = new byte[writer.OpenReadAsync()];
					writer.BuildKey(encoded, 0);
					AsyncOneWay.Add(encoded);
					pos += data[pos] + 1;
					chunkStart = pos;
				}
				else
				{
					pos += 1 + (int)TRecordStrings.FromGammaValue(false, data, pos + 1, false, 0L);
				}
				break;
			case 28:
			case 29:
				pos += 2;
				break;
			case 26:
				AddChildUnsafe(data, ref chunkStart, pos);
				// The byte 7 bytes in (5 in version 2), minus 1, gives the sheet context. The
				// token itself is dropped from the output.
				sheetIndex = ((version != 2) ? (data[pos + 7] - 1) : (data[pos + 5] - 1));
				pos += ((version == 2) ? 8 : 11);
				chunkStart = pos;
				break;
			// Token 27 is dropped and ends the sheet context.
			case 27:
				AddChildUnsafe(data, ref chunkStart, pos);
				pos += ((version == 2) ? 4 : 5);
				chunkStart = pos;
				sheetIndex = -1;
				break;
			case 30:
				pos += 3;
				break;
			case 33:
			case 65:
			case 97:
				BuildNodeData(data, version, ref pos, ref chunkStart, 0);
				break;
			case 34:
			case 66:
			case 98:
				BuildNodeData(data, version, ref pos, ref chunkStart, 1);
				break;
			case 31:
				pos += 9;
				break;
			case 25:
			{
				// Option bits 0x0E, or 0x40 in version 3 and below, cause this token to be
				// dropped. Because 0x04 is among those bits, a jump table skipped here is always
				// dropped with its token.
				bool split = false;
				if ((data[pos + 1] & 0xE) != 0)
				{
					AddChildUnsafe(data, ref chunkStart, pos);
					split = true;
				}
				if (version <= 3 && (data[pos + 1] & 0x40) != 0)
				{
					AddChildUnsafe(data, ref chunkStart, pos);
					split = true;
				}
				if ((data[pos + 1] & 4u) == 4)
				{
					if (version == 2)
					{
						pos += data[pos + 2] + 1;
					}
					else
					{
						pos += (FlexCel.Core.ByteArrayConverter.GetUInt16(data, pos + 2) + 1) * 2;
					}
				}
				if (version == 2)
				{
					pos += 3;
				}
				else
				{
					pos += 4;
				}
				if (split)
				{
					chunkStart = pos;
				}
				// A version-2 token of this kind is kept and padded by one zero byte, from 3 bytes
				// to 4.
				if (version == 2 && !split)
				{
					AddChildUnsafe(data, ref chunkStart, pos);
					AsyncOneWay.Add(new byte[1]);
				}
				break;
			}
			// These tokens are dropped: 2 bytes in version 2, 3 bytes otherwise.
			case 41:
			case 46:
			case 47:
			case 73:
			case 78:
			case 79:
			case 105:
			case 110:
			case 111:
				AddChildUnsafe(data, ref chunkStart, pos);
				if (version == 2)
				{
					pos += 2;
				}
				else
				{
					pos += 3;
				}
				chunkStart = pos;
				break;
			// Also dropped, at 5 or 7 bytes depending on version.
			case 38:
			case 39:
			case 40:
			case 70:
			case 71:
			case 72:
			case 102:
			case 103:
			case 104:
				AddChildUnsafe(data, ref chunkStart, pos);
				if (version == 2)
				{
					pos += 5;
				}
				else
				{
					pos += 7;
				}
				chunkStart = pos;
				break;
			// Any token not handled here stops the walk and is reported back.
			default:
				return new CountComparer(token);
			}
		}
		// Flushes whatever unchanged bytes remain after the last token.
		AddChildUnsafe(data, ref chunkStart, pos);
		return null;
	}

	/// <summary>
	/// Skips a function token. In versions 2 and 3 it is flushed and one zero byte is added, so 2 +
	/// extraBytes becomes the 3 + extraBytes of versions 4 and 5.
	/// </summary>
	private void BuildNodeData(byte[] data, int version, ref int pos, ref int chunkStart, int extraBytes)
	{
		switch (version)
		{
		case 2:
		case 3:
			pos = checked(pos + (2 + extraBytes));
			AddChildUnsafe(data, ref chunkStart, pos);
			AsyncOneWay.Add(new byte[1]);
			break;
		case 4:
		case 5:
			pos = checked(pos + (3 + extraBytes));
			break;
		default:
			XlsMessages.ThrowException(XlsErr.ErrInternal);
			break;
		}
	}

	/// <summary>
	/// Converts the formula in data between start and end. Bytes after end become the tail. A token
	/// the walk cannot handle is raised as ErrBadToken.
	/// </summary>
	internal void StepRange(byte[] data, int start, int end, TSheetRangeReferenceList references, GraphVizEdge names, TRecordLayout stringMode, Encoding encoding, int version, bool forceExternal)
	{
		CountComparer error = EscapeUnicode(data, start, end, ReaderNode.LogEnabled, stringMode, references, names, null, null, encoding, version, forceExternal);
		if (error != null)
		{
			XlsMessages.ThrowException(XlsErr.ErrBadToken, error.HasCancelled);
		}
	}

	/// <summary>
	/// Reads from start to the end of data with code page 1252 and version 5, and returns the
	/// stopping token or null. Nothing is thrown for unconvertible tokens.
	/// </summary>
	internal CountComparer StrongConnect(byte[] data, int start, TWorkbookGlobals globals, TExternalReferences externs)
	{
		return EscapeUnicode(data, start, data.Length, ReaderNode.Continuous, TRecordLayout.SubSteps, null, null, globals, externs, EncodingHelper.GetEncoding(1252), 5, forceExternal: false);
	}

	/// <summary>
	/// Size of everything AddAfterStop writes: every chunk plus the tail.
	/// </summary>
	internal int TotalLength
	{
		get
		{
			int total = CodeReplacer.Length;
			for (int i = checked(AsyncOneWay.Count - 1); i >= 0; i--)
			{
				total += checked(AsyncOneWay[i].Length);
			}
			return total;
		}
	}

	/// <summary>
	/// The bytes of the converted formula (TotalLength), under the name the NAME record's Pocket Excel
	/// writer reads the length of its formula by.
	/// </summary>
	internal int d2ce17fc77c4e4fe68f0725186397bd4d => TotalLength;

	/// <summary>
	/// Writes the chunks in order and then the tail. target needs TotalLength free bytes from
	/// targetPos.
	/// </summary>
	internal void AddAfterStop(byte[] target, int targetPos)
	{
		int pos = targetPos;
		for (int i = 0; i < AsyncOneWay.Count; i++)
		{
			byte[] part = AsyncOneWay[i];
			Array.Copy(part, 0, target, pos, part.Length);
			pos += checked(part.Length);
		}
		Array.Copy(CodeReplacer, 0, target, pos, CodeReplacer.Length);
	}

	/// <summary>
	/// Only the array-constant tail, counted separately from the token chunks.
	/// </summary>
	public int TailLength
	{
		get
		{
			return CodeReplacer.Length;
		}
	}
}
