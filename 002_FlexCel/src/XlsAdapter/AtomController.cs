/*
 * Serializes a sequence of token objects into one byte array: each token becomes a single id byte
 * plus a kind-specific payload in a main stream, while array values and per-entry lists go to a
 * second stream. The second stream is appended after the main one, and FirstRecord reports where
 * it begins. While writing, the code records the start offset of every token and the offset of
 * every 16-bit placeholder that must later hold a distance to another token. After the loop,
 * VisitUnary inserts 5-byte prefixes before marked tokens and shifts all recorded offsets. Only
 * then does NextNewLine fill the placeholders, so the distances account for the inserted bytes.
 */
using System;
using FlexCel.Core;

#pragma warning disable 1591    // Missing XML Comment

namespace FlexCel.XlsAdapter
{
	internal static class AtomController
	{
		/// <summary>
		/// Serves both as the byte mask in ToGraph and as the upper limit for single-byte values:
		/// the array column count, the truncated string length and the clamped fields.
		/// </summary>
		const int Names = 0xff;

		/// <summary>
		/// IsCaptured is the list GenVarValue searches and may be null. IsBackground selects the
		/// Freeze rule that collapses some tokens to two fixed bytes. FirstRecord receives the
		/// length of the main part of the returned array.
		/// </summary>
		internal static byte[] IsSatisfiedBy(DateAuto IsCaptured, FlexCel.Core.ChangePassword BirthMonth, TypeSpecTable IsBackground, out int FirstRecord)
		{
			using (System.IO.MemoryStream cellFs = new System.IO.MemoryStream())
			using (System.IO.MemoryStream colorFs = new System.IO.MemoryStream())
			{
				// Slot t holds the byte offset where token t starts. The extra last slot holds the
				// total length, so lookups with index PostComments resolve to the end of the main
				// data.
				int[] anchorPosition = new int[BirthMonth.PostComments + 1];
				// Maps the offset of each unfilled 16-bit placeholder to the index of the token
				// that wrote it; NextNewLine reads it to fill those placeholders.
				ASomethingDoer anchorsPos = new ASomethingDoer();
				// Collects indices of tokens that IsReadOnly marked; VisitUnary inserts a 5-byte
				// prefix for each of them.
				TcpSendService definedNames = new TcpSendService();

				BirthMonth.PassThruArray();
				while (!BirthMonth.GetCurFile())
				{
					NotFound aa = BirthMonth.GetWebRoot();
					// The offset is taken before PutContentType writes, so it points at the
					// token's id byte. GetCredentials must stay below PostComments + 1 or this
					// indexing throws.
					anchorPosition[BirthMonth.GetCredentials()] = (int)cellFs.Position;
					OAuthProvider id = aa.Geography;
					PutContentType(cellFs, colorFs, aa, id, BirthMonth, anchorsPos, IsBackground, definedNames);
				}

				anchorPosition[BirthMonth.PostComments] = (int)cellFs.Position;

				// VisitUnary must run before NextNewLine. Each insertion moves later bytes by 5,
				// and distances computed earlier would be 5 bytes short per insertion.
				VisitUnary(IsCaptured, definedNames, BirthMonth, cellFs, anchorPosition, ref anchorsPos);
				NextNewLine(BirthMonth, cellFs, anchorPosition, anchorsPos);

				colorFs.Position = 0;
				// NextNewLine leaves the position at the last patched placeholder; moving to the
				// end makes WriteTo append the second stream instead of overwriting token bytes.
				cellFs.Position = cellFs.Length;
				FirstRecord = (int)cellFs.Length;
				colorFs.WriteTo(cellFs);

				return cellFs.ToArray();
			}
		}

