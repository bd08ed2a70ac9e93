/*
 * Serializes a formula's tokens into one byte array made of two parts: a main part holding one
 * entry per token, and a trailing part for variable data such as array constants and the values
 * written by Redraw. HasHeader walks the tokens once and writes each one through GetOrDefault,
 * recording in rowInd where each token starts. Fields whose value depends on other tokens' offsets
 * are written as zero, and their positions are kept in firstToken. EvaluateImage then inserts a
 * 5-byte name entry before each reference that uses a name and shifts every recorded offset. Only
 * after that does ClearRules fill the zeroed fields, so they see final offsets, and the trailing
 * part is appended last with its start returned through textAlignment.
 */
using System;
using System.IO;
using FlexCel.Core;
using System.Collections.Generic;
using System.Globalization;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// This class encodes the FCD (Formulas CompressedData) in a BiffRecordFormula record.<br />
	/// </summary>
	internal static class CaretData
	{
		/// <summary>
		/// Largest accepted column index in an array constant: Evaluate stores the column count
		/// minus one in a single byte, so at most 256 columns fit.
		/// </summary>
		private const int CexTryCount = 255;
		#region FCD

		/// <summary>
		/// Encodes a formula token array to the FCD (Formulas CompressedData) structure.
		/// </summary>
		/// <param name="tokenArray">The named ranges, used to find the index of the names used in the formula.</param>
		/// <param name="context">The tokens of the formula to encode.</param>
		/// <param name="encodingVersion">The encoding version, which decides the tokens that are written as placeholders.</param>
		/// <param name="textAlignment">Returns the location of the first byte of the text part in the array.</param>
		/// <returns>An array to use as the FCD structure in a BiffRecord.</returns>
		internal static byte[] HasHeader(PrivateSetter tokenArray, NancyModule context, ActionJackson encodingVersion, out int textAlignment)
		{
			// result receives the token entries and text the variable-length data; they are joined
			// only at the end because the offsets patched into result are measured without text.
			using(MemoryStream result = new MemoryStream())
			using (MemoryStream text = new MemoryStream())
			{
				// rowInd[i] is the byte offset in result where token i starts; the extra last slot
				// holds the offset just past the last token.
				int[] rowInd = new int[context.RankCode + 1];
				// firstToken maps each placeholder position in result to the index of the token
				// that wrote it, so ClearRules can patch it later.
				BlueFoo firstToken = new BlueFoo();
				// Collects the indexes of reference tokens written by MapWithRemap4, which
				// EvaluateImage later expands into name entries.
				TableInfo strUsageInFile = new TableInfo();
				context.HeaderCulture();

				while (!context.AddData())
				{
					FlexCel.Core.AccessDialect t = context.ShowBalloon();
					// The offset is taken before the token is written, so it points at the token's
					// first byte.
					rowInd[context.CreateRule()] = (int)result.Position;
					GetOrDefault(result, text, t, t.DuplicateLayer, context, firstToken, encodingVersion, strUsageInFile);
				}
				rowInd[context.RankCode] = (int)result.Position;
				EvaluateImage(tokenArray, strUsageInFile, context, result, rowInd, ref firstToken);
				ClearRules(context, result, rowInd, firstToken);
				// ClearRules leaves result positioned at the last field it patched, so the
				// position is moved to the end before text is appended.
				text.Position = 0; result.Position = result.Length;
				// The trailing part starts right after the token data; for example, 40 bytes of
				// tokens give a textAlignment of 40.
				textAlignment = (int)result.Length;
				text.WriteTo(result);

				return result.ToArray();
			}
		}

		/// <summary>
		/// For each recorded reference, finds the token where the name entry must go, inserts a
		/// 5-byte entry there in a copy of result, then shifts rowInd and the keys of firstToken so
		/// that later insertions and ClearRules see the moved offsets.
		/// </summary>
		private static void EvaluateImage(PrivateSetter tokenArray, TableInfo strUsageInFile, NancyModule context, MemoryStream result, int[] rowInd, ref BlueFoo firstToken)
		{
			// With no name-backed references, the stream is left as is and firstToken is not
			// replaced.
			if (strUsageInFile.Count == 0) return;

			List<byte> newResult = new List<byte>(result.ToArray());
			for (int i = 0; i < strUsageInFile.Count; i++)
			{
				// Positions the context on the recorded token, then calls GetFileSet RootClass
				// times before reading the resulting index.
				context.RequestPurge(strUsageInFile[i]);
				FlexCel.Core.CoffGroupSym p = (FlexCel.Core.CoffGroupSym)context.StartAccepting(strUsageInFile[i]);
				for (int j = 0; j < p.RootClass; j++) context.GetFileSet();
				// From that index it steps backwards over preceding SearchBox tokens, stopping at
				// a CV_Line or any other type, so the entry goes in front of that run.
				int rangeNameIdx = context.CreateRule();
				while (rangeNameIdx > 0) if (!(context.StartAccepting(rangeNameIdx - 1) is SearchBox) || context.StartAccepting(rangeNameIdx - 1) is CV_Line) break; else rangeNameIdx--;
				int rangeNameInNewResult = rowInd[rangeNameIdx];
				// TestUnset gives the 1-based position of the name, which becomes the 16-bit value
				// of the inserted entry.
				GetProcessName(newResult, rangeNameInNewResult, TestUnset(tokenArray, p.AddWidgetItem().BackTitle));

				// Tokens after rangeNameIdx move by 5 bytes; rowInd[rangeNameIdx] keeps its value
				// and so now points at the inserted entry.
				for (int j = rangeNameIdx + 1; j < rowInd.Length; j++) rowInd[j]+=5;
				BlueFoo aux = new BlueFoo();
				// firstToken is rebuilt because its keys are positions: with an insertion at 12, a
				// placeholder at 20 becomes 25 while one at 8 stays 8.
				foreach (int n in firstToken.Relation)
				{
					int k = n;
					if (k >= rangeNameInNewResult) k += 5;
					aux.ShowAsHex(k, firstToken[n]);
				}
				firstToken = aux;
 			}

			// result is refilled in place, so the caller's stream reference stays usable.
			result.SetLength(0);
			result.Write(newResult.ToArray(), 0, newResult.Count);
		}

		/// <summary>
		/// Returns the 1-based position of the first entry whose EndCharacters matches nameToCheck,
		/// ignoring case under the current culture, and whose ADouble is set; a null collection
		/// gives 0.
		/// </summary>
		private static int TestUnset(PrivateSetter namedRanges, string nameToCheck)
		{
			if (namedRanges == null) return 0;
			for (int i = 0; i < namedRanges.PrivateWrite; i++)
			{
				if(string.Equals(nameToCheck, namedRanges[i].EndCharacters, StringComparison.CurrentCultureIgnoreCase) && namedRanges[i].ADouble)
				{
					return i + 1;
				}
			}
			// No match reports ErrCantFindNamedRange; -1 is returned only if that call comes back.
			FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, nameToCheck);
			return -1;
		}

		/// <summary>
		/// Builds a 5-byte entry: id 0x23, the name index as two little-endian bytes, then two zero
		/// bytes; index 300 gives 23 2C 01 00 00.
		/// </summary>
		private static void GetProcessName(List<byte> result, int offset, int nameIndex)
		{
			byte[] tok = new byte[5];
			tok[0] = 0x23;
			tok[1] = (byte)(nameIndex & 0xff);
			tok[2] = (byte)(((ushort)nameIndex >> 8) & 0xff);

			result.InsertRange(offset, tok);
		}

		/// <summary>
		/// Fills each placeholder recorded in firstToken with offsets taken from rowInd and
		/// measured from the placeholder itself; it runs after EvaluateImage so the offsets include
		/// every inserted name entry.
		/// </summary>
		private static void ClearRules(NancyModule context, MemoryStream result, int[] rowInd, BlueFoo firstToken)
		{
			foreach (int i in firstToken.Relation)
			{
				FlexCel.Core.AccessDialect t = context.StartAccepting(firstToken[i]);
				// Each Backslashes call advances the position, so several values for one token
				// land one after another.
				result.Position = i;
				FlexCel.Core.DbImage tAreaRef = t as FlexCel.Core.DbImage;
				if (tAreaRef != null)
				{
					// Offset is measured from the end of the 2-byte field: a field at 10 pointing
					// at a token that starts at 30 gets 18.
					Backslashes(result, rowInd[tAreaRef.SwitchType] - (i + 2));
					continue;
				}
				FlexCel.Core.SparkleInvite tAreaN = t as FlexCel.Core.SparkleInvite;
				if (tAreaN != null)
				{
					// Each entry is measured from the start of the placeholder array, not from its
					// own slot; with i = 50 and targets at 60 and 70, this writes 10 and 20.
					for (int k = 0; k < tAreaN.LastMouseXY.Length; k++)
						Backslashes(result, rowInd[tAreaN.LastMouseXY[k]] - i);
					continue;
				}
				SomeClass tRef3dN = t as SomeClass;
				if (tRef3dN != null)
				{
					// One less than the DbImage case: a field at 10 with a target at 30 gets 17.
					Backslashes(result, rowInd[tRef3dN.SwitchType] - (i + 2) - 1);
					continue;
				}
				FlexCel.Core.SqlMessageLog tRef3dArea = t as FlexCel.Core.SqlMessageLog;
				if (tRef3dArea != null)
				{
					// Placeholders whose token is none of these four types keep the zeros written
					// earlier.
					Backslashes(result, rowInd[tRef3dArea.Counts] - (i + 2));
				}
			}
		}

		/// <summary>
		/// Writes one token's entry to result. It is either a two-byte placeholder, when
		/// GetNestedTypes selects the type for this encoding version, or the token's OnceProp byte
		/// followed by a type-specific payload; array data and Redraw values go to text instead.
		/// </summary>
		private static void GetOrDefault(Stream result, Stream text, FlexCel.Core.AccessDialect token, XshdElement type, NancyModule firstTokenInformation, BlueFoo firstToken, ActionJackson encodingVersion, TableInfo strUsageInFile)
		{
			if (GetNestedTypes(type, encodingVersion))
			{
				// The placeholder bytes are the same for every type, and nothing is recorded in
				// firstToken or strUsageInFile for it.
				result.WriteByte((byte)0x1C);
				result.WriteByte((byte)0x2A);
				return;
			}
			result.WriteByte((byte)token.OnceProp);

			switch (type)
			{
				case XshdElement.EventType:
					CreateModule(result, token);
					break;
				case XshdElement.SingleNodeWeb:
					TestSerializeA(result, token);
					break;
				case XshdElement.PostcodeRow:
					StatusOnColon1(result, token);
					break;
				case XshdElement.LessOrEqual:
					ReverseKitchen(result, token, firstToken, firstTokenInformation.CreateRule());
					break;
				case XshdElement.OtherEntries:
					result.WriteByte((byte)((FlexCel.Core.CodeAction)token).CheckIdle());
					break;
				case XshdElement.StatsComputed:
					if (((FlexCel.Core.StartCore)token).GetByInput()) result.WriteByte((byte)1); else result.WriteByte((byte)0);
					break;
				case XshdElement.AuthDigest401:
					// If the value lies outside the Int16 range, Convert.ToInt16 throws
					// OverflowException.
					ushort errType = (ushort)Convert.ToInt16(((FlexCel.Core.ListDependency)token).ReadNull());
					Backslashes(result, errType);
					break;
				case XshdElement.MandatorySize:
					double opType = ((FlexCel.Core.SomethingC)token).NeedsEscaping();
					// Written as the 8 bytes BitConverter produces, in the machine's byte order.
					result.Write(BitConverter.GetBytes(opType), 0, 8);
					break;
				case XshdElement.WordStart:
					Evaluate(result, text, token);
					break;
				case XshdElement.Func:
					AddLocalName(result, token);
					break;
				case XshdElement.NodeFactory:
					GetWebRoot(result, token, firstTokenInformation, strUsageInFile);
					break;
				case XshdElement.MessageView:
					FlexCel.Core.SimpleMessage nlr = (FlexCel.Core.SimpleMessage)token;
					Backslashes(result, nlr.ClusterDns);
					Backslashes(result, 0);
					break;
				case XshdElement.OfType:
				case XshdElement.JobtypeField:
				case XshdElement.Alignment2:
					TestOfTypeD(result, token);
					break;
				case XshdElement.OrderUpdated:
				case XshdElement.DbProvider:
				case XshdElement.Sources:
					FileEscape(result, token);
					break;
				case XshdElement.NoMatches:
					Redraw(result, text, token, firstTokenInformation, firstToken);
					break;
				case XshdElement.ValueSize:
				case XshdElement.XOffsetBasis:
					Backslashes(result, 0);
					Backslashes(result, 0);
					// Two zero words, then a word whose position is recorded for ClearRules to
					// fill.
					firstToken.ShowAsHex((int)result.Position, firstTokenInformation.CreateRule());
					Backslashes(result, 0);
					break;
				case XshdElement.IsPersistent:
				case XshdElement.RootProperty:
				case XshdElement.BodyRegion:
					// Only a recorded zero word follows the id byte.
					firstToken.ShowAsHex((int)result.Position, firstTokenInformation.CreateRule());
					Backslashes(result, 0);
					break;
				case XshdElement.DetailKey:
					GenTypedArgs(result, token);
					break;
				case XshdElement.VimBuffer:
				case XshdElement.IsDistinct:
					SetSummary(result, token);
					break;
				case XshdElement.ImplAttributes:
				case XshdElement.OutputSave:
					DetectOperator(result, token);
					break;
				case XshdElement.JsPersistent:
					((FakeViewModel)token).CreateUser(result);
					break;

				// These types write nothing beyond the id byte.
				case XshdElement.SaveId:
				case XshdElement.ClassOrStruct:
				case XshdElement.Exclamation:
				case XshdElement.PerfCounter:
				case XshdElement.InternalSet:
				case XshdElement.ArgExpr:
				case XshdElement.GroupExpansion:
				case XshdElement.TicksPerMs:
				case XshdElement.UseTypeName:
				case XshdElement.ValueOf:
				case XshdElement.Chunks:
				case XshdElement.Event5:
				case XshdElement.SharedCache:
				case XshdElement.Condition:
				case XshdElement.GetHttpContext:
				case XshdElement.FakeHost:
				case XshdElement.MdHideBySig:
				case XshdElement.FirstToSecond:
				case XshdElement.Argument:
				case XshdElement.StartObject:
					break;
				// Any other type reports ErrInternal.
				default:
					CurvesData.EnsureValue(XlsErr.ErrInternal);
					break;
			}
		}

		/// <summary>
		/// Writes TileSize, then the eight bytes of a two-cell reference built by MakeCodedRID.
		/// </summary>
		private static void DetectOperator(Stream bw, FlexCel.Core.AccessDialect token)
		{
			FlexCel.Core.HeightTreeNode tLblEtc = (FlexCel.Core.HeightTreeNode)token;

			Backslashes(bw, tLblEtc.TileSize);
			MakeCodedRID(bw, tLblEtc.ReadSymbols, tLblEtc.TokenProvider, tLblEtc.SectThunk, tLblEtc.MdAbstract, tLblEtc.Property1, tLblEtc.FieldName, tLblEtc.Common, tLblEtc.Updates, tLblEtc.ReplicaSet, tLblEtc.CheckOut());
		}

		/// <summary>
		/// Writes BsonType, then the four bytes of a single-cell reference built by FindEnumValue.
		/// </summary>
		private static void SetSummary(Stream bw, FlexCel.Core.AccessDialect token)
		{
			CV_CFL_FPKG tOpti = (CV_CFL_FPKG)token;

			Backslashes(bw, tOpti.BsonType);
			FindEnumValue(bw, tOpti.ReadSymbols, tOpti.HideBySig, tOpti.ColumnBlob, tOpti.JobKey, tOpti.CorAppDomain, tOpti.CheckOut());
		}

		/// <summary>
		/// Six bytes: AssemblyLinked, ClusterDns and a zero word.
		/// </summary>
		private static void GenTypedArgs(Stream bw, FlexCel.Core.AccessDialect token)
		{
			FlexCel.Core.OAuthPrincipal tExtName = (FlexCel.Core.OAuthPrincipal)token;

			Backslashes(bw, tExtName.AssemblyLinked);
			Backslashes(bw, tExtName.ClusterDns);
			Backslashes(bw, 0); //Reserved

		}

		/// <summary>
		/// Writes the same 6 bytes to result as the ValueSize case, with the last word recorded for
		/// ClearRules, and puts the variable data in text as a count followed by four words per
		/// value.
		/// </summary>
		private static void Redraw(Stream arrayBw, Stream text, FlexCel.Core.AccessDialect token, NancyModule firstTokenInformation, BlueFoo firstToken)
		{
			Backslashes(arrayBw, 0);
			Backslashes(arrayBw, 0);

			firstToken.ShowAsHex((int)arrayBw.Position, firstTokenInformation.CreateRule());
			Backslashes(arrayBw, 0);

			TypeManager[] values = ((ActionManager)token).PARAMS;
			Backslashes(text, values.Length);
			foreach (TypeManager v in values)
			{
				// Two values go through GetUsedMethods and two through SetDeleteRole before being
				// written; only the low 16 bits of each are kept.
				int valueUTicks = CaptureNode.GetUsedMethods(v.TimeDefault);
				int valueSTicks = CaptureNode.GetUsedMethods(v.LastPaletteDir);
				int valueUMs = CaptureNode.SetDeleteRole(v.ProbingMode);
				int valueSMs = CaptureNode.SetDeleteRole(v.Login1);

				Backslashes(text, valueUTicks);
				Backslashes(text, valueSTicks);
				Backslashes(text, valueUMs);
				Backslashes(text, valueSMs);
			}
		}

		/// <summary>
		/// Same eight-byte layout as DetectOperator, without the leading TileSize word.
		/// </summary>
		private static void FileEscape(Stream bw, FlexCel.Core.AccessDialect token)
		{
			Symbol tName = (Symbol)token;

			MakeCodedRID(bw, tName.ReadSymbols, tName.TokenProvider, tName.SectThunk, tName.MdAbstract, tName.Property1, tName.FieldName, tName.Common, tName.Updates, tName.ReplicaSet, tName.CheckOut());
		}

		/// <summary>
		/// Same four-byte layout as SetSummary, without the leading BsonType word.
		/// </summary>
		private static void TestOfTypeD(Stream bw, FlexCel.Core.AccessDialect token)
		{
			FlexCel.Core.FieldMapper opType = (FlexCel.Core.FieldMapper)token;

			FindEnumValue(bw, opType.ReadSymbols, opType.HideBySig, opType.ColumnBlob, opType.JobKey, opType.CorAppDomain, opType.CheckOut());
		}

		/// <summary>
		/// Either branch writes three bytes, so the entry has the same size whether or not the
		/// reference uses a name.
		/// </summary>
		private static void GetWebRoot(Stream bw, FlexCel.Core.AccessDialect token, NancyModule context, TableInfo strUsageInFile)
		{
			FlexCel.Core.CoffGroupSym r = (FlexCel.Core.CoffGroupSym)token;
			RedVal t = r.AddWidgetItem();

			if (!MapWithRemap4(bw, context, strUsageInFile, r, t))
			{
				bw.WriteByte((byte)r.RootClass);
				Backslashes(bw, t.CaseToken);
			}
		}

		/// <summary>
		/// Writes only the 16-bit CaseToken of the reference.
		/// </summary>
		private static void AddLocalName(Stream bw, FlexCel.Core.AccessDialect token)
		{
			RedVal t = ((FlexCel.Core.CoffGroupSym)token).AddWidgetItem();
			Backslashes(bw,t.CaseToken);
		}

		/// <summary>
		/// Writes 7 zero bytes to the token entry and the whole array constant to aux: column count
		/// minus one as a byte, row count minus one as a word, then every value in row-major order.
		/// </summary>
		private static void Evaluate(Stream bw, Stream aux, FlexCel.Core.AccessDialect firstToken)
		{
			bw.Write(new byte[7], 0, 7); //reserved.

			//Array bounds
			object[,] arrayBounds = ((FlexCel.Core.MethodProps)firstToken).IsPartialPart;
			int cols = arrayBounds.GetLength(1) - 1;
			// A cols value of 255 is the largest that fits in the single byte; an empty or wider
			// array reports ErrInvalidCols.
			if (cols < 0 || cols > CexTryCount) FlxMessages.ThrowException(FlxErr.ErrInvalidCols, cols, 256);
			aux.WriteByte((byte)cols);

			int rows = arrayBounds.GetLength(0) - 1;
			// Rows are checked against FlxConsts.Max_Rows, but Backslashes keeps only the low 16
			// bits.
			if (rows < 0 || rows > FlxConsts.Max_Rows) FlxMessages.ThrowException(FlxErr.ErrInvalidRows, rows, FlxConsts.Max_Rows + 1);
			Backslashes(aux, rows);

			//Array values
			for (int r = 0; r <= rows; r++) for (int c = 0; c <= cols; c++)
				{
					// In row-major order, a 2 by 3 array writes [0,0], [0,1], [0,2], [1,0], [1,1],
					// [1,2].
					object rv = arrayBounds[r, c];
					MatchAny(aux, rv);
				}
		}

		/// <summary>
		/// Rejects strings over FlxConsts.Max_FormulaStringConstant characters, then writes the
		/// bytes CV_type produces, sized by TestAuthSource and filled by OnTextEntered.
		/// </summary>
		private static void StatusOnColon1(Stream bw, FlexCel.Core.AccessDialect token)
		{
			string label = ((FlexCel.Core.PatternHelper)token).TransSt();
			if(label.Length > FlxConsts.Max_FormulaStringConstant) FlxMessages.ThrowException(FlxErr.ErrStringConstantInFormulaTooLong, label, string.Empty);
			CV_type sb = new CV_type(ConnegMessage.Rotate90CW, label, null, false);
			byte[] strData = new byte[sb.TestAuthSource()];
			sb.OnTextEntered(strData, 0);
			bw.Write(strData, 0, strData.Length);
		}

		/// <summary>
		/// A RefreshCommand writes Nominator and Formatting as two words; any other token is cast
		/// to IntersectNode, so a token of a different type throws InvalidCastException.
		/// </summary>
		private static void TestSerializeA(Stream bw, FlexCel.Core.AccessDialect token)
		{
			RefreshCommand tArea = token as RefreshCommand;
			if (tArea != null)
			{
				Backslashes(bw, tArea.Nominator);
				Backslashes(bw, tArea.Formatting);
				return;
			}

			FlexCel.Core.IntersectNode tRef = (FlexCel.Core.IntersectNode)token;
			CaptureNode.GetParameter(tRef.GridFS);
			CaptureNode.UIHasLoaded(tRef.Conditions);
			Backslashes(bw, tRef.GridFS);
			Backslashes(bw, tRef.Conditions);
		}

		private static void CreateModule(Stream bw, FlexCel.Core.AccessDialect token)
		{
			CanvasRenderer tInt = (CanvasRenderer)token;
			// Writes AddToCatalog and CurrentTab as two little-endian words.
			CaptureNode.GetParameter(tInt.AddToCatalog);
			CaptureNode.UIHasLoaded(tInt.CurrentTab);
			Backslashes(bw, tInt.AddToCatalog);
			Backslashes(bw, tInt.CurrentTab);
		}

		/// <summary>
		/// Writes the reference as a named range reference when the token refers to a name, and returns true in that case.
		/// </summary>
		/// <param name="bw">Stream to save data.</param>
		/// <param name="context">Context with all the tokens.</param>
		/// <param name="strUsageInFile">The positions of the tokens that need a named range reference.</param>
		/// <param name="t">The token to save.</param>
		/// <param name="routeToken">The reference held by the token.</param>
		/// <returns>True if the reference was written as a named range reference.</returns>
		private static bool MapWithRemap4(Stream bw, NancyModule context, TableInfo strUsageInFile, FlexCel.Core.CoffGroupSym t, RedVal routeToken)
		{
			// A non-null BackTitle marks a name-backed reference: the byte is RootClass plus one
			// and the word is 0xFF, and the token index is queued so EvaluateImage can insert the
			// name entry before it.
			if (routeToken.BackTitle != null)
			{
				bw.WriteByte((byte)(t.RootClass + 1));
				Backslashes(bw, 0xFF);
				strUsageInFile.Add(context.CreateRule());
				return true;
			}
			return false;
		}

		/// <summary>
		/// Chooses, per encoding version, which token types are written as the two-byte
		/// placeholder; LabelOutput and any unlisted version keep every type.
		/// </summary>
		private static bool GetNestedTypes(XshdElement tokenClass, ActionJackson encodingVersion)
		{

			switch(encodingVersion)
			{
				case ActionJackson.LabelOutput:
					return false;
				case ActionJackson.Assignment:
					return tokenClass == XshdElement.SingleNodeWeb || tokenClass == XshdElement.EventType
						|| tokenClass == XshdElement.OfType || tokenClass == XshdElement.Alignment2 || tokenClass == XshdElement.JobtypeField
						|| tokenClass == XshdElement.OrderUpdated || tokenClass == XshdElement.Sources || tokenClass == XshdElement.DbProvider;
				case ActionJackson.GripSize:
					return tokenClass == XshdElement.SingleNodeWeb || tokenClass == XshdElement.EventType || tokenClass == XshdElement.SharedCache || tokenClass == XshdElement.Condition
						|| tokenClass == XshdElement.WordStart || tokenClass == XshdElement.VimBuffer || tokenClass == XshdElement.ImplAttributes || tokenClass == XshdElement.IsDistinct || tokenClass == XshdElement.OutputSave || tokenClass == XshdElement.DetailKey
						|| tokenClass == XshdElement.NoMatches || tokenClass == XshdElement.XOffsetBasis;
				case ActionJackson.IsValid:
					return tokenClass == XshdElement.SingleNodeWeb || tokenClass == XshdElement.EventType || tokenClass == XshdElement.SharedCache || tokenClass == XshdElement.Condition
						|| tokenClass == XshdElement.WordStart || tokenClass == XshdElement.VimBuffer || tokenClass == XshdElement.IsDistinct || tokenClass == XshdElement.DetailKey
						|| tokenClass == XshdElement.NoMatches || tokenClass == XshdElement.XOffsetBasis;
				// This version inverts the rule: every type except the eight listed becomes a
				// placeholder.
				case ActionJackson.CopyUnknownId:
					return tokenClass != XshdElement.Argument && tokenClass != XshdElement.Condition && tokenClass != XshdElement.VimBuffer && tokenClass != XshdElement.IsDistinct
						&& tokenClass != XshdElement.ImplAttributes && tokenClass != XshdElement.OutputSave && tokenClass != XshdElement.DetailKey && tokenClass != XshdElement.IsPersistent;
				default:
					return false;
			}
		}

		/// <summary>
		/// Writes the low 16 bits in little-endian order; 0x1234 gives 34 12 and -1 gives FF FF.
		/// </summary>
		private static void Backslashes(Stream bw, int val)
		{
			bw.WriteByte((byte)val);
			bw.WriteByte((byte)(val >> 8));
		}

		/// <summary>
		/// Writes one array value as a type byte plus payload; every kind except string fills
		/// exactly 9 bytes, while a string entry is as long as CV_type's encoding.
		/// </summary>
		private static void MatchAny(Stream stream, object value)
		{
			if (value == null)
			{
				stream.Write(new byte[9], 0, 9);
			}
			else if (value is double)
			{
				stream.WriteByte(0x1);
				byte[] b = BitConverter.GetBytes((double)value);
				stream.Write(b, 0, b.Length);
			}
			else if (value is string)
			{
				string label = (string)value;
				// Strings over 255 characters are cut to their first 255.
				if (label.Length > 0xFF) label = label.Substring(0, 0xFF);
				CV_type sb = new CV_type(ConnegMessage.FlagOff, label, null, false);
				stream.WriteByte(0x2);
				byte[] b = new byte[sb.TestAuthSource()];
				sb.OnTextEntered(b, 0);
				stream.Write(b, 0, b.Length);
			}
			else if (value is bool)
			{
				stream.WriteByte(0x4); //bool
				byte bv = (bool)value ? (byte)0x1 : (byte)0x0;
				stream.WriteByte(bv);
				byte[] b = new byte[7];
				stream.Write(b, 0, b.Length);
			}
			else if (value is TFlxFormulaErrorValue)
			{
				// The error code is the enum value cast to one byte.
				stream.WriteByte(0x10); //Error
				stream.WriteByte((byte)(TFlxFormulaErrorValue)value);
				byte[] b = new byte[7];
				stream.Write(b, 0, b.Length);
			}
			else
			{
				// Other value types report ErrBadToken with the type name.
				CurvesData.EnsureValue(XlsErr.ErrBadToken, Convert.ToString(value.GetType(), CultureInfo.CurrentCulture));
			}
		}

		/// <summary>
		/// Writes one first-part word, using GetColors when aFirstCell is set and aFirstString is
		/// not, and GetUsedMethods otherwise.
		/// </summary>
		private static void AsyncStepOut(Stream bw, bool aFirstCell, int firstFcc, bool aFirstString)
		{
			if (aFirstCell && !aFirstString) firstFcc = CaptureNode.GetColors(firstFcc); else firstFcc = CaptureNode.GetUsedMethods(firstFcc);
			Backslashes(bw, firstFcc);
		}

		private static void WriteData(Stream bw, bool aFirstCell, bool aFirstString, int firstBcc, bool notEncodedCell)
		{
			// Converts the value with SetCredentials or SetDeleteRole, then sets bit 15 when
			// aFirstString is false and bit 14 when notEncodedCell is false; a converted value of
			// 3 with both false is written as 0xC003.
			if (aFirstCell && !notEncodedCell) firstBcc = CaptureNode.SetCredentials(firstBcc); else firstBcc = CaptureNode.SetDeleteRole(firstBcc);
			if (!aFirstString) firstBcc |= 0x8000;
			if (!notEncodedCell) firstBcc |= 0x4000;
			Backslashes(bw, firstBcc);
		}

		/// <summary>
		/// Writes four bytes for one cell; when usesArrayFormula is set, firstFcc is capped at
		/// 0xFFFF and firstBcc at 0xFF before conversion, so 70000 becomes 65535.
		/// </summary>
		private static void FindEnumValue(Stream bw, bool aFirstCell, int firstFcc, bool aFirstString, int firstBcc, bool notSent, bool usesArrayFormula)
		{
			if (usesArrayFormula)
			{
				if (firstFcc > 0xFFFF) firstFcc = 0xFFFF;
				if (firstBcc > 0xFF) firstBcc = 0xFF;
			}

			AsyncStepOut(bw, aFirstCell, firstFcc, aFirstString);
			WriteData(bw, aFirstCell, aFirstString, firstBcc, notSent);
		}
		
		/// <summary>
		/// Writes eight bytes for a pair of cells, ordered firstFcc, firstSheet, firstBcc,
		/// firstCoordinate; aFirstCell drives the conversion choice for all four, and notSent caps
		/// them as in FindEnumValue.
		/// </summary>
		private static void MakeCodedRID(Stream bw, bool aFirstCell, int firstFcc, bool aFirstString, int firstBcc, bool aFirstSheet, int firstSheet, bool aFirstChar, int firstCoordinate, bool aFirstType, bool notSent)
		{
			if (notSent)
			{
				if (firstFcc > 0xFFFF) firstFcc = 0xFFFF;
				if (firstBcc > 0xFF) firstBcc = 0xFF;
				if (firstSheet > 0xFFFF) firstSheet = 0xFFFF;
				if (firstCoordinate > 0xFF) firstCoordinate = 0xFF;
			}

			AsyncStepOut(bw, aFirstCell, firstFcc, aFirstString);
			AsyncStepOut(bw, aFirstCell, firstSheet, aFirstChar);
			WriteData(bw, aFirstCell, aFirstString, firstBcc, aFirstSheet);
			WriteData(bw, aFirstCell, aFirstChar, firstCoordinate, aFirstType);
		}

		/// <summary>
		/// Writes a type byte and payload chosen by the first matching is test, so the order of the
		/// tests decides the case for a token that matches more than one; positions of words that
		/// refer to other tokens are recorded under newIndex for ClearRules.
		/// </summary>
		private static void ReverseKitchen(Stream bw, FlexCel.Core.AccessDialect token, BlueFoo actualTokenList, int newIndex)
		{
			if (token is MetroBinder)
			{
				bw.WriteByte((byte)0x1);
				Backslashes(bw, 0);
			}
			else if (token is DateTimeParser)
			{
				bw.WriteByte((byte)0x10);
				Backslashes(bw, 0);
			}
			else if (token is FlexCel.Core.SharpenData)
			{
				// Writes 0x40, or 0x41 when ScrollOwner is set, then TestData and RaiseEvent as
				// single bytes.
				byte b = 0x40;
				if (((FlexCel.Core.SharpenData)token).ScrollOwner) b++;
				bw.WriteByte(b);
				bw.WriteByte((byte)((FlexCel.Core.SharpenData)token).TestData);
				bw.WriteByte((byte)((FlexCel.Core.SharpenData)token).RaiseEvent);
			}
			else if (token is FlexCel.Core.DbImage)
			{
				bw.WriteByte((byte)0x2);
				actualTokenList.ShowAsHex((int)bw.Position, newIndex);
				Backslashes(bw, 0);
			}
			else if (token is FlexCel.Core.SparkleInvite)
			{
				bw.WriteByte((byte)0x4);
				// Stores the entry count minus one, then one recorded zero word per entry; a token
				// with 3 entries writes 2 followed by three zero words.
				Backslashes(bw, ((FlexCel.Core.SparkleInvite)token).LastMouseXY.Length - 1);
				actualTokenList.ShowAsHex((int)bw.Position, newIndex);
				for (int i = 0; i < ((FlexCel.Core.SparkleInvite)token).LastMouseXY.Length; i++)
					Backslashes(bw, 0);
			}
			else if (token is SomeClass)
			{
				bw.WriteByte((byte)0x8);
				actualTokenList.ShowAsHex((int)bw.Position, newIndex);
				Backslashes(bw, 0);
			}
			else CurvesData.EnsureValue(XlsErr.ErrInternal);
		}
		#endregion
	}
}
