/*
 * Turns a parsed formula token list into one byte array: a token stream, followed by extra data
 * that array constants and area subexpressions write to a second stream. Encode hands each token
 * in order to ShiftOverwrite and records the stream position where each token starts. Jump fields
 * are first written as zero placeholders, and their positions are kept with the index of the token
 * that owns them. For function calls flagged by TestServers, GetMembersImpl then inserts a
 * five-byte record into the token stream and shifts every recorded position. Only after that does
 * Test1760 write the jump distances into the placeholders.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using FlexCel.Core;
using System.Globalization;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
	internal static class TFormulaEncoder
	{

		/// <summary>
		/// Used as 255 in several roles: the highest column index in an array constant, the string
		/// cut-off for array strings, the function id written by TestServers, and a clamp value for
		/// column fields.
		/// </summary>
		private const int XmlData = 255;
		#region Save
		/// <summary>
		/// Returns the token stream with the extra data appended; length receives the size of the
		/// token stream alone.
		/// </summary>
		internal static byte[] Encode(TNameList sortedProperties, TParsedTokenList items, TFormulaKind rightToLeft, out int length)
		{
			using (MemoryStream items2 = new MemoryStream())
			{
				using (MemoryStream memoryStream = new MemoryStream())
				{
					// One slot per token plus a final slot for the end of the stream, so a jump
					// can target the position just past the last token.
					int[] array = new int[items.Count + 1];
					// Maps each placeholder position in the token stream to the index of the token
					// that must later fill it.
					AdoAdapter textTopSpacing = new AdoAdapter();
					// Collects token indexes of function calls that still need the inserted record
					// from GetMembersImpl.
					FlexCel.Core.RevisionInfo names = new FlexCel.Core.RevisionInfo();
					items.CalculateTotal();
					while (!items.TestVersion12())
					{
						FlexCel.Core.TParsedToken definedName = items.ExecuteHandler();
						// The start is recorded before the token is written, so posToOffset[i] is
						// where token i begins.
						array[items.AssignTest()] = (int)items2.Position;
						FlexCel.Core.TParsedTokenKind key = definedName.CacheManager;
						ShiftOverwrite(items2, memoryStream, definedName, key, items, textTopSpacing, rightToLeft, names);
					}
					array[items.Count] = (int)items2.Position;

					// Must run before Test1760: each inserted record moves later bytes by 5, and
					// the placeholder positions and posToOffset entries are updated to match.
					GetMembersImpl(sortedProperties, names, items, items2, array, ref textTopSpacing);

					Test1760(items, items2, array, textTopSpacing);
					memoryStream.Position = 0;
					items2.Position = items2.Length;
					// Taken before the extra data is appended, so callers can tell where the token
					// stream ends.
					length = (int)items2.Length;
					memoryStream.WriteTo(items2);
					return items2.ToArray();
				}
			}
		}

		/// <summary>
		/// Inserts one five-byte record per collected function call into a byte-list copy of the
		/// token stream, then writes the result back into the stream.
		/// </summary>
		private static void GetMembersImpl(TNameList sortedProperties, FlexCel.Core.RevisionInfo nameToPosDic, TParsedTokenList value, MemoryStream sbBefSaveV12, int[] posToOffset, ref AdoAdapter offsets)
		{

			if (nameToPosDic.Count == 0) return;
			
			// A List is used because InsertRange can grow the buffer in the middle, which a
			// MemoryStream cannot do.
			List<byte> result = new List<byte>(sbBefSaveV12.ToArray());
			for (int i = 0; i < nameToPosDic.Count; i++)
			{

			value.GetErrorNumber(nameToPosDic[i]);
			FlexCel.Core.TFunctionToken message = (FlexCel.Core.TFunctionToken)value.FillFromStatic(nameToPosDic[i]);
				// GetErrorNumber and one TestOneInt64 per argument are called on the list before
				// AssignTest is read, so the starting index of the search below depends on them.
				for (int x = 0; x < message.ArgCount; x++) value.TestOneInt64();

				int j; //Because of recursivity, we have to search up until first null, that is included in the last token. All others are empty.
				for (j = value.AssignTest(); j > 0; j--) if (!(value.FillFromStatic(j - 1) is EnumMember) || (value.FillFromStatic(j - 1) is ProgressRing)) break;

				// Example: with posToOffset {0,3,6,10} and j = 1, the record is inserted at byte 3
				// and entries 2 and 3 become 11 and 15. Entry 1 still holds 3, which is now where
				// the inserted record begins.
				int bufPos = posToOffset[j];
				SwitchMode6(result, bufPos, DateOf(sortedProperties, message.Substitute2().IsEventBus));

				// Later names are processed against these updated positions, so several insertions
				// can stack correctly.
				for (int x = j + 1; x < posToOffset.Length; x++) posToOffset[x] += 5;

				AdoAdapter newOffsets = new AdoAdapter();
				// Placeholder positions at or after the insertion point move by 5. For example,
				// key 8 becomes 13 when bufPos is 3, while key 2 stays as it is.
				foreach (int pos in offsets.Keys)
				{
					int moddedpos = pos;

					if (moddedpos >= bufPos)
						moddedpos += 5;
					newOffsets.ForeachLine(moddedpos, offsets[pos]);

				}


				// A new map replaces the old one, which is why offsets is passed by ref and Encode
				// sees the shifted keys.
				offsets = newOffsets;



			}
			// The stream is cleared and rewritten, so its length grows by 5 bytes for each
			// inserted record.
			sbBefSaveV12.SetLength(0);
			sbBefSaveV12.Write(result.ToArray(), 0, result.Count);

		}

		/// <summary>
		/// Returns the 1-based index of the first entry whose Name matches case-insensitively and
		/// whose flag is set. For example, a match at entry 2 gives 3. If the list is null the
		/// result is 0, and if no entry matches an exception is thrown.
		/// </summary>
		private static int DateOf(TNameList sortedProperties, string name)
		{
			if (sortedProperties == null) return 0;

			for (int i = 0; i < sortedProperties.h3afd4e0c73584368a0ef42f3ce351f21; i++)
			{
				if (string.Equals(name, sortedProperties[i].Name, StringComparison.OrdinalIgnoreCase) && sortedProperties[i].bb11599936ab64487b4dfc8c2200d4379)
					return i + 1;
			}

			FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, name);
			return -1; //to keep the compiler happy
		}

		
		/// <summary>
		/// Builds the record as byte 35, then the low and high bytes of writeStrings, then two zero
		/// bytes. Only the low 16 bits of writeStrings are kept.
		/// </summary>
		private static void SwitchMode6(List<byte> newResult, int maskRecalcAsFormulaIndex, int writeStrings)
		{
			byte[] buf = new byte[5];
			buf[0] = 35;
			buf[1] = (byte)(writeStrings & 255);
			buf[2] = (byte)((writeStrings >> 8) & 255);
			newResult.InsertRange(maskRecalcAsFormulaIndex, buf);
		}



		/// <summary>
		/// Overwrites each placeholder with a little-endian distance from the placeholder to
		/// posToOffset of the token index held by the owning token, so it must run after all
		/// insertions.
		/// </summary>
		private static void Test1760(TParsedTokenList value, MemoryStream sbResult, int[] posToOffset, AdoAdapter offsets)
		{
			foreach (int pos in offsets.Keys)
			{
				FlexCel.Core.TParsedToken b = value.FillFromStatic(offsets[pos]);
				
				sbResult.Position = pos;

				// Distances are measured from the end of the two-byte field. For example, a field
				// at 10 and a target at 30 give 30 - 12 = 18.
				if (b is FlexCel.Core.HslaFunction te)
					TestFindNulls(sbResult, posToOffset[te.MessageBuffer] - (pos + 2));
				else if (b is FlexCel.Core.Entity1 r4)
					{
					// One word is written per target, consecutively from pos, and each distance is
					// measured from pos itself.
					for (int i = 0; i < r4.ComparisonMask.Length; i++)
						TestFindNulls(sbResult, posToOffset[r4.ComparisonMask[i]] - pos);
				}
				else if (b is SearchCommands t4)
				{
					// Same as above, but one byte shorter.
					TestFindNulls(sbResult, posToOffset[t4.MessageBuffer] - (pos + 2) - 1);
				}
				else if (b is FlexCel.Core.BSONTypes s) TestFindNulls(sbResult, posToOffset[s.CatchBlockRole] - (pos + 2));
			}

		}

		/// <summary>
		/// Writes a single token: its TokenKind byte followed by a payload chosen by key. Offset
		/// placeholders are registered in block2, and function calls that TestServers handles are
		/// added to attributes.
		/// </summary>
		private static void ShiftOverwrite(Stream firstStream, Stream secondStream, FlexCel.Core.TParsedToken value, FlexCel.Core.TParsedTokenKind key, TParsedTokenList block, AdoAdapter block2, TFormulaKind brightness, FlexCel.Core.RevisionInfo attributes)
		{
			// Tokens that UpdateTreeFrom rejects for this formula kind are replaced by the two
			// fixed bytes 28 and 42, with nothing else written for them.
			if (UpdateTreeFrom(key, brightness))
			{
				firstStream.WriteByte(28);
				firstStream.WriteByte(42);
				return;
			}

			firstStream.WriteByte((byte)value.TokenKind);

			switch (key)
			{
				case FlexCel.Core.TParsedTokenKind.SharedFormulaLink:
					OnDeactivated(firstStream, value);
					break;
				case FlexCel.Core.TParsedTokenKind.WhatIfTableCell:
					AddAfter(firstStream, value);
					break;

				case FlexCel.Core.TParsedTokenKind.StringConst:
					RenderString(firstStream, value);
					break;

				case FlexCel.Core.TParsedTokenKind.FuncVar:
					IsTableChain(firstStream, value, block, attributes);
					break;

				case FlexCel.Core.TParsedTokenKind.Func:
					OnStateChange(firstStream, value);
					break;

				case FlexCel.Core.TParsedTokenKind.ArrayConst: 
					NormalizePath(firstStream, secondStream, value);
					break;

				case FlexCel.Core.TParsedTokenKind.NumberConst: 
					double dbl = ((FlexCel.Core.TNumberConstToken)value).GetMaster();
					firstStream.Write(BitConverter.GetBytes(dbl), 0, 8);
					break;

				case FlexCel.Core.TParsedTokenKind.IntConst:
					// The value is cast to ushort, so only its low 16 bits are stored.
					ushort fontid = (ushort)((FlexCel.Core.SetContentType)value).FindOnPath();
					TestFindNulls(firstStream, fontid);
					break;

				case FlexCel.Core.TParsedTokenKind.BoolConst:
					if (((TBoolConstToken)value).TryStart())
						firstStream.WriteByte((byte)1);
					else
						firstStream.WriteByte((byte)0);
					break;

				case FlexCel.Core.TParsedTokenKind.ErrorConst:
					firstStream.WriteByte((byte)((FlexCel.Core.TErrorConstToken)value).TestConversion());
					break;

				case FlexCel.Core.TParsedTokenKind.Name:
					// Two bytes of index followed by two zero bytes.
					TestFindNulls(firstStream, ((FlexCel.Core.NullableValues)value).Ldflda);
					TestFindNulls(firstStream, 0);
					break;

				case FlexCel.Core.TParsedTokenKind.Attribute:
					EnumTypeSpecs(firstStream, value, block2, block.AssignTest());
					break;

				case FlexCel.Core.TParsedTokenKind.CellReference:
				case FlexCel.Core.TParsedTokenKind.InvalidCellReference:
				case FlexCel.Core.TParsedTokenKind.RelativeCellReference:
					TestTake(firstStream, value);
					break;
				case FlexCel.Core.TParsedTokenKind.RangeReference:
				case FlexCel.Core.TParsedTokenKind.InvalidRangeReference:
				case FlexCel.Core.TParsedTokenKind.RelativeRangeReference:
					IndexOfAny(firstStream, value);
					break;


				case FlexCel.Core.TParsedTokenKind.SubExprArea:
					PutDefault(firstStream, secondStream, value, block, block2);
						break;
					
				// Six bytes in all, and only the last two are a placeholder that Test1760 fills
				// in.
				case FlexCel.Core.TParsedTokenKind.SubExprError:
				case FlexCel.Core.TParsedTokenKind.SubExprNoArea:
					TestFindNulls(firstStream, 0);
					TestFindNulls(firstStream, 0);
					block2.ForeachLine((int)firstStream.Position, block.AssignTest());
					TestFindNulls(firstStream, 0);
					break;

				// These kinds carry only the two-byte placeholder.
				case FlexCel.Core.TParsedTokenKind.SubExprReference:
				case FlexCel.Core.TParsedTokenKind.SubExprNameArea:
				case FlexCel.Core.TParsedTokenKind.SubExprNameNoArea:
					block2.ForeachLine((int)firstStream.Position, block.AssignTest());
					TestFindNulls(firstStream, 0);
					break;

				case FlexCel.Core.TParsedTokenKind.ExternalName:
					MakeFrozenPen(firstStream, value);
					break;

				case FlexCel.Core.TParsedTokenKind.CellReference3d:
				case FlexCel.Core.TParsedTokenKind.InvalidCellReference3d:
					DummySchema(firstStream, value);
					break;

				case FlexCel.Core.TParsedTokenKind.RangeReference3d:
				case FlexCel.Core.TParsedTokenKind.InvalidRangeReference3d:
					TestCopy(firstStream, value);
					break;

				case FlexCel.Core.TParsedTokenKind.TableReference:
					((FlexCel.Core.AsyncAction)value).Colours(firstStream);
					break;

				case FlexCel.Core.TParsedTokenKind.LambdaParamUse2:
				case FlexCel.Core.TParsedTokenKind.LambdaParamUse:
					firstStream.WriteByte(23);
					break;
					
				case FlexCel.Core.TParsedTokenKind.LambdaParamDef:
					firstStream.WriteByte(23);
					break;


				// Operators and similar tokens have no payload beyond the TokenKind byte.
				case FlexCel.Core.TParsedTokenKind.Divide: 
				case FlexCel.Core.TParsedTokenKind.Equal: 
				case FlexCel.Core.TParsedTokenKind.Add: 
				case FlexCel.Core.TParsedTokenKind.UnaryPlus: 
				case FlexCel.Core.TParsedTokenKind.UnaryMinus: 
				case FlexCel.Core.TParsedTokenKind.Power: 
				case FlexCel.Core.TParsedTokenKind.Concat: 
				case FlexCel.Core.TParsedTokenKind.LessThan: 
				case FlexCel.Core.TParsedTokenKind.NotEqual: 
				case FlexCel.Core.TParsedTokenKind.GreaterThan:
				case FlexCel.Core.TParsedTokenKind.Parentheses:
				case FlexCel.Core.TParsedTokenKind.Percent:
				case FlexCel.Core.TParsedTokenKind.MissingArg:
				case FlexCel.Core.TParsedTokenKind.Range:
				case FlexCel.Core.TParsedTokenKind.Multiply: 
				case FlexCel.Core.TParsedTokenKind.GreaterOrEqual: 
				case FlexCel.Core.TParsedTokenKind.Intersect: 
				case FlexCel.Core.TParsedTokenKind.LessOrEqual: 
				case FlexCel.Core.TParsedTokenKind.Union: 
				case FlexCel.Core.TParsedTokenKind.Subtract: 
					break;

				// Any kind not listed above throws, so a new token kind needs its own case here.
				default:
					XlsMessages.ThrowException(XlsErr.ErrInternal);
					break;
			}
		}

		/// <summary>
		/// Writes a 3d range as a two-byte value (a negative value is stored as 0xFFFF) followed by
		/// the eight-byte area from GetILCode.
		/// </summary>
		private static void TestCopy(Stream stream, FlexCel.Core.TParsedToken value)
		{

			FlexCel.Core.TheBuildMethod _value = (FlexCel.Core.TheBuildMethod)value;
			int mfsIcvHard = _value.LoggerFactory;

			if (mfsIcvHard < 0)
				mfsIcvHard = 0xffff;

				TestFindNulls(stream, mfsIcvHard);

				GetILCode(stream, _value.LayoutProperty, _value.Escalate, _value.WriteLine, _value.MethodMapKey, _value.InsertModeImpl, _value.BottomFiller, _value.CbRange, _value.CONTINUE, _value.Pushr8, _value.GetRowType());
				
		}


		/// <summary>
		/// Writes a 3d cell as a two-byte value (a negative value is stored as 0xFFFF) followed by
		/// the four-byte cell from ExcludeTypes.
		/// </summary>
		private static void DummySchema(Stream stream, FlexCel.Core.TParsedToken value)
		{
			NoopPublisher _value = (NoopPublisher)value;

			int mfsIcvHard = _value.LoggerFactory;

			if (mfsIcvHard < 0)
				mfsIcvHard = 0xffff;

				TestFindNulls(stream, mfsIcvHard);

				ExcludeTypes(stream, _value.LayoutProperty, _value.Restart, _value.CodeTypeMask, _value.TextViewList, _value.AllLower, _value.GetRowType());


		}

		/// <summary>
		/// Writes two two-byte values and a zero word.
		/// </summary>
		private static void MakeFrozenPen(Stream stream, FlexCel.Core.TParsedToken value)
		{
			FlexCel.Core.Authorize _value = (FlexCel.Core.Authorize)value;
			TestFindNulls(stream, _value.BarDocPosition);
			TestFindNulls(stream, _value.Ldflda);
			TestFindNulls(stream, 0);
		}

		/// <summary>
		/// Writes the same six-byte placeholder layout as SubExprNoArea into the token stream. In
		/// the extra stream it writes the entry count, then four words per entry, converted with
		/// the same helpers CheckIn and IsNullOrEmpty use when their relative branch is not taken.
		/// </summary>
		private static void PutDefault(Stream before, Stream xml, FlexCel.Core.TParsedToken _value, TParsedTokenList block2, AdoAdapter text)
		{

			TestFindNulls(before, 0);
			TestFindNulls(before, 0);
			text.ForeachLine((int)before.Position, block2.AssignTest());
			TestFindNulls(before, 0);

			var tokens = ((FlexCel.Core.SspiPackage)_value).IsFistNonWs;
			TestFindNulls(xml, tokens.Length);
			foreach (var dateRange in tokens)
			{
				int daysUntilDate = TIndexChecks.ApplyChanges(dateRange.TypeIdentity);
				int year = TIndexChecks.ApplyChanges(dateRange.OutputPolicy);
				int majorStepUnit = TIndexChecks.TryFocus(dateRange.ErrorHandlers);
				int inherentlyEqual = TIndexChecks.TryFocus(dateRange.TriggerField);
				TestFindNulls(xml, daysUntilDate);
				TestFindNulls(xml, year);
				TestFindNulls(xml, majorStepUnit);
				TestFindNulls(xml, inherentlyEqual);
			}


		}



		/// <summary>
		/// A plain area: eight bytes from GetILCode.
		/// </summary>
		private static void IndexOfAny(Stream stream, FlexCel.Core.TParsedToken value)
		{
			FlexCel.Core.JsonSerializer _value = (FlexCel.Core.JsonSerializer)value;

			GetILCode(stream, _value.LayoutProperty, _value.Escalate, _value.WriteLine, _value.MethodMapKey, _value.InsertModeImpl, _value.BottomFiller, _value.CbRange, _value.CONTINUE, _value.Pushr8, _value.GetRowType());


		}

		/// <summary>
		/// A plain cell: four bytes from ExcludeTypes.
		/// </summary>
		private static void TestTake(Stream stream, FlexCel.Core.TParsedToken value)
		{
			FlexCel.Core.PropertyGetter _value = (FlexCel.Core.PropertyGetter)value;

			ExcludeTypes(stream, _value.LayoutProperty, _value.Restart, _value.CodeTypeMask, _value.TextViewList, _value.AllLower, _value.GetRowType());
		}


		/// <summary>
		/// For a variable-argument call, writes the argument count byte and the two-byte function
		/// id, unless TestServers has already written it.
		/// </summary>
		private static void IsTableChain(Stream stream, FlexCel.Core.TParsedToken value, TParsedTokenList block, FlexCel.Core.RevisionInfo stuff)
		{
			FlexCel.Core.TFunctionToken _value = (FlexCel.Core.TFunctionToken)value;
			FlexCel.Core.TBuiltInFunctionDef block_2 = _value.Substitute2();

			if (TestServers(stream, block, stuff, _value, block_2)) return;

			stream.WriteByte((byte)_value.ArgCount);
			TestFindNulls(stream, block_2.LastTag);
		}

		/// <summary>
		/// A fixed-argument call stores only the two-byte function id.
		/// </summary>
		private static void OnStateChange(Stream stream, FlexCel.Core.TParsedToken value)
		{
			FlexCel.Core.TBuiltInFunctionDef _value = ((FlexCel.Core.TFunctionToken)value).Substitute2();
			TestFindNulls(stream, _value.LastTag);


		}

		/// <summary>
		/// Reserves seven zero bytes in the token stream and writes the array into the extra
		/// stream: the last column index as a byte, the last row index as a word, then every value
		/// row by row.
		/// </summary>
		private static void NormalizePath(Stream before, Stream xml, FlexCel.Core.TParsedToken value)
		{
			before.Write(new byte[7], 0, 7);

			object[,] data = ((FlexCel.Core.Native32)value).LoginRequired;
			int cols = data.GetLength(1) - 1;
			// Allows 1 to 256 columns. An array with no columns gives -1 and throws. For example,
			// 3 rows by 2 columns writes byte 1, word 2, then 6 values.
			if (cols > XmlData || cols < 0)
			{
				FlxMessages.ThrowException(FlxErr.ErrInvalidCols, new object[] { cols, XmlData + 1 });
			}
			xml.WriteByte((byte)cols);

			int rows = data.GetLength(0) - 1;
			if (rows > FlxConsts.Max_Rows || rows < 0)
			{
				FlxMessages.ThrowException(FlxErr.ErrInvalidRows, new object[] { rows, FlxConsts.Max_Rows + 1 });
			}

			TestFindNulls(xml, rows);
			for (int row = 0; row <= rows; row++)
			{
				for (int col = 0; col <= cols; col++)
				{
					GetFileHash(xml, data[row, col]);
				}
			}
		}

		/// <summary>
		/// Writes the string constant as a TXlsString with a one-byte length type, using the buffer
		/// size from OpenReadAsync and filled by BuildKey. Strings longer than
		/// Max_FormulaStringConstant throw.
		/// </summary>
		private static void RenderString(Stream stream, FlexCel.Core.TParsedToken value)
		{
			TStringConstToken _value = value as TStringConstToken;

			// Checked before _value is used, because the as-cast gives null for any other token
			// type.
			if (!(value is TStringConstToken)) FlxMessages.ThrowException(FlxErr.ErrInternal);
			string h = _value.AnalyzeCtor();

			if (h.Length > FlxConsts.Max_FormulaStringConstant) FlxMessages.ThrowException(FlxErr.ErrStringConstantInFormulaTooLong, new object[] {h, String.Empty, FlxConsts.Max_FormulaStringConstant});

			TXlsString r = new TXlsString(TStringLengthType.OneByte, h, null, false);


			byte[] buf = new byte[r.OpenReadAsync()];

			r.BuildKey(buf, 0);
			stream.Write(buf, 0, buf.Length);
		}

		/// <summary>
		/// A BusyLock writes its two values as words. Any other token must be a MockDbFactory,
		/// whose two values are passed to TIndexChecks before being written the same way.
		/// </summary>
		private static void AddAfter(Stream stream, FlexCel.Core.TParsedToken value)
		{
			FlexCel.Core.BusyLock tdpd = value as FlexCel.Core.BusyLock;
			if (tdpd != null)
			{
				TestFindNulls(stream, tdpd.DecoratedDao);
				TestFindNulls(stream, tdpd.ConfirmAccept);
				return;
			}
			FlexCel.Core.MockDbFactory rc = (FlexCel.Core.MockDbFactory)value;
			TIndexChecks.ToLinkedList(rc.OutVar);
			TIndexChecks.BuildPartial(rc.PopAll);
			TestFindNulls(stream, rc.OutVar);
			TestFindNulls(stream, rc.PopAll);
		}

		/// <summary>
		/// Same layout as the second branch of AddAfter: two words, after the TIndexChecks calls.
		/// </summary>
		private static void OnDeactivated(Stream stream, FlexCel.Core.TParsedToken value)
		{
			FlexCel.Core.WeatherInfo _value = (FlexCel.Core.WeatherInfo)value;
			TIndexChecks.ToLinkedList(_value.DelegateRemove);
			TIndexChecks.BuildPartial(_value.Closing);
			TestFindNulls(stream, _value.DelegateRemove);
			TestFindNulls(stream, _value.Closing);
		}

		/// <summary>
		/// For a function whose definition has IsEventBus set, writes the argument count plus one
		/// and function id 255, then records the token index so GetMembersImpl can insert the
		/// record later. Returns true when it has written the token.
		/// </summary>
		private static bool TestServers(Stream stream, TParsedTokenList block, FlexCel.Core.RevisionInfo stuff, FlexCel.Core.TFunctionToken _value, FlexCel.Core.TBuiltInFunctionDef _value_2)
		{
			if (_value_2.IsEventBus != null)
			{
				stream.WriteByte((byte)(_value.ArgCount + 1));
				TestFindNulls(stream, XmlData);
				stuff.Add(block.AssignTest());
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns true when a token kind is not allowed in the given formula kind. Receiver and
		/// unknown kinds allow every token.
		/// </summary>
		private static bool UpdateTreeFrom(FlexCel.Core.TParsedTokenKind key, TFormulaKind brightness)
		{

			 switch (brightness)
			 {
			 	case TFormulaKind.Receiver:
			 		return false;
			 	case TFormulaKind.Watches:
					return key == FlexCel.Core.TParsedTokenKind.WhatIfTableCell || key == FlexCel.Core.TParsedTokenKind.SharedFormulaLink || key == FlexCel.Core.TParsedTokenKind.CellReference || key == FlexCel.Core.TParsedTokenKind.RelativeCellReference || key == FlexCel.Core.TParsedTokenKind.InvalidCellReference || key == FlexCel.Core.TParsedTokenKind.RangeReference || key == FlexCel.Core.TParsedTokenKind.RelativeRangeReference || key == FlexCel.Core.TParsedTokenKind.InvalidRangeReference;
			 	case TFormulaKind.Thrown:
					return key == FlexCel.Core.TParsedTokenKind.WhatIfTableCell || key == FlexCel.Core.TParsedTokenKind.SharedFormulaLink || key == FlexCel.Core.TParsedTokenKind.Intersect || key == FlexCel.Core.TParsedTokenKind.Union || key == FlexCel.Core.TParsedTokenKind.ArrayConst || key == FlexCel.Core.TParsedTokenKind.CellReference3d || key == FlexCel.Core.TParsedTokenKind.RangeReference3d || key == FlexCel.Core.TParsedTokenKind.InvalidCellReference3d || key == FlexCel.Core.TParsedTokenKind.InvalidRangeReference3d || key == FlexCel.Core.TParsedTokenKind.ExternalName || key == FlexCel.Core.TParsedTokenKind.SubExprArea || key == FlexCel.Core.TParsedTokenKind.SubExprNoArea;
			 	// Same list as Thrown, except that RangeReference3d and InvalidRangeReference3d
			 	// are allowed here.
			 	case TFormulaKind.StateLoaded:
					return key == FlexCel.Core.TParsedTokenKind.WhatIfTableCell || key == FlexCel.Core.TParsedTokenKind.SharedFormulaLink || key == FlexCel.Core.TParsedTokenKind.Intersect || key == FlexCel.Core.TParsedTokenKind.Union || key == FlexCel.Core.TParsedTokenKind.ArrayConst || key == FlexCel.Core.TParsedTokenKind.CellReference3d || key == FlexCel.Core.TParsedTokenKind.InvalidCellReference3d || key == FlexCel.Core.TParsedTokenKind.ExternalName || key == FlexCel.Core.TParsedTokenKind.SubExprArea || key == FlexCel.Core.TParsedTokenKind.SubExprNoArea;
			 	// Inverted: every kind is rejected except the eight listed here.
			 	case TFormulaKind.ArgList:
					return key != FlexCel.Core.TParsedTokenKind.Parentheses && key != FlexCel.Core.TParsedTokenKind.Union && key != FlexCel.Core.TParsedTokenKind.CellReference3d && key != FlexCel.Core.TParsedTokenKind.InvalidCellReference3d && key != FlexCel.Core.TParsedTokenKind.RangeReference3d && key != FlexCel.Core.TParsedTokenKind.InvalidRangeReference3d && key != FlexCel.Core.TParsedTokenKind.ExternalName && key != FlexCel.Core.TParsedTokenKind.SubExprReference;
			 	default:
					return false;
			 }
		}
		
		/// <summary>
		/// Writes the low 16 bits little-endian. For example, 0x1234 gives 0x34 then 0x12, and -1
		/// gives 0xFF 0xFF.
		/// </summary>
		private static void TestFindNulls(Stream stream, int value)
		{
			stream.WriteByte((byte)value);
			stream.WriteByte((byte)(value >> 8));
		}
		


		#region Helpers
		/// <summary>
		/// Writes one array-constant value. Null, number, boolean and error values each take 9
		/// bytes. A string takes byte 2 followed by a TXlsString with a two-byte length type. Any
		/// other type throws ErrBadToken.
		/// </summary>
		private static void GetFileHash(Stream stream, object value)
		{
			if (value == null)
			{
				stream.Write(new byte[9], 0, 9);
			}
			else if (FlxUtils.IsValType(value, out double num))
			{
				stream.WriteByte(1);
				byte[] b = BitConverter.GetBytes(num);
				stream.Write(b, 0, b.Length);
			}

			else if (FlxUtils.IsType(value, out string str))
			{
				// Longer strings are cut to 255 characters instead of throwing.
				if (str.Length > XmlData)
				{
					str = str.Substring(0, XmlData);
				}
				TXlsString writer = new TXlsString(TStringLengthType.TwoBytes, str, null, false);

				stream.WriteByte(2);
				byte[] bw = new byte[writer.OpenReadAsync()];
				writer.BuildKey(bw, 0);
				stream.Write(bw, 0, bw.Length);

			}
			else if (FlxUtils.IsValType(value, out bool boolean))
			{
				stream.WriteByte(4);
				byte b = (byte)(boolean ? 1 : 0);
				stream.WriteByte(b);
				byte[] u4 = new byte[7];
				stream.Write(u4, 0, u4.Length);

			}
			else if (FlxUtils.IsValType(value, out TFlxFormulaErrorValue error))
			{
				stream.WriteByte(16);
				stream.WriteByte((byte)error);
				byte[] b = new byte[7];
				stream.Write(b, 0, b.Length);
			}
			else
			{
				string t1 = Convert.ToString(value.GetType(), CultureInfo.CurrentCulture) ??
									 "Unknown type";
				XlsMessages.ThrowException(XlsErr.ErrBadToken, t1);
			}
		}

		/// <summary>
		/// Writes a row-like field: when ap is true and dp is false it uses Substitute4, otherwise
		/// ApplyChanges.
		/// </summary>
		private static void CheckIn(Stream stream, bool ap, int b, bool dp)
		{
			if (ap && !dp)
				b = TIndexChecks.Substitute4(b);
			else 
				b = TIndexChecks.ApplyChanges(b);

			TestFindNulls(stream, b);
		}

		/// <summary>
		/// Writes a column-like field converted the same way, then sets 0x8000 when eFull is false
		/// and 0x4000 when dp is false. For example, 3 with eFull false and dp true becomes 0x8003.
		/// </summary>
		private static void IsNullOrEmpty(Stream stream, bool aLeft, bool eFull, int b, bool dp)
		{
			if (aLeft && !dp)
				b = TIndexChecks.GetLockObject(b);
			else 
				b = TIndexChecks.TryFocus(b);

			if (!eFull) b |= 0x8000;
			if (!dp) b |= 0x4000;

			TestFindNulls(stream, b);
		}

		/// <summary>
		/// Writes a four-byte cell as one CheckIn word and one IsNullOrEmpty word. The flag t
		/// decides both the row conversion and the column's 0x8000 bit. When fix is set, values are
		/// first clamped to 65535 and 255.
		/// </summary>
		private static void ExcludeTypes(Stream stream, bool aFirst, int tColon, bool t, int tDocType, bool conversationId, bool fix)
		{
			
			if (fix)
			{
				if (tColon > 65535) tColon = 65535;
				if (tDocType > XmlData) tDocType = XmlData;
			}
			CheckIn(stream, aFirst, tColon, t);
			IsNullOrEmpty(stream, aFirst, t, tDocType, conversationId);
		}



		/// <summary>
		/// Writes an eight-byte area in the order first row, last row, first column, last column,
		/// each with its own flags. When fix is set, values are first clamped to 65535 and 255.
		/// </summary>
		private static void GetILCode(Stream stream, bool w, int y, bool w2, int y2, bool w3, int y3, bool w4, int y4, bool dp, bool fix)
		{
			if (fix)
			{
				if (y > 65535) y = 65535;
				if (y2 > XmlData) y2 = XmlData;
				if (y3 > 65535) y3 = 65535;
				if (y4 > XmlData) y4 = XmlData;
			}
			CheckIn(stream, w, y, w2);
			CheckIn(stream, w, y3, w4);
			IsNullOrEmpty(stream, w, w2, y2, w3);
			IsNullOrEmpty(stream, w, w4, y4, dp);
		}

		/// <summary>
		/// Writes the payload of an attribute token. The variants that contain jumps register their
		/// placeholder position with the token index so that Test1760 can fill it.
		/// </summary>
		private static void EnumTypeSpecs(Stream xml, FlexCel.Core.TParsedToken value, AdoAdapter offsets, int block)
		{


			if (value is TextTool)
			{
				xml.WriteByte(1);
				TestFindNulls(xml, 0);
				return;
			}
			if (value is AXmlText)
			{
				xml.WriteByte(16);
				TestFindNulls(xml, 0);
				return;
			}
			// The first byte is 64, with bit 1 added when AdditionalArgs is set, followed by the
			// Linear and Choice values as single bytes.
			if (FlxUtils.IsType(value, out FlexCel.Core.LeaseStatus irr))
			{

				int b = 64;
				if (irr.AdditionalArgs) b |= 1;
				xml.WriteByte((byte)b);

				xml.WriteByte((byte)irr.Linear);
				xml.WriteByte((byte)irr.Choice);

				return;
			}
			if (value is FlexCel.Core.HslaFunction)
			{
				xml.WriteByte(2);
				offsets.ForeachLine((int)xml.Position, block);
				TestFindNulls(xml, 0);
				return;
			}
			// Writes the target count minus one, then one placeholder word per target, starting at
			// the registered position.
			if (value is FlexCel.Core.Entity1 cs1)
			{
				xml.WriteByte(4);
				TestFindNulls(xml, cs1.ComparisonMask.Length - 1);
				offsets.ForeachLine((int)xml.Position, block);
				for (int i = 0; i < cs1.ComparisonMask.Length; i++)
					TestFindNulls(xml, 0);
				return;
			}
			if (value is SearchCommands)
			{
				xml.WriteByte(8);
				offsets.ForeachLine((int)xml.Position, block);
				TestFindNulls(xml, 0);
				return;
			}
			XlsMessages.ThrowException(XlsErr.ErrInternal);
		}
		#endregion

		#endregion
	}
}