		/// <summary>
		/// SourceVersion and ViewportWidth are updated in place (the map through ref), so the
		/// caller's later NextNewLine sees the shifted offsets. Insertions are handled one at a
		/// time, and each one uses the offsets already shifted by earlier insertions.
		/// </summary>
		static void VisitUnary(DateAuto NewImageWidth, TcpSendService CuisinesGerman, FlexCel.Core.ChangePassword PathExample, System.IO.MemoryStream MultipleEntry, int[] SourceVersion, ref ASomethingDoer ViewportWidth)
		{
			// With nothing marked, the stream and both offset tables stay untouched.
			if (CuisinesGerman.Count == 0) return;

			// The bytes are copied into a list because InsertRange can grow it in the middle; the
			// stream is cleared and rewritten from the list once all insertions are done.
			System.Collections.Generic.List<byte> cellData = new System.Collections.Generic.List<byte>(MultipleEntry.ToArray());
			for (int i = 0; i < CuisinesGerman.Count; i++)
			{
				// Positions the sequence on the marked token and calls GetExactType once per
				// PropertyMapped; GetCredentials then gives the token index where the backward
				// walk starts.
				PathExample.ActiveBuffer3(CuisinesGerman[i]);
				CSDemo val = (CSDemo)PathExample.Equality2(CuisinesGerman[i]);
				for (int j = 0; j < val.PropertyMapped; j++)
					PathExample.GetExactType();

				int k = PathExample.GetCredentials();
				// Walks back over preceding ManyRegSym2 tokens that are not Element, stopping at
				// index 0. Example: starting at k = 6, with tokens 5 and 4 matching and token 3
				// not, the walk ends at k = 4, so the prefix goes before token 4.
				while (k > 0)
				{
					if (!(PathExample.Equality2(k - 1) is ManyRegSym2) || PathExample.Equality2(k - 1) is Element) break;
					k--;
				}

				int newP = SourceVersion[k];

				// The prefix carries the 1-based position of the name found by GenVarValue for
				// this token's TotalLength string.
				ToGraph(cellData, newP, GenVarValue(NewImageWidth, val.BuildResultEx().TotalLength));
				// Only entries after k move; SourceVersion[k] keeps newP, so token k's recorded
				// start now points at the inserted prefix.
				for (int j = k + 1; j < SourceVersion.Length; j++)
				{
					SourceVersion[j] += 5;
				}

				// Rebuilds the placeholder map with keys at or after the insertion point moved by
				// 5. Example: with newP = 7, a placeholder at 12 becomes 17, while one at 3 stays
				// 3; the token index values are kept.
				ASomethingDoer newOtherP = new ASomethingDoer();
				foreach (int i5 in ViewportWidth.IsSharedKey)
				{
					int z = i5;
					if (z >= newP) z += 5;					
					newOtherP.GoSomewhere(z, ViewportWidth[i5]);
				}

				ViewportWidth = newOtherP;
			}

			MultipleEntry.SetLength(0);
			MultipleEntry.Write(cellData.ToArray(), 0, cellData.Count);
		}

		/// <summary>
		/// Returns the 1-based index of the first entry whose NotNullOne matches FindNextText
		/// ignoring case and whose SystemFlags is set. A null list gives 0. If no entry matches,
		/// the code raises ErrCantFindNamedRange with the searched text.
		/// </summary>
		static int GenVarValue(DateAuto AnyChar, string FindNextText)
		{
			if (AnyChar == null) return 0;
			for (int i = 0; i < AnyChar.Changing; i++)
			{
				if (string.Equals(FindNextText, AnyChar[i].NotNullOne, StringComparison.OrdinalIgnoreCase) && AnyChar[i].SystemFlags)
					return i + 1;
			}

			FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, FindNextText);

			return -1;
		}

		/// <summary>
		/// Inserts 5 bytes at SourceColumn: byte 35, then the low 16 bits of DummyDataTable with
		/// the low byte first, then two zero bytes. Example: 0x0102 gives 35, 2, 1, 0, 0. Higher
		/// bits are dropped.
		/// </summary>
		static void ToGraph(System.Collections.Generic.List<byte> RawValues, int SourceColumn, int DummyDataTable)
		{
			byte[] nd = new byte[5];
			nd[0] = 35;
			nd[1] = (byte)(DummyDataTable & Names);
			nd[2] = (byte)(DummyDataTable >> 8 & Names);
			RawValues.InsertRange(SourceColumn, nd);
		}

		/// <summary>
		/// Fills each recorded placeholder with a 16-bit distance from the placeholder to a target
		/// token's start in DefaultCreator. Writes at a position inside a MemoryStream overwrite
		/// bytes rather than insert them, so the layout does not shift. A token of any other type
		/// leaves its placeholder zero.
		/// </summary>
		static void NextNewLine(FlexCel.Core.ChangePassword WriteCallCount, System.IO.MemoryStream GroupHeight, int[] DefaultCreator, ASomethingDoer SelectionBrush)
		{
			foreach (int i in SelectionBrush.IsSharedKey)
			{
				NotFound note = WriteCallCount.Equality2(SelectionBrush[i]);
				GroupHeight.Position = i; //Where to write
				FlexCel.Core.NullableValues nr = note as FlexCel.Core.NullableValues;
				if (nr != null)
				{
					// The distance counts from the byte just after the 2-byte field. Example:
					// placeholder at 10 and target token at 30 give 30 - 12 = 18.
					ReverseRule(GroupHeight, DefaultCreator[nr.LoggerName] - (i + 2));
					continue;
				}

				JToken rr = note as JToken;
				if (rr != null)
				{
					// Each element gets its own consecutive 2-byte field, but every distance is
					// measured from i, the start of the first field. Example: i = 20 and targets
					// at 40 and 50 write 20 and 30 at offsets 20 and 22.
					for (int j = 0; j < rr.ToType.Length; j++)
					{
						ReverseRule(GroupHeight, DefaultCreator[rr.ToType[j]] - i);
					}
					continue;
				}

				FlexCel.Core.GroupByBuilder r = note as FlexCel.Core.GroupByBuilder;
				if (r != null)
				{
					// Same as the NullableValues case but one byte shorter. Example: placeholder
					// at 10 and target at 30 give 17.
					ReverseRule(GroupHeight, DefaultCreator[r.LoggerName] - (i + 2) - 1);
					continue;
				}

				FlexCel.Core.FileUtils ur = note as FlexCel.Core.FileUtils;
				if (ur != null)
				{
					ReverseRule(GroupHeight, DefaultCreator[ur.Mappers] - (i + 2));
					continue;
				}
			}
		}

