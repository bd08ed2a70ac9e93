using System;
using System.Collections.Generic;
using System.Linq;
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Holds the collaborators for one chart read. Every field is readonly and set in the
	/// constructor, and every reader method shares the same EventReaderId position, so an instance
	/// walks one element stream from start to end and its methods cannot be called out of order.
	/// </summary>
	internal class ItemDto
	{
		/// <summary>
		/// Workbook consulted by MinPowers: its RecoveryMode and ErrorActions decide whether an
		/// unparsable series formula throws, and it is passed to the formula tokenizer.
		/// </summary>
		[Borrower]
		private readonly ExcelFile TokenString;
		/// <summary>
		/// Supplies every element name, attribute value and end-tag check; all reader methods
		/// advance this one object, which is why a reader must consume its whole element before its
		/// caller reads the next child.
		/// </summary>
		[Borrower]
		private readonly LeafNestTypeEx EventReaderId;
		/// <summary>
		/// Provides the formula context for MinPowers through ScenarioSetup, the print settings
		/// through MovePosition, and resolves userShapes references through MixinImportant.
		/// </summary>
		[Borrower]
		private readonly GeneralAdorner CharSetMask;
		/// <summary>
		/// Receives spPr content through SetAll and txPr or rich content through GetLastLine, so no
		/// shape or text property is parsed in this class.
		/// </summary>
		[Borrower]
		private readonly DynamicProxy TwoFactorApp;
		/// <summary>
		/// Copied from EventReaderId.ApiKey in the constructor; only its AllNodes is used, when
		/// AddFunction calls OnCancel.
		/// </summary>
		[Borrower]
		private readonly SetReader Tracks;
		/// <summary>
		/// Passed together with OpenAlways to MixinImportant when a userShapes element is read.
		/// </summary>
		[Borrower]
		private readonly DatePrompt RemoteName;
		/// <summary>
		/// Version number from the caller, forwarded to the ETagDto tokenizer in MinPowers and to
		/// MixinImportant in OpenFileMethod.
		/// </summary>
		private readonly int OpenAlways;

		/// <summary>
		/// Only stores references; Tracks is taken from eventReader.ApiKey here, so eventReader
		/// must already expose it when the reader is built.
		/// </summary>
		internal ItemDto(LeafNestTypeEx eventReader, ExcelFile xls, GeneralAdorner r, DynamicProxy convert, DatePrompt cache, int version)
		{
			EventReaderId = eventReader;
			Tracks = EventReaderId.ApiKey;
			TokenString = xls;
			CharSetMask = r;
			TwoFactorApp = convert;
			RemoteName = cache;
			OpenAlways = version;
		}

		/// <summary>
		/// Entry point. OnCancel opens the part named by group using Tracks.AllNodes, then
		/// top-level elements are taken while ReleaseLock returns true; only chartSpace is read,
		/// through ReadInto, and any other element goes to TestNullValue. CheckXMLState runs once
		/// after the loop ends.
		/// </summary>
		internal void AddFunction(string group, CommonTypes globs)
		{
			EventReaderId.OnCancel(group, Tracks.AllNodes, false);
			while (EventReaderId.ReleaseLock())
			{

				switch (EventReaderId.EnqueueEvents())
				{
					case "chartSpace":
						ReadInto(globs);
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
			}
			// Called after the loop stops, so it sees the reader at the end of the part.
			EventReaderId.CheckXMLState();
		}

		/// <summary>
		/// Reads the chartSpace element into globs. Each recognised child goes to a dedicated
		/// reader that writes one member of globs, so a child that appears twice replaces what the
		/// first occurrence wrote.
		/// </summary>
		public void ReadInto(CommonTypes globs)
		{
			// Default style number; it stays 2 when no style child is present, and CheckIdle
			// overwrites it otherwise, using 2 again when that element lacks val.
			globs.FileIsDirty = 2;
			// Empty-element guard shared by the container readers: with ConsumedData set no child
			// is read and globs keeps only the style default written just above.
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			// The end tag is captured before ReleaseLock moves forward, because the loop below
			// stops only when TestTwoEs reports this same tag.
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			// Each pass takes one child name and lets the matching reader consume that whole child
			// before the next TestTwoEs check.
			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "date1904":
						globs.WordNavigator = ParseOn();
						break;
					case "lang":
						GetQueryAsync(globs);
						break;
					case "roundedCorners":
						globs.PropertiesFile = ParseOn();
						break;
					// The namespace-qualified style name and the plain one both reach CheckIdle,
					// so either form sets the same style number.
					case "http://schemas.microsoft.com/office/drawing/2007/8/2/chart:style":
					case "style":
						CheckIdle(globs);
						break;
					case "clrMapOvr":
						ClearDirtyFlag(globs);
						break;
					case "pivotSource":
						IsSafeFilePath(globs);
						break;
					case "protection":
						CreateRequest(globs);
						break;
					case "chart":
						// A new MvxWpfSetup is assigned before ConfigureProxy fills it, so a
						// second chart element replaces the first rather than merging into it.
						globs.AddMore = new MvxWpfSetup();
						ConfigureProxy(globs.AddMore);
						break;
					case "spPr":
						// The chart-space spPr and txPr are written straight into globs through
						// out parameters, so each occurrence builds a new object.
						GetEpochRecord(out globs.CachedLength);
						break;
					case "txPr":
						StubBundle(out globs.IsMemory);
						break;
					case "externalData":
						// IsSameDate passes the externalData element to TestNullValue and stores
						// nothing in globs.
						IsSameDate(globs);
						break;
					case "printSettings":
						X86Module(globs);
						break;
					case "userShapes":
						OpenFileMethod(globs);
						break;
					case "extLst":
						HashPublicKey(globs);
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
		}

		/// <summary>
		/// Boolean reader shared by every on/off child: WriteValue gets true as its fallback, so an
		/// element with no val attribute gives true; TextSpecBasics follows as in every
		/// single-value reader.
		/// </summary>
		private bool ParseOn()
		{
			bool ret = EventReaderId.WriteValue("val", true);
			EventReaderId.TextSpecBasics();
			return ret;
		}

		/// <summary>
		/// Double reader with 0 as the fallback, used for plain numbers such as layout x, y, w and
		/// h, axis min and max, logBase, trendline forward and backward, and thickness.
		/// </summary>
		private double WithDefault()
		{
			double ret = EventReaderId.CheckDisposed("val", 0);
			EventReaderId.TextSpecBasics();
			return ret;
		}

		/// <summary>
		/// Long reader with 0 as the fallback, used for indices and ids such as idx, axId, crossAx,
		/// order and tick skips.
		/// </summary>
		private long GetValueType()
		{
			long ret = EventReaderId.TestContains("val", 0);
			EventReaderId.TextSpecBasics();
			return ret;
		}

		/// <summary>
		/// Int reader with 0 as the fallback; the rotation and perspective readers clamp its result
		/// afterwards, and the pie readers store it unchanged.
		/// </summary>
		private int RemoveItemRec()
		{
			int ret = EventReaderId.TestDbMetadata("val", 0);
			EventReaderId.TextSpecBasics();
			return ret;
		}

		/// <summary>
		/// Turns a whole-number percentage into a fraction: val 25 gives 0.25, and a missing val
		/// gives 0 / 100 = 0.
		/// </summary>
		private double ApiTaskAsync()
		{
			double ret = EventReaderId.CheckDisposed("val", 0) / 100d;
			EventReaderId.TextSpecBasics();
			return ret;
		}

		/// <summary>
		/// Like ApiTaskAsync, but the caller's fallback is divided too: TestMoveTo(75) with no val
		/// gives 75 / 100 = 0.75.
		/// </summary>
		private double TestMoveTo(int def)
		{
			double ret = EventReaderId.CheckDisposed("val", def) / 100d;
			EventReaderId.TextSpecBasics();
			return ret;
		}

		/// <summary>
		/// Gap widths and gap depths fall back to 150, so an element with no val yields 1.5.
		/// </summary>
		private double ReadGapPercent()
		{
			return TestMoveTo(150);
		}

		/// <summary>
		/// Stores the lang value as the raw attribute string, with no check of its form.
		/// </summary>
		private void GetQueryAsync(CommonTypes globs)
		{
			globs.CurrentOffset = EventReaderId.GetAttribute("val");
			EventReaderId.TextSpecBasics();
		}


		/// <summary>
		/// Style number with 2 as its fallback, the same value ReadInto writes before any child is
		/// read.
		/// </summary>
		private void CheckIdle(CommonTypes globs)
		{
			globs.FileIsDirty = EventReaderId.TestDbMetadata("val", 2);
			EventReaderId.TextSpecBasics();
		}

		/// <summary>
		/// Reads a colour-map override. The twelve attributes sit on the element itself, so they
		/// are read before the empty check; each is converted by DynamicProxy.SetSpherical into a
		/// new IntRect, which replaces any earlier override as a whole. Among the children only
		/// extLst is kept.
		/// </summary>
		private void ClearDirtyFlag(CommonTypes globs)
		{
			globs.TypeRole = new IntRect();
			globs.TypeRole.SzArray = DynamicProxy.SetSpherical(EventReaderId.GetAttribute("bg1"));
			globs.TypeRole.TagList = DynamicProxy.SetSpherical(EventReaderId.GetAttribute("tx1"));
			globs.TypeRole.Families = DynamicProxy.SetSpherical(EventReaderId.GetAttribute("bg2"));
			globs.TypeRole.TOffset = DynamicProxy.SetSpherical(EventReaderId.GetAttribute("tx2"));
			globs.TypeRole.NoCheckpoints = DynamicProxy.SetSpherical(EventReaderId.GetAttribute("accent1"));
			globs.TypeRole.Successors = DynamicProxy.SetSpherical(EventReaderId.GetAttribute("accent2"));
			globs.TypeRole.Offline = DynamicProxy.SetSpherical(EventReaderId.GetAttribute("accent3"));
			globs.TypeRole.RPCBatchByte = DynamicProxy.SetSpherical(EventReaderId.GetAttribute("accent4"));
			globs.TypeRole.SourceSpec = DynamicProxy.SetSpherical(EventReaderId.GetAttribute("accent5"));
			globs.TypeRole.CbSyms = DynamicProxy.SetSpherical(EventReaderId.GetAttribute("accent6"));
			globs.TypeRole.Transformers = DynamicProxy.SetSpherical(EventReaderId.GetAttribute("hlink"));
			globs.TypeRole.AADGroups = DynamicProxy.SetSpherical(EventReaderId.GetAttribute("folHlink"));
			// An override with no children has already stored all twelve mappings by this point,
			// so returning here loses nothing.
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "extLst":
						// TypeDefProps.GetViewFolder reads the extension list through a
						// SparkleFetcher over the same reader and fills YieldBlock in place
						// through ref.
						TypeDefProps.GetViewFolder(ref globs.TypeRole.YieldBlock, new SparkleFetcher(EventReaderId));
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
		}

		/// <summary>
		/// Reads pivotSource. The DebugPort object is created only after the empty check, so an
		/// empty element leaves whatever globs.DebugPort held before; name is read as element text
		/// and fmtId as an int with 0 as the fallback.
		/// </summary>
		private void IsSafeFilePath(CommonTypes globs)
		{
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			globs.DebugPort = new DifferentItem();
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "name":
						globs.DebugPort.SqlDbType = EventReaderId.EqualityEnum();
						break;
					case "fmtId":
						globs.DebugPort.StateComplete = EventReaderId.TestDbMetadata("val", 0);
						EventReaderId.TextSpecBasics();
						break;
					case "extLst":
						// As with the colour map, the extension list is handed to
						// TypeDefProps.GetViewFolder, which writes into DebugPort.Class through
						// ref.
						TypeDefProps.GetViewFolder(ref globs.DebugPort.Class, new SparkleFetcher(EventReaderId));
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
		}

		/// <summary>
		/// Reads the protection element into a new LessEngine holding five flags; each flag goes
		/// through ParseOn, so a child present without val counts as true, and a flag whose child
		/// is absent keeps the LessEngine default.
		/// </summary>
		private void CreateRequest(CommonTypes globs)
		{
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			globs.MetadataSystem = new LessEngine();
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "chartObject":
						globs.MetadataSystem.ThirdEvent = ParseOn();
						break;
					case "data":
						globs.MetadataSystem.SyncingUp = ParseOn();
						break;
					case "formatting":
						globs.MetadataSystem.MoreData = ParseOn();
						break;
					case "selection":
						globs.MetadataSystem.NumFails = ParseOn();
						break;
					case "userInterface":
						globs.MetadataSystem.FinishButton = ParseOn();
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
		}

		/// <summary>
		/// Reads an spPr element. It always builds a fresh object with its nested TShapeProperties
		/// and TShapeOptionList already in place, so SetAll receives a complete chain;
		/// TypeInference is passed here, against the choice SetConstraints makes.
		/// </summary>
		private void GetEpochRecord(out TObjectProperties ico)
		{
			ico = new TObjectProperties();
			ico.TcpPortJson = new TShapeProperties();
			ico.TcpPortJson.ShapeOptions = new TShapeOptionList();
			TwoFactorApp.SetAll(ico, ArraySeq_float.TypeInference);
		}

		/// <summary>
		/// ref variant used for data labels: an existing object is kept and only null links are
		/// filled, so properties gathered earlier survive. forEventLine, fed from DoSerialize's
		/// needTime, selects TForEventRecordScope instead of TypeInference.
		/// </summary>
		private void SetConstraints(ref TObjectProperties ico, bool forEventLine)
		{
			if (ico == null) ico = new TObjectProperties();
			if (ico.TcpPortJson == null) ico.TcpPortJson = new TShapeProperties();
			if (ico.TcpPortJson.ShapeOptions == null) ico.TcpPortJson.ShapeOptions = new TShapeOptionList();
			ArraySeq_float type;
			if (forEventLine) type = ArraySeq_float.TForEventRecordScope;
			else type = ArraySeq_float.TypeInference;
			TwoFactorApp.SetAll(ico, type);
		}

		/// <summary>
		/// Reads a txPr element into a new ProcSymMips through GetLastLine, with null as its second
		/// argument.
		/// </summary>
		private void StubBundle(out ProcSymMips text)
		{
			text = new ProcSymMips();
			TwoFactorApp.GetLastLine(ref text, null);
		}


		//Ignore for now
		private void IsSameDate(CommonTypes globs)
		{
			// The externalData element reaches TestNullValue, the same handling as any
			// unrecognised child.
			EventReaderId.TestNullValue();
		}


		/// <summary>
		/// Print settings are produced by CharSetMask.MovePosition; this method makes no call on
		/// EventReaderId itself.
		/// </summary>
		private void X86Module(CommonTypes globs)
		{
			globs.IntOff = CharSetMask.MovePosition();
		}

		/// <summary>
		/// Reads a userShapes reference: the id attribute comes through BoundLerp, and
		/// MixinImportant resolves it together with RemoteName and OpenAlways into the new
		/// VerFEMajor before TextSpecBasics closes the element.
		/// </summary>
		private void OpenFileMethod(CommonTypes globs)
		{
			globs.VerFEMajor = new ListBlobEntry();
			CharSetMask.MixinImportant(RemoteName, OpenAlways, EventReaderId.BoundLerp("id"), globs.VerFEMajor);
			EventReaderId.TextSpecBasics();
		}

		private void HashPublicKey(CommonTypes globs)
		{
			// The chart-space extension list is passed to TypeDefProps.GetViewFolder, which writes
			// globs.DefSym through ref.
			TypeDefProps.GetViewFolder(ref globs.DefSym, new SparkleFetcher(EventReaderId));
		}

		/// <summary>
		/// Reads the chart element into the object ReadInto created. Each child fills one field of
		/// fabricWorkspace; title, view3D, walls, plotArea and legend have their own readers, and
		/// the three wall elements share CloseInternal with different targets.
		/// </summary>
		internal void ConfigureProxy(MvxWpfSetup fabricWorkspace)
		{
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "title":
						// HitTestCore yields null for an empty title element, so CbFrame can be
						// null even when a title tag was present.
						HitTestCore(out fabricWorkspace.CbFrame);
						break;
					case "autoTitleDeleted":
						fabricWorkspace.SomeProp = ParseOn();
						break;
					case "pivotFmts":
						TestNotRegex(out fabricWorkspace.EmptySelection);
						break;
					case "view3D":
						GetBoundaries(out fabricWorkspace.ShowScheduled);
						break;
					case "floor":
						// floor, sideWall and backWall use the same reader and differ only in the
						// field they fill.
						CloseInternal(out fabricWorkspace.NoAttributes);
						break;
					case "sideWall":
						CloseInternal(out fabricWorkspace.Encodings);
						break;
					case "backWall":
						CloseInternal(out fabricWorkspace.Filter1);
						break;
					case "plotArea":
						SimpleFieldGet(out fabricWorkspace.ThenExpr);
						break;
					case "legend":
						CreateHmac(out fabricWorkspace.IMPLICIT);
						break;
					case "plotVisOnly":
						fabricWorkspace.FrameReg = ParseOn();
						break;
					case "dispBlanksAs":
						// dispBlanksAs goes through ReadCode, which maps an unknown value to the
						// same result as "zero".
						fabricWorkspace.VariableRole = ReadCode();
						break;
					case "showDLblsOverMax":
						fabricWorkspace.ReqArity = ParseOn();
						break;
					case "extLst":
						// Chart-level extensions are read by the MvxWpfSetup object itself through
						// CheckSwitch on a SparkleFetcher.
						fabricWorkspace.CheckSwitch(new SparkleFetcher(EventReaderId));
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
		}

		/// <summary>
		/// Reads a title. The out value is null for an empty element and a new MD5Hash otherwise,
		/// created only after ReleaseLock succeeds; tx, layout, overlay, spPr and txPr each fill
		/// one field.
		/// </summary>
		private void HitTestCore(out MD5Hash tgtSrc)
		{
			tgtSrc = null;
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			tgtSrc = new MD5Hash();


			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "tx":
						SimpleParseAt(out tgtSrc.ShouldRecover);
						break;
					case "layout":
						WriteSymbol(out tgtSrc.SystemVersion);
						break;
					case "overlay":
						tgtSrc.MandatorySize = ParseOn();
						break;
					case "spPr":
						GetEpochRecord(out tgtSrc.BottomPt);
						break;
					case "txPr":
						StubBundle(out tgtSrc.Redirect302);
						break;
					case "extLst":
						tgtSrc.ReadLocals(new SparkleFetcher(EventReaderId));
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
		}

		/// <summary>
		/// Reads a tx element that holds either a strRef or rich text; both fields can be set if
		/// both children appear, and an empty tx gives null.
		/// </summary>
		private void SimpleParseAt(out JsonFormatter wrapped)
		{
			wrapped = null;
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			wrapped = new JsonFormatter();


			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "strRef":
						CoalesceTest(out wrapped.HeaderAlign);
						break;
					case "rich":
						AllProperties(out wrapped.ScopedQueue);
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
		}

		/// <summary>
		/// Reads a strRef: the formula text in f is parsed by MinPowers and the cached strings by
		/// IsEndToken; an empty element gives null.
		/// </summary>
		private void CoalesceTest(out StringLower strRef)
		{
			strRef = null;
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();

			if (!EventReaderId.ReleaseLock())
				return;

			strRef = new StringLower();


			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "f":
						MinPowers(out strRef.BInheritHandle);
						break;
					case "strCache":
						IsEndToken(out strRef.CredUi32);
						break;
					case "extLst":
						strRef.AssignNoValue(new SparkleFetcher(EventReaderId));
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
		}

		/// <summary>
		/// Parses the text of an f element as a formula. The token string for fmStartFormula is
		/// prepended to the raw text before it goes to ETagDto together with the workbook and
		/// OpenAlways.
		/// </summary>
		private void MinPowers(out QueryMessage fFormula)
		{
			string formula = EventReaderId.EqualityEnum();

			fFormula = new QueryMessage();

			// True only when the workbook is not in recovery mode and ErrorOnXlsxInvalidFormula is
			// set; in recovery mode a parse failure never leaves this method.
			bool recalcFormulas = !TokenString.RecoveryMode && ((TokenString.ErrorActions & TExcelFileErrorActions.ErrorOnXlsxInvalidFormula) != 0);
			ETagDto tk = new ETagDto(TokenString, OpenAlways, true, TFormulaMessages.TokenString(TFormulaToken.fmStartFormula) + formula, recalcFormulas, false);
			// RequestRead gets the context from CharSetMask.ScenarioSetup, and it must run before
			// ResolveAll.
			tk.RequestRead(CharSetMask.ScenarioSetup());

			// A formula that cannot be parsed aborts the chart load only when errors were asked
			// for; otherwise the catch branch stores a substitute expression in its place.
			try
			{
				tk.ResolveAll();
				fFormula.Compiler = tk.FindImpl();
			}
			catch (FlexCelException)
			{
				if (recalcFormulas) throw;
				fFormula.Compiler = new CommandScript(BadJob2.TestUseSsl<IsTypeFunction>());
			}
		}

		/// <summary>
		/// Reads a string cache. Unlike most readers it creates its result before the empty check,
		/// so the out value is never null. The ptCount child is passed over: the array length is
		/// the number of pt elements actually read, in document order.
		/// </summary>
		private void IsEndToken(out FirstChrome ptCount)
		{
			ptCount = new FirstChrome();
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			List<MonoSymbolFile> pts = new List<MonoSymbolFile>();

			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "ptCount":
						EventReaderId.TestNullValue();
						break;
					case "pt":
						{
							// The point is added to the list before TryDestruct fills it, so a pt
							// that turns out empty still takes a slot with only its idx set.
							pts.Add(new MonoSymbolFile());
							TryDestruct(pts[pts.Count - 1]);
						}
						break;
					case "extLst":
						ptCount.AddRange(new SparkleFetcher(EventReaderId));
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}

			// Stored even when no pt was read, giving an empty array rather than null.
			ptCount.CurToken = pts.ToArray();
		}

		/// <summary>
		/// Reads one cached point: idx is an attribute, so it is read before the empty check and
		/// survives an empty pt; the value comes from the text of the v child.
		/// </summary>
		private void TryDestruct(MonoSymbolFile value)
		{
			value.SkillMode = EventReaderId.TestContains("idx", 0);
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "v":
						value.LabelWidth = EventReaderId.EqualityEnum();
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
		}

		/// <summary>
		/// Reads rich text the same way StubBundle reads txPr, into a fresh ProcSymMips through
		/// GetLastLine.
		/// </summary>
		private void AllProperties(out ProcSymMips v)
		{
			v = new ProcSymMips();
			TwoFactorApp.GetLastLine(ref v, null);
		}




		/// <summary>
		/// Reads a layout element; the result is null for an empty element and otherwise holds an
		/// optional manual layout plus extensions.
		/// </summary>
		private void WriteSymbol(out NoOpLogger manualLayout)
		{
			manualLayout = null;
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			manualLayout = new NoOpLogger();


			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "manualLayout":
						IsInside(out manualLayout.NoInputHint);
						break;
					case "extLst":
						manualLayout.IsWhitespace(new SparkleFetcher(EventReaderId));
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
		}

		/// <summary>
		/// Reads manualLayout. The result is created before the empty check, so it is never null.
		/// Positions x and y and sizes w and h are doubles with 0 as the fallback; each has a mode
		/// read by IsUnresolved, and layoutTarget is read by SubscribeCore.
		/// </summary>
		private void IsInside(out UrlFixture m)
		{
			m = new UrlFixture();
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "layoutTarget":
						m.FloatingWindow = SubscribeCore();
						break;
					case "xMode":
						m.KnownTypeCode = IsUnresolved();
						break;
					case "yMode":
						m.DefaultEndTime = IsUnresolved();
						break;
					case "wMode":
						m.Nanoseconds = IsUnresolved();
						break;
					case "hMode":
						m.OriginalColor = IsUnresolved();
						break;
					case "x":
						m.KnownTypeTable = WithDefault();
						break;
					case "y":
						m.PluginName = WithDefault();
						break;
					case "w":
						m.Misuse = WithDefault();
						break;
					case "h":
						m.Renderer = WithDefault();
						break;
					case "extLst":
						m.ReadVersion(new SparkleFetcher(EventReaderId));
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
		}

		/// <summary>
		/// Maps layoutTarget: only "inner" gives IteratorClass; "outer" and any other value give
		/// CorFunction.
		/// </summary>
		private ElementRule SubscribeCore()
		{
			string val = EventReaderId.GetAttribute("val");
			EventReaderId.TextSpecBasics();
			switch (val)
			{
				case "inner": return ElementRule.IteratorClass;
				case "outer": return ElementRule.CorFunction;
				default: return ElementRule.CorFunction;
			}
		}

		/// <summary>
		/// Maps a layout mode: "edge" gives LuisResultKey, while "factor" and any other value give
		/// OldProxy.
		/// </summary>
		private FirstEnum IsUnresolved()
		{
			string val = EventReaderId.GetAttribute("val");
			EventReaderId.TextSpecBasics();
			switch (val)
			{
				case "edge": return FirstEnum.LuisResultKey;
				case "factor": return FirstEnum.OldProxy;
				default: return FirstEnum.OldProxy;
			}
		}

		/// <summary>
		/// Reads pivotFmts; NoMutex must already hold a list when Input1CheckerB is constructed,
		/// because OpenDefault adds to it without a null check.
		/// </summary>
		private void TestNotRegex(out Input1CheckerB pivotFmts)
		{
			pivotFmts = null;
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			pivotFmts = new Input1CheckerB();
			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "pivotFmt":
						OpenDefault(pivotFmts.NoMutex);
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
		}


		/// <summary>
		/// Reads one pivotFmt. The entry is added to the list only after the empty check, so an
		/// empty pivotFmt adds nothing, unlike the chart-group readers, which add first.
		/// </summary>
		private void OpenDefault(List<Resizer> pivotFmts)
		{
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			var pivotFmt = new Resizer();
			pivotFmts.Add(pivotFmt);

			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "idx":
						pivotFmt.Bearer = GetValueType();
						break;
					case "spPr":
						GetEpochRecord(out pivotFmt.UsedNonces);
						break;
					case "txPr":
						StubBundle(out pivotFmt.NonVariant);
						break;
					case "marker":
						OnRowDeleted(out pivotFmt.NewProxy);
						break;
					case "dLbl":
						LoadModules(out pivotFmt.Bubbles);
						break;
					case "extLst":
						pivotFmt.BuildLambda(new SparkleFetcher(EventReaderId));
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
		}

		/// <summary>
		/// Reads a marker. The result is null for an empty element; symbol sets both the marker
		/// type and the auto flag in one call, and size is clamped by Compatible.
		/// </summary>
		private void OnRowDeleted(out MemberGetter m)
		{
			m = null;
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			m = new MemberGetter();

			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "symbol":
						// CloseHandle returns the type and reports "auto" through its out
						// argument, so one symbol child fills both fields.
						m.Coefficient = CloseHandle(out m.BReserved);
						break;
					case "size":
						m.OutputValues = Compatible();
						break;
					case "spPr":
						GetEpochRecord(out m.RepeatPattern);
						break;
					case "extLst":
						m.GetCursorPos(new SparkleFetcher(EventReaderId));
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
		}

		/// <summary>
		/// Maps the marker symbol. "auto" is the only value that sets the flag; it returns None,
		/// like an unknown value, so callers must check the flag to tell the two apart.
		/// </summary>
		private TChartMarkerType CloseHandle(out bool auto)
		{
			auto = false;
			string val = EventReaderId.GetAttribute("val");
			EventReaderId.TextSpecBasics();
			switch (val)
			{
				case "circle": return TChartMarkerType.Circle;
				case "dash": return TChartMarkerType.StandardDeviation;
				case "diamond": return TChartMarkerType.Diamond;
				case "dot": return TChartMarkerType.DowJones;
				case "none": return TChartMarkerType.None;
				case "picture":
					return TChartMarkerType.Image;

				case "plus":
					return TChartMarkerType.Plus;

				case "square": return TChartMarkerType.Square;
				case "star": return TChartMarkerType.Star;
				case "triangle": return TChartMarkerType.Triangle;
				case "x": return TChartMarkerType.X;
				case "auto": auto = true; return TChartMarkerType.None;
				default: return TChartMarkerType.None;
			}
		}

		/// <summary>
		/// Marker size with 5 as the fallback: 0 also becomes 5, then the result is clamped to
		/// 2..72, so val 1 gives 2, val 100 gives 72 and val 7 stays 7.
		/// </summary>
		private int Compatible()
		{
			int ret = EventReaderId.TestDbMetadata("val", 5);
			EventReaderId.TextSpecBasics();
			if (ret == 0) ret = 5;
			if (ret < 2) ret = 2;
			if (ret > 72) ret = 72;
			return ret;
		}

		/// <summary>
		/// Reads one data label. The result is null for an empty element. idx, delete, layout and
		/// tx are handled here, and every other child goes to DoSerialize, which writes the shared
		/// label settings into Thisadjust.ConfirmSend with needTime false.
		/// </summary>
		private void LoadModules(out ParameterBase dLbl)
		{
			dLbl = null;
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			dLbl = new ParameterBase();


			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "idx":
						dLbl.Rethrow = GetValueType();
						break;
					case "delete":
						dLbl.ShowCmd = ParseOn();
						break;
					case "layout":
						WriteSymbol(out dLbl.Thisadjust.QnaInfo);
						break;
					case "tx":
						SimpleParseAt(out dLbl.Thisadjust.QueueDisabled);
						break;
					case "extLst":
						NewTriggerId(dLbl);
						break;
					default:
						// The shared settings block is passed by ref, so each child updates the
						// same object instead of replacing it.
						DoSerialize(ref dLbl.Thisadjust.ConfirmSend, false);
						break;
				}
		}

		/// <summary>
		/// Handles the label settings shared by dLbl, dLbls and the label extensions; the name
		/// comes from FindProcedure rather than EnqueueEvents, and needTime is forwarded only to
		/// SetConstraints for spPr.
		/// </summary>
		private void DoSerialize(ref FocusHelper group, bool needTime)
		{
			switch (EventReaderId.FindProcedure())
			{
				case "numFmt":
					WriteRawValue(out group.CursorZoom);
					break;
				case "spPr":
					// SetConstraints keeps an existing shape object, so an spPr met in an
					// extension adds to the one from the main element.
					SetConstraints(ref group.Isflat32, needTime);
					break;
				case "txPr":
					StubBundle(out group.Digested);
					break;
				case "dLblPos":
					group.NoSubject = VerifyState();
					break;
				case "showLegendKey":
					group.AnalyzedMethod = ParseOn();
					break;
				case "showVal":
					group.DefaultSchema = ParseOn();
					break;
				case "showCatName":
					group.CurrentResult = ParseOn();
					break;
				case "showSerName":
					group.VariableA = ParseOn();
					break;
				case "showPercent":
					group.DisplayOrder = ParseOn();
					break;
				case "showBubbleSize":
					group.CopyIdElement = ParseOn();
					break;
				case "separator":
					group.ImATeapot = EventReaderId.EqualityEnum();
					break;
				case "showDataLabelsRange":
					group.WebLink = ParseOn();
					break;
				default:
					EventReaderId.TestNullValue();
					break;
			}
		}

		/// <summary>
		/// Maps dLblPos; any value not in the nine listed gives ArgType.
		/// </summary>
		private BinderNarc VerifyState()
		{
			string val = EventReaderId.GetAttribute("val");
			EventReaderId.TextSpecBasics();
			switch (val)
			{
				case "bestFit": return BinderNarc.Timers;
				case "b": return BinderNarc.ILanguage;
				case "ctr": return BinderNarc.CursorZoomPan;
				case "inBase": return BinderNarc.TheResource;
				case "inEnd": return BinderNarc.ReceivePort;
				case "l": return BinderNarc.XmlnsProperty;
				case "outEnd": return BinderNarc.Filter4;
				case "r": return BinderNarc.ClaimedIdLabel;
				case "t": return BinderNarc.Customers;
				default: return BinderNarc.ArgType;
			}
		}

		/// <summary>
		/// Reads numFmt attributes: formatCode as a string and sourceLinked with false as the
		/// fallback, then TextSpecBasics.
		/// </summary>
		private void WriteRawValue(out NoiseData ret)
		{
			ret.MatchRegex = EventReaderId.GetAttribute("formatCode");
			ret.MainBox = EventReaderId.WriteValue("sourceLinked", false);
			EventReaderId.TextSpecBasics();
		}

		/// <summary>
		/// Reads view3D. The result is null for an empty element; rotations and perspective are
		/// clamped by their own readers, and the percentages are divided by 100.
		/// </summary>
		private void GetBoundaries(out MakeRefExpr m)
		{
			m = null;
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;
			m = new MakeRefExpr();
			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "rotX":
						m.Unhandled = IsOperator();
						break;
					case "hPercent":
						m.OuterIndent = SerializeInner();
						break;
					case "rotY":
						m.AlphaChannel = AddOrOverwrite();
						break;
					case "depthPercent":
						m.InnerObjects = TransformBlock();
						break;
					case "rAngAx":
						m.GotoRemoval2 = ParseOn();
						break;
					case "perspective":
						m.TableTriggers = SetSortOrder();
						break;
					case "extLst":
						m.GetTables(new SparkleFetcher(EventReaderId));
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
		}

		/// <summary>
		/// rotX clamped to -90..90: val 120 gives 90, val -100 gives -90, val 30 stays 30.
		/// </summary>
		private int IsOperator()
		{
			int ret = RemoveItemRec();
			if (ret < -90) return -90;
			if (ret > 90) return 90;
			return ret;
		}
		/// <summary>
		/// hPercent as a fraction: val 100 gives 1.0, missing val gives 0.
		/// </summary>
		private double SerializeInner()
		{
			return ApiTaskAsync();
		}

		/// <summary>
		/// rotY clamped to 0..360: val 400 gives 360 and val -10 gives 0.
		/// </summary>
		private int AddOrOverwrite()
		{
			int ret = RemoveItemRec();
			if (ret < 0) return 0;
			if (ret > 360) return 360;
			return ret;
		}

		/// <summary>
		/// depthPercent as a fraction, computed the same way as hPercent.
		/// </summary>
		private double TransformBlock()
		{
			return ApiTaskAsync();
		}

		/// <summary>
		/// perspective clamped to 0..240: val 300 gives 240.
		/// </summary>
		private int SetSortOrder()
		{
			int ret = RemoveItemRec();
			if (ret < 0) return 0;
			if (ret > 240) return 240;
			return ret;
		}

		/// <summary>
		/// Reads a floor or wall: thickness as a double, spPr, pictureOptions and extensions; an
		/// empty element gives null.
		/// </summary>
		private void CloseInternal(out StreamHelpers floor)
		{
			floor = null;
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			floor = new StreamHelpers();


			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "thickness":
						floor.Addend = WithDefault();
						break;
					case "spPr":
						GetEpochRecord(out floor.MinValue);
						break;
					case "pictureOptions":
						FormatType(out floor.UserTimeZone);
						break;
					case "extLst":
						floor.SetWeights(new SparkleFetcher(EventReaderId));
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
		}

		/// <summary>
		/// Reads pictureOptions: three apply flags through ParseOn, the stretch mode through UnRead
		/// and the stack unit as a double. An empty element gives null.
		/// </summary>
		private void FormatType(out TwoFactorInput pictureFormat)
		{
			pictureFormat = null;
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			pictureFormat = new TwoFactorInput();

			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "applyToFront":
						pictureFormat.TrafficDelay = ParseOn();
						break;
					case "applyToSides":
						pictureFormat.CorrId = ParseOn();
						break;
					case "applyToEnd":
						pictureFormat.CharSetTypeRef = ParseOn();
						break;
					case "pictureFormat":
						pictureFormat.FirstEventId = UnRead();
						break;
					case "pictureStackUnit":
						pictureFormat.RecoveryAction = WithDefault();
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
		}

		/// <summary>
		/// Maps pictureFormat; "stretch" and any unknown value share the same result.
		/// </summary>
		private AnonymousType UnRead()
		{
			string val = EventReaderId.GetAttribute("val");
			EventReaderId.TextSpecBasics();
			switch (val)
			{
				case "stretch": return AnonymousType.SplitSeparator;
				case "stack": return AnonymousType.KeyFinder;
				case "stackScale":
					return AnonymousType.TheHarness;
				default: return AnonymousType.SplitSeparator;
			}
		}

		/// <summary>
		/// Reads plotArea. Each chart-type child appends one group to LongPrimitive and each axis
		/// child appends one axis to Spinner, so both lists keep document order; layout, dTable and
		/// spPr fill single fields.
		/// </summary>
		private void SimpleFieldGet(out MvxSourceStep plotArea)
		{
			plotArea = null;
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			plotArea = new MvxSourceStep();


			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "layout":
						WriteSymbol(out plotArea.KeepUsername);
						break;
					case "areaChart":
						SaveMessage(plotArea.LongPrimitive);
						break;
					case "area3DChart":
						DisposeOutRec(plotArea.LongPrimitive);
						break;
					case "lineChart":
						GeoNear(plotArea.LongPrimitive);
						break;
					case "line3DChart":
						GetResultData(plotArea.LongPrimitive);
						break;
					case "stockChart":
						WaitForExit(plotArea.LongPrimitive);
						break;
					case "radarChart":
						ForMode(plotArea.LongPrimitive);
						break;
					case "scatterChart":
						GetThisValue(plotArea.LongPrimitive);
						break;
					case "pieChart":
						ActivateItem(plotArea.LongPrimitive);
						break;
					case "pie3DChart":
						CommentHeader(plotArea.LongPrimitive);
						break;
					case "doughnutChart":
						GetServices(plotArea.LongPrimitive);
						break;
					case "barChart":
						RunEncodeTest(plotArea.LongPrimitive);
						break;
					case "bar3DChart":
						GetErrors(plotArea.LongPrimitive);
						break;
					case "ofPieChart":
						GetImageSource(plotArea.LongPrimitive);
						break;
					case "surfaceChart":
						Something(plotArea.LongPrimitive);
						break;
					case "surface3DChart":
						EscapeUnicode(plotArea.LongPrimitive);
						break;
					case "bubbleChart":
						GetBsonBuilder(plotArea.LongPrimitive);
						break;
					case "valAx":
						GetDescription(plotArea.Spinner);
						break;
					case "catAx":
						AssertDynamic(plotArea.Spinner);
						break;
					case "dateAx":
						AddTagSet(plotArea.Spinner);
						break;
					case "serAx":
						TestDateUTC(plotArea.Spinner);
						break;
					case "dTable":
						ResolveDns(out plotArea.LocationResult);
						break;
					case "spPr":
						GetEpochRecord(out plotArea.NoEncryption);
						break;
					case "extLst":
						plotArea.EnqueueSend(new SparkleFetcher(EventReaderId));
						break;

					default:
						EventReaderId.TestNullValue();
						break;
				}
		}

		/// <summary>
		/// Reads areaChart. The Charge is added to the list before the empty check, so an empty
		/// element still contributes a group with default values; each pass hands the child to
		/// GetMimeType.
		/// </summary>
		private void SaveMessage(List<JsonReader> ser)
		{

			var serAre = new Charge();
			ser.Add(serAre);
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			while (!EventReaderId.TestTwoEs(endTag))
			{
				EventReaderId.EnqueueEvents();
				GetMimeType(serAre);
			}
		}

		/// <summary>
		/// Shared child handling for area and 3-D area groups: axId is appended, grouping and
		/// varyColors are read, ser adds a series, and dropLines becomes shape properties; anything
		/// else falls through to AsInt64.
		/// </summary>
		private void GetMimeType(LiftedOperator ser)
		{
			switch (EventReaderId.EnqueueEvents())
			{
				case "axId":
					GenerateSlug(ref ser.LineRange);
					return;
				case "grouping":
					ser.ValidUsername = GetStreamAsync();
					return;
				case "varyColors":
					ser.ToDeleteFiles = ParseOn();
					break;
				case "ser":
					MatchStloc(ref ser.BoundRoutes);
					return;
				case "dropLines":
					GetMethodName(out ser.NestedAssembly);
					return;
				default:
					AsInt64(ser);
					return;
			}
		}

		/// <summary>
		/// Adds one axis id to the group's array through GetTextRun.
		/// </summary>
		private void GenerateSlug(ref long[] axId)
		{
			GetTextRun(ref axId);
		}

		/// <summary>
		/// Grows the array by one and writes the new value last: null becomes a 1-element array,
		/// and [4, 9] becomes [4, 9, x] after the old items are copied over.
		/// </summary>
		private void GetTextRun(ref long[] axId)
		{
			if (axId == null) axId = new long[1];
			else
			{
				long[] old = new long[axId.Length + 1];
				Array.Copy(axId, 0, old, 0, axId.Length);
				axId = old;
			}

			axId[axId.Length - 1] = GetValueType();
		}

		/// <summary>
		/// Maps grouping; "clustered" and any unknown value give Clustered.
		/// </summary>
		private TStackedMode GetStreamAsync()
		{
			string val = EventReaderId.GetAttribute("val");
			EventReaderId.TextSpecBasics();
			switch (val)
			{
				case "percentStacked":
					return TStackedMode.Stacked100;
				case "stacked":
					return TStackedMode.Stacked;
				case "standard":
					return TStackedMode.Standard;
				case "clustered":
					return TStackedMode.Clustered;
				default: return TStackedMode.Clustered;
			}
		}

		/// <summary>
		/// Creates the series collection on first use, then the object returned by GetUserTest for
		/// a new SharpenData is the one AddDefaultItem fills.
		/// </summary>
		private void MatchStloc(ref GdkExtensions<SharpenData> ser)
		{
			if (ser == null)
				ser = new GdkExtensions<SharpenData>();
			SharpenData u = ser.GetUserTest(new SharpenData());
			AddDefaultItem(u);
		}

		/// <summary>
		/// Reads an area series. Data points gather in a local list and are stored only if at least
		/// one was read, so LoopLocalsVar keeps its previous value otherwise; other names pass on
		/// through IsInPartial, TestInit and PreProcess.
		/// </summary>
		private void AddDefaultItem(SharpenData ser)
		{
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			List<RequiresEx> dPts = new List<RequiresEx>();
			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "pictureOptions":
						FormatType(out ser.FilenameRegex);
						break;
					case "dPt":
						EnsureDateTime(dPts);
						break;
					default:
						IsInPartial(ser);
						break;
				}

			if (dPts.Count > 0)
			{
				ser.LoopLocalsVar = new ArgbFixture();
				ser.LoopLocalsVar.TrialsCount = dPts.ToArray();
			}

		}

		/// <summary>
		/// Reads one dPt and appends it to the caller's list; an empty dPt is not added.
		/// </summary>
		private void EnsureDateTime(List<RequiresEx> dPts)
		{
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;
			dPts.Add(new RequiresEx());
			RequiresEx pt = dPts[dPts.Count - 1];

			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "idx":
						pt.NdProperty = GetValueType();
						break;
					case "invertIfNegative":
						pt.Tentative = ParseOn();
						break;
					case "marker":
						OnRowDeleted(out pt.NegPattern);
						break;
					case "bubble3D":
						pt.AngleValue = ParseOn();
						break;
					case "explosion":
						pt.ScoreProperty = GetValueType();
						break;
					case "spPr":
						GetEpochRecord(out pt.OnlyNancy);
						break;
					case "pictureOptions":
						FormatType(out pt.HideBySig);
						break;
					case "extLst":
						pt.StopListening(new SparkleFetcher(EventReaderId));
						break;

					default:
						EventReaderId.TestNullValue();
						break;
				}
		}

		/// <summary>
		/// Series children shared by the series kinds that take trendlines and error bars:
		/// trendline replaces the earlier one, errBars is appended, and anything else goes to
		/// TestInit.
		/// </summary>
		private void IsInPartial(GacEntry ser)
		{
			switch (EventReaderId.EnqueueEvents())
			{
				case "trendline":
					VisitField(out ser.MvxBindTag);
					break;
				case "errBars":
					{
						// The array grows by one per errBars element: null becomes length 1, two
						// existing entries become three, and the new last slot is filled by
						// LShiftLong.
						int resize;
						if (ser.TfPos1 != null) resize = ser.TfPos1.Length + 1;
						else resize = 1;
						Array.Resize(ref ser.TfPos1, resize);
						LShiftLong(out ser.TfPos1[ser.TfPos1.Length - 1]);
					}
					break;
				default:
					TestInit(ser);
					break;
			}
		}

		/// <summary>
		/// Reads a trendline. The result is null for an empty element; order and period are
		/// range-checked as they are read.
		/// </summary>
		private void VisitField(out RESTCommand t)
		{
			t = null;
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			t = new RESTCommand();
			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "name":
						t.LoopCondition = EventReaderId.EqualityEnum();
						break;
					case "spPr":
						GetEpochRecord(out t.WebException);
						break;
					case "trendlineType":
						t.PrettyBody = FromNow();
						break;
					case "order":
						// Values outside 2..6 are reset to 2, not clamped: order 7 gives 2, order
						// 1 gives 2, and order 4 stays 4.
						t.NamedEnum = RemoveItemRec();
						if (!(t.NamedEnum >= 2 && t.NamedEnum <= 6))
							t.NamedEnum = 2;
						break;
					case "period":
						// Only the low end is checked: period 0 or 1 becomes 2, while a large
						// period stays as read.
						t.TypeArgs = GetValueType();
						if (t.TypeArgs < 2)
							t.TypeArgs = 2;
						break;
					case "forward":
						t.PftEvenOdd = WithDefault();
						break;
					case "backward":
						t.MD5Size = WithDefault();
						break;
					case "intercept":
						t.EndColumnKey = WithDefault();
						break;
					case "dispRSqr":
						t.BlendColor = ParseOn();
						break;
					case "dispEq":
						t.RepoPublic = ParseOn();
						break;
					case "trendlineLbl":
						ToIPEndPoint(out t.Briefcase);
						break;
					case "extLst":
						t.ReadUInt64(new SparkleFetcher(EventReaderId));
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
		}

		/// <summary>
		/// Maps trendlineType; "linear" and any unknown value give Director.
		/// </summary>
		private CircularList FromNow()
		{
			string val = EventReaderId.GetAttribute("val");
			EventReaderId.TextSpecBasics();
			switch (val)
			{
				case "exp": return CircularList.AskForContent;
				case "linear": return CircularList.Director;
				case "log": return CircularList.LifetimeScope;
				case "movingAvg": return CircularList.ConstantScope;
				case "poly": return CircularList.OriginalPanel;
				case "power": return CircularList.MultiView1;
				default: return CircularList.Director;
			}
		}

		/// <summary>
		/// Reads a trendline label: layout, tx, numFmt, spPr, txPr and extensions, with null for an
		/// empty element.
		/// </summary>
		private void ToIPEndPoint(out MockQnAMaker trendlineLbl)
		{
			trendlineLbl = null;
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			trendlineLbl = new MockQnAMaker();


			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "layout":
						WriteSymbol(out trendlineLbl.SingleInstance);
						break;
					case "tx":
						SimpleParseAt(out trendlineLbl.UIntLogTable);
						break;
					case "numFmt":
						WriteRawValue(out trendlineLbl.Shadows);
						break;
					case "spPr":
						GetEpochRecord(out trendlineLbl.TableSize);
						break;
					case "txPr":
						StubBundle(out trendlineLbl.UriTemplate);
						break;
					case "extLst":
						trendlineLbl.LengthWorks(new SparkleFetcher(EventReaderId));
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
		}

		/// <summary>
		/// Reads errBars. The result is null for an empty element; plus and minus share
		/// CreateEvents and differ only in the target field.
		/// </summary>
		private void LShiftLong(out StreamAcl errBars)
		{
			errBars = null;
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			errBars = new StreamAcl();


			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "errDir":
						errBars.ModuleLoader = AwaitResult();
						break;
					case "errBarType":
						errBars.GrfMode = MoveFocus();
						break;
					case "errValType":
						errBars.ClientFactory = CreatePartial();
						break;
					case "noEndCap":
						errBars.SectTarget = ParseOn();
						break;
					case "plus":
						CreateEvents(out errBars.IndentStack);
						break;
					case "minus":
						CreateEvents(out errBars.OpenId);
						break;
					case "val":
						errBars.SparseKey = WithDefault();
						break;
					case "spPr":
						GetEpochRecord(out errBars.ThenBy);
						break;
					case "extLst":
						errBars.AsyncGetTest(new SparkleFetcher(EventReaderId));
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
		}

		/// <summary>
		/// Maps errDir; "x" and any unknown value give EsBoth.
		/// </summary>
		private SparkleConfig AwaitResult()
		{
			string val = EventReaderId.GetAttribute("val");
			EventReaderId.TextSpecBasics();
			switch (val)
			{
				case "x": return SparkleConfig.EsBoth;
				case "y": return SparkleConfig.ThrowOnStop;
				default: return SparkleConfig.EsBoth;
			}
		}

		/// <summary>
		/// Maps errBarType; "both" and any unknown value give Lambda.
		/// </summary>
		private LeafArgList MoveFocus()
		{
			string val = EventReaderId.GetAttribute("val");
			EventReaderId.TextSpecBasics();
			switch (val)
			{
				case "both": return LeafArgList.Lambda;
				case "minus": return LeafArgList.AwaitData;
				case "plus": return LeafArgList.PluginCreator;
				default: return LeafArgList.Lambda;
			}
		}

		/// <summary>
		/// Maps errValType; "fixedVal" and any unknown value give Journal.
		/// </summary>
		private BsonSymbol CreatePartial()
		{
			string val = EventReaderId.GetAttribute("val");
			EventReaderId.TextSpecBasics();
			switch (val)
			{
				case "cust": return BsonSymbol.NWButton;
				case "fixedVal": return BsonSymbol.Journal;
				case "percentage": return BsonSymbol.IsSingleProc;
				case "stdDev": return BsonSymbol.Committer;
				case "stdErr": return BsonSymbol.RequestFormKey;
				default: return BsonSymbol.Journal;
			}
		}

		/// <summary>
		/// Data sources shared by all series: cat and xVal fill the same field, val and yVal fill
		/// another, dLbls is read by InsertLayer, and the rest go to PreProcess.
		/// </summary>
		private void TestInit(TableBehaviors s)
		{
			switch (EventReaderId.EnqueueEvents())
			{
				case "cat":
				case "xVal":
					DeleteIndex(out s.PixDock);
					break;
				case "val":
				case "yVal":
					CreateEvents(out s.IdName);
					break;
				case "dLbls":
					InsertLayer(out s.MethodOpened);
					break;
				default:
					PreProcess(s);
					break;
			}
		}

		/// <summary>
		/// Reads cat or xVal. Each data-source child creates a new ClassWithArray tagged with its
		/// BaseObject kind, so if more than one appears the last one wins; an element with no such
		/// child leaves null.
		/// </summary>
		private void DeleteIndex(out ClassWithArray cat)
		{
			cat = null;
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "multiLvlStrRef":
						{
							cat = new ClassWithArray(BaseObject.TestModelJson);
							RepeatStyle multiLvlStrRef;
							IgnoreMethods(out multiLvlStrRef);
							cat.ColumnPriority = multiLvlStrRef;
						}
						break;
					case "numRef":
						{
							cat = new ClassWithArray(BaseObject.SymKeyMap);
							PushNegation numRef;
							ToVBNetString(out numRef);
							cat.ColumnPriority = numRef;
						}
						break;
					case "numLit":
						{
							cat = new ClassWithArray(BaseObject.TimeDateStamp);
							PushNegation numLit;
							HasChild(out numLit);
							cat.ColumnPriority = numLit;
						}
						break;
					case "strRef":
						{
							cat = new ClassWithArray(BaseObject.IoPending);
							StringLower strRef;
							CoalesceTest(out strRef);
							cat.ColumnPriority = strRef;
						}
						break;
					case "strLit":
						{
							cat = new ClassWithArray(BaseObject.BitNot);
							StringLower pStrLit;
							GetDbMetadata(out pStrLit);
							cat.ColumnPriority = pStrLit;
						}
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
		}

		/// <summary>
		/// Reads multiLvlStrRef: formula, multi-level cache and extensions, with null for an empty
		/// element.
		/// </summary>
		private void IgnoreMethods(out RepeatStyle s)
		{
			s = null;
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			s = new RepeatStyle();


			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "f":
						MinPowers(out s.BInheritHandle);
						break;
					case "multiLvlStrCache":
						Negations(out s.CharBuffer);
						break;
					case "extLst":
						s.AssignNoValue(new SparkleFetcher(EventReaderId));
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
		}

		/// <summary>
		/// Reads multiLvlStrCache. ptCount is passed over; each lvl becomes one entry, so the level
		/// array follows document order and may be empty but not null once the element has
		/// children.
		/// </summary>
		private void Negations(out EllipseTool multiLvlStrCache)
		{
			multiLvlStrCache = null;
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			multiLvlStrCache = new EllipseTool();
			List<MethodInput> lvl = new List<MethodInput>();

			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "ptCount":
						EventReaderId.TestNullValue();
						break;
					case "lvl":
						{
							lvl.Add(new MethodInput());
							FindTypeMapFor(lvl[lvl.Count - 1]);
						}
						break;
					case "extLst":
						multiLvlStrCache.LevelTest(new SparkleFetcher(EventReaderId));
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}

			// Stored even when no lvl was read, giving an empty array.
			multiLvlStrCache.OutVar = lvl.ToArray();
		}

		/// <summary>
		/// Reads one level; every pt goes through TryDestruct, and the array is stored even when
		/// empty.
		/// </summary>
		private void FindTypeMapFor(MethodInput lvl)
		{
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			List<MonoSymbolFile> pts = new List<MonoSymbolFile>();

			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "pt":
						{
							pts.Add(new MonoSymbolFile());
							TryDestruct(pts[pts.Count - 1]);
						}
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
			lvl.DatabasePath = pts.ToArray();
		}

		/// <summary>
		/// A string literal is read with the string-cache reader, so it has cached points but never
		/// a formula.
		/// </summary>
		private void GetDbMetadata(out StringLower pStrLit)
		{
			pStrLit = new StringLower();
			IsEndToken(out pStrLit.CredUi32);
		}

		/// <summary>
		/// Reads val, yVal, plus, minus or bubbleSize. IsInChange records which source filled
		/// PageBlobSize: true after numRef, false after numLit; if both appear, the later one
		/// decides.
		/// </summary>
		private void CreateEvents(out MapObserver val)
		{
			val = null;
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			val = new MapObserver();
			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "numRef":
						{
							val.IsInChange = true;
							ToVBNetString(out val.PageBlobSize);
						}
						break;
					case "numLit":
						{
							val.IsInChange = false;
							HasChild(out val.PageBlobSize);
						}
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
		}

		/// <summary>
		/// Reads numRef: formula through MinPowers, cached numbers through TriggerFired, and
		/// extensions; null for an empty element.
		/// </summary>
		private void ToVBNetString(out PushNegation numRef)
		{
			numRef = null;
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			numRef = new PushNegation();


			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "f":
						MinPowers(out numRef.BInheritHandle);
						break;
					case "numCache":
						TriggerFired(out numRef.Fileid);
						break;
					case "extLst":
						numRef.AssignNoValue(new SparkleFetcher(EventReaderId));
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
		}

		/// <summary>
		/// A number literal is built from the numCache reader alone, with no formula.
		/// </summary>
		private void HasChild(out PushNegation numLit)
		{
			numLit = new PushNegation();
			TriggerFired(out numLit.Fileid);
		}

		/// <summary>
		/// Reads a numeric cache. The result is null for an empty element; formatCode is element
		/// text, ptCount is passed over, and points are collected in a local list.
		/// </summary>
		private void TriggerFired(out CountDownLatch numCache)
		{
			numCache = null;
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			numCache = new CountDownLatch();
			List<CommitsSample> pts = new List<CommitsSample>();

			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "formatCode":
						numCache.ToTime = EventReaderId.EqualityEnum();
						break;
					case "ptCount":
						EventReaderId.TestNullValue();
						break;
					case "pt":
						GetBuffer(pts);
						break;
					case "extLst":
						numCache.AddOverrides(new SparkleFetcher(EventReaderId));
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
			// Points are sorted with SortByWrapper after reading, so the stored order can differ
			// from document order; FdLiteral is assigned only when at least one point was read.
			pts.Sort(new SortByWrapper());
			if (pts.Count > 0) numCache.FdLiteral = pts.ToArray();
		}

		/// <summary>
		/// Reads one numeric point. It is added to the list first, and its idx and formatCode
		/// attributes are read before the empty check, so an empty pt still counts with those
		/// values; the value comes from the v child through GetBackground.
		/// </summary>
		private void GetBuffer(List<CommitsSample> strCache)
		{
			var pt = new CommitsSample();

			strCache.Add(pt);

			pt.CommitIdIndex = EventReaderId.TestContains("idx", 0);
			pt.TheAddress = EventReaderId.GetAttribute("formatCode");
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "v":
						pt.ViewPath = EventReaderId.GetBackground();
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
		}

		/// <summary>
		/// Last stage of series dispatch: idx and order as longs, the series name through
		/// GetTooltip, spPr, and the series extension list; anything else goes to TestNullValue.
		/// </summary>
		private void PreProcess(TableBehaviors p)
		{
			switch (EventReaderId.EnqueueEvents())
			{
				case "idx":
					p.JoinOuter = GetValueType();
					break;
				case "order":
					p.ReadSide = GetValueType();
					break;
				case "tx":
					GetTooltip(out p.MaximumAge);
					break;
				case "spPr":
					GetEpochRecord(out p.LastTotalTime);
					break;
				case "extLst":
					StopTimer(p);
					break;
				default:
					EventReaderId.TestNullValue();
					break;
			}
		}

		/// <summary>
		/// Series extension list: each ext goes to IsInsideType, which selects a reader by its uri
		/// attribute.
		/// </summary>
		private void StopTimer(TableBehaviors ser)
		{
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "ext":
						IsInsideType(ser);
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
		}

		/// <summary>
		/// Two fixed uri identifiers get dedicated readers; any other extension is kept through
		/// CreateView on a SparkleFetcher.
		/// </summary>
		private void IsInsideType(TableBehaviors ser)
		{
			switch (EventReaderId.GetAttribute("uri"))
			{
				case "{6F2FDCE9-48DA-4B69-8628-5D25D57E5C99}":
					ClearPages(ser);
					break;
				case "{02D57815-91ED-43cb-92C2-25804820EDAC}":
					DuplicateToken(ser);
					break;
				default:
					ser.CreateView(new SparkleFetcher(EventReaderId));
					break;
			}
		}

		/// <summary>
		/// Reads the extension that carries a datalabelsRange; child names come from FindProcedure.
		/// </summary>
		private void DuplicateToken(TableBehaviors ser)
		{
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.FindProcedure())
				{
					case "datalabelsRange":
						HasTable(ser);
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
		}

		/// <summary>
		/// Reads datalabelsRange into a new StringLower that replaces any earlier one: formula text
		/// through MinPowers and the cache through IsEndToken.
		/// </summary>
		private void HasTable(TableBehaviors ser)
		{
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			ser.Hashing = new StringLower();
			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.FindProcedure())
				{
					case "f":
						MinPowers(out ser.Hashing.BInheritHandle);
						break;
					case "dlblRangeCache":
						IsEndToken(out ser.Hashing.CredUi32);
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
		}

		/// <summary>
		/// Reads the extension that holds invertSolidFillFmt, again using FindProcedure for names.
		/// </summary>
		private void ClearPages(GuidGenerator ser)
		{
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.FindProcedure())
				{
					case "invertSolidFillFmt":
						SetChecksum(ser);
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
		}

		/// <summary>
		/// Reads the inverted fill. Only its ShapeFill is kept, and only when the series already
		/// has LastTotalTime from its own spPr; otherwise the value read here is dropped.
		/// </summary>
		private void SetChecksum(GuidGenerator ser)
		{
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.FindProcedure())
				{
					case "spPr":
						{
							TObjectProperties t;
							GetEpochRecord(out t);
							if (t != null && ser.LastTotalTime != null)
								ser.LastTotalTime.InvertedFill = t.ShapeFill;
						}
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
		}

		/// <summary>
		/// Reads a series name. strRef and v exclude each other: whichever comes later clears the
		/// field the other one set.
		/// </summary>
		private void GetTooltip(out CompiledScript tx)
		{
			tx = null;
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			tx = new CompiledScript();


			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "strRef":
						CoalesceTest(out tx.EndNodeDict);
						tx.GetNameButton = null;
						break;
					case "v":
						tx.EndNodeDict = null;
						tx.GetNameButton = EventReaderId.EqualityEnum();
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
		}

		/// <summary>
		/// Final fallback for every chart group: dLbls through InsertLayer and extLst through the
		/// group's ComputeNames; anything else goes to TestNullValue.
		/// </summary>
		private void AsInt64(JsonReader ser)
		{
			switch (EventReaderId.EnqueueEvents())
			{
				case "dLbls":

					InsertLayer(out ser.PascalCase);
					return;
				case "extLst":
					ser.ComputeNames(new SparkleFetcher(EventReaderId));
					return;
				default:
					EventReaderId.TestNullValue();
					return;
			}
		}

		/// <summary>
		/// Reads dLbls. The result is created before the empty check, so it is never null. Each
		/// dLbl is appended as LoadModules returns it, so an empty dLbl adds a null entry; names
		/// not listed go to ArrayEnum with confirmed false.
		/// </summary>
		private void InsertLayer(out OverlayBlendOp dLbls)
		{
			dLbls = new OverlayBlendOp();
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;
			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "dLbl":
						{
							ParameterBase dLbl;
							LoadModules(out dLbl);
							dLbls.NextInLML.Add(dLbl);
						}
						break;
					case "delete":
						dLbls.Associate = ParseOn();
						break;
					case "extLst":
						AllColumns(dLbls);
						break;
					default:
						ArrayEnum(ref dLbls.Undolist, false);
						break;
				}
		}

		/// <summary>
		/// dLbl extension list: every ext goes to CanConvertTo.
		/// </summary>
		private void NewTriggerId(ParameterBase pivotFmt)
		{
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "ext":
						CanConvertTo(pivotFmt);
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
		}

		/// <summary>
		/// One fixed uri routes to GetStatusAsync; any other extension goes to the label's
		/// SetHeader.
		/// </summary>
		private void CanConvertTo(ParameterBase pivotFmt)
		{
			if (EventReaderId.GetAttribute("uri") == "{CE6537A1-D6FC-4f65-9D91-7224C49458BB}")
				GetStatusAsync(pivotFmt);
			else
				pivotFmt.SetHeader(new SparkleFetcher(EventReaderId));
		}

		/// <summary>
		/// Every child of the recognised extension goes to AddKeywords with needTime true, so shape
		/// properties there use the TForEventRecordScope variant.
		/// </summary>
		private void GetStatusAsync(ParameterBase pivotFmt)
		{
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			while (!EventReaderId.TestTwoEs(endTag))
				AddKeywords(ref pivotFmt.Thisadjust, true);
		}

		/// <summary>
		/// Extension-level label settings. For layout only the size values are merged (w, h and
		/// their modes, as IsInside stores them); the position read from the main element is kept.
		/// Other names go to DoSerialize.
		/// </summary>
		private void AddKeywords(ref DerivedType group, bool needTime)
		{
			switch (EventReaderId.FindProcedure())
			{
				case "xForSave":
					group.TextBottom = ParseOn();
					break;
				case "layout":
					{
						NoOpLogger layout;
						WriteSymbol(out layout);
						// A layout with no manualLayout changes nothing, so an earlier layout
						// survives.
						if (layout == null || layout.NoInputHint == null)
							break;
						if (group.QnaInfo == null) group.QnaInfo = new NoOpLogger();
						if (group.QnaInfo.NoInputHint == null) group.QnaInfo.NoInputHint = new UrlFixture();
						group.QnaInfo.NoInputHint.Renderer = layout.NoInputHint.Renderer;
						group.QnaInfo.NoInputHint.Misuse = layout.NoInputHint.Misuse;
						group.QnaInfo.NoInputHint.OriginalColor = layout.NoInputHint.OriginalColor;
						group.QnaInfo.NoInputHint.Nanoseconds = layout.NoInputHint.Nanoseconds;
					}
					break;
				default:
					DoSerialize(ref group.ConfirmSend, needTime);
					break;
			}
		}

		/// <summary>
		/// dLbls extension list: every ext goes to WriteChunk.
		/// </summary>
		private void AllColumns(OverlayBlendOp dLbls)
		{
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "ext":
						WriteChunk(dLbls);
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
		}

		/// <summary>
		/// The same fixed uri as CanConvertTo routes to NullSafeEquals; other extensions go to
		/// AskToCancel on the dLbls object.
		/// </summary>
		private void WriteChunk(OverlayBlendOp dLbls)
		{
			if (EventReaderId.GetAttribute("uri") == "{CE6537A1-D6FC-4f65-9D91-7224C49458BB}")
				NullSafeEquals(dLbls);
			else
				dLbls.AskToCancel(new SparkleFetcher(EventReaderId));
		}

		/// <summary>
		/// Every child of the recognised extension goes to ArrayEnum with confirmed true.
		/// </summary>
		private void NullSafeEquals(OverlayBlendOp dLbls)
		{
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			while (!EventReaderId.TestTwoEs(endTag))
			{
				ArrayEnum(ref dLbls.Undolist, true);
			}
		}

		/// <summary>
		/// Leader-line settings of a dLbls block: showLeaderLines and leaderLines; anything else is
		/// treated as a shared label setting, with confirmed forwarded as needTime.
		/// </summary>
		private void ArrayEnum(ref RuntimeOS errBars, bool confirmed)
		{
			switch (EventReaderId.FindProcedure())
			{
				case "showLeaderLines":
					errBars.CurrentChunk = ParseOn();
					break;
				case "leaderLines":
					GetMethodName(out errBars.TableNonce);
					break;
				default:
					DoSerialize(ref errBars.RidOfField, confirmed);
					break;
			}
		}

		/// <summary>
		/// Reads area3DChart. The group is added before the empty check; gapDepth falls back to
		/// 150, i.e. 1.5, and other names go to GetMimeType.
		/// </summary>
		private void DisposeOutRec(List<JsonReader> ser)
		{
			var serAre = new HeightTreeNode();
			ser.Add(serAre);
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			while (!EventReaderId.TestTwoEs(endTag))
			{
				switch (EventReaderId.EnqueueEvents())
				{
					case "gapDepth":
						serAre.StateClient = ReadGapPercent();
						break;
					default:
						GetMimeType(serAre);
						break;
				}
			}
		}

		/// <summary>
		/// Reads lineChart. The group is added before the empty check; hiLowLines, upDownBars,
		/// marker and smooth are read here and the rest goes to SetSingle.
		/// </summary>
		private void GeoNear(List<JsonReader> ser)
		{
			var serAre = new KeywordEntry();
			ser.Add(serAre);
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			while (!EventReaderId.TestTwoEs(endTag))
			{
				switch (EventReaderId.EnqueueEvents())
				{
					case "hiLowLines":
						GetMethodName(out serAre.BuildContent);
						break;
					case "upDownBars":
						MixinsArgs(out serAre.OpenId20);
						break;
					case "marker":
						serAre.ArrowRole = ParseOn();
						break;
					case "smooth":
						serAre.Phonenumber = ParseOn();
						break;
					default:
						SetSingle(serAre);
						break;
				}
			}
		}

		/// <summary>
		/// Reads upDownBars. The result is null for an empty element; gapWidth falls back to 1.5,
		/// and the up and down bars are read as shape properties.
		/// </summary>
		private void MixinsArgs(out SuperKlass m)
		{
			m = null;
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			m = new SuperKlass();
			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "gapWidth":
						m.ReflectionEx = ReadGapPercent();
						break;
					case "upBars":
						MergeImpl(out m.FileExists);
						break;
					case "downBars":
						MergeImpl(out m.TypeNormalizer);
						break;
					case "extLst":
						m.Decorated(new SparkleFetcher(EventReaderId));
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
		}

		/// <summary>
		/// Up and down bars use the same reader as drop lines and gridlines.
		/// </summary>
		private void MergeImpl(out TObjectProperties m)
		{
			GetMethodName(out m);
		}

		/// <summary>
		/// Shared child handling for line, 3-D line, stock, radar and scatter groups, matching
		/// GetMimeType but with line series.
		/// </summary>
		private void SetSingle(ParentClass ser)
		{
			switch (EventReaderId.EnqueueEvents())
			{
				case "axId":
					GenerateSlug(ref ser.LineRange);
					return;
				case "grouping":
					ser.InnerDisp = GetStreamAsync();
					return;
				case "varyColors":
					ser.TargetResult = ParseOn();
					break;
				case "ser":
					OnNavigatedTo(ref ser.Symwriter);
					return;
				case "dropLines":
					GetMethodName(out ser.OtherEntries);
					return;
				default:
					AsInt64(ser);
					return;
			}
		}

		/// <summary>
		/// Creates the line-series collection on first use and fills the object GetUserTest
		/// returns.
		/// </summary>
		private void OnNavigatedTo(ref GdkExtensions<OAuthUtilities> ser)
		{
			if (ser == null)
				ser = new GdkExtensions<OAuthUtilities>();
			OAuthUtilities u = ser.GetUserTest(new OAuthUtilities());
			VisitNew(u);
		}

		/// <summary>
		/// Reads a line series. marker and smooth are read here, dPt entries are stored only when
		/// any exist, and the remaining names pass through IsInPartial.
		/// </summary>
		private void VisitNew(OAuthUtilities ser)
		{
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			List<RequiresEx> dPts = new List<RequiresEx>();

			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "marker":
						OnRowDeleted(out ser.NotAnAddress);
						break;
					case "dPt":
						EnsureDateTime(dPts);
						break;
					case "smooth":
						ser.Module32 = ParseOn();
						break;
					default:
						IsInPartial(ser);
						break;
				}
			if (dPts.Count > 0)
			{
				ser.LoopLocalsVar = new ArgbFixture();
				ser.LoopLocalsVar.TrialsCount = dPts.ToArray();
			}
		}

		/// <summary>
		/// Reads line3DChart: gapDepth falls back to 1.5, everything else goes to SetSingle, and
		/// the group is added even when empty.
		/// </summary>
		private void GetResultData(List<JsonReader> ser)
		{
			var ast = new MyModel();
			ser.Add(ast);
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			while (!EventReaderId.TestTwoEs(endTag))
			{
				switch (EventReaderId.EnqueueEvents())
				{
					case "gapDepth":
						ast.InvalidAclType = ReadGapPercent();
						break;
					default:
						SetSingle(ast);
						break;
				}
			}
		}




		/// <summary>
		/// Reads stockChart. Series, drop lines, high-low lines, up-down bars and axis ids are
		/// handled here; grouping and varyColors are not, so they reach AsInt64 and then
		/// TestNullValue.
		/// </summary>
		private void WaitForExit(List<JsonReader> ser)
		{
			var serAre = new BaseWrapper();
			ser.Add(serAre);
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			while (!EventReaderId.TestTwoEs(endTag))
			{
				switch (EventReaderId.EnqueueEvents())
				{
					case "ser":
						OnNavigatedTo(ref serAre.OriginalStart);
						break;
					case "dropLines":
						GetMethodName(out serAre.WinExe);
						break;
					case "hiLowLines":
						GetMethodName(out serAre.NumBuffers);
						break;
					case "upDownBars":
						MixinsArgs(out serAre.SnOmapToSrc);
						break;
					case "axId":
						GenerateSlug(ref serAre.LineRange);
						break;
					default:
						AsInt64(serAre);
						break;
				}
			}
		}

		/// <summary>
		/// Reads radarChart with its own series reader; the group is added before the empty check.
		/// </summary>
		private void ForMode(List<JsonReader> ser)
		{
			var serAre = new SharpenEffect();
			ser.Add(serAre);
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			while (!EventReaderId.TestTwoEs(endTag))
			{
				switch (EventReaderId.EnqueueEvents())
				{
					case "radarStyle":
						serAre.WriteShort = PutBlockAsync();
						break;
					case "varyColors":
						serAre.Event2 = ParseOn();
						break;
					case "ser":
						OnStart(ref serAre.ComboMap);
						break;
					case "axId":
						GenerateSlug(ref serAre.LineRange);
						break;
					default:
						AsInt64(serAre);
						break;
				}
			}
		}

		/// <summary>
		/// Maps radarStyle; "standard" and any unknown value give Timeoutable.
		/// </summary>
		private AtomController PutBlockAsync()
		{
			string val = EventReaderId.GetAttribute("val");
			EventReaderId.TextSpecBasics();
			switch (val)
			{
				case "standard": return AtomController.Timeoutable;
				case "marker": return AtomController.BaseValue;
				case "filled": return AtomController.SpacesPath;
				default: return AtomController.Timeoutable;
			}
		}

		/// <summary>
		/// Creates the radar-series collection on first use and fills the object GetUserTest
		/// returns.
		/// </summary>
		private void OnStart(ref GdkExtensions<JoinConfig> ser)
		{
			if (ser == null)
				ser = new GdkExtensions<JoinConfig>();
			JoinConfig u = ser.GetUserTest(new JoinConfig());
			InsertImpl(u);
		}

		/// <summary>
		/// Reads a radar series. Names other than marker and dPt go straight to TestInit, bypassing
		/// IsInPartial, so trendline and errBars end in TestNullValue.
		/// </summary>
		private void InsertImpl(JoinConfig ser)
		{
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			List<RequiresEx> dPts = new List<RequiresEx>();

			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "marker":
						OnRowDeleted(out ser.OPERATOR);
						break;
					case "dPt":
						EnsureDateTime(dPts);
						break;
					default:
						TestInit(ser);
						break;
				}
			if (dPts.Count > 0)
			{
				ser.LoopLocalsVar = new ArgbFixture();
				ser.LoopLocalsVar.TrialsCount = dPts.ToArray();
			}
		}


		/// <summary>
		/// Reads scatterChart; scatterStyle, varyColors, ser and axId are handled here, and the
		/// group is added even when empty.
		/// </summary>
		private void GetThisValue(List<JsonReader> ser)
		{
			var serAre = new Employee();
			ser.Add(serAre);
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			while (!EventReaderId.TestTwoEs(endTag))
			{
				switch (EventReaderId.EnqueueEvents())
				{
					case "scatterStyle":
						serAre.DefaultResult = ConfirmYesOrNo();
						break;
					case "varyColors":
						serAre.RightBound = ParseOn();
						break;
					case "ser":
						ListAll(ref serAre.SearchRaw);
						break;
					case "axId":
						GenerateSlug(ref serAre.LineRange);
						break;
					default:
						AsInt64(serAre);
						break;
				}
			}
		}

		/// <summary>
		/// Maps scatterStyle; "marker" and any unknown value give DllName.
		/// </summary>
		private FirstClass ConfirmYesOrNo()
		{
			string val = EventReaderId.GetAttribute("val");
			EventReaderId.TextSpecBasics();
			switch (val)
			{
				case "none":
					return FirstClass.TripleDot;
				case "line":
					return FirstClass.UncachedChunk;
				case "lineMarker":
					return FirstClass.FooWaiter;
				case "marker":
					return FirstClass.DllName;
				case "smooth":
					return FirstClass.CatchSym;
				case "smoothMarker":
					return FirstClass.JtRound;
				default: return FirstClass.DllName;
			}
		}

		/// <summary>
		/// Creates the scatter-series collection on first use and fills the object GetUserTest
		/// returns.
		/// </summary>
		private void ListAll(ref GdkExtensions<OneRowTable> ser)
		{
			if (ser == null)
				ser = new GdkExtensions<OneRowTable>();
			OneRowTable u = ser.GetUserTest(new OneRowTable());
			DoAsserts(u);
		}

		/// <summary>
		/// Reads a scatter series: marker, dPt and smooth, with the rest passing through
		/// IsInPartial.
		/// </summary>
		private void DoAsserts(OneRowTable ser)
		{
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			List<RequiresEx> dPts = new List<RequiresEx>();

			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "marker":
						OnRowDeleted(out ser.MessageElement);
						break;
					case "dPt":
						EnsureDateTime(dPts);
						break;
					case "smooth":
						ser.Silent = ParseOn();
						break;
					default:
						IsInPartial(ser);
						break;
				}
			if (dPts.Count > 0)
			{
				ser.LoopLocalsVar = new ArgbFixture();
				ser.LoopLocalsVar.TrialsCount = dPts.ToArray();
			}
		}

		/// <summary>
		/// Reads pieChart; firstSliceAng is stored as read, with no clamp, and the rest goes to
		/// Present.
		/// </summary>
		private void ActivateItem(List<JsonReader> ser)
		{
			var serAre = new ConfigData();
			ser.Add(serAre);
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			while (!EventReaderId.TestTwoEs(endTag))
			{
				switch (EventReaderId.EnqueueEvents())
				{
					case "firstSliceAng":
						serAre.Strategy = RemoveItemRec();
						break;
					default:
						Present(serAre);
						break;
				}
			}
		}

		/// <summary>
		/// Shared child handling for the pie family: varyColors and ser, with the rest going to
		/// AsInt64.
		/// </summary>
		private void Present(StringEndpoint ser)
		{
			switch (EventReaderId.EnqueueEvents())
			{
				case "varyColors":
					ser.RelatedFinder = ParseOn();
					break;
				case "ser":
					CheckIndex(ref ser.HourOfDay0);
					return;
				default:
					AsInt64(ser);
					return;
			}
		}

		/// <summary>
		/// Creates the pie-series collection on first use and fills the object GetUserTest returns.
		/// </summary>
		private void CheckIndex(ref GdkExtensions<CSDemo> ser)
		{
			if (ser == null)
				ser = new GdkExtensions<CSDemo>();
			CSDemo u = ser.GetUserTest(new CSDemo());
			TestQuery(u);
		}

		/// <summary>
		/// Reads a pie series. explosion is an int stored as read; names other than explosion and
		/// dPt go to TestInit, so trendlines and error bars are not read here.
		/// </summary>
		private void TestQuery(CSDemo ser)
		{
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			List<RequiresEx> dPts = new List<RequiresEx>();

			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "explosion":
						ser.TimesAssign = RemoveItemRec();
						break;
					case "dPt":
						EnsureDateTime(dPts);
						break;
					default:
						TestInit(ser);
						break;
				}
			if (dPts.Count > 0)
			{
				ser.LoopLocalsVar = new ArgbFixture();
				ser.LoopLocalsVar.TrialsCount = dPts.ToArray();
			}
		}

		/// <summary>
		/// Reads pie3DChart; every child goes to Present, and the group is added even when empty.
		/// </summary>
		private void CommentHeader(List<JsonReader> ser)
		{
			var serAre = new NuGetPack();
			ser.Add(serAre);
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			while (!EventReaderId.TestTwoEs(endTag))
			{
				EventReaderId.EnqueueEvents();
				Present(serAre);
			}
		}

		/// <summary>
		/// Reads doughnutChart. holeSize falls back to 10, so a missing val gives 0.1, and val 50
		/// gives 0.5.
		/// </summary>
		private void GetServices(List<JsonReader> ser)
		{
			var serAre = new FieldExpr();
			ser.Add(serAre);
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			while (!EventReaderId.TestTwoEs(endTag))
			{
				switch (EventReaderId.EnqueueEvents())
				{
					case "firstSliceAng":
						serAre.FixedArray = RemoveItemRec();
						break;
					case "holeSize":
						serAre.Route = TestMoveTo(10);
						break;
					default:
						Present(serAre);
						break;
				}
			}
		}

		/// <summary>
		/// Reads barChart. gapWidth falls back to 1.5, overlap falls back to 0 and is divided by
		/// 100, so val -25 gives -0.25; each serLines element is appended to CharsAll.
		/// </summary>
		private void RunEncodeTest(List<JsonReader> ser)
		{
			var serAre = new ListLayoutAuto();
			ser.Add(serAre);
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			while (!EventReaderId.TestTwoEs(endTag))
			{
				switch (EventReaderId.EnqueueEvents())
				{
					case "gapWidth":
						serAre.EmptyTypes = ReadGapPercent();
						break;
					case "overlap": serAre.TcpEndpoint = ApiTaskAsync();
						break;
					case "serLines":
						Parens(serAre.CharsAll);
						break;
					default:
						ScrollToLine(serAre);
						break;
				}
			}
		}

		/// <summary>
		/// Shared child handling for bar and 3-D bar groups: barDir, axId, grouping, varyColors and
		/// ser, with the rest going to AsInt64.
		/// </summary>
		private void ScrollToLine(PluginFixture ser)
		{
			switch (EventReaderId.EnqueueEvents())
			{
				case "barDir":
					ser.DarkGoldenrod = TestOperator();
					break;
				case "axId":
					GenerateSlug(ref ser.LineRange);
					return;
				case "grouping":
					ser.CheckPeriodMs = GetStreamAsync();
					break;
				case "varyColors":
					ser.PatchRequest = ParseOn();
					break;
				case "ser":
					ToCSharp(ref ser.FrameworkPath);
					return;
				default:
					AsInt64(ser);
					return;
			}
		}

		/// <summary>
		/// Maps barDir; "col" and any unknown value give ColumnStrProp2.
		/// </summary>
		private EndpointDriver TestOperator()
		{
			string val = EventReaderId.GetAttribute("val");
			EventReaderId.TextSpecBasics();
			switch (val)
			{
				case "bar":
					return EndpointDriver.BlankBuffer;
				case "col":
					return EndpointDriver.ColumnStrProp2;
				default:
					return EndpointDriver.ColumnStrProp2;
			}
		}

		/// <summary>
		/// Creates the bar-series collection on first use and fills the object GetUserTest returns.
		/// </summary>
		private void ToCSharp(ref GdkExtensions<FieldState> ser)
		{
			if (ser == null)
				ser = new GdkExtensions<FieldState>();
			FieldState u = ser.GetUserTest(new FieldState());
			ParseFile(u);
		}

		/// <summary>
		/// Reads a bar series: invertIfNegative, pictureOptions, dPt and shape, with the rest
		/// passing through IsInPartial.
		/// </summary>
		private void ParseFile(FieldState ser)
		{
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			List<RequiresEx> dPts = new List<RequiresEx>();

			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "invertIfNegative":
						ser.BottomFiller = ParseOn();
						break;
					case "pictureOptions":
						FormatType(out ser.UsingCounts);
						break;
					case "dPt":
						EnsureDateTime(dPts);
						break;
					case "shape":
						ser.MaxBackoff = EndBreakLease();
						break;
					default:
						IsInPartial(ser);
						break;
				}
			if (dPts.Count > 0)
			{
				ser.LoopLocalsVar = new ArgbFixture();
				ser.LoopLocalsVar.TrialsCount = dPts.ToArray();
			}
		}

		/// <summary>
		/// Maps the bar shape; "box" and any unknown value give BookRestaurant.
		/// </summary>
		private MvxTraceLevel EndBreakLease()
		{
			string val = EventReaderId.GetAttribute("val");
			EventReaderId.TextSpecBasics();
			switch (val)
			{
				case "cone":
					return MvxTraceLevel.Precision;
				case "coneToMax":
					return MvxTraceLevel.OutputHelper;
				case "box":
					return MvxTraceLevel.BookRestaurant;
				case "cylinder":
					return MvxTraceLevel.ExtraEmpty;
				case "pyramid":
					return MvxTraceLevel.GenderRow;
				case "pyramidToMax":
					return MvxTraceLevel.TestUser;
				default:
					return MvxTraceLevel.BookRestaurant;
			}
		}

		/// <summary>
		/// Appends one series-line entry. GetMethodName gives a new empty object for an empty
		/// element and null when the element has children but no spPr, so the list can hold null.
		/// </summary>
		private void Parens(List<TObjectProperties> ser)
		{
			TObjectProperties serLines;
			GetMethodName(out serLines);
			ser.Add(serLines);
		}

		/// <summary>
		/// Reads bar3DChart: gap width and depth fall back to 1.5 each, shape goes through
		/// EndBreakLease, and the rest goes to ScrollToLine.
		/// </summary>
		private void GetErrors(List<JsonReader> ser)
		{
			var serAre = new ExitStatement();
			ser.Add(serAre);
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			while (!EventReaderId.TestTwoEs(endTag))
			{
				switch (EventReaderId.EnqueueEvents())
				{
					case "gapWidth":
						serAre.CurrentRequest = ReadGapPercent();
						break;
					case "gapDepth":
						serAre.DraggingState = ReadGapPercent();
						break;
					case "shape":
						serAre.DebitedAmount = EndBreakLease();
						break;
					default:
						ScrollToLine(serAre);
						break;
				}
			}
		}

		/// <summary>
		/// Reads ofPieChart. secondPieSize falls back to 75, so a missing val gives 0.75; custSplit
		/// appends point indices; the rest goes to Present.
		/// </summary>
		private void GetImageSource(List<JsonReader> ser)
		{
			var serAre = new QueryLetClause();
			ser.Add(serAre);
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			while (!EventReaderId.TestTwoEs(endTag))
			{
				switch (EventReaderId.EnqueueEvents())
				{
					case "ofPieType":
						serAre.Asset1 = ToCairoColor();
						break;
					case "gapWidth":
						serAre.LogsEnv = ReadGapPercent();
						break;
					case "splitType":
						serAre.ImageIdField = AssertSingle();
						break;
					case "splitPos":
						serAre.InstanceFields = WithDefault();
						break;
					case "custSplit":
						GetSchemaTable(ref serAre.ThreadBound);
						break;
					case "secondPieSize":
						serAre.Compact = TestMoveTo(75);
						break;
					case "serLines":
						Parens(serAre.Tablename);
						break;
					default:
						Present(serAre);
						break;
				}
			}
		}

		/// <summary>
		/// Maps ofPieType; "pie" and any unknown value give CssSettings.
		/// </summary>
		private SkillDialog ToCairoColor()
		{
			string val = EventReaderId.GetAttribute("val");
			EventReaderId.TextSpecBasics();
			switch (val)
			{
				case "pie":
					return SkillDialog.CssSettings;
				case "bar":
					return SkillDialog.FirstTimestamp;
				default:
					return SkillDialog.CssSettings;
			}
		}

		/// <summary>
		/// Maps splitType; "auto" and any unknown value give IndentSize.
		/// </summary>
		private ChildPrivate AssertSingle()
		{
			string val = EventReaderId.GetAttribute("val");
			EventReaderId.TextSpecBasics();
			switch (val)
			{
				case "auto":
					return ChildPrivate.IndentSize;
				case "cust":
					return ChildPrivate.ForceJson;
				case "percent":
					return ChildPrivate.EscapeChar;
				case "pos":
					return ChildPrivate.ConfigNoLocal;
				case "val":
					return ChildPrivate.MergeFile;
				default:
					return ChildPrivate.IndentSize;
			}
		}

		/// <summary>
		/// Reads custSplit. Each secondPiePt appends one index to ThreadBound through GetTextRun,
		/// so three entries give a 3-element array.
		/// </summary>
		private void GetSchemaTable(ref long[] boach)
		{
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "secondPiePt":
						GetTextRun(ref boach);
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
		}

		/// <summary>
		/// Reads surfaceChart. Band formats gather in a local list and are stored only when at
		/// least one was read; every child goes to TestWriteTo.
		/// </summary>
		private void Something(List<JsonReader> ser)
		{
			var serAre = new CaptureAdal();
			ser.Add(serAre);
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			List<DisplayFlags> bandFmts = new List<DisplayFlags>();

			while (!EventReaderId.TestTwoEs(endTag))
			{
				EventReaderId.EnqueueEvents();
				TestWriteTo(serAre, bandFmts);
			}

			if (bandFmts.Count > 0)
				serAre.FlushLocker = bandFmts.ToArray();
		}

		/// <summary>
		/// Shared child handling for the two surface groups: axId, wireframe, ser and bandFmts,
		/// with the rest going to AsInt64.
		/// </summary>
		private void TestWriteTo(StockResponses ser, List<DisplayFlags> bandFmts)
		{
			switch (EventReaderId.EnqueueEvents())
			{
				case "axId":
					GenerateSlug(ref ser.LineRange);
					break;
				case "wireframe":
					ser.ModifierRole = ParseOn();
					break;
				case "ser":
					IsMultiContent(ref ser.VimBufferData);
					return;
				case "bandFmts":
					FromXmlString(bandFmts);
					return;
				default:
					AsInt64(ser);
					return;
			}
		}

		/// <summary>
		/// Creates the surface-series collection on first use and fills the object GetUserTest
		/// returns.
		/// </summary>
		private void IsMultiContent(ref GdkExtensions<TFChunkDb> ser)
		{
			if (ser == null)
				ser = new GdkExtensions<TFChunkDb>();
			TFChunkDb u = ser.GetUserTest(new TFChunkDb());
			GetChain(u);
		}

		/// <summary>
		/// Reads a surface series; every child goes straight to TestInit, so only data sources,
		/// labels and the PreProcess names are kept.
		/// </summary>
		private void GetChain(TFChunkDb ser)
		{
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			while (!EventReaderId.TestTwoEs(endTag))
			{
				EventReaderId.EnqueueEvents();
				TestInit(ser);
			}
		}



		/// <summary>
		/// Reads bandFmts; PrintText gives null for an empty bandFmt, and that entry is skipped.
		/// </summary>
		private void FromXmlString(List<DisplayFlags> ser)
		{
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "bandFmt":
						{
							DisplayFlags bandFmt = null;
							PrintText(out bandFmt);
							if (bandFmt != null) ser.Add(bandFmt);
						}
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
		}

		/// <summary>
		/// Reads one bandFmt: idx as a long and spPr; null for an empty element.
		/// </summary>
		private void PrintText(out DisplayFlags idx)
		{
			idx = null;
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			idx = new DisplayFlags();
			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "idx":
						idx.AttrRe = GetValueType();
						break;
					case "spPr":
						GetEpochRecord(out idx.ShouldEmbedUrl);
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
		}

		/// <summary>
		/// Reads surface3DChart the same way as surfaceChart, into a RouteBuilder.
		/// </summary>
		private void EscapeUnicode(List<JsonReader> ser)
		{
			var serAre = new RouteBuilder();
			ser.Add(serAre);
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			List<DisplayFlags> bandFmts = new List<DisplayFlags>();

			while (!EventReaderId.TestTwoEs(endTag))
			{
				EventReaderId.EnqueueEvents();
				TestWriteTo(serAre, bandFmts);
			}

			if (bandFmts.Count > 0)
				serAre.FlushLocker = bandFmts.ToArray();
		}

		/// <summary>
		/// Reads bubbleChart. bubbleScale falls back to 100, so a missing val gives 1.0 and val 50
		/// gives 0.5.
		/// </summary>
		private void GetBsonBuilder(List<JsonReader> ser)
		{
			var serAre = new LeafVFTPath();
			ser.Add(serAre);
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			while (!EventReaderId.TestTwoEs(endTag))
			{
				switch (EventReaderId.EnqueueEvents())
				{
					case "varyColors":
						serAre.TopMargin = ParseOn();
						break;
					case "ser":
						ComRelease(ref serAre.Softness);
						break;
					case "bubble3D":
						serAre.FauxPassword = ParseOn();
						break;
					case "bubbleScale":
						serAre.AllSpecInt = TestMoveTo(100);
						break;
					case "showNegBubbles":
						serAre.ViewName = ParseOn();
						break;
					case "sizeRepresents":
						serAre.DateOfBirthRow = DoEvents();
						break;
					case "axId":
						GenerateSlug(ref serAre.LineRange);
						break;
					default:
						AsInt64(serAre);
						break;
				}
			}
		}

		/// <summary>
		/// Creates the bubble-series collection on first use and fills the object GetUserTest
		/// returns.
		/// </summary>
		private void ComRelease(ref GdkExtensions<TCondFmtTemplate> ser)
		{
			if (ser == null)
				ser = new GdkExtensions<TCondFmtTemplate>();
			TCondFmtTemplate u = ser.GetUserTest(new TCondFmtTemplate());
			GetProcessID(u);
		}

		/// <summary>
		/// Reads a bubble series: invertIfNegative, dPt, bubbleSize through CreateEvents, and
		/// bubble3D, with the rest passing through IsInPartial.
		/// </summary>
		private void GetProcessID(TCondFmtTemplate ser)
		{
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			List<RequiresEx> dPts = new List<RequiresEx>();

			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "invertIfNegative":
						ser.AuthDeny403 = ParseOn();
						break;
					case "dPt":
						EnsureDateTime(dPts);
						break;
					case "bubbleSize":
						CreateEvents(out ser.TooMany);
						break;
					case "bubble3D":
						ser.TestDataPath = ParseOn();
						break;
					default:
						IsInPartial(ser);
						break;
				}
			if (dPts.Count > 0)
			{
				ser.LoopLocalsVar = new ArgbFixture();
				ser.LoopLocalsVar.TrialsCount = dPts.ToArray();
			}
		}

		/// <summary>
		/// Maps sizeRepresents; "area" and any unknown value give Field2.
		/// </summary>
		private ClientStrings DoEvents()
		{
			string val = EventReaderId.GetAttribute("val");
			EventReaderId.TextSpecBasics();
			switch (val)
			{
				case "area":
					return ClientStrings.Field2;
				case "w":
					return ClientStrings.NativeInt;
				default:
					return ClientStrings.Field2;
			}
		}

		/// <summary>
		/// Reads valAx. The axis is added to the list before the empty check; crossBetween,
		/// majorUnit, minorUnit and dispUnits are read here, and the common axis children go to
		/// Dirname.
		/// </summary>
		private void GetDescription(List<ColorEnum> valAx)
		{
			var serAre = new CheckboxAuto();
			valAx.Add(serAre);
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			while (!EventReaderId.TestTwoEs(endTag))
			{
				switch (EventReaderId.EnqueueEvents())
				{

					case "crossBetween":
						serAre.AndAlso = IsEvaluator();
						break;
					case "majorUnit":
						serAre.MetadataHeader = TestHour();
						break;
					case "minorUnit":
						serAre.Pushr4 = TestHour();
						break;
					case "dispUnits":
						DeleteText(out serAre.Writelog);
						break;
					default:
						Dirname(serAre);
						break;
				}
			}
		}

		/// <summary>
		/// Maps crossBetween; "between" and any unknown value give IntentProperty.
		/// </summary>
		private StringUtils IsEvaluator()
		{
			string val = EventReaderId.GetAttribute("val");
			EventReaderId.TextSpecBasics();
			switch (val)
			{
				case "between":
					return StringUtils.IntentProperty;
				case "midCat":
					return StringUtils.GradientInput;
				default:
					return StringUtils.IntentProperty;
			}
		}

		/// <summary>
		/// Reads dispUnits. custUnit stores AuthReq with the custom value, while builtInUnit stores
		/// the mapped unit with 0, so whichever child comes later decides both fields.
		/// </summary>
		private void DeleteText(out MoveInfo dispUnits)
		{
			dispUnits = null;
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			dispUnits = new MoveInfo();
			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "custUnit":
						dispUnits.ConfigItems = LeafTypeServer.AuthReq;
						dispUnits.DivisionRole = WithDefault();
						break;
					case "builtInUnit":
						dispUnits.ConfigItems = TestHexInfo();
						dispUnits.DivisionRole = 0;
						break;
					case "dispUnitsLbl":
						ValidateIndex(out dispUnits.Streaming);
						break;
					case "extLst":
						dispUnits.HistCount(new SparkleFetcher(EventReaderId));
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
		}

		/// <summary>
		/// Maps builtInUnit; an unknown value gives AuthReq, the same result custUnit uses.
		/// </summary>
		private LeafTypeServer TestHexInfo()
		{
			string val = EventReaderId.GetAttribute("val");
			EventReaderId.TextSpecBasics();
			switch (val)
			{
				case "hundreds":
					return LeafTypeServer.Payload;
				case "thousands":
					return LeafTypeServer.BestFitEnabled;
				case "tenThousands":
					return LeafTypeServer.TokenMissing;
				case "hundredThousands":
					return LeafTypeServer.Rsched;
				case "millions":
					return LeafTypeServer.SdkVersion;
				case "tenMillions":
					return LeafTypeServer.AdalCachePaths;
				case "hundredMillions":
					return LeafTypeServer.Upsert;
				case "billions":
					return LeafTypeServer.FinallyExpr;
				case "trillions":
					return LeafTypeServer.ShowWarnings;
				default:
					return LeafTypeServer.AuthReq;
			}
		}

		/// <summary>
		/// Reads dispUnitsLbl: layout, tx, spPr and txPr; null for an empty element.
		/// </summary>
		private void ValidateIndex(out MvxThreadSleep manualLayout)
		{
			manualLayout = null;
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			manualLayout = new MvxThreadSleep();
			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "layout":
						WriteSymbol(out manualLayout.FIsAggregate);
						break;
					case "tx":
						SimpleParseAt(out manualLayout.OriginalAsset);
						break;
					case "spPr":
						GetEpochRecord(out manualLayout.DataSorted);
						break;
					case "txPr":
						StubBundle(out manualLayout.DevOpsScope);
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
		}

		/// <summary>
		/// Reads catAx. The axis is added before the empty check; lblOffset is divided by 100, so
		/// val 100 gives 1.0, and tick skips are longs.
		/// </summary>
		private void AssertDynamic(List<ColorEnum> catAx)
		{
			var serAre = new ProgressRing();
			catAx.Add(serAre);
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			while (!EventReaderId.TestTwoEs(endTag))
			{
				switch (EventReaderId.EnqueueEvents())
				{
					case "auto":
						serAre.JustAInt32 = ParseOn();
						break;
					case "lblAlgn":
						serAre.GenericParam = TryMoveNext();
						break;
					case "lblOffset":
						serAre.WcfAge = ApiTaskAsync();
						break;
					case "tickLblSkip":
						serAre.Semantics = OnAdded();
						break;
					case "tickMarkSkip":
						serAre.MouseDevice = OnAdded();
						break;
					case "noMultiLvlLbl":
						serAre.Transformer = ParseOn();
						break;
					default:
						Dirname(serAre);
						break;
				}
			}
		}

		/// <summary>
		/// Maps lblAlgn; "ctr" and any unknown value give RadiusInt.
		/// </summary>
		private MvxStorePage TryMoveNext()
		{
			string val = EventReaderId.GetAttribute("val");
			EventReaderId.TextSpecBasics();
			switch (val)
			{
				case "ctr":
					return MvxStorePage.RadiusInt;
				case "l":
					return MvxStorePage.TraceSwitch;
				case "r":
					return MvxStorePage.CbLocals;
				default:
					return MvxStorePage.RadiusInt;
			}
		}

		/// <summary>
		/// Reads dateAx. baseTimeUnit keeps null for an unknown value, whereas majorTimeUnit and
		/// minorTimeUnit fall back to Days through ZeroInOneOut.
		/// </summary>
		private void AddTagSet(List<ColorEnum> dateAx)
		{
			var serAre = new GenClass();
			dateAx.Add(serAre);
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			while (!EventReaderId.TestTwoEs(endTag))
			{
				switch (EventReaderId.EnqueueEvents())
				{
					case "auto":
						serAre.TheEtagRequest = ParseOn();
						break;
					case "lblOffset":
						serAre.MdHasSecurity = ApiTaskAsync();
						break;
					case "baseTimeUnit":
						serAre.Ldnull = GetAtIndex();
						break;
					case "majorUnit":
						serAre.PerTrial = TestHour();
						break;
					case "majorTimeUnit":
						serAre.ErrorHandlers = ZeroInOneOut();
						break;
					case "minorUnit":
						serAre.Exprs = TestHour();
						break;
					case "minorTimeUnit":
						serAre.IsUsed = ZeroInOneOut();
						break;
					default:
						Dirname(serAre);
						break;
				}
			}
		}

		/// <summary>
		/// Maps a time unit and turns an unknown value into Days.
		/// </summary>
		private TDateUnits ZeroInOneOut()
		{
			TDateUnits? timeUnit = GetAtIndex();
			if (timeUnit.HasValue) return timeUnit.Value;
			return TDateUnits.Days;
		}

		/// <summary>
		/// Maps a time unit to days, months or years, and any other value to null.
		/// </summary>
		private TDateUnits? GetAtIndex()
		{
			string val = EventReaderId.GetAttribute("val");
			EventReaderId.TextSpecBasics();
			switch (val)
			{
				case "days":
					return TDateUnits.Days;
				case "months":
					return TDateUnits.Months;
				case "years":
					return TDateUnits.Years;
				default:
					return null;
			}
		}

		/// <summary>
		/// Axis units are plain doubles with 0 as the fallback.
		/// </summary>
		private double TestHour()
		{
			return WithDefault();
		}

		/// <summary>
		/// Reads serAx: only the tick skips are its own; every other child goes to Dirname.
		/// </summary>
		private void TestDateUTC(List<ColorEnum> serAx)
		{
			var serAre = new ConsoleMode();
			serAx.Add(serAre);
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			while (!EventReaderId.TestTwoEs(endTag))
			{
				switch (EventReaderId.EnqueueEvents())
				{
					case "tickLblSkip":
						serAre.Latest = OnAdded();
						break;
					case "tickMarkSkip":
						serAre.PrepareTimeout = OnAdded();
						break;
					default:
						Dirname(serAre);
						break;
				}
			}
		}

		/// <summary>
		/// Tick skip counts are longs with 0 as the fallback.
		/// </summary>
		private long OnAdded()
		{
			return GetValueType();
		}

		/// <summary>
		/// Children common to all four axis kinds. crosses and crossesAt both write First32Mask and
		/// AppFunc: crosses stores the mapped position with 0, crossesAt stores Hseparator4 with
		/// the value read, so the later child decides.
		/// </summary>
		private void Dirname(ColorEnum ser)
		{
			switch (EventReaderId.EnqueueEvents())
			{
				case "axId":
					ser.ReadAccess = GetValueType();
					break;
				case "scaling":
					IsValidUrl(out ser.PositionInFile);
					return;
				case "delete":
					ser.ProcessName = ParseOn();
					break;
				case "axPos":
					ser.CommandTexts = InitSkills();
					break;
				case "majorGridlines":
					GetMethodName(out ser.Doers);
					return;
				case "minorGridlines":
					GetMethodName(out ser.CacheName);
					return;
				case "title":
					HitTestCore(out ser.FHotPatch);
					return;
				case "numFmt":
					WriteRawValue(out ser.CreatedBundle);
					return;
				case "majorTickMark":
					ser.NoRecurVar = RemovePaging();
					break;
				case "minorTickMark":
					ser.ThreadName = RemovePaging();
					break;
				case "tickLblPos":
					ser.SEALED = UpdateHash();
					break;
				case "spPr":
					GetEpochRecord(out ser.ReceiverMock);
					break;
				case "txPr":
					StubBundle(out ser.AllDone);
					break;
				case "crossAx":
					ser.PartialContent = GetValueType();
					break;
				case "crosses":
					ser.First32Mask = SetMaxDistance();
					ser.AppFunc = 0;
					break;
				case "crossesAt":
					ser.First32Mask = GeoJsonPoint.Hseparator4;
					ser.AppFunc = WithDefault();
					break;
				case "extLst":
					ser.ResolveTypeId(new SparkleFetcher(EventReaderId));
					return;
				default:
					EventReaderId.TestNullValue();
					return;
			}
		}

		/// <summary>
		/// Reads scaling: logBase, max and min as doubles with 0 as the fallback, and orientation
		/// through AddHeaders; null for an empty element.
		/// </summary>
		private void IsValidUrl(out FubuOwinHost scaling)
		{
			scaling = null;
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			scaling = new FubuOwinHost();
			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "logBase":
						scaling.CurrentList = WithDefault();
						break;
					case "orientation":
						scaling.FillProperty = AddHeaders();
						break;
					case "max":
						scaling.BadUserName = WithDefault();
						break;
					case "min":
						scaling.MdPrivateScope = WithDefault();
						break;
					case "extLst":
						scaling.NoTasksPrompt(new SparkleFetcher(EventReaderId));
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
		}

		/// <summary>
		/// Maps orientation; "minMax" and any unknown value give ExclusiveOr.
		/// </summary>
		private MyRequestModel AddHeaders()
		{
			string val = EventReaderId.GetAttribute("val");
			EventReaderId.TextSpecBasics();
			switch (val)
			{
				case "maxMin":
					return MyRequestModel.ASSIGN;
				case "minMax":
					return MyRequestModel.ExclusiveOr;
				default:
					return MyRequestModel.ExclusiveOr;
			}
		}

		/// <summary>
		/// Maps axPos; "l" and any unknown value give Forwarded.
		/// </summary>
		private LoadedAssembly InitSkills()
		{
			string val = EventReaderId.GetAttribute("val");
			EventReaderId.TextSpecBasics();
			switch (val)
			{
				case "b":
					return LoadedAssembly.Accelerometer;
				case "l":
					return LoadedAssembly.Forwarded;
				case "r":
					return LoadedAssembly.TextLoader;
				case "t":
					return LoadedAssembly.Squirrel;
				default:
					return LoadedAssembly.Forwarded;
			}
		}

		/// <summary>
		/// Reads an element whose only kept child is spPr. An empty element gives a new
		/// TObjectProperties, while an element with children but no spPr gives null; if spPr
		/// appears twice, the last one wins.
		/// </summary>
		private void GetMethodName(out TObjectProperties leafLines)
		{
			leafLines = null;
			if (EventReaderId.ConsumedData)
			{
				leafLines = new TObjectProperties();
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "spPr":
						leafLines = null;
						GetEpochRecord(out leafLines);
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
		}

		/// <summary>
		/// Maps tick marks; "cross" and any unknown value give Cross.
		/// </summary>
		private TTickType RemovePaging()
		{
			string val = EventReaderId.GetAttribute("val");
			EventReaderId.TextSpecBasics();
			switch (val)
			{
				case "cross":
					return TTickType.Cross;
				case "in":
					return TTickType.Inside;
				case "none":
					return TTickType.None;
				case "out":
					return TTickType.Outside;
				default:
					return TTickType.Cross;
			}
		}

		/// <summary>
		/// Maps tickLblPos; "nextTo" and any unknown value give NextToAxis.
		/// </summary>
		private TAxisLabelPosition UpdateHash()
		{
			string val = EventReaderId.GetAttribute("val");
			EventReaderId.TextSpecBasics();
			switch (val)
			{
				case "high":
					return TAxisLabelPosition.HighEnd;
				case "low":
					return TAxisLabelPosition.LowEnd;
				case "nextTo":
					return TAxisLabelPosition.NextToAxis;
				case "none":
					return TAxisLabelPosition.None;
				default:
					return TAxisLabelPosition.NextToAxis;
			}
		}

		/// <summary>
		/// Maps crosses; an unknown value gives AssemblyRef, which none of the three named values
		/// maps to.
		/// </summary>
		private GeoJsonPoint SetMaxDistance()
		{
			string val = EventReaderId.GetAttribute("val");
			EventReaderId.TextSpecBasics();
			switch (val)
			{
				case "autoZero":
					return GeoJsonPoint.CommitByte;
				case "max":
					return GeoJsonPoint.InternalField;
				case "min":
					return GeoJsonPoint.AppVirtualPath;
				default:
					return GeoJsonPoint.AssemblyRef;
			}
		}

		/// <summary>
		/// Reads dTable: four border and key flags, spPr, txPr and extensions; null for an empty
		/// element.
		/// </summary>
		private void ResolveDns(out PlainBrush dTable)
		{
			dTable = null;
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			dTable = new PlainBrush();
			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "showHorzBorder":
						dTable.DontCare = ParseOn();
						break;
					case "showVertBorder":
						dTable.LineNumberSize = ParseOn();
						break;
					case "showOutline":
						dTable.FirstChance = ParseOn();
						break;
					case "showKeys":
						dTable.OptionalMap = ParseOn();
						break;
					case "spPr":
						GetEpochRecord(out dTable.DefaultGen);
						break;
					case "txPr":
						StubBundle(out dTable.CbSavedRegs);
						break;
					case "extLst":
						dTable.ReadTask(new SparkleFetcher(EventReaderId));
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
		}

		/// <summary>
		/// Reads the legend. Entries gather in a local list and Varpush is assigned only when at
		/// least one was read; legendPos falls back to Right through StopWatching.
		/// </summary>
		private void CreateHmac(out FindAllCommand legend)
		{
			legend = null;
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			legend = new FindAllCommand();
			List<HomeView> legendEntry = new List<HomeView>();
			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "legendPos":
						legend.CustomerID = StopWatching();
						break;
					case "legendEntry":
						NextNewLine(legendEntry);
						break;
					case "layout":
						WriteSymbol(out legend.PtMaxPosition);
						break;
					case "overlay":
						legend.ArgExpr = ParseOn();
						break;
					case "spPr":
						GetEpochRecord(out legend.QnaMsgEvent);
						break;
					case "txPr":
						StubBundle(out legend.Scheduled);
						break;
					case "extLst":
						legend.GetCookieToken(new SparkleFetcher(EventReaderId));
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
			if (legendEntry.Count > 0) legend.Varpush = legendEntry.ToArray();
		}

		/// <summary>
		/// The entry is appended as returned, so an empty legendEntry adds null to the list.
		/// </summary>
		private void NextNewLine(List<HomeView> NIndexesWas)
		{
			HomeView legendEntry;
			GetMachineHash(out legendEntry);
			NIndexesWas.Add(legendEntry);
		}

		/// <summary>
		/// Maps legendPos; "r" and any unknown value give Right.
		/// </summary>
		private TChartLegendPos StopWatching()
		{
			string val = EventReaderId.GetAttribute("val");
			EventReaderId.TextSpecBasics();
			switch (val)
			{
				case "b":
					return TChartLegendPos.Bottom;
				case "tr":
					return TChartLegendPos.Corner;
				case "l":
					return TChartLegendPos.Left;
				case "r":
					return TChartLegendPos.Right;
				case "t":
					return TChartLegendPos.Top;
				default:
					return TChartLegendPos.Right;
			}
		}

		/// <summary>
		/// Reads one legendEntry: idx as a long, delete through ParseOn, txPr written into
		/// D2sLookupY.Basename, and extensions; null for an empty element.
		/// </summary>
		private void GetMachineHash(out HomeView legendEntry)
		{
			legendEntry = null;
			if (EventReaderId.ConsumedData)
			{
				EventReaderId.ReleaseLock();
				return;
			}
			string endTag = EventReaderId.ParseHexString();
			if (!EventReaderId.ReleaseLock())
				return;

			legendEntry = new HomeView();


			while (!EventReaderId.TestTwoEs(endTag))
				switch (EventReaderId.EnqueueEvents())
				{
					case "idx":
						legendEntry.Three = GetValueType();
						break;
					case "delete":
						legendEntry.CommandInstall = ParseOn();
						break;
					case "txPr":
						StubBundle(out legendEntry.D2sLookupY.Basename);
						break;
					case "extLst":
						legendEntry.SetAttributes(new SparkleFetcher(EventReaderId));
						break;
					default:
						EventReaderId.TestNullValue();
						break;
				}
		}

		/// <summary>
		/// Maps dispBlanksAs; "zero" and any unknown value give Zero.
		/// </summary>
		private TPlotEmptyCells ReadCode()
		{
			string val = EventReaderId.GetAttribute("val");
			EventReaderId.TextSpecBasics();
			switch (val)
			{
				case "span":
					return TPlotEmptyCells.Interpolated;
				case "gap":
					return TPlotEmptyCells.NotPlotted;
				case "zero":
					return TPlotEmptyCells.Zero;
				default:
					return TPlotEmptyCells.Zero;
			}
		}
	}
}