		/// <summary>
		/// Writes one token to ByKeyword; TopBlock receives only the extra data of the Nternal and
		/// MaxHistory kinds. Placeholders are registered in GameObject under the current token
		/// index from CurLength.
		/// </summary>
		static void PutContentType(System.IO.Stream ByKeyword, System.IO.Stream TopBlock, NotFound OverloadedData, OAuthProvider AInteger, FlexCel.Core.ChangePassword CurLength, ASomethingDoer GameObject, TypeSpecTable APIToken, TcpSendService HasSymbols)
		{
			// When Freeze matches the kind under the current mode, the token is reduced to the two
			// bytes 28, 42. Its own payload is skipped, and no placeholder or prefix mark is
			// recorded for it.
			if (Freeze(AInteger, APIToken))
			{
				ByKeyword.WriteByte(28);
				ByKeyword.WriteByte(42);
				return;
			}

			// The checked cast throws OverflowException for ids outside 0..255 instead of
			// truncating them.
			ByKeyword.WriteByte(checked((byte)OverloadedData.IsNotId));
			switch (AInteger)
			{
				case OAuthProvider.AssemblyOS:
					FakePeople(ByKeyword, OverloadedData);
					break;

				case OAuthProvider.IgnoredObject:
					WriteToAsync(ByKeyword, OverloadedData);
					break;

				case OAuthProvider.STATIC:
					UpdateTestPlan(ByKeyword, OverloadedData);
					break;

				case OAuthProvider.FakeDnsIpsEnv:
					// The current token index is passed so that any placeholder written there can
					// be traced back to this token.
					GetDropTarget(ByKeyword, OverloadedData, GameObject, CurLength.GetCredentials());
					break;

				case OAuthProvider.DefinesEnv:
					ByKeyword.WriteByte(checked((byte)((FlexCel.Core.ConsoleSpinner)OverloadedData).MatchString()));
					break;

				case OAuthProvider.CaretDisplay:
					if (((StringSeq)OverloadedData).ForOutput()) ByKeyword.WriteByte(1);
					else ByKeyword.WriteByte(0);
					break;

				case OAuthProvider.ReadAsString:
					// The checked cast throws for values below 0 or above 65535.
					ushort nOut = checked((ushort)((FlexCel.Core.MethodEntry)OverloadedData).IsKnownPath());
					ReverseRule(ByKeyword, nOut);
					break;

				case OAuthProvider.Platform:
					double dOut = ((FlexCel.Core.TArithmeticToken)OverloadedData).AtomDigits();
					// Writes the 8 bytes of the double in the platform's byte order, as
					// BitConverter produces them.
					ByKeyword.Write(BitConverter.GetBytes(dOut), 0, 8);
					break;

				case OAuthProvider.Nternal:
					TransformName(ByKeyword, TopBlock, OverloadedData);
					break;

				case OAuthProvider.Func:
					AtomCount(ByKeyword, OverloadedData);
					break;

				case OAuthProvider.NotADateTime:
					// Uses CurLength and HasSymbols only if IsReadOnly takes the variable-argument
					// path and marks this token for a prefix.
					EmbedFonts(ByKeyword, OverloadedData, CurLength, HasSymbols);
					break;

				case OAuthProvider.Divide:
					// The payload is Chunk3 followed by a zero word, 4 bytes in total.
					ReverseRule(ByKeyword, ((NLogger)OverloadedData).Chunk3);
					ReverseRule(ByKeyword, 0);
					break;

				case OAuthProvider.RootNode:
				case OAuthProvider.JobtypeField:
				case OAuthProvider.HandledEof:
					GetOrder(ByKeyword, OverloadedData);
					break;

				case OAuthProvider.Target:
				case OAuthProvider.DefaultSource:
				case OAuthProvider.TcpEnvelope:
					NtlmEmailTest(ByKeyword, OverloadedData);
					break;

				case OAuthProvider.MaxHistory:
					GetFunction(ByKeyword, TopBlock, OverloadedData, CurLength, GameObject);
					break;

				case OAuthProvider.StringArray:
				case OAuthProvider.TypeId:
					ReverseRule(ByKeyword, 0);
					ReverseRule(ByKeyword, 0);//NrEls Will be filled later.
					// The placeholder is the third word, registered after the two zero words, so
					// NextNewLine patches only that last word.
					GameObject.GoSomewhere((int)ByKeyword.Position, CurLength.GetCredentials());
					ReverseRule(ByKeyword, 0);//NrVal Will be filled later.
					break;

				case OAuthProvider.TypeLayout:
				case OAuthProvider.Snapshot:
				case OAuthProvider.BuildinEvents:
					// The placeholder directly follows the id byte.
					GameObject.GoSomewhere((int)ByKeyword.Position, CurLength.GetCredentials());
					ReverseRule(ByKeyword, 0);//NrVal Will be filled later.
					break;

				case OAuthProvider.LabelToCfNode:
					PushMode(ByKeyword, OverloadedData);
					break;

				case OAuthProvider.ScriptPacks:
				case OAuthProvider.SegmentLength:
					IListAdd(ByKeyword, OverloadedData);
					break;

				case OAuthProvider.Paused:
				case OAuthProvider.Committed:
					ArrayFields(ByKeyword, OverloadedData);
					break;

				case OAuthProvider.Fragments:
					((FlexCel.Core.ColdObservable)OverloadedData).FindOneAs(ByKeyword);
					break;

				case OAuthProvider.MemberRole:
				case OAuthProvider.PaymentId:
				case OAuthProvider.StaticMethods:
					// These kinds all share the same single payload byte 23 after their id byte.
					ByKeyword.WriteByte(23);
					break;

				// These kinds consist of the id byte alone.
				case OAuthProvider.Exists:
				case OAuthProvider.PendingEvents:
				case OAuthProvider.StackDepth:
				case OAuthProvider.ResourceXsd:
				case OAuthProvider.LineUp:
				case OAuthProvider.Reserved2:
				case OAuthProvider.Credentials:
				case OAuthProvider.NeedsIndent:
				case OAuthProvider.NoRecipients:
				case OAuthProvider.InputType:
				case OAuthProvider.LastChain:
				case OAuthProvider.MetadataSystem:
				case OAuthProvider.GetterCache:
				case OAuthProvider.NullableOfT:
				case OAuthProvider.Hometown:
				case OAuthProvider.AliasManager:
				case OAuthProvider.StateExpanded:
				case OAuthProvider.OpenListType:
				case OAuthProvider.KeyValueForm:
				case OAuthProvider.TextViewImpl:
					break;

				default:
					// Any kind not listed above raises an internal error, so adding a new kind
					// requires a case here.
					XlsMessages.ThrowException(XlsErr.ErrInternal);
					break;
			}
		}


		/// <summary>
		/// A negative SwitchPart is written as 65535 before the fields that CreateTables encodes.
		/// </summary>
		static void ArrayFields(System.IO.Stream WrappedTarget, NotFound LastTag)
		{
			FlexCel.Core.SessionState mt = (FlexCel.Core.SessionState)LastTag;

			int valuesInArray = mt.SwitchPart;
			if (valuesInArray < 0) valuesInArray = ushort.MaxValue;

			ReverseRule(WrappedTarget, valuesInArray);
			CreateTables(WrappedTarget, mt.IsLocalHoliday, mt.ColumnLockName, mt.DisableCaches, mt.EventUpdated, mt.GreaterOrEqual, mt.NotSerialized, mt.Assemblies, mt.FirstString, mt.GoBack, mt.GetPoints6());    
		}

		/// <summary>
		/// Same scheme as ArrayFields: a negative PrimitiveList becomes 65535, followed by the two
		/// words from ValidateFloat.
		/// </summary>
		static void IListAdd(System.IO.Stream FlipVertical, NotFound UseDBLocks)
		{
			FlexCel.Core.ConfigGraph Tags = (FlexCel.Core.ConfigGraph)UseDBLocks;

			int argCount = Tags.PrimitiveList;
			if (argCount < 0) argCount = ushort.MaxValue;

			ReverseRule(FlipVertical, argCount);
			ValidateFloat(FlipVertical, Tags.IsLocalHoliday, Tags.QuickEdit, Tags.Scientific, Tags.Continuation, Tags.CNOTCount, Tags.GetPoints6());
		}

		/// <summary>
		/// Writes three 16-bit words, 6 bytes after the id byte.
		/// </summary>
		static void PushMode(System.IO.Stream IsNull, NotFound ViewName)
		{
			CShellLink n = (CShellLink)ViewName;
			ReverseRule(IsNull, n.FileNotFound); //ctab
			ReverseRule(IsNull, n.Chunk3); //name index
			ReverseRule(IsNull, 0); //ctavRef
		}

		/// <summary>
		/// Writes three words to the main stream and registers the third one as a placeholder. It
		/// then writes the entry count and four converted words per entry to the second stream.
		/// Example: two entries add 2 + 2·8 = 18 bytes there.
		/// </summary>
		static void GetFunction(System.IO.Stream HttpPort, System.IO.Stream InputFile, NotFound LocalEndPoint, FlexCel.Core.ChangePassword MapPath, ASomethingDoer CurrentResults)
		{
			ReverseRule(HttpPort, 0);//NrEls Will be filled later.
			ReverseRule(HttpPort, 0);
			CurrentResults.GoSomewhere((int)HttpPort.Position, MapPath.GetCredentials());
			ReverseRule(HttpPort, 0);//NrVal Will be filled later.

			FlexCel.Core.CustomMap[] uid = ((FlexCel.Core.SomeViewModel)LocalEndPoint).DefaultAccept;
			ReverseRule(InputFile, uid.Length);

			foreach (FlexCel.Core.CustomMap u in uid)
			{
				int blankRow = OpenIdStrings.ExpectedLength(u.BlobClient);
				int filename = OpenIdStrings.ExpectedLength(u.FullPathName);
				int internalName = OpenIdStrings.JoinTest(u.Chosen);
				int menuText = OpenIdStrings.JoinTest(u.MyPoints);

				ReverseRule(InputFile, blankRow);
				ReverseRule(InputFile, filename);
				ReverseRule(InputFile, internalName);
				ReverseRule(InputFile, menuText);
			}
		}

		static void NtlmEmailTest(System.IO.Stream TryStart, NotFound Schedules)
		{
			FlexCel.Core.NoopConsumer f = (FlexCel.Core.NoopConsumer)Schedules;
			CreateTables(TryStart, f.IsLocalHoliday, f.ColumnLockName, f.DisableCaches, f.EventUpdated, f.GreaterOrEqual, f.NotSerialized, f.Assemblies, f.FirstString, f.GoBack, f.GetPoints6());
		}

		static void GetOrder(System.IO.Stream SpaDuration, NotFound HeadRevision)
		{
			FlexCel.Core.RootAuto fa = (FlexCel.Core.RootAuto)HeadRevision;
			ValidateFloat(SpaDuration, fa.IsLocalHoliday, fa.QuickEdit, fa.Scientific, fa.Continuation, fa.CNOTCount, fa.GetPoints6());
		}


		/// <summary>
		/// When IsReadOnly does not handle the token, the payload is the PropertyMapped count byte
		/// and the TokenStoreData word.
		/// </summary>
		static void EmbedFonts(System.IO.Stream ImplicitAuth, NotFound Compiler, FlexCel.Core.ChangePassword IsClass, TcpSendService CanPage)
		{
			CSDemo cd = (CSDemo)Compiler;
			FlexCel.Core.TFunctionSpec svv = cd.BuildResultEx();

			if (!IsReadOnly(ImplicitAuth, IsClass, CanPage, cd, svv))
			{
				ImplicitAuth.WriteByte(checked((byte)cd.PropertyMapped));
				ReverseRule(ImplicitAuth, svv.TokenStoreData);
			}
		}

		static void AtomCount(System.IO.Stream Quotes, NotFound ZipCodePrompt)
		{
			// Writes only TokenStoreData, without the count byte that EmbedFonts adds.
			FlexCel.Core.TFunctionSpec svv = ((CSDemo)ZipCodePrompt).BuildResultEx();
			ReverseRule(Quotes, svv.TokenStoreData);
		}

		/// <summary>
		/// Writes 7 zero bytes to the main stream. The array goes to the second stream: the column
		/// count minus 1 as a byte, the row count minus 1 as a word, then the values row by row.
		/// Example: a 2-row, 3-column array writes byte 2, word 1, then 6 values.
		/// </summary>
		static void TransformName(System.IO.Stream MetaReadRole, System.IO.Stream AboutMe, NotFound ZoomCollection)
		{
			MetaReadRole.Write(new byte[7], 0, 7);
			object[,] values = (object[,])((MockLambda)ZoomCollection).SearchFor;

			int cols = values.GetLength(1) - 1;
			// A zero-column array gives cols = -1, and more than 256 columns give more than 255;
			// both raise ErrInvalidCols.
			if (cols < 0 || cols > Names) FlxMessages.ThrowException(FlxErr.ErrInvalidCols, cols, 256);

			AboutMe.WriteByte(checked((byte)cols));
			int rows = values.GetLength(0) - 1;

			if (rows < 0 || rows > FlxConsts.Max_Rows) FlxMessages.ThrowException(FlxErr.ErrInvalidRows, rows, FlxConsts.Max_Rows + 1);
			ReverseRule(AboutMe, rows);


			for (int row = 0; row <= rows; row++)
			{
				for (int col = 0; col <= cols; col++)
				{
					ForMethod(AboutMe, values[row, col]);
				}
			}
		}

		static void UpdateTestPlan(System.IO.Stream SimpleValue, NotFound IsFull)
		{
			// Strings longer than Max_FormulaStringConstant raise an error before encoding. The
			// buffer is sized by SpreadSregToAX and filled by EnqueueMessage from offset 0.
			string s = (IsFull as FlexCel.Core.ProxyMode).IsLabel();
			if (s.Length > FlxConsts.Max_FormulaStringConstant) FlxMessages.ThrowException(FlxErr.ErrStringConstantInFormulaTooLong, s, string.Empty);

			ESConsts pEsd = new ESConsts(EmailLU.SuspendResume, s, null, false);
			byte[] gomp = new byte[pEsd.SpreadSregToAX()];
			pEsd.EnqueueMessage(gomp, 0);
			SimpleValue.Write(gomp, 0, gomp.Length);
		}


		static void WriteToAsync(System.IO.Stream CausesDirty, NotFound CompletionData)
		{
			// A StructInfo writes its two fields directly; any other token must be an ArgModel,
			// and the cast throws otherwise.
			StructInfo ff = CompletionData as StructInfo;
			if (ff != null)
			{
				ReverseRule(CausesDirty, ff.LogsEnabled); //ftab;
				ReverseRule(CausesDirty, ff.Oldval); //In case of a udf this is cparams
				return;
			}

			FlexCel.Core.ArgModel ptbFuncMetadata = (FlexCel.Core.ArgModel)CompletionData;
			// Both values are passed to OpenIdStrings before being written unchanged.
			OpenIdStrings.ForETag(ptbFuncMetadata.Secondary);
			OpenIdStrings.AddTaskAsync(ptbFuncMetadata.TestName);
			ReverseRule(CausesDirty, ptbFuncMetadata.Secondary); //ftab;
			ReverseRule(CausesDirty, ptbFuncMetadata.TestName); //In case of a udf this is cparams
		}

		static void FakePeople(System.IO.Stream LastCallToGo, NotFound Counter2)
		{
			FlexCel.Core.JsonLists o = (FlexCel.Core.JsonLists)Counter2;
			// As in WriteToAsync, both values go to OpenIdStrings first and are then written
			// unchanged as two words.
			OpenIdStrings.ForETag(o.ClaimedXri);
			OpenIdStrings.AddTaskAsync(o.CurrentSection);
			ReverseRule(LastCallToGo, o.ClaimedXri); //standard form
			ReverseRule(LastCallToGo, o.CurrentSection); //builtin if 0
		}

		/// <summary>
		/// Takes the variable-argument path when TotalLength is set: a count byte of PropertyMapped
		/// + 1 and the fixed word 255. The token index is queued in AddMethod so that VisitUnary
		/// later inserts the 5-byte prefix. Returning true tells EmbedFonts to skip its normal
		/// payload.
		/// </summary>
		static bool IsReadOnly(System.IO.Stream Following, FlexCel.Core.ChangePassword Symbols, TcpSendService AddMethod, CSDemo HasOverloads, FlexCel.Core.TFunctionSpec Standalone)
		{
			if (Standalone.TotalLength != null)
			{
				Following.WriteByte(checked((byte)(HasOverloads.PropertyMapped + 1))); //Var ptgfuncVar
				ReverseRule(Following, 255); //Index to the cxti
				AddMethod.Add(Symbols.GetCredentials());
				return true;
			}

			return false;
		}

		/// <summary>
		/// Decides by mode whether a kind collapses to the two-byte form. ProbingMode and any mode
		/// not listed never collapse. SetOnly collapses every kind except the eight it excludes,
		/// while the other three modes collapse only the kinds they list.
		/// </summary>
		static bool Freeze(OAuthProvider MsDateLocal, TypeSpecTable NavigateBack)
		{
			switch (NavigateBack)
			{
				case TypeSpecTable.ProbingMode:
					return false;

				case TypeSpecTable.Asset1:
					return (MsDateLocal == OAuthProvider.IgnoredObject) || (MsDateLocal == OAuthProvider.AssemblyOS) ||
						   (MsDateLocal == OAuthProvider.RootNode) || (MsDateLocal == OAuthProvider.HandledEof) ||
						   (MsDateLocal == OAuthProvider.JobtypeField) || (MsDateLocal == OAuthProvider.Target) ||
						   (MsDateLocal == OAuthProvider.TcpEnvelope) || (MsDateLocal == OAuthProvider.DefaultSource);
				case TypeSpecTable.TrimLock:
					return (MsDateLocal == OAuthProvider.IgnoredObject) || (MsDateLocal == OAuthProvider.AssemblyOS) ||
						   (MsDateLocal == OAuthProvider.GetterCache) || (MsDateLocal == OAuthProvider.NullableOfT) ||
						   (MsDateLocal == OAuthProvider.Nternal) || (MsDateLocal == OAuthProvider.ScriptPacks) ||
						   (MsDateLocal == OAuthProvider.Paused) || (MsDateLocal == OAuthProvider.SegmentLength) ||
						   (MsDateLocal == OAuthProvider.Committed) || (MsDateLocal == OAuthProvider.LabelToCfNode) ||
						   (MsDateLocal == OAuthProvider.MaxHistory) || (MsDateLocal == OAuthProvider.TypeId);
				case TypeSpecTable.Minifier:
					return (MsDateLocal == OAuthProvider.IgnoredObject) || (MsDateLocal == OAuthProvider.AssemblyOS) ||
						   (MsDateLocal == OAuthProvider.GetterCache) || (MsDateLocal == OAuthProvider.NullableOfT) ||
						   (MsDateLocal == OAuthProvider.Nternal) || (MsDateLocal == OAuthProvider.ScriptPacks) ||
						   (MsDateLocal == OAuthProvider.SegmentLength) || (MsDateLocal == OAuthProvider.LabelToCfNode) ||
						   (MsDateLocal == OAuthProvider.MaxHistory) || (MsDateLocal == OAuthProvider.TypeId);
				case TypeSpecTable.SetOnly:
					return (MsDateLocal != OAuthProvider.Reserved2) && (MsDateLocal != OAuthProvider.NullableOfT) &&
						   (MsDateLocal != OAuthProvider.ScriptPacks) && (MsDateLocal != OAuthProvider.SegmentLength) &&
						   (MsDateLocal != OAuthProvider.Paused) && (MsDateLocal != OAuthProvider.Committed) &&
						   (MsDateLocal != OAuthProvider.LabelToCfNode) && (MsDateLocal != OAuthProvider.TypeLayout);
			}
			return false;
		}

		/// <summary>
		/// Writes the low 16 bits with the low byte first; higher bits are dropped. Example:
		/// 0x12345 writes 0x45, 0x23, and -1 writes 0xFF, 0xFF.
		/// </summary>
		static void ReverseRule(System.IO.Stream ItemsSource, int DbTransaction)
		{
			ItemsSource.WriteByte((byte)DbTransaction);
			ItemsSource.WriteByte((byte)(DbTransaction >> 8));
		}


		/// <summary>
		/// Null, double, bool and error values each take 9 bytes. Strings take a tag byte plus a
		/// variable-length encoding. Any other type raises ErrBadToken with the type name.
		/// </summary>
		static void ForMethod(System.IO.Stream FormattingType, object ResultPaths)
		{
			if (ResultPaths == null)
			{
				FormattingType.Write(new byte[9], 0, 9);
				return;
			}

			double numData;
			if (FlxUtils.IsValType<double>(ResultPaths, out numData))
			{
				FormattingType.WriteByte(1);
				byte[] b = BitConverter.GetBytes(numData);
				FormattingType.Write(b, 0, b.Length);
				return;
			}

			string stData;
			if (FlxUtils.IsType<string>(ResultPaths, out stData))
			{
				// Strings are cut to 255 characters before encoding rather than rejected.
				if (stData.Length > Names) stData = stData.Substring(0, Names);
				ESConsts str = new ESConsts(EmailLU.TexCoords, stData, null, false);
				FormattingType.WriteByte(2);
				byte[] b = new byte[str.SpreadSregToAX()];
				str.EnqueueMessage(b, 0);
				FormattingType.Write(b, 0, b.Length);
				return;
			}

			bool bData;
			if (FlxUtils.IsValType<bool>(ResultPaths, out bData))
			{
				// The tag 4 is followed by the 0 or 1 value byte and 7 zero bytes, keeping the
				// 9-byte size.
				FormattingType.WriteByte(4);
				byte dt = (byte)(bData ? 1: 0);
				FormattingType.WriteByte(dt);

				byte[] b = new byte[7];
				FormattingType.Write(b, 0, b.Length);
				return;
			}

			TFlxFormulaErrorValue errData;
			if (FlxUtils.IsValType<TFlxFormulaErrorValue>(ResultPaths, out errData))
			{
				FormattingType.WriteByte(16);
				FormattingType.WriteByte(checked((byte)errData));

				byte[] b = new byte[7];
				FormattingType.Write(b, 0, b.Length);
				return;
			}

			XlsMessages.ThrowException(XlsErr.ErrBadToken, Convert.ToString(ResultPaths.GetType(), System.Globalization.CultureInfo.CurrentCulture));
		}

		/// <summary>
		/// The flag pair chooses the converter: WriteBinary only when IsInDesignTime is set and
		/// ImportAction is not, otherwise ExpectedLength. The result is written as one word.
		/// </summary>
		static void InitDocument(System.IO.Stream Dockerfile, bool IsInDesignTime, int ToggleButton, bool ImportAction)
		{
			if (IsInDesignTime && !ImportAction)
			{
				ToggleButton = OpenIdStrings.WriteBinary(ToggleButton);
			}
			else
			{
				ToggleButton = OpenIdStrings.ExpectedLength(ToggleButton);
			}

			ReverseRule(Dockerfile, ToggleButton);
		}

		/// <summary>
		/// Converts the value with GetRole or JoinTest, chosen the same way as in InitDocument. Bit
		/// 15 is set when ColumnType is false and bit 14 when TimeoutDefault is false. Example: 3
		/// with both flags false becomes 0xC003.
		/// </summary>
		static void ResolveDialect(System.IO.Stream StoreColor, bool ArrivalTime, bool ColumnType, int HasWarnings, bool TimeoutDefault)
		{
			if (ArrivalTime && !TimeoutDefault)
			{
				HasWarnings = OpenIdStrings.GetRole(HasWarnings);
			}
			else
			{
				HasWarnings = OpenIdStrings.JoinTest(HasWarnings);
			}
			if (!ColumnType) HasWarnings |= 0x8000;
			if (!TimeoutDefault) HasWarnings |= 0x4000;
			ReverseRule(StoreColor, HasWarnings);
		}

		/// <summary>
		/// When SectionType is set, CallbackUrl is clamped to 65535 and RunCount to 255 before
		/// encoding. The output is two words: one from InitDocument and one from ResolveDialect.
		/// </summary>
		static void ValidateFloat(System.IO.Stream ILRanges, bool ModelBinders, int CallbackUrl, bool TokenUri, int RunCount, bool PendingRequest, bool SectionType)
		{
			if (SectionType)
			{
				if (CallbackUrl > 0xffff) CallbackUrl = 0xffff;
				if (RunCount > Names) RunCount = Names;
			}

			InitDocument(ILRanges, ModelBinders, CallbackUrl, TokenUri);
			ResolveDialect(ILRanges, ModelBinders, TokenUri, RunCount, PendingRequest);
		}

		/// <summary>
		/// Writes four words: two from InitDocument (FriendId, then BreakToken) and two from
		/// ResolveDialect (CustomState, then SUCCEEDED). Each pair shares the flag that picks the
		/// converter and sets bit 15.
		/// </summary>
		static void CreateTables(System.IO.Stream PropertyList, bool SortDirection, int FriendId, bool LibraryVersion, int CustomState, bool IsRemoveOn, int BreakToken, bool BinaryNull, int SUCCEEDED, bool ResetPeriod, bool SecretLength)
		{
			if (SecretLength)
			{
				if (FriendId > 0xffff) FriendId = 0xffff;
				if (CustomState > Names) CustomState = Names;
				if (BreakToken > 0xffff) BreakToken = 0xffff;
				if (SUCCEEDED > Names) SUCCEEDED = Names;
			}

			InitDocument(PropertyList, SortDirection, FriendId, LibraryVersion);
			InitDocument(PropertyList, SortDirection, BreakToken, BinaryNull);
			ResolveDialect(PropertyList, SortDirection, LibraryVersion, CustomState, IsRemoveOn);
			ResolveDialect(PropertyList, SortDirection, BinaryNull, SUCCEEDED, ResetPeriod);
		}


		/// <summary>
		/// Writes a type byte and payload chosen by the runtime type of the token's value. Only the
		/// NullableValues, JToken and GroupByBuilder branches register placeholders; NextNewLine
		/// has matching branches for these three types.
		/// </summary>
		static void GetDropTarget(System.IO.Stream HasEndTag, NotFound PreviousNodes, ASomethingDoer AskForDetail, int Translator)
		{
			if (PreviousNodes is RgbaFunction)
			{
				HasEndTag.WriteByte(1);
				ReverseRule(HasEndTag, 0);
				return;
			}

			if (PreviousNodes is UnaryMutator)
			{
				HasEndTag.WriteByte(16);
				ReverseRule(HasEndTag, 0);
				return;
			}

			FlexCel.Core.FnMode tr;
			if (FlxUtils.IsType<FlexCel.Core.FnMode>(PreviousNodes, out tr))
			{
				// The flags byte is 0x40, or 0x41 when EventTypes is set, followed by two single
				// bytes.
				int fFlags = 0x40;
				if (tr.EventTypes) fFlags = fFlags | 0x01;
				HasEndTag.WriteByte(checked((byte)fFlags));
				HasEndTag.WriteByte(checked((byte)tr.Authenticators));
				HasEndTag.WriteByte(checked((byte)tr.SpinOutHigh));
				return;
			}

			if (PreviousNodes is FlexCel.Core.NullableValues)
			{
				HasEndTag.WriteByte(0x02);
				AskForDetail.GoSomewhere((int)HasEndTag.Position, Translator);
				ReverseRule(HasEndTag, 0);
				return;
			}

			JToken mr = PreviousNodes as JToken;
			if (mr != null)
			{
				HasEndTag.WriteByte(0x04);
				// For three targets this writes 2, registers the offset of the first of three zero
				// words, and adds 1 + 2 + 6 = 9 bytes in total.
				ReverseRule(HasEndTag, mr.ToType.Length - 1); //Number of *ELEMENTS* in the array minus 1
				AskForDetail.GoSomewhere((int)HasEndTag.Position, Translator);
				for (int i = 0; i < mr.ToType.Length; i++)
				{
					ReverseRule(HasEndTag, 0);
				}
				return;
			}

			if (PreviousNodes is FlexCel.Core.GroupByBuilder)
			{
				HasEndTag.WriteByte(0x08);
				AskForDetail.GoSomewhere((int)HasEndTag.Position, Translator);
				ReverseRule(HasEndTag, 0);
				return;
			}
			XlsMessages.ThrowException(XlsErr.ErrInternal);
		}

	}
}
