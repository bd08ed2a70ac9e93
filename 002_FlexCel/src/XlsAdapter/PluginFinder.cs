/*
 * Writes a chart object model as DrawingML chart XML, with a chartSpace root declaring the c, r
 * and a prefixes. GetMemberList is the entry point, and the writer methods below walk the model
 * depth-first. Each writer opens an element on Output, writes its attributes and child elements
 * through other writers here, and closes it with Output.Diagnostics, so every open must be matched
 * by exactly one close. Most writers return early on a null sub-object, which leaves that optional
 * element out. Cell-range formulas are evaluated into cached point lists, and shape and text
 * properties are handed to Minfos. Output.Example holds the current default prefix and is swapped
 * temporarily in a few places.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;
using FlexCel.XlsAdapter;


#pragma warning disable 162
namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Holds the writer and helpers for one chart and exposes GetMemberList, plus small internal
	/// helpers that write one value element each. Element order inside each writer follows the
	/// schema sequence of the parent element, so reordering calls changes the XML that is produced.
	/// </summary>
	internal class PluginFinder
	{
		/// <summary>
		/// Receives every element, attribute and namespace declaration. Its PreActions supplies the
		/// namespace URIs, and its Example property supplies the prefix that ConvertToType and
		/// GetAccessor use.
		/// </summary>
		private readonly MethodInput Output;
		private readonly ExcelFile InProcAdapter;
		/// <summary>
		/// Cached from output.PreActions in the constructor. It supplies the chart namespace
		/// (SourcePathVar), the r and a namespaces, and GraphBaseUrl for userShapes.
		/// </summary>
		private readonly MockPipelines TableTriggers;
		/// <summary>
		/// Used only by PasswordPrompt, which hands the printSettings content to it.
		/// </summary>
		private readonly ModelBind InsertionIndex;
		/// <summary>
		/// Writes the shape properties (spPr), text properties (txPr), rich text and fills that the
		/// chart elements embed.
		/// </summary>
		private readonly ArrayChunk Minfos;
		/// <summary>
		/// Its LinkRegex is passed to formula-to-text conversion, formula evaluation and shape
		/// writing. Its FindNearbyUrl is also passed into evaluation.
		/// </summary>
		[ShouldBeReadOnly]
		private EmptyExpr MetaName;

		/// <summary>
		/// Keeps the collaborators only and writes nothing. TableTriggers is read from
		/// output.PreActions once, here.
		/// </summary>
		internal PluginFinder(MethodInput output, ExcelFile inProcAdapter, ModelBind insertionIndex, ArrayChunk minfos, EmptyExpr metaName)
		{
			Output = output;
			TableTriggers = output.PreActions;
			InProcAdapter = inProcAdapter;
			InsertionIndex = insertionIndex;
			Minfos = minfos;
			MetaName = metaName;
		}

		/// <summary>
		/// Writes the whole chartSpace element for chart. The second argument reaches
		/// InPlaceMulAdd's isCharSetAnsi parameter and ends up in LoWord as the userShapes id
		/// source. The third reaches tenant and is passed to PasswordPrompt.
		/// </summary>
		internal void GetMemberList(TXlsxPieChartBase chart, int pointCount, int isCharSetAnsi)
		{
			// Opens the root chartSpace element in the c prefix with the chart namespace taken
			// from PreActions.
			Output.TestContains("chartSpace", "c", TableTriggers.SourcePathVar);
			// Declares the r and a prefixes on the root, so child elements and the Minfos output
			// can use them without declaring them again.
			Output.WithParentKey("xmlns", "r", null, TableTriggers.DefaultFilter);
			Output.WithParentKey("xmlns", "a", null, TableTriggers.TestExpr);
			// Sets the default prefix to c for the body. Helpers such as ConvertToType and
			// GetAccessor read Output.Example, so they emit c elements. The finally block restores
			// the caller's value even when a writer throws.
			string old = Output.Example;
			Output.Example = "c";
			try
			{
				InPlaceMulAdd(chart, pointCount, isCharSetAnsi);
			}
			finally
			{
				Output.Example = old;
			}
			// Sits outside the finally block, so it runs only when the whole body was written
			// without an exception.
			Output.PrepareCommand();
		}

		/// <summary>
		/// Emits the chartSpace children in schema order: date1904, lang, roundedCorners, style,
		/// clrMapOvr, pivotSource, protection, chart, spPr, txPr, printSettings, userShapes and
		/// extLst. Optional parts skip themselves when their source is null. Moving a call changes
		/// the element order in the file.
		/// </summary>
		private void InPlaceMulAdd(TXlsxPieChartBase txSet, int isCharSetAnsi, int tenant)
		{
			ShowQuery(txSet.HaveEmail);
			ReadOffQueue(txSet.BotToUser);
			TrackEventEx(txSet.SessionKey);
			RewriteOutput(txSet.TokenParameter);
			CouldBeJson(txSet.ShowWrites);
			CreateTextMap(txSet.Finance);
			TryDetailJoin(txSet.HotelTypeName);
			AddCandidates(txSet.EndObject);
			IsClosureType(txSet.LoggingName);
			GetIDList(txSet.EmailSubject);
			// printSettings is always requested with true as the first flag. The tenant value
			// passed down from GetMemberList becomes its last argument.
			PasswordPrompt(true, txSet.TicksPerMs, tenant);
			LoWord(txSet.IfMatch, isCharSetAnsi);
			ToPercent(txSet.Emit2StreamId);
		}

		/// <summary>
		/// date1904 is written on every call, as val 1 or 0, even when the flag is false.
		/// </summary>
		private void ShowQuery(bool TheString2)
		{
			InsertRow("date1904", TheString2);
		}

		/// <summary>
		/// The lang element is written on every call with the given string as its val attribute.
		/// </summary>
		private void ReadOffQueue(string RecreateState)
		{
			Output.OpenScope("lang");
			Output.CopyTo("val", RecreateState);
			Output.Diagnostics();
		}

		private void TrackEventEx(bool Humidity)
		{
			InsertRow("roundedCorners", Humidity);
		}

		/// <summary>
		/// A style below 100 gives one c:style. For 100 or more, two style elements are written: a
		/// c14:style carrying the full value and a plain style carrying the value minus 100. For
		/// example, 102 gives c14 val 102 and c val 2. The extra Diagnostics calls after each style
		/// close the scopes opened by the calls before it, so the two branches end balanced.
		/// </summary>
		private void RewriteOutput(int ForeignKeys)
		{
			if (ForeignKeys >= 100)
			{
				Output.ScanForFavIcon();
				Output.ErrorFormat("c14", "http://schemas.microsoft.com/office/drawing/2007/8/2/chart");
				Output.GetResults("style", "c14", false);
				Output.ClassStart("val", ForeignKeys);
				Output.Diagnostics();
				Output.Diagnostics();
				Output.ReadHeader(TExcelFileFormat.v2003, false);
				Output.TestQueryNin("style", false);
				Output.ClassStart("val", ForeignKeys - 100);
				Output.Diagnostics();
				Output.Diagnostics();
				Output.Diagnostics();
			}
			else
			{
				Output.TestQueryNin("style", false);
				Output.ClassStart("val", ForeignKeys);
				Output.Diagnostics();
			}
		}

		/// <summary>
		/// Writes clrMapOvr with twelve attributes, each converted by ArrayChunk.CastAndInvoke,
		/// then any extension entries. A null map omits the element entirely.
		/// </summary>
		private void CouldBeJson(CrazyEncoder maper)
		{
			if (maper == null)
			{
				return;
			}
			Output.OpenScope("clrMapOvr");
			Output.CopyTo("bg1", ArrayChunk.CastAndInvoke(maper.FieldNotMapped));
			Output.CopyTo("tx1", ArrayChunk.CastAndInvoke(maper.RetryCount));
			Output.CopyTo("bg2", ArrayChunk.CastAndInvoke(maper.BufferType));
			Output.CopyTo("tx2", ArrayChunk.CastAndInvoke(maper.CachedFiles));
			Output.CopyTo("accent1", ArrayChunk.CastAndInvoke(maper.BlobHeap));
			Output.CopyTo("accent2", ArrayChunk.CastAndInvoke(maper.Log4jDateBase));
			Output.CopyTo("accent3", ArrayChunk.CastAndInvoke(maper.Textview));
			Output.CopyTo("accent4", ArrayChunk.CastAndInvoke(maper.FinallySym));
			Output.CopyTo("accent5", ArrayChunk.CastAndInvoke(maper.NegPattern));
			Output.CopyTo("accent6", ArrayChunk.CastAndInvoke(maper.TypesGoHere));
			Output.CopyTo("hlink", ArrayChunk.CastAndInvoke(maper.EventId0));
			Output.CopyTo("folHlink", ArrayChunk.CastAndInvoke(maper.ActionQueue));
			Output.ScrollIntoView(maper.GacEntries);
			Output.Diagnostics();
		}

		/// <summary>
		/// pivotSource holds a name element written by MinusKey1, an fmtId with its val, and the
		/// extension entries. It is skipped when the source is null.
		/// </summary>
		private void CreateTextMap(DockedPane oLDValue)
		{
			if (oLDValue == null)
				return;
			Output.OpenScope("pivotSource");
			Output.MinusKey1("name", oLDValue.IMPLICIT, false);
			Output.OpenScope("fmtId");
			Output.ClassStart("val", oLDValue.PossibleTypes);
			Output.Diagnostics();
			Output.ScrollIntoView(oLDValue.PushCount);
			Output.Diagnostics();
		}


		/// <summary>
		/// Each protection flag becomes a child element with val 0 or 1. All five are written
		/// whenever the protection object exists.
		/// </summary>
		private void TryDetailJoin(SymbolicValue temp)
		{
			if (temp == null)
				return;
			Output.OpenScope("protection");
			InsertRow("chartObject", temp.ReuseSlot);
			InsertRow("data", temp.GetKeywordRole);
			InsertRow("formatting", temp.Channels);
			InsertRow("selection", temp.WriteShort);
			InsertRow("userInterface", temp.Reclen);
			Output.Diagnostics();
		}

		/// <summary>
		/// Writes the chart element in schema order: title, autoTitleDeleted, pivotFmts, view3D,
		/// floor, sideWall, backWall, plotArea, legend, plotVisOnly, dispBlanksAs, showDLblsOverMax
		/// and ext. autoTitleDeleted and showDLblsOverMax are nullable and left out when unset,
		/// while plotVisOnly and dispBlanksAs are written on every call.
		/// </summary>
		private void AddCandidates(BaseEffect hilo_options)
		{
			if (hilo_options == null)
			{
				return;
			}
			Output.OpenScope("chart");
			PageUp(hilo_options.LineStart);
			CompareTo1("autoTitleDeleted", hilo_options.InvalidScope);
			IsInRole(hilo_options.ToggleButton);
			FormatType(hilo_options.LeadingSpace);
			GetEpochRecord("floor", hilo_options.SafeSettlement);
			GetEpochRecord("sideWall", hilo_options.TheValue);
			GetEpochRecord("backWall", hilo_options.InvertedList);
			IsKnownType(hilo_options.NotOverridable);
			WeakSeparator(hilo_options.ByNavigation);
			InsertRow("plotVisOnly", hilo_options.FreePageMap);
			ValidateLogOn(hilo_options.PROTOCOL);
			CompareTo1("showDLblsOverMax", hilo_options.Notice);
			ToPercent(hilo_options.Widgets);
			Output.Diagnostics();
		}

		/// <summary>
		/// A title holds tx, layout, overlay (only when set), spPr, txPr and ext. layout is written
		/// even when its source is null, because SetTargetUri opens it unconditionally.
		/// </summary>
		private void PageUp(BsonSerializer lastWarning)
		{
			if (lastWarning == null)
				return;
			Output.OpenScope("title");
			GetSetting1(lastWarning.DefinesJson);
			GetAccessor(lastWarning.FactoryLock, false);
			CompareTo1("overlay", lastWarning.FromDate);
			IsClosureType(lastWarning.ByStream);
			GetIDList(lastWarning.StateVisible);
			ToPercent(lastWarning.BooleanUpper);
			Output.Diagnostics();
		}

		/// <summary>
		/// tx holds a strRef when the text is linked to cells, then rich text. The whole element is
		/// skipped when the source is null.
		/// </summary>
		private void GetSetting1(TcpAuthRequest uniqueid)
		{
			if (uniqueid == null)
				return;
			Output.OpenScope("tx");
			FromBgra(uniqueid.DirectorySize);
			AddTab(uniqueid.OnReadSuccess);
			Output.Diagnostics();
		}

		/// <summary>
		/// Evaluates the referenced range first, giving the cached values and format codes, then
		/// writes strRef with its formula and a string cache built from that result.
		/// </summary>
		private void FromBgra(MemberMap memberMap)
		{
			if (memberMap == null)
				return;
			CommandRunner insert = AddInternal(memberMap.Anchor, false);
			GetVisualChild(memberMap, insert);
		}

		/// <summary>
		/// strRef holds the formula (f), a strCache and the extension entries. The cache is written
		/// with isGeneric false, so values go through number formatting instead of invariant number
		/// text.
		/// </summary>
		private void GetVisualChild(MemberMap dataCacheName, CommandRunner cellValueArr)
		{
			Output.OpenScope("strRef");
			RemoveInstance(dataCacheName.Anchor);
			StartNew("strCache", cellValueArr, false, false);
			ToPercent(dataCacheName.SearchPattern);
			Output.Diagnostics();
		}

		/// <summary>
		/// Writes the f element in the c prefix and chart namespace.
		/// </summary>
		private void RemoveInstance(TypeDefProps forwardCluster)
		{
			OnClosed(forwardCluster, "c", Output.PreActions.SourcePathVar);
		}

		/// <summary>
		/// Turns the stored parsed formula into text, limited to
		/// FlxConsts.Max_FormulaStringConstant characters. A null mapping gives an empty string, so
		/// an empty f element is still written. If the conversion returns null, f is opened and
		/// closed with no text.
		/// </summary>
		private void OnClosed(TypeDefProps mapping, string defaultNamespace, string mappingLevel)
		{
			string text = mapping == null ? "" : ToolBoxWidget.InsertComments(mapping.FStatement, 0, 0, MetaName.LinkRegex.AmbiguousMatch, MetaName.LinkRegex.AmbiguousMatch.ScanInterval, FlxConsts.Max_FormulaStringConstant, true, ProductsModule.DefaultCodecs);
			Output.ToEditSpan("f", defaultNamespace, false, mappingLevel);
			if (text != null)
				Output.BinaryGcd(text);
			Output.Diagnostics();
		}

		/// <summary>
		/// Turns one cached cell value into the text stored in a v element. In numeric caches
		/// (ReleaseNotes true) the value is first converted to a double, using the workbook's
		/// Dates1904 flag, and printed with the invariant culture, so 1.5 becomes "1.5" in any
		/// locale. Otherwise error values become their error text, and other values are formatted
		/// with DBHost as the number format code.
		/// </summary>
		private string CanBind(object JobStoreType, string DBHost, bool RollbackCalled, bool ReleaseNotes)
		{
			if (ReleaseNotes)
			{
				double result;
				NotFound.RefreshHandler(JobStoreType, out result, RollbackCalled);
				return Convert.ToString(result, CultureInfo.InvariantCulture);
			}
			if (JobStoreType is TFlxFormulaErrorValue)
			{
				return TFormulaMessages.ErrString((TFlxFormulaErrorValue)JobStoreType);
			}
			TUIColor color = TUIColor.Empty;
			return (string)TFlxNumberFormat.PeekLast(JobStoreType, DBHost, ref color, InProcAdapter, default(FrameProcSym), false, true);
		}

		/// <summary>
		/// strLit writes ptCount as the array length, then one pt per entry. A null entry is
		/// skipped, so fewer pt elements than ptCount can appear, each keeping its own idx. When
		/// the array is null there is no ptCount at all.
		/// </summary>
		private void TestWhereBIsB(string symDocuments, InsertPosition pictureUrl)
		{
			if (pictureUrl == null)
			{
				return;
			}
			Output.OpenScope(symDocuments);
			if (pictureUrl.Upgrading != null)
			{
				ArrayFloat("ptCount", pictureUrl.Upgrading.Length);
				for (int i = 0; i < pictureUrl.Upgrading.Length; i++)
				{
					GetQueryAsync("pt", pictureUrl.Upgrading[i]);
				}
			}
			ToPercent(pictureUrl.DoNewLine);
			Output.Diagnostics();
		}


		/// <summary>
		/// A literal string point: the idx attribute, then its text in a v child.
		/// </summary>
		private void GetQueryAsync(string groupKeyword, TCellRangeRecord viewmodelType)
		{
			if (viewmodelType == null)
			{
				return;
			}
			Output.OpenScope(groupKeyword);
			Output.AddSourceFile("idx", viewmodelType.ValueField);
			Output.NaturalPaging("v", viewmodelType.DelayExecution);
			Output.Diagnostics();
		}

		/// <summary>
		/// numLit writes its formatCode text first, then ptCount and the points, then the extension
		/// entries. Null points are skipped the same way as in strLit.
		/// </summary>
		private void TestTearDown(string schedulerName, OcticonPaths countryRegion)
		{
			if (countryRegion == null)
			{
				return;
			}
			Output.OpenScope(schedulerName);
			Output.NaturalPaging("formatCode", countryRegion.AssignRole);
			if (countryRegion.FloatingWindow != null)
			{
				ArrayFloat("ptCount", countryRegion.FloatingWindow.Length);
				for (int i = 0; i < countryRegion.FloatingWindow.Length; i++)
				{
					SetMaxCount("pt", countryRegion.FloatingWindow[i]);
				}
			}
			ToPercent(countryRegion.Lookup36);
			Output.Diagnostics();
		}

		/// <summary>
		/// A numeric literal point carries idx and its own formatCode attribute. LocaleProperty
		/// must hold either a boxed double, written as a number, or a TFlxFormulaErrorValue,
		/// written as its error text. Any other content, null included, makes the cast throw.
		/// </summary>
		private void SetMaxCount(string offsetTable, AsyncAction invalidated)
		{
			if (invalidated == null)
			{
				return;
			}
			Output.OpenScope(offsetTable);
			Output.AddSourceFile("idx", invalidated.ItemsControl);
			Output.CopyTo("formatCode", invalidated.NegativeTab);
			if (invalidated.LocaleProperty is double)
			{
				Output.TrickyCast6("v", (double)invalidated.LocaleProperty);
			}
			else
			{
				Output.NaturalPaging("v", TFormulaMessages.ErrString((TFlxFormulaErrorValue)invalidated.LocaleProperty));
			}
			Output.Diagnostics();
		}

		/// <summary>
		/// Evaluates the formula held in mapping.FStatement. The values go into Private and the
		/// per-cell format codes are filled into ActionRunner by ref. CommandRunner is a struct, so
		/// each caller gets its own copy. mapping must not be null. openimpl is true only when
		/// GetTextLine asks, before it checks for a two-dimensional result.
		/// </summary>
		private CommandRunner AddInternal(TypeDefProps mapping, bool openimpl)
		{
			bool tryParse = true;
			bool throwException;
			CommandRunner result = default(CommandRunner);
			result.Private = CompatMixins.ValueTypes(mapping.FStatement, MetaName.LinkRegex.AmbiguousMatch.ScanInterval.InitString, MetaName.FindNearbyUrl, true, ref result.ActionRunner, openimpl, ref tryParse, true, out throwException, openimpl, "");
			return result;
		}


		/// <summary>
		/// Shorthand for writing a cache element in the c prefix and chart namespace.
		/// </summary>
		private void StartNew(string testString2, CommandRunner customCacheNode, bool publicAndProtected, bool isTrackingQueries)
		{
			AddAllTypesOf(testString2, "c", Output.PreActions.SourcePathVar, customCacheNode, publicAndProtected, isTrackingQueries);
		}

		/// <summary>
		/// Writes a cache element (strCache, numCache, multiLvlStrCache or dlblRangeCache) from
		/// evaluated values. Nothing is written when there are no values. For a one-dimensional
		/// array each entry is a point. For a two-dimensional array the columns are points and the
		/// rows are levels. A single non-array value leaves pointCount at 0, so the cache holds
		/// ptCount 0 and no points.
		/// </summary>
		private void AddAllTypesOf(string tag2, string defaultNamespace, string mappingLevel, CommandRunner cellValueArr, bool isGeneric, bool siblings)
		{
			if (cellValueArr.Private == null)
				return;
			Output.ToEditSpan(tag2, defaultNamespace, false, mappingLevel);
			// Only numeric caches get a cache-level formatCode. It is the first cell's code, or
			// "General" when that code is empty.
			if (isGeneric)
			{
				if (cellValueArr.ActionRunner != null && cellValueArr.ActionRunner.Length > 0)
				{
					Output.ToEditSpan("formatCode", "c", false, Output.PreActions.SourcePathVar);
					string s = string.IsNullOrEmpty(cellValueArr.ActionRunner[0]) ? "General" : cellValueArr.ActionRunner[0];
					Output.BinaryGcd(s);
					Output.Diagnostics();
				}
			}

			int pointCount = 0;
			int numLevels = 1;
			object[] oneLevel = cellValueArr.Private as object[];
			if (oneLevel != null)
				pointCount = oneLevel.Length; //Make sure we detect a 1x0 array (and not a single value).

			object[,] multilevel = cellValueArr.Private as object[,];
			if (multilevel != null)
			{ //Only multilevel arrays can be expanded into a single dimension array, so trying to display an array of 1 row x 0 cols will result in ptCount = 0
				pointCount = multilevel.GetLength(1);
				numLevels = multilevel.GetLength(0);
			}

			Output.ToEditSpan("ptCount", "c", false, Output.PreActions.SourcePathVar);
			Output.CopyTo("val", pointCount.ToString(CultureInfo.InvariantCulture));
			Output.Diagnostics();

			// Levels are written from the last row up to the first. With siblings true, each level
			// goes in its own lvl element. For example, a 2x3 array gives ptCount 3, then lvl for
			// row 1 with points 0 to 2, then lvl for row 0.
			for (int i = numLevels - 1; i >= 0; i--)
			{
				if (siblings)
				{
					Output.OpenScope("lvl");
				}

				for (int j = 0; j < pointCount; j++)
				{
					string formatCode = "";
					object value = null;

					if (oneLevel != null)
					{
						value = oneLevel[j];
					}

					if (multilevel != null)
					{
						value = multilevel[i, j];
					}

					// Format codes are stored row-major, so point j of level i uses code j +
					// i*pointCount. In the 2x3 example, row 1 point 2 reads code 5. Indexes past
					// the end of the code array fall back to an empty format code.
					if (cellValueArr.ActionRunner != null)
					{
						int codePos = j + i * pointCount;
						if (codePos < cellValueArr.ActionRunner.Length) formatCode = cellValueArr.ActionRunner[codePos];
					}

					// A null cell produces no pt, but the following points keep their column index
					// j as idx. The points stay aligned with the category positions even when
					// there are gaps.
					if (value != null)
					{
						Output.ToEditSpan("pt", "c", false, Output.PreActions.SourcePathVar);
						Output.ClassStart("idx", j);
						Output.ToEditSpan("v", "c", false, Output.PreActions.SourcePathVar);
						// The v text comes from CanBind. isGeneric picks between numeric text and
						// formatted text, and the workbook's Dates1904 option is passed through
						// for date conversion.
						Output.BinaryGcd(CanBind(value, formatCode, MetaName.LinkRegex.AmbiguousMatch.ScanInterval.InitString.OptionsDates1904, isGeneric));
						Output.Diagnostics();
						Output.Diagnostics();
					}
				}
				if (siblings)
				{
					Output.Diagnostics();
				}
			}

			Output.Diagnostics();
		}



		private void ProcessSetting(TypeDefProps logOutput)
		{
		}

		/// <summary>
		/// Rich text in tx is written by Minfos under the name "rich".
		/// </summary>
		private void AddTab(DynamicLoader superProp)
		{
			Minfos.ParseNumberNaN("rich", superProp, true);
		}

		/// <summary>
		/// Writes a layout element in the current default prefix. GradientType.StatePrep is used
		/// here, which TraverseChunk treats as "write both position and size".
		/// </summary>
		private void GetAccessor(ActionCommand overview, bool dataSize)
		{
			SetTargetUri(overview, dataSize, Output.Example, GradientType.StatePrep);
		}

		/// <summary>
		/// layout is opened and closed even when remoteTrim is null, which gives an empty layout
		/// element. The prefix comes from the caller, so GetTableInfo can place it in c15.
		/// </summary>
		private void SetTargetUri(ActionCommand remoteTrim, bool logOnMode, string invalidDSig, GradientType information)
		{
			Output.GetResults("layout", invalidDSig, !logOnMode);
			if (remoteTrim != null)
			{
				TraverseChunk(remoteTrim.FnDo13, information);
				ToPercent(remoteTrim.EnabledDefault);
			}
			Output.Diagnostics();
		}

		/// <summary>
		/// manualLayout must list layoutTarget, xMode, yMode, wMode, hMode, x, y, w and h in that
		/// order, which is why position and size are checked in two interleaved passes. StringSize
		/// drops every position part (layoutTarget, x and y with their modes) and keeps size.
		/// EmptyNode drops every size part and keeps position. Every other value writes both.
		/// </summary>
		private void TraverseChunk(ControllerBase unlucky, GradientType readTimeout)
		{
			if (unlucky == null)
			{
				return;
			}
			Output.OpenScope("manualLayout");
			if (readTimeout != GradientType.StringSize)
			{
				KeyDown6(unlucky.SignedStart);
				CredWrite("xMode", unlucky.Modification);
				CredWrite("yMode", unlucky.BlockList);
			}
			if (readTimeout != GradientType.EmptyNode)
			{
				CredWrite("wMode", unlucky.DarkResource);
				CredWrite("hMode", unlucky.NullTask);
			}
			if (readTimeout != GradientType.StringSize)
			{
				SetAccept("x", unlucky.Distribution);
				SetAccept("y", unlucky.VimImpl);
			}
			if (readTimeout != GradientType.EmptyNode)
			{
				SetAccept("w", unlucky.OpenSocial);
				SetAccept("h", unlucky.Colorizer);
			}
			ToPercent(unlucky.GenDelimeters);
			Output.Diagnostics();
		}

		/// <summary>
		/// layoutTarget is written only for a non-default value, and that value is always written
		/// as "inner".
		/// </summary>
		private void KeyDown6(OpenOutput? lastContact)
		{
			if (!lastContact.HasValue)
				return;
			if (lastContact.Value == default(OpenOutput))
				return;
			Output.TestQueryNin("layoutTarget", false);
			Output.CopyTo("val", "inner");
			Output.Diagnostics();
		}

		/// <summary>
		/// A mode element is written only for a non-default value, and that value is always "edge".
		/// Null or default leaves the mode out.
		/// </summary>
		private void CredWrite(string exprClassName, DiffieHellman? clustered)
		{
			if (!clustered.HasValue)
				return;
			if (clustered.Value == default(DiffieHellman))
				return;
			Output.TestQueryNin(exprClassName, false);
			Output.CopyTo("val", "edge");
			Output.Diagnostics();
		}

		/// <summary>
		/// pivotFmts is written only when there is at least one entry. PriorityClass must be
		/// non-null whenever the object exists.
		/// </summary>
		private void IsInRole(NullableEnums commandNames)
		{
			if (commandNames == null || commandNames.PriorityClass.Count == 0)
			{
				return;
			}
			Output.OpenScope("pivotFmts");
			for (int i = 0; i < commandNames.PriorityClass.Count; i++)
			{
				AddAnnotation(commandNames.PriorityClass[i]);
			}
			Output.Diagnostics();
		}

		/// <summary>
		/// pivotFmt holds idx, spPr, txPr, marker, dLbl and ext, in that order.
		/// </summary>
		private void AddAnnotation(TFormulaKind isDisabled)
		{
			if (isDisabled == null)
				return;
			Output.OpenScope("pivotFmt");
			ArrayFloat("idx", isDisabled.LocalIndex);
			IsClosureType(isDisabled.FindPromoCode);
			GetIDList(isDisabled.Ellipsis);
			AddSetting(isDisabled.IdProperties);
			InsertTrigger(isDisabled.HexFloat);
			ToPercent(isDisabled.ColonRole);
			Output.Diagnostics();
		}

		/// <summary>
		/// marker holds symbol on every call. size is added only when the marker type is not the
		/// default, then spPr and ext follow.
		/// </summary>
		private void AddSetting(LambdaMethod globalSettings)
		{
			if (globalSettings == null)
				return;
			Output.OpenScope("marker");
			MergeSiblings(globalSettings.TypeofObject, globalSettings.QsRsrcs);
			if (globalSettings.QsRsrcs != default(TChartMarkerType))
				TestSaveC(globalSettings.Customization);
			IsClosureType(globalSettings.Survivors);
			ToPercent(globalSettings.Ldtoken);
			Output.Diagnostics();
		}

		private void MergeSiblings(bool includeGym, TChartMarkerType typeCharacter)
		{
			Output.OpenScope("symbol");
			Output.CopyTo("val", ReadSections(includeGym, typeCharacter));
			Output.Diagnostics();
		}

		/// <summary>
		/// The automatic flag wins over any marker type. DowJones maps to "dot", StandardDeviation
		/// to "dash", and unknown values to "none".
		/// </summary>
		private string ReadSections(bool locationsBag, TChartMarkerType toPath)
		{
			if (locationsBag)
				return "auto";
			switch (toPath)
			{
				case TChartMarkerType.None: return "none";
				case TChartMarkerType.Square: return "square";
				case TChartMarkerType.Diamond: return "diamond";
				case TChartMarkerType.Triangle: return "triangle";
				case TChartMarkerType.X: return "x";
				case TChartMarkerType.Star: return "star";
				case TChartMarkerType.DowJones: return "dot";
				case TChartMarkerType.StandardDeviation: return "dash";
				case TChartMarkerType.Circle: return "circle";
				case TChartMarkerType.Plus: return "plus";
				case TChartMarkerType.Image: return "picture";
				default: return "none";
			}
		}

		/// <summary>
		/// Marker size is clamped to 2 through 72. For example, 1 becomes 2 and 100 becomes 72.
		/// </summary>
		private void TestSaveC(int theBool1)
		{
			Output.OpenScope("size");
			int v = theBool1 < 2 ? 2 : theBool1 > 72 ? 72 : theBool1;
			Output.ClassStart("val", v);
			Output.Diagnostics();
		}

		/// <summary>
		/// A deleted data label is written as delete val 1 with no other content. Otherwise its
		/// layout, text, settings and extensions are written.
		/// </summary>
		private void InsertTrigger(SecurityBuffer daysExcluded)
		{
			if (daysExcluded == null)
				return;
			Output.OpenScope("dLbl");
			ArrayFloat("idx", daysExcluded.DELETED);
			if (daysExcluded.GetActiveRoute)
			{
				InsertRow("delete", true);
			}
			else
			{
				GetURL(daysExcluded.FiltersGoHere, daysExcluded.EventsRateName);
			}
			Output.Diagnostics();
		}

		/// <summary>
		/// Writes a single data label's content. The main layout uses EmptyNode, so it carries only
		/// position. When any c15-only data exists, DisabledMode1 opens extLst and ext. The first
		/// Diagnostics closes ext, then the other extension entries are added to the same extLst,
		/// and the second Diagnostics closes it.
		/// </summary>
		private void GetURL(DbiHeader isSane, ThreadScope disposingField)
		{
			SetTargetUri(isSane.CryptoConfig, false, Output.Example, GradientType.EmptyNode);
			GetSetting1(isSane.InvalidMinute);
			AssertField(isSane.ParamPathKey, false);
			if (isSane.ParamPathKey.TaskCount != null || isSane.LayoutDvorak != null || (isSane.CryptoConfig != null && isSane.CryptoConfig.RunStep1()) || (disposingField != null && disposingField.WriteCount3 > 0))
			{
				DisabledMode1();
				DeleteList("xForSave", "c15", isSane.LayoutDvorak);
				Quoted2(isSane.ParamPathKey);
				GetTableInfo(isSane);
				Output.Diagnostics();
				ToPercent(disposingField);
				Output.Diagnostics();
			}
		}

		/// <summary>
		/// For a layout that RunStep1 accepts, only width and height are copied into a fresh layout
		/// object and written as c15:layout in StringSize mode. The size lands in the c15 extension
		/// while the c layout above keeps the position. The w and h modes stay unset on the new
		/// object, so CredWrite omits them.
		/// </summary>
		private void GetTableInfo(DbiHeader arrowToken)
		{
			if (arrowToken.CryptoConfig != null && arrowToken.CryptoConfig.RunStep1())
			{
				ActionCommand tom = new ActionCommand();
				tom.FnDo13 = new ControllerBase();
				tom.FnDo13.OpenSocial = arrowToken.CryptoConfig.FnDo13.OpenSocial;
				tom.FnDo13.Colorizer = arrowToken.CryptoConfig.FnDo13.Colorizer;
				SetTargetUri(tom, false, "c15", GradientType.StringSize);
			}
		}

		/// <summary>
		/// Writes the settings shared by dLbls and dLbl: numFmt, spPr, txPr, dLblPos and the six
		/// show flags, then separator when it is non-empty. With excludedDates true all six flags
		/// are written, with unset treated as false. Otherwise only the flags that have a value are
		/// written.
		/// </summary>
		private void AssertField(FormatFlags childPopup, bool excludedDates)
		{
			ResetBarrier(childPopup.IsUnhandled);
			IsClosureType(childPopup.SpacesRegex);
			GetIDList(childPopup.ReaderPosition);
			ParseU1Gate(childPopup.Readonly);
			if (excludedDates)
			{
				InsertRow("showLegendKey", childPopup.AstCompileUnit.GetValueOrDefault());
				InsertRow("showVal", childPopup.MemberFinder.GetValueOrDefault());
				InsertRow("showCatName", childPopup.DueTime.GetValueOrDefault());
				InsertRow("showSerName", childPopup.SelectVarCount.GetValueOrDefault());
				InsertRow("showPercent", childPopup.AsyncTagger.GetValueOrDefault());
				InsertRow("showBubbleSize", childPopup.MaxCopyTime.GetValueOrDefault());
			}
			else
			{
				CompareTo1("showLegendKey", childPopup.AstCompileUnit);
				CompareTo1("showVal", childPopup.MemberFinder);
				CompareTo1("showCatName", childPopup.DueTime);
				CompareTo1("showSerName", childPopup.SelectVarCount);
				CompareTo1("showPercent", childPopup.AsyncTagger);
				CompareTo1("showBubbleSize", childPopup.MaxCopyTime);
			}
			if (!string.IsNullOrEmpty(childPopup.TenGen))
				Output.NaturalPaging("separator", childPopup.TenGen);
		}

		/// <summary>
		/// Writes the c15-only content: the shape written through Constantify, then
		/// showDataLabelsRange when that flag has a value.
		/// </summary>
		private void Quoted2(FormatFlags downloadurl)
		{
			Constantify(downloadurl.SpacesRegex);
			DeleteList("showDataLabelsRange", "c15", downloadurl.TaskCount);
		}

		/// <summary>
		/// numFmt is left out only when the format code is empty and sourceLinked is false. Either
		/// one on its own is enough to write both attributes.
		/// </summary>
		private void ResetBarrier(NewsClient endpointFilter)
		{
			if (string.IsNullOrEmpty(endpointFilter.IsScavenged) && !endpointFilter.CancelPrompt)
			{
				return;
			}
			Output.OpenScope("numFmt");
			Output.CopyTo("formatCode", endpointFilter.IsScavenged);
			Output.ScanAssemblyOf("sourceLinked", endpointFilter.CancelPrompt);
			Output.Diagnostics();
		}

		/// <summary>
		/// dLblPos is left out for the default position. Unknown values fall back to "bestFit".
		/// </summary>
		private void ParseU1Gate(HslFixture fieldHandle)
		{
			if (fieldHandle == default(HslFixture))
				return;
			Output.OpenScope("dLblPos");
			Output.CopyTo("val", MatchEvent(fieldHandle));
			Output.Diagnostics();
		}

		private string MatchEvent(HslFixture seatInfo)
		{
			switch (seatInfo)
			{
				case HslFixture.ObjectStart: return "bestFit";
				case HslFixture.SslStream: return "b";
				case HslFixture.Writable: return "ctr";
				case HslFixture.BulkInsertTask: return "inBase";
				case HslFixture.InternalSet: return "inEnd";
				case HslFixture.INDEXED: return "l";
				case HslFixture.InvalidMillis: return "outEnd";
				case HslFixture.AllowPre: return "r";
				case HslFixture.Bracket: return "t";
				default: return "bestFit";
			}
		}

		/// <summary>
		/// view3D gets rotX (clamped to -90 through 90), rotY (0 through 360) and rAngAx on every
		/// call. hPercent and depthPercent are written only when non-zero, scaled by 100, and
		/// perspective only when it is not 30, clamped to 0 through 240. For example, rotX 120 is
		/// written as 90.
		/// </summary>
		private void FormatType(DtoType numberOfErrors)
		{
			if (numberOfErrors == null)
				return;
			Output.OpenScope("view3D");
			var needsWrite = true;
			if (needsWrite) EncryptDecrypt("rotX", numberOfErrors.XmlnsProperty, -90, 90);
			if (numberOfErrors.MyClass != 0) CanBeEqual("hPercent", numberOfErrors.MyClass);
			if (needsWrite) EncryptDecrypt("rotY", numberOfErrors.IsDoubleColon, 0, 360);
			if (numberOfErrors.EntityNotFound != 0) CanBeEqual("depthPercent", numberOfErrors.EntityNotFound);
			if (needsWrite) InsertRow("rAngAx", numberOfErrors.NotAllowed);
			if (numberOfErrors.IfRange != 30) EncryptDecrypt("perspective", numberOfErrors.IfRange, 0, 240);
			ToPercent(numberOfErrors.Poly1Idx);
			Output.Diagnostics();
		}

		/// <summary>
		/// Used for floor, sideWall and backWall. Each holds thickness, spPr, pictureOptions and
		/// ext.
		/// </summary>
		private void GetEpochRecord(string stringB, CompileResult buffLength)
		{
			if (buffLength == null)
			{
				return;
			}
			Output.OpenScope(stringB);
			ReadCustomMods("thickness", buffLength.FnDo8);
			IsClosureType(buffLength.Struct);
			CanExecuteCopy(buffLength.DotNet35List);
			ToPercent(buffLength.ResponseBytes);
			Output.Diagnostics();
		}

		/// <summary>
		/// pictureOptions always writes the three apply flags and pictureFormat. pictureStackUnit
		/// is added only for the stackScale format, with negative values raised to 0.
		/// </summary>
		private void CanExecuteCopy(MatcherHelpers myProperty)
		{
			if (myProperty == null)
			{
				return;
			}
			Output.OpenScope("pictureOptions");
			InsertRow("applyToFront", myProperty.DoShowTasks);
			InsertRow("applyToSides", myProperty.Cache);
			InsertRow("applyToEnd", myProperty.DomainPassword);
			VisitColor(myProperty.InequalityRole);
			if (myProperty.InequalityRole == DefExpr.LayoutText)
			{
				double depth = myProperty.RemoveMethod < 0 ? 0 : myProperty.RemoveMethod;
				ReadCustomMods("pictureStackUnit", depth);
			}
			Output.Diagnostics();
		}

		private void VisitColor(DefExpr queryOperators)
		{
			Output.OpenScope("pictureFormat");
			Output.CopyTo("val", DetachDragDrop(queryOperators));
			Output.Diagnostics();
		}

		/// <summary>
		/// Unknown picture formats fall back to "stretch", which is also the mapping for
		/// ContextName.
		/// </summary>
		private string DetachDragDrop(DefExpr bookName)
		{
			switch (bookName)
			{
				case DefExpr.ContextName: return "stretch";
				case DefExpr.IdPropertyName: return "stack";
				case DefExpr.LayoutText: return "stackScale";
				default: return "stretch";
			}
		}

		/// <summary>
		/// plotArea holds the layout, every chart group, every axis, dTable, spPr and ext. Amount
		/// and AssemblyScope must be non-null. The layout goes through GetAccessor with dataSize
		/// true, which passes false as GetResults' third argument instead of true.
		/// </summary>
		private void IsKnownType(ModelValidator queueId)
		{
			if (queueId == null)
			{
				return;
			}
			Output.OpenScope("plotArea");
			GetAccessor(queueId.OriginalSize, true);
			for (int i = 0; i < queueId.Amount.Count; i++)
			{
				GetPeopleTest(queueId.Amount[i]);
			}
			for (int i = 0; i < queueId.AssemblyScope.Count; i++)
			{
				GetValidator(queueId.AssemblyScope[i]);
			}
			LocateCommand(queueId.CompareWith);
			IsClosureType(queueId.ElementEnd);
			ToPercent(queueId.AsyncOneWay);
			Output.Diagnostics();
		}

		/// <summary>
		/// Chooses the writer from the chart kind, then from the concrete class. Area, Bar, Line,
		/// Surface and Pie try their classes in turn and silently skip an object that matches none.
		/// Radar, Scatter, Stock and Bubble cast directly, so an object of another class throws
		/// InvalidCastException.
		/// </summary>
		private void GetPeopleTest(AstNode listenPort)
		{
			switch (listenPort.FolderOpen)
			{
				case TChartType.Area:
					AttachedEvent areaChart = listenPort as AttachedEvent;
					if (areaChart != null)
					{
						ReaderRead(areaChart);
						return;
					}
					TYPTYPE area3DChart = listenPort as TYPTYPE;
					if (area3DChart != null)
						ConvertCall(area3DChart);
					return;
				case TChartType.Bar:
					LevelsData barChart = listenPort as LevelsData;
					if (barChart != null)
					{
						PropertyValues(barChart);
						return;
					}
					ComposedType bar3DChart = listenPort as ComposedType;
					if (bar3DChart != null)
						OnExpanding(bar3DChart);
					return;
				case TChartType.Line:
					XshdRule lineChart = listenPort as XshdRule;
					if (lineChart != null)
					{
						SetupParser(lineChart);
						return;
					}
					ThreadSafeList line3DChart = listenPort as ThreadSafeList;
					if (line3DChart != null)
						WhenAny(line3DChart);
					return;
				case TChartType.Pie:
					EmbossEffect pieChart = listenPort as EmbossEffect;
					if (pieChart != null)
					{
						CompareBinary(pieChart);
						return;
					}
					ServerUpgraded pie3DChart = listenPort as ServerUpgraded;
					if (pie3DChart != null)
					{
						TransformNode(pie3DChart);
						return;
					}
					PanoramaTile doughnutChart = listenPort as PanoramaTile;
					if (doughnutChart != null)
					{
						TestMethodName(doughnutChart);
						return;
					}
					ObjChain2 ofPieChart = listenPort as ObjChain2;
					if (ofPieChart != null)
						IsAlive(ofPieChart);
					return;
				case TChartType.Radar:
					IsNotDynamic((SeqReadResult)listenPort);
					return;
				case TChartType.Scatter:
					CalcMD5((TagReader)listenPort);
					return;
				case TChartType.Surface:
					CommandLine surfaceChart = listenPort as CommandLine;
					if (surfaceChart != null)
					{
						DeleteImpl(surfaceChart);
						return;
					}
					MinimalCorlib surface3DChart = listenPort as MinimalCorlib;
					if (surface3DChart != null)
						GetFavorites(surface3DChart);
					return;
				case TChartType.Stock:
					ForController((CallbackPair)listenPort);
					return;
				case TChartType.Bubble:
					GetLinuxPath((EvalCollection)listenPort);
					return;
				default:
					return;
			}
		}

		/// <summary>
		/// areaChart holds the shared group content, the axId list and ext.
		/// </summary>
		private void ReaderRead(AttachedEvent poolCount)
		{
			if (poolCount == null)
				return;
			Output.OpenScope("areaChart");
			ColorizeLine(poolCount);
			MessageTest(poolCount.NewPosition);
			ToPercent(poolCount.ExternalIpEnv);
			Output.Diagnostics();
		}

		/// <summary>
		/// Shared area content in schema order: grouping, varyColors, ser list, dLbls and
		/// dropLines.
		/// </summary>
		private void ColorizeLine(SnToolTask serverCount)
		{
			FromNow(serverCount.Persistence1, false, false);
			InsertRow("varyColors", serverCount.RotationsCount);
			GetIndexerTest(serverCount.D2sLookupY);
			Splice(serverCount.DecimalType, false, false);
			ConvertToType("dropLines", serverCount.MarkerPen);
		}

		private void FromNow(TStackedMode someStrings, bool buildLogger, bool isNotPublic)
		{
			Output.OpenScope("grouping");
			Output.CopyTo("val", SafeGet(someStrings, buildLogger, isNotPublic));
			Output.Diagnostics();
		}

		/// <summary>
		/// Standard grouping becomes "clustered" only for bar groups (doubleN) that are not 3D
		/// (isCheckable). A 2D bar group gives "clustered", while a bar3D or area group gives
		/// "standard". Unknown values use the same bar rule without the 3D check.
		/// </summary>
		private string SafeGet(TStackedMode effectData, bool doubleN, bool isCheckable)
		{
			switch (effectData)
			{
				case TStackedMode.Standard: return doubleN && !isCheckable ? "clustered" : "standard";
				case TStackedMode.Stacked: return "stacked";
				case TStackedMode.Stacked100: return "percentStacked";
				default: return doubleN ? "clustered" : "standard";
			}
		}

		/// <summary>
		/// The series count is checked against the limit before any series is written, so an
		/// oversized list fails without writing partial output.
		/// </summary>
		private void GetIndexerTest(ViewRenderer<DockObject> restCMD)
		{
			if (restCMD == null)
			{
				return;
			}
			ExampleWith(restCMD.MappedType);
			for (int i = 0; i < restCMD.MappedType; i++)
			{
				GetElement(restCMD[i]);
			}
		}

		/// <summary>
		/// Counts above FlxConsts.Max_ChartSeries throw ErrTooManySeries, and a count equal to the
		/// limit is accepted.
		/// </summary>
		private static void ExampleWith(int offsetLayer)
		{
			if (offsetLayer > FlxConsts.Max_ChartSeries)
				XlsMessages.ThrowException(XlsErr.ErrTooManySeries, FlxConsts.Max_ChartSeries);
		}

		/// <summary>
		/// An area series writes, in order: the common series prefix, pictureOptions, dPt, dLbls,
		/// trendline, errBars, cat, val and the series extLst.
		/// </summary>
		private void GetElement(DockObject entireSurface)
		{
			if (entireSurface == null)
			{
				return;
			}
			Output.OpenScope("ser");
			GetByNumber(entireSurface);
			CanExecuteCopy(entireSurface.CausedByTag);
			IntToBool(entireSurface.TheFilePath, false);
			Splice(entireSurface.BlockWriter, true, false);
			GetCacheList(entireSurface.SentAsyncs);
			ToDoubleWorks(entireSurface.Drvdcls);
			ReadMethodBody("cat", entireSurface.BuffLength);
			FillPolygonal("val", entireSurface.OrgCollection);
			SelectMany(entireSurface);
			Output.Diagnostics();
		}

		/// <summary>
		/// Builds the series extLst only when there is an inverted fill, a data-label range or
		/// other extension data. The c14 ext wraps the inverted fill in
		/// c14:invertSolidFillFmt/c14:spPr, with the default prefix switched to a so that Minfos
		/// writes drawing elements there. The c15 ext writes the label range formula and its
		/// evaluated string cache.
		/// </summary>
		private void SelectMany(Scanline iDontWork)
		{
			bool qd14Ext = iDontWork.BrokenBrowsers != null && iDontWork.BrokenBrowsers.Anchor != null;
			if (!qd14Ext && (iDontWork.AbandonMessage == null || iDontWork.AbandonMessage.InvertedFill == null) && iDontWork.SchemeField == null)
			{
				return;
			}
			Output.OpenScope("extLst");
			if (iDontWork.AbandonMessage != null && iDontWork.AbandonMessage.InvertedFill != null)
			{
				Output.OpenScope("ext");
				Output.CopyTo("uri", "{6F2FDCE9-48DA-4B69-8628-5D25D57E5C99}");
				Output.WithParentKey("xmlns", "c14", null, "http://schemas.microsoft.com/office/drawing/2007/8/2/chart");
				Output.GetResults("invertSolidFillFmt", "c14", true);
				string oldExample = Output.Example;
				Output.Example = "a";
				try
				{
					Output.GetResults("spPr", "c14", false);
					TShapeFill fill = iDontWork.AbandonMessage.InvertedFill;
					Minfos.TestMapRegex(fill.FillStyle, fill.HasFill);
				}
				finally
				{
					Output.Example = oldExample;
				}
				// Closes, in order, spPr, invertSolidFillFmt and ext.
				Output.Diagnostics();
				Output.Diagnostics();
				Output.Diagnostics();
			}
			if (qd14Ext)
			{
				Output.OpenScope("ext");
				Output.CopyTo("uri", "{02D57815-91ED-43cb-92C2-25804820EDAC}");
				Output.WithParentKey("xmlns", "c15", null, "http://schemas.microsoft.com/office/drawing/2012/chart");
				Output.GetResults("datalabelsRange", "c15", true);
				OnClosed(iDontWork.BrokenBrowsers.Anchor, "c15", "http://schemas.microsoft.com/office/drawing/2012/chart");
				CommandRunner datalabelsrangecache = AddInternal(iDontWork.BrokenBrowsers.Anchor, false);
				AddAllTypesOf("dlblRangeCache", "c15", "http://schemas.microsoft.com/office/drawing/2012/chart", datalabelsrangecache, false, false);
				// AddAllTypesOf closed its own cache element, so these close datalabelsRange and
				// then ext.
				Output.Diagnostics();
				Output.Diagnostics();
			}
			ToPercent(iDontWork.SchemeField);
			Output.Diagnostics();
		}


		/// <summary>
		/// Writes one dPt per point entry. Nothing is written when the array is null or empty.
		/// </summary>
		private void IntToBool(CacheOptions lengthLength, bool aString)
		{
			if (lengthLength == null || lengthLength.Evaluating == null || lengthLength.Evaluating.Length == 0)
			{
				return;
			}
			for (int i = 0; i < lengthLength.Evaluating.Length; i++)
			{
				MoreParens(lengthLength.Evaluating[i], aString);
			}
		}

		/// <summary>
		/// With isCaptured true, invertIfNegative is written on every call as 0 or 1. With
		/// isCaptured false, it is written only when true, as an element with no val. explosion is
		/// written only when a value is set.
		/// </summary>
		private void MoreParens(TableType encodings, bool isCaptured)
		{
			if (encodings == null)
			{
				return;
			}
			Output.OpenScope("dPt");
			ArrayFloat("idx", encodings.GenderEncoder);
			if (isCaptured)
			{
				InsertRow("invertIfNegative", encodings.UnaryNegation);
			}
			else
			{
				GetMatch("invertIfNegative", encodings.UnaryNegation);
			}
			AddSetting(encodings.Emit1Data);
			InsertRow("bubble3D", encodings.SessionCount);
			if (encodings.LastRight.HasValue)
				ArrayFloat("explosion", encodings.LastRight.Value);
			IsClosureType(encodings.TagsReadOnly);
			CanExecuteCopy(encodings.NoEmailContent);
			ToPercent(encodings.DebugMode);
			Output.Diagnostics();
		}

		/// <summary>
		/// trendline writes name only when non-empty. order is written only for the polynomial
		/// type, clamped to 2 through 6. period is written only for the moving-average type, raised
		/// to at least 2, so 0 becomes 2. forward and backward are written when non-zero and
		/// intercept when set. dispRSqr and dispEq are written on every call.
		/// </summary>
		private void GetCacheList(FakeOutputNode isBackground)
		{
			if (isBackground == null)
			{
				return;
			}
			Output.OpenScope("trendline");
			if (!string.IsNullOrEmpty(isBackground.ResponseMock))
				Output.NaturalPaging("name", isBackground.ResponseMock);
			IsClosureType(isBackground.SshPassphrase);
			TestHint(isBackground.RBrace);
			if (isBackground.RBrace == CommandScript.MethodType) EncryptDecrypt("order", isBackground.Rectangular, 2, 6);
			if (isBackground.RBrace == CommandScript.MoveForward)
			{
				long period = isBackground.NoAccess < 2 ? 2 : isBackground.NoAccess;
				ArrayFloat("period", period);
			}
			if (isBackground.Resizing != 0) ReadCustomMods("forward", isBackground.Resizing);
			if (isBackground.PolyOuts != 0) ReadCustomMods("backward", isBackground.PolyOuts);
			if (isBackground.IsNonUserCode.HasValue) ReadCustomMods("intercept", isBackground.IsNonUserCode.Value);
			InsertRow("dispRSqr", isBackground.NodeTotalCount);
			InsertRow("dispEq", isBackground.SetterBuilder);
			LoadSymbols(isBackground.Indigo);
			ToPercent(isBackground.OnStage);
			Output.Diagnostics();
		}

		private void TestHint(CommandScript newImageWidth)
		{
			Output.OpenScope("trendlineType");
			Output.CopyTo("val", LastIndexOf(newImageWidth));
			Output.Diagnostics();
		}

		/// <summary>
		/// Unknown trendline types fall back to "linear", which is also the mapping for Fetcher.
		/// </summary>
		private string LastIndexOf(CommandScript cuisinesGerman)
		{
			switch (cuisinesGerman)
			{
				case CommandScript.LayoutHeight: return "exp";
				case CommandScript.Fetcher: return "linear";
				case CommandScript.FixedText: return "log";
				case CommandScript.MoveForward: return "movingAvg";
				case CommandScript.MethodType: return "poly";
				case CommandScript.Detector: return "power";
				default: return "linear";
			}
		}

		/// <summary>
		/// trendlineLbl holds layout, tx, numFmt, spPr, txPr and ext, in that order.
		/// </summary>
		private void LoadSymbols(MediaFixture pathExample)
		{
			if (pathExample == null)
			{
				return;
			}
			Output.OpenScope("trendlineLbl");
			GetAccessor(pathExample.Outlook, false);
			GetSetting1(pathExample.Alterations);
			ResetBarrier(pathExample.SampleData);
			IsClosureType(pathExample.SegCod);
			GetIDList(pathExample.TotalItems);
			ToPercent(pathExample.EmptyDefaults);
			Output.Diagnostics();
		}

		private void ToDoubleWorks(EmptyList[] multipleEntry)
		{
			if (multipleEntry == null)
				return;
			foreach (var isOperator in multipleEntry)
			{
				IsOperator(isOperator);
			}
		}

		/// <summary>
		/// errBars holds errDir, errBarType, errValType, noEndCap, plus, minus, val, spPr and ext,
		/// in that order. errDir, errBarType and errValType are written on every call, with
		/// fallback defaults x, both and fixedVal.
		/// </summary>
		private void IsOperator(EmptyList sourceVersion)
		{
			if (sourceVersion == null)
			{
				return;
			}
			Output.OpenScope("errBars");
			EnterReadLock(sourceVersion.Emit2Data);
			ResetSelection(sourceVersion.LuisToDo);
			IsType(sourceVersion.SingletonLock);
			InsertRow("noEndCap", sourceVersion.UInteger);
			FillPolygonal("plus", sourceVersion.ImageWidth);
			FillPolygonal("minus", sourceVersion.LetKeywordRole);
			ReadCustomMods("val", sourceVersion.EmptyBuffer);
			IsClosureType(sourceVersion.TheOutput);
			ToPercent(sourceVersion.InvalidBlockId);
			Output.Diagnostics();
		}

		private void EnterReadLock(DropPlace anyChar)
		{
			Output.OpenScope("errDir");
			Output.CopyTo("val", BuildOptions(anyChar));
			Output.Diagnostics();
		}

		private string BuildOptions(DropPlace findNextText)
		{
			switch (findNextText)
			{
				case DropPlace.TimerThread: return "x";
				case DropPlace.MaxCacheSize: return "y";
				default: return "x";
			}
		}

		private void ResetSelection(UpdateFlags rawValues)
		{
			Output.OpenScope("errBarType");
			Output.CopyTo("val", ZipFill(rawValues));
			Output.Diagnostics();
		}

		private string ZipFill(UpdateFlags sourceColumn)
		{
			switch (sourceColumn)
			{
				case UpdateFlags.SchemaName: return "both";
				case UpdateFlags.Event4: return "minus";
				case UpdateFlags.CreditedAmount: return "plus";
				default: return "both";
			}
		}

		private void IsType(ForStatement dummyDataTable)
		{
			Output.OpenScope("errValType");
			Output.CopyTo("val", BinaryFold(dummyDataTable));
			Output.Diagnostics();
		}

		private string BinaryFold(ForStatement writeCallCount)
		{
			switch (writeCallCount)
			{
				case ForStatement.Excluded: return "cust";
				case ForStatement.InstanceExpr: return "fixedVal";
				case ForStatement.EnvVar1Key: return "percentage";
				case ForStatement.QueryTimeout: return "stdDev";
				case ForStatement.FlagOverride: return "stdErr";
				default: return "fixedVal";
			}
		}

		/// <summary>
		/// cat and xVal go through GetTextLine for the three reference kinds, which choose between
		/// string, multi-level and numeric references from the data. FpSave writes strLit and
		/// NewIn2 writes numLit, each casting AllEscaped to the class for its kind. Any other kind
		/// leaves the element empty.
		/// </summary>
		private void ReadMethodBody(string groupHeight, StockResponses selectionBrush)
		{
			if (selectionBrush == null)
			{
				return;
			}
			Output.OpenScope(groupHeight);
			switch (selectionBrush.HelpMessage)
			{
				case NormalRequest.Unreachable:
				case NormalRequest.AdditionalArgs:
				case NormalRequest.DeltaLineEnd:
					GetTextLine(selectionBrush.AllEscaped);
					break;
				case NormalRequest.FpSave:
					TestWhereBIsB("strLit", ((HomeModule)selectionBrush.AllEscaped).Notifications);
					break;
				case NormalRequest.NewIn2:
					TestTearDown("numLit", ((SnippetType)selectionBrush.AllEscaped).SafeArray);
					break;
			}
			Output.Diagnostics();
		}

		/// <summary>
		/// The range is evaluated with openimpl true. A result with more than one row and more than
		/// one column becomes a multi-level reference with lvl wrappers: a 2x4 range gives two
		/// levels of four points. A 1x4 or 4x1 range, or a non-2D result, goes to ExitSilent
		/// instead.
		/// </summary>
		private void GetTextLine(MemberMap byKeyword)
		{
			if (byKeyword == null)
				return;
			CommandRunner multlvlvalues = AddInternal(byKeyword.Anchor, true);
			object[,] values2Load2 = multlvlvalues.Private as object[,];
			if (values2Load2 != null && values2Load2.GetLength(0) > 1 && values2Load2.GetLength(1) > 1)
			{
				Output.OpenScope("multiLvlStrRef");
				RemoveInstance(byKeyword.Anchor);
				StartNew("multiLvlStrCache", multlvlvalues, false, true);
				ToPercent(byKeyword.SearchPattern);
				Output.Diagnostics();
			}
			else
			{
				ExitSilent(byKeyword, multlvlvalues, values2Load2);
			}
		}
		/// <summary>
		/// isSingle is computed from the values as first evaluated. For a single-row or
		/// single-column 2D result, the values and format codes are then recomputed by
		/// CompatMixins.GetTeamAdmins from that array before writing. An all-numeric range becomes
		/// a numRef, anything else a strRef.
		/// </summary>
		private void ExitSilent(MemberMap overloadedData, CommandRunner aInteger, object[,] curLength)
		{
			bool isSingle = TestTwelve(aInteger.Private);
			if (curLength != null)
			{
				bool tryParse = true;
				aInteger.Private = CompatMixins.GetTeamAdmins(MetaName.LinkRegex.AmbiguousMatch.ScanInterval.InitString, true, ref aInteger.ActionRunner, false, ref tryParse, curLength, "");
			}
			if (isSingle)
			{
				FakeMessages(overloadedData, aInteger);
			}
			else
			{
				GetVisualChild(overloadedData, aInteger);
			}
		}

		/// <summary>
		/// Returns true when every non-null cell has cell type code 0. Arrays that are empty or
		/// hold only nulls also count as true. A value that is neither a one-dimensional nor a
		/// two-dimensional object array gives false, so a single value or null is written as
		/// strings.
		/// </summary>
		public static bool TestTwelve([Alias("TCellValue[]")] object gameObject)
		{
			if (gameObject is object[,] twobyn)
			{
				for (int i = 0; i < twobyn.GetLength(0); i++)
				{
					for (int j = 0; j < twobyn.GetLength(1); j++)
					{
						if (twobyn[i, j] != null && TExcelTypes.ObjectToCellType(twobyn[i, j]) != 0)
							return false;
					}
				}
				return true;
			}
			if (gameObject is object[] onebyn)
			{
				for (int i = 0; i < onebyn.Length; i++)
				{
					if (onebyn[i] != null && TExcelTypes.ObjectToCellType(onebyn[i]) != 0)
						return false;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Shared by val, yVal, plus, minus and bubbleSize. PollDelay selects a numRef evaluated
		/// from the formula, otherwise the stored numLit is written.
		/// </summary>
		private void FillPolygonal(string aPIToken, AssignableExpr wrappedTarget)
		{
			if (wrappedTarget == null)
			{
				return;
			}
			Output.OpenScope(aPIToken);
			if (wrappedTarget.PollDelay)
			{
				CompileImpl(wrappedTarget.Tablename);
			}
			else
			{
				ApplyTo(wrappedTarget.Tablename);
			}
			Output.Diagnostics();
		}

		private void CompileImpl(MemberMap useDBLocks)
		{
			if (useDBLocks == null)
			{
				return;
			}
			CommandRunner newValues = AddInternal(useDBLocks.Anchor, false);
			FakeMessages(useDBLocks, newValues);
		}

		/// <summary>
		/// numRef holds the formula, then a numCache written with isGeneric true. That adds the
		/// cache formatCode and turns points into invariant number text.
		/// </summary>
		private void FakeMessages(MemberMap httpPort, CommandRunner inputFile)
		{
			Output.OpenScope("numRef");
			RemoveInstance(httpPort.Anchor);
			StartNew("numCache", inputFile, true, false);
			ToPercent(httpPort.SearchPattern);
			Output.Diagnostics();
		}

		private void ApplyTo(SnippetType mapPath)
		{
			if (mapPath == null)
			{
				return;
			}
			TestTearDown("numLit", mapPath.SafeArray);
		}

		/// <summary>
		/// Common series prefix: idx, order, tx and spPr. Every series writer calls this first
		/// inside ser.
		/// </summary>
		private void GetByNumber(AbsFixture tryStart)
		{
			ArrayFloat("idx", tryStart.TimeoutOffset);
			ArrayFloat("order", tryStart.IsPrimary);
			GetBlockIdList(tryStart.FormBoundary);
			IsClosureType(tryStart.AbandonMessage);
		}

		/// <summary>
		/// tx prefers a linked string reference. It falls back to a literal v text when that is
		/// non-empty, and is otherwise written as an empty tx element.
		/// </summary>
		private void GetBlockIdList(LeafVFuncTab headRevision)
		{
			if (headRevision == null)
			{
				return;
			}
			Output.OpenScope("tx");
			if (headRevision.DwReserved0 != null)
				FromBgra(headRevision.DwReserved0);
			else if (!string.IsNullOrEmpty(headRevision.MD5Size))
				Output.NaturalPaging("v", headRevision.MD5Size);
			Output.Diagnostics();
		}

		/// <summary>
		/// dLbls lists individual dLbl entries first, then either delete val 1 or the group-wide
		/// settings. canPage is true for series-level labels, and quotes is true for the pie
		/// family.
		/// </summary>
		private void Splice(SchemaHelper implicitAuth, bool canPage, bool quotes)
		{
			if (implicitAuth == null)
			{
				return;
			}
			Output.TestQueryNin("dLbls", false);
			if (implicitAuth.MsilMetaData != null)
			{
				for (int i = 0; i < implicitAuth.MsilMetaData.Count; i++)
				{
					InsertTrigger(implicitAuth.MsilMetaData[i]);
				}
			}
			if (implicitAuth.Isinst)
			{
				InsertRow("delete", true);
			}
			else
			{
				TestDateOnly(implicitAuth.NextOther, implicitAuth.GatewayTimeout, canPage, quotes);
			}
			Output.Diagnostics();
		}

		/// <summary>
		/// Group-level labels (zoomCollection false) write all six show flags. Series-level labels
		/// write only the set flags, then the leader-line settings. For a non-pie series with
		/// leader lines on, c:showLeaderLines is written as 0 and the real value goes into the c15
		/// extension with c15:leaderLines. The c15 extension is otherwise opened only when a label
		/// range (TaskCount) exists.
		/// </summary>
		private void TestDateOnly(AliasContext metaReadRole, ThreadScope aboutMe, bool zoomCollection, bool isFull)
		{
			AssertField(metaReadRole.KeyStore, !zoomCollection);
			if (zoomCollection)
			{
				if (!isFull && metaReadRole.TrafficDelay.HasValue && metaReadRole.TrafficDelay.Value)
				{
					InsertRow("showLeaderLines", false);
					DisabledMode1();
					Quoted2(metaReadRole.KeyStore);
					SetClassLong("showLeaderLines", "c15", true);
					VisitNewArray("leaderLines", "c15", metaReadRole.RoleIndexBits);
					Output.Diagnostics();
					ToPercent(aboutMe);
					Output.Diagnostics();
					return;
				}
				CompareTo1("showLeaderLines", metaReadRole.TrafficDelay);
				ConvertToType("leaderLines", metaReadRole.RoleIndexBits);
				if (metaReadRole.KeyStore.TaskCount != null)
				{
					DisabledMode1();
					Quoted2(metaReadRole.KeyStore);
					Output.Diagnostics();
					ToPercent(aboutMe);
					Output.Diagnostics();
					return;
				}
			}
			else if (metaReadRole.KeyStore.TaskCount != null)
			{
				DisabledMode1();
				Quoted2(metaReadRole.KeyStore);
				Output.Diagnostics();
				ToPercent(aboutMe);
				Output.Diagnostics();
				return;
			}
		}


		/// <summary>
		/// Opens two scopes, extLst and ext, and declares c15. Every caller must close both with
		/// two Diagnostics calls after writing the c15 content.
		/// </summary>
		private void DisabledMode1()
		{
			Output.OpenScope("extLst");
			Output.OpenScope("ext");
			Output.CopyTo("uri", "{CE6537A1-D6FC-4f65-9D91-7224C49458BB}");
			Output.WithParentKey("xmlns", "c15", null, "http://schemas.microsoft.com/office/drawing/2012/chart");
		}

		private void MessageTest(long[] causesDirty)
		{
			Complete1("axId", causesDirty);
		}

		/// <summary>
		/// Writes one element per id, all with the same name. Nothing is written for a null or
		/// empty array.
		/// </summary>
		private void Complete1(string hasOverloads, long[] navigateBack)
		{
			if (navigateBack == null || navigateBack.Length == 0)
			{
				return;
			}
			for (int i = 0; i < navigateBack.Length; i++)
			{
				ArrayFloat(hasOverloads, navigateBack[i]);
			}
		}

		/// <summary>
		/// area3DChart puts gapDepth after the shared content. AsNullableInt leaves it out when the
		/// value is exactly 1.5.
		/// </summary>
		private void ConvertCall(TYPTYPE itemsSource)
		{
			if (itemsSource == null)
				return;
			Output.OpenScope("area3DChart");
			ColorizeLine(itemsSource);
			AsNullableInt("gapDepth", itemsSource.MaxChars);
			MessageTest(itemsSource.NewPosition);
			ToPercent(itemsSource.ExternalIpEnv);
			Output.Diagnostics();
		}

		/// <summary>
		/// barChart writes gapWidth on every call. overlap is written only when non-zero, then
		/// serLines, axId list and ext follow. Both percentages are scaled by 100, so 1.5 becomes
		/// 150.
		/// </summary>
		private void PropertyValues(LevelsData dbTransaction)
		{
			if (dbTransaction == null)
			{
				return;
			}
			Output.OpenScope("barChart");
			ShowSteps(dbTransaction);
			GetPlugins("gapWidth", dbTransaction.Allowed);
			if (dbTransaction.EndAttributes != 0) CanBeEqual("overlap", dbTransaction.EndAttributes);
			DeserializeXml(dbTransaction.Media);
			MessageTest(dbTransaction.NewPosition);
			ToPercent(dbTransaction.ExternalIpEnv);
			Output.Diagnostics();
		}

		/// <summary>
		/// Shared bar content: barDir, grouping, varyColors, ser list and dLbls. A ComposedType
		/// (bar3D) passes true to SafeGet, so its standard grouping stays "standard".
		/// </summary>
		private void ShowSteps(SourceItem formattingType)
		{
			AddProperties(formattingType.AfterInsertion);
			FromNow(formattingType.MyAmbrosia, true, formattingType is ComposedType);
			InsertRow("varyColors", formattingType.Postfix);
			SeqReturnsASeq(formattingType.AlreadExists);
			Splice(formattingType.DecimalType, false, false);
		}

		private void AddProperties(SimpleFunction dockerfile)
		{
			Output.OpenScope("barDir");
			Output.CopyTo("val", Returns(dockerfile));
			Output.Diagnostics();
		}

		/// <summary>
		/// Only ApiKey maps to "bar". Gen0ItemsCount and unknown values map to "col".
		/// </summary>
		private string Returns(SimpleFunction importAction)
		{
			switch (importAction)
			{
				case SimpleFunction.ApiKey: return "bar";
				case SimpleFunction.Gen0ItemsCount: return "col";
				default: return "col";
			}
		}

		private void SeqReturnsASeq(ViewRenderer<JsonReader> mappingrow)
		{
			if (mappingrow == null)
			{
				return;
			}
			ExampleWith(mappingrow.MappedType);
			for (int i = 0; i < mappingrow.MappedType; i++)
			{
				GetStackValue(mappingrow[i]);
			}
		}

		/// <summary>
		/// A bar series always writes invertIfNegative, and passes true to IntToBool so every dPt
		/// also writes it. shape is written last before ext, and is left out when it is the
		/// default.
		/// </summary>
		private void GetStackValue(JsonReader arrivalTime)
		{
			if (arrivalTime == null)
			{
				return;
			}
			Output.OpenScope("ser");
			GetByNumber(arrivalTime);
			InsertRow("invertIfNegative", arrivalTime.RepoHookAdmin);
			CanExecuteCopy(arrivalTime.Placemark);
			IntToBool(arrivalTime.TheFilePath, true);
			Splice(arrivalTime.BlockWriter, true, false);
			GetCacheList(arrivalTime.SentAsyncs);
			ToDoubleWorks(arrivalTime.Drvdcls);
			ReadMethodBody("cat", arrivalTime.BuffLength);
			FillPolygonal("val", arrivalTime.OrgCollection);
			FirstCall(arrivalTime.CurrentLM, true);
			SelectMany(arrivalTime);
			Output.Diagnostics();
		}

		/// <summary>
		/// shape is left out only when timeoutDefault is true and the value is the default.
		/// bar3DChart passes false, so its group shape is written on every call.
		/// </summary>
		private void FirstCall(AsyncEndpoint hasWarnings, bool timeoutDefault)
		{
			if (timeoutDefault && hasWarnings == default(AsyncEndpoint))
			{
				return;
			}
			Output.OpenScope("shape");
			Output.CopyTo("val", TestFindById(hasWarnings));
			Output.Diagnostics();
		}

		private string TestFindById(AsyncEndpoint callbackUrl)
		{
			switch (callbackUrl)
			{
				case AsyncEndpoint.MockClient: return "cone";
				case AsyncEndpoint.Noconstruct: return "coneToMax";
				case AsyncEndpoint.MinusAssign: return "box";
				case AsyncEndpoint.StateComplete: return "cylinder";
				case AsyncEndpoint.ConverterType: return "pyramid";
				case AsyncEndpoint.InvalidHandle: return "pyramidToMax";
				default: return "box";
			}
		}

		/// <summary>
		/// Writes one serLines element per entry in the list.
		/// </summary>
		private void DeserializeXml(List<TObjectProperties> tokenUri)
		{
			if (tokenUri == null)
				return;
			for (int i = 0; i < tokenUri.Count; i++)
				ConvertToType("serLines", tokenUri[i]);
		}

		/// <summary>
		/// bar3DChart writes gapWidth on every call, gapDepth unless it is 1.5, and the group shape
		/// on every call.
		/// </summary>
		private void OnExpanding(ComposedType pendingRequest)
		{
			if (pendingRequest == null)
				return;
			Output.OpenScope("bar3DChart");
			ShowSteps(pendingRequest);
			GetPlugins("gapWidth", pendingRequest.TrialsCount);
			AsNullableInt("gapDepth", pendingRequest.StructFields);
			FirstCall(pendingRequest.NestedMask, false);
			MessageTest(pendingRequest.NewPosition);
			ToPercent(pendingRequest.ExternalIpEnv);
			Output.Diagnostics();
		}

		/// <summary>
		/// lineChart writes hiLowLines and upDownBars before marker. marker is written only when
		/// true, and smooth on every call.
		/// </summary>
		private void SetupParser(XshdRule sectionType)
		{
			if (sectionType == null)
			{
				return;
			}
			Output.OpenScope("lineChart");
			Triggered(sectionType);
			ConvertToType("hiLowLines", sectionType.MultiView1);
			ResumeTrigger(sectionType.UseSsl);
			if (sectionType.TemplateMatch) InsertRow("marker", sectionType.TemplateMatch);
			InsertRow("smooth", sectionType.ClrTypes);
			MessageTest(sectionType.NewPosition);
			ToPercent(sectionType.ExternalIpEnv);
			Output.Diagnostics();
		}

		/// <summary>
		/// upDownBars holds gapWidth, upBars, downBars and ext. upBars and downBars are left out
		/// when their properties are null.
		/// </summary>
		private void ResumeTrigger(IndexerExpr propertyList)
		{
			if (propertyList == null)
			{
				return;
			}
			Output.OpenScope("upDownBars");
			GetPlugins("gapWidth", propertyList.VnodeProcess);
			SetEndpoint("upBars", propertyList.QueueNotFound);
			SetEndpoint("downBars", propertyList.SpeechRegion);
			ToPercent(propertyList.IsInUse);
			Output.Diagnostics();
		}

		private void SetEndpoint(string sortDirection, TObjectProperties friendId)
		{
			ConvertToType(sortDirection, friendId);
		}

		/// <summary>
		/// Shared line content: grouping, varyColors, ser list, dLbls and dropLines.
		/// </summary>
		private void Triggered(RopeCacheEntry libraryVersion)
		{
			FromNow(libraryVersion.BuildContent, false, false);
			InsertRow("varyColors", libraryVersion.DesiredXPos);
			Mandelbrot(libraryVersion.NormalPosition);
			Splice(libraryVersion.DecimalType, false, false);
			ConvertToType("dropLines", libraryVersion.TAKING);
		}

		/// <summary>
		/// Shared by lineChart, line3DChart and stockChart, with the same series limit check before
		/// any series is written.
		/// </summary>
		private void Mandelbrot(ViewRenderer<AFunction> isRemoveOn)
		{
			if (isRemoveOn == null)
			{
				return;
			}
			ExampleWith(isRemoveOn.MappedType);
			for (int i = 0; i < isRemoveOn.MappedType; i++)
			{
				SimplifyMacros(isRemoveOn[i]);
			}
		}

		/// <summary>
		/// A line series writes marker, dPt, dLbls, trendline, errBars, cat, val, then smooth on
		/// every call and the series extLst.
		/// </summary>
		private void SimplifyMacros(AFunction breakToken)
		{
			if (breakToken == null)
			{
				return;
			}
			Output.OpenScope("ser");
			GetByNumber(breakToken);
			AddSetting(breakToken.CurrentChunk);
			IntToBool(breakToken.TheFilePath, false);
			Splice(breakToken.BlockWriter, true, false);
			GetCacheList(breakToken.SentAsyncs);
			ToDoubleWorks(breakToken.Drvdcls);
			ReadMethodBody("cat", breakToken.BuffLength);
			FillPolygonal("val", breakToken.OrgCollection);
			InsertRow("smooth", breakToken.IsFirst);
			SelectMany(breakToken);
			Output.Diagnostics();
		}

		private void WhenAny(ThreadSafeList binaryNull)
		{
			if (binaryNull == null)
				return;
			Output.OpenScope("line3DChart");
			Triggered(binaryNull);
			AsNullableInt("gapDepth", binaryNull.DarkYellow);
			MessageTest(binaryNull.NewPosition);
			ToPercent(binaryNull.ExternalIpEnv);
			Output.Diagnostics();
		}

		/// <summary>
		/// pieChart clamps firstSliceAng to 0 through 360, so 400 becomes 360.
		/// </summary>
		private void CompareBinary(EmbossEffect succeeded)
		{
			if (succeeded == null)
				return;
			Output.OpenScope("pieChart");
			CollectMethods(succeeded);
			EncryptDecrypt("firstSliceAng", succeeded.Isnested, 0, 360);
			ToPercent(succeeded.ExternalIpEnv);
			Output.Diagnostics();
		}

		/// <summary>
		/// Shared pie-family content: varyColors, ser list and dLbls. Labels are marked as pie
		/// (quotes true), so leader lines stay in the c namespace.
		/// </summary>
		private void CollectMethods(CtorDelegate resetPeriod)
		{
			InsertRow("varyColors", resetPeriod.NoNewTime);
			ExtractHeaders(resetPeriod.IsDBNullMethod);
			Splice(resetPeriod.DecimalType, true, true);
		}

		private void ExtractHeaders(ViewRenderer<Source2> secretLength)
		{
			if (secretLength == null)
			{
				return;
			}
			ExampleWith(secretLength.MappedType);
			for (int i = 0; i < secretLength.MappedType; i++)
			{
				SetDefinition(secretLength[i]);
			}
		}

		/// <summary>
		/// A pie series writes explosion only when it is non-zero. It has no trendline or errBars.
		/// </summary>
		private void SetDefinition(Source2 hasEndTag)
		{
			if (hasEndTag == null)
			{
				return;
			}
			Output.OpenScope("ser");
			GetByNumber(hasEndTag);
			if (hasEndTag.NotFoundValue != 0) ArrayFloat("explosion", hasEndTag.NotFoundValue);
			IntToBool(hasEndTag.TheFilePath, false);
			Splice(hasEndTag.BlockWriter, true, true);
			ReadMethodBody("cat", hasEndTag.BuffLength);
			FillPolygonal("val", hasEndTag.OrgCollection);
			SelectMany(hasEndTag);
			Output.Diagnostics();
		}

		private void TransformNode(ServerUpgraded previousNodes)
		{
			if (previousNodes == null)
				return;
			Output.OpenScope("pie3DChart");
			CollectMethods(previousNodes);
			ToPercent(previousNodes.ExternalIpEnv);
			Output.Diagnostics();
		}

		/// <summary>
		/// doughnutChart scales holeSize by 100, so 0.5 becomes 50.
		/// </summary>
		private void TestMethodName(PanoramaTile translator)
		{
			if (translator == null)
				return;
			Output.OpenScope("doughnutChart");
			CollectMethods(translator);
			EncryptDecrypt("firstSliceAng", translator.Iso8601, 0, 360);
			CanBeEqual("holeSize", translator.OneToOne);
			ToPercent(translator.ExternalIpEnv);
			Output.Diagnostics();
		}

		/// <summary>
		/// ofPieChart writes ofPieType, the shared pie content, gapWidth and splitType. custSplit
		/// follows only for DragStarted, and splitPos only for AssignSym, Joins and ArgExpr.
		/// secondPieSize is scaled by 100, followed by serLines and ext.
		/// </summary>
		private void IsAlive(ObjChain2 formats)
		{
			if (formats == null)
			{
				return;
			}
			Output.OpenScope("ofPieChart");
			OnClose(formats.StartRowKey);
			CollectMethods(formats);
			GetPlugins("gapWidth", formats.OutKeywordRole);
			GetCategory(formats.FnDo20);
			switch (formats.FnDo20)
			{
				case ModelWithGuid.DragStarted: AddMapping(formats.TheAddress); break;
				case ModelWithGuid.AssignSym:
				case ModelWithGuid.Joins:
				case ModelWithGuid.ArgExpr: ReadCustomMods("splitPos", formats.StatementMode); break;
				case ModelWithGuid.PositionEvent:
				default:
					break;
			}
			CanBeEqual("secondPieSize", formats.Rocket);
			DeserializeXml(formats.Level3);
			ToPercent(formats.ExternalIpEnv);
			Output.Diagnostics();
		}

		private void OnClose(Heartbeat isSecondary)
		{
			Output.OpenScope("ofPieType");
			Output.CopyTo("val", ServicesFor(isSecondary));
			Output.Diagnostics();
		}

		/// <summary>
		/// Only DateTimePrompt maps to "bar". ExtraEmpty and unknown values map to "pie".
		/// </summary>
		private string ServicesFor(Heartbeat midName)
		{
			switch (midName)
			{
				case Heartbeat.ExtraEmpty: return "pie";
				case Heartbeat.DateTimePrompt: return "bar";
				default: return "pie";
			}
		}

		/// <summary>
		/// splitType is left out for the default value of ModelWithGuid.
		/// </summary>
		private void GetCategory(ModelWithGuid newLineType)
		{
			if (newLineType == default(ModelWithGuid))
				return;
			Output.OpenScope("splitType");
			Output.CopyTo("val", GetTileBounds(newLineType));
			Output.Diagnostics();
		}

		private string GetTileBounds(ModelWithGuid selectedIndex)
		{
			switch (selectedIndex)
			{
				case ModelWithGuid.PositionEvent: return "auto";
				case ModelWithGuid.DragStarted: return "cust";
				case ModelWithGuid.AssignSym: return "percent";
				case ModelWithGuid.Joins: return "pos";
				case ModelWithGuid.ArgExpr: return "val";
				default: return "auto";
			}
		}

		/// <summary>
		/// custSplit lists one secondPiePt per index and is left out when there are none.
		/// </summary>
		private void AddMapping(long[] cleanShutdown)
		{
			if (cleanShutdown == null || cleanShutdown.Length == 0) return;
			Output.OpenScope("custSplit");
			Complete1("secondPiePt", cleanShutdown);
			Output.Diagnostics();
		}

		/// <summary>
		/// radarChart writes radarStyle on every call, with unknown styles written as "standard".
		/// </summary>
		private void IsNotDynamic(SeqReadResult ideTokenCache)
		{
			if (ideTokenCache == null)
			{
				return;
			}
			Output.OpenScope("radarChart");
			ConvertValue(ideTokenCache.TestData);
			InsertRow("varyColors", ideTokenCache.OpenIdCategory);
			TestPut(ideTokenCache.DefaultHeapId);
			Splice(ideTokenCache.DecimalType, false, false);
			MessageTest(ideTokenCache.NewPosition);
			ToPercent(ideTokenCache.ExternalIpEnv);
			Output.Diagnostics();
		}

		private void ConvertValue(FaqUtterances nameStyle)
		{
			Output.OpenScope("radarStyle");
			Output.CopyTo("val", CommitAsync(nameStyle));
			Output.Diagnostics();
		}

		private string CommitAsync(FaqUtterances keepRule)
		{
			switch (keepRule)
			{
				case FaqUtterances.OutputStates: return "standard";
				case FaqUtterances.InvalidValue: return "marker";
				case FaqUtterances.Installers: return "filled";
				default: return "standard";
			}
		}

		private void TestPut(ViewRenderer<MemberRefProps> camelCaseText)
		{
			if (camelCaseText == null)
			{
				return;
			}
			ExampleWith(camelCaseText.MappedType);
			for (int i = 0; i < camelCaseText.MappedType; i++)
			{
				GenLocal(camelCaseText[i]);
			}
		}

		/// <summary>
		/// A radar series writes marker, dPt, dLbls, cat, val and ext, with no trendline or
		/// errBars.
		/// </summary>
		private void GenLocal(MemberRefProps fileSuffix)
		{
			if (fileSuffix == null)
			{
				return;
			}
			Output.OpenScope("ser");
			GetByNumber(fileSuffix);
			AddSetting(fileSuffix.StartY);
			IntToBool(fileSuffix.TheFilePath, false);
			Splice(fileSuffix.BlockWriter, true, false);
			ReadMethodBody("cat", fileSuffix.BuffLength);
			FillPolygonal("val", fileSuffix.OrgCollection);
			SelectMany(fileSuffix);
			Output.Diagnostics();
		}

		/// <summary>
		/// scatterChart writes scatterStyle on every call, with unknown styles written as "marker".
		/// </summary>
		private void CalcMD5(TagReader battery)
		{
			if (battery == null)
				return;
			Output.OpenScope("scatterChart");
			EnumEvents(battery.Digits);
			InsertRow("varyColors", battery.Worker);
			ConvertCase(battery.TargetError);
			Splice(battery.DecimalType, false, false);
			MessageTest(battery.NewPosition);
			ToPercent(battery.ExternalIpEnv);
			Output.Diagnostics();
		}

		private void EnumEvents(HasUnits mainRuleSet)
		{
			Output.OpenScope("scatterStyle");
			Output.CopyTo("val", PrepareJsonp(mainRuleSet));
			Output.Diagnostics();
		}

		private string PrepareJsonp(HasUnits leftMost)
		{
			switch (leftMost)
			{
				case HasUnits.TState: return "none";
				case HasUnits.ValueOf: return "line";
				case HasUnits.SubstituteUser: return "lineMarker";
				case HasUnits.MdPrivate: return "marker";
				case HasUnits.IsDismissed: return "smooth";
				case HasUnits.FailOperation: return "smoothMarker";
				default: return "marker";
			}
		}

		private void ConvertCase(ViewRenderer<CountedTagger> nLogDir)
		{
			if (nLogDir == null)
			{
				return;
			}
			ExampleWith(nLogDir.MappedType);
			for (int i = 0; i < nLogDir.MappedType; i++)
			{
				FrozenCopy(nLogDir[i]);
			}
		}
		/// <summary>
		/// A scatter series uses xVal and yVal in place of cat and val, and writes smooth on every
		/// call.
		/// </summary>
		private void FrozenCopy(CountedTagger nester)
		{
			if (nester == null)
			{
				return;
			}
			Output.OpenScope("ser");
			GetByNumber(nester);
			AddSetting(nester.TcpPortEnv);
			IntToBool(nester.TheFilePath, false);
			Splice(nester.BlockWriter, true, false);
			GetCacheList(nester.SentAsyncs);
			ToDoubleWorks(nester.Drvdcls);
			ReadMethodBody("xVal", nester.BuffLength);
			FillPolygonal("yVal", nester.OrgCollection);
			InsertRow("smooth", nester.GetNameButton);
			SelectMany(nester);
			Output.Diagnostics();
		}

		/// <summary>
		/// surfaceChart writes wireframe, ser list, bandFmts, the axId list and ext.
		/// </summary>
		private void DeleteImpl(CommandLine lowestSeqNo)
		{
			if (lowestSeqNo == null)
				return;
			Output.OpenScope("surfaceChart");
			RepeatNoMagic(lowestSeqNo);
			MessageTest(lowestSeqNo.NewPosition);
			ToPercent(lowestSeqNo.ExternalIpEnv);
			Output.Diagnostics();
		}

		private void RepeatNoMagic(SubDest2 onFound)
		{
			InsertRow("wireframe", onFound.NameConfigName);
			Support(onFound.SourceBundle);
			UpdateToken(onFound.IntentProperty);
		}

		private void Support(ViewRenderer<SystemSettings> endCount)
		{
			if (endCount == null)
			{
				return;
			}
			ExampleWith(endCount.MappedType);
			for (int i = 0; i < endCount.MappedType; i++)
			{
				CtorNullStore(endCount[i]);
			}
		}

		/// <summary>
		/// A surface series writes only the common prefix, cat, val and ext.
		/// </summary>
		private void CtorNullStore(SystemSettings insertions)
		{
			if (insertions == null)
			{
				return;
			}
			Output.OpenScope("ser");
			GetByNumber(insertions);
			ReadMethodBody("cat", insertions.BuffLength);
			FillPolygonal("val", insertions.OrgCollection);
			SelectMany(insertions);
			Output.Diagnostics();
		}

		/// <summary>
		/// bandFmts is written only when at least one band format exists, and null entries are
		/// skipped.
		/// </summary>
		private void UpdateToken(BlockContext[] hasStrongName)
		{
			if (hasStrongName == null || hasStrongName.Length == 0)
			{
				return;
			}
			Output.OpenScope("bandFmts");
			for (int i = 0; i < hasStrongName.Length; i++)
			{
				MoveCaretLeft(hasStrongName[i]);
			}
			Output.Diagnostics();
		}

		private void MoveCaretLeft(BlockContext parsedName)
		{
			if (parsedName == null)
				return;
			Output.OpenScope("bandFmt");
			ArrayFloat("idx", parsedName.ContextMock1);
			IsClosureType(parsedName.FilterType);
			Output.Diagnostics();
		}

		private void GetFavorites(MinimalCorlib tileWidth)
		{
			if (tileWidth == null)
				return;
			Output.OpenScope("surface3DChart");
			RepeatNoMagic(tileWidth);
			MessageTest(tileWidth.NewPosition);
			ToPercent(tileWidth.ExternalIpEnv);
			Output.Diagnostics();
		}

		/// <summary>
		/// stockChart reuses the line series writer for its ser list, then writes dLbls, dropLines,
		/// hiLowLines and upDownBars.
		/// </summary>
		private void ForController(CallbackPair isConstant)
		{
			if (isConstant == null)
				return;
			Output.OpenScope("stockChart");
			Mandelbrot(isConstant.Biography);
			Splice(isConstant.DecimalType, false, false);
			ConvertToType("dropLines", isConstant.ClosesExprs);
			ConvertToType("hiLowLines", isConstant.Elemtype);
			ResumeTrigger(isConstant.EpochTime);
			MessageTest(isConstant.NewPosition);
			ToPercent(isConstant.ExternalIpEnv);
			Output.Diagnostics();
		}

		/// <summary>
		/// bubbleChart scales bubbleScale by 100. It writes showNegBubbles on every call and
		/// sizeRepresents only when it is not the default.
		/// </summary>
		private void GetLinuxPath(EvalCollection sessionMode)
		{
			if (sessionMode == null)
				return;
			Output.OpenScope("bubbleChart");
			InsertRow("varyColors", sessionMode.ExecuteImpl);
			GetXPos(sessionMode.ThumbMaxSize);
			Splice(sessionMode.DecimalType, false, false);
			CanBeEqual("bubbleScale", sessionMode.BackGc);
			InsertRow("showNegBubbles", sessionMode.CharsUsed);
			GetGacPath(sessionMode.BoundRemotely);
			MessageTest(sessionMode.NewPosition);
			ToPercent(sessionMode.ExternalIpEnv);
			Output.Diagnostics();
		}

		private void GetXPos(ViewRenderer<BaseDto> values6)
		{
			if (values6 == null)
			{
				return;
			}
			ExampleWith(values6.MappedType);
			for (int i = 0; i < values6.MappedType; i++)
			{
				CallMoveNext(values6[i]);
			}
		}

		/// <summary>
		/// A bubble series always writes invertIfNegative, and every dPt does too. It has xVal,
		/// yVal, bubbleSize and bubble3D after the errBars.
		/// </summary>
		private void CallMoveNext(BaseDto isShiftMasked)
		{
			if (isShiftMasked == null)
			{
				return;
			}
			Output.OpenScope("ser");
			GetByNumber(isShiftMasked);
			InsertRow("invertIfNegative", isShiftMasked.TypeDict);
			IntToBool(isShiftMasked.TheFilePath, true);
			Splice(isShiftMasked.BlockWriter, true, false);
			GetCacheList(isShiftMasked.SentAsyncs);
			ToDoubleWorks(isShiftMasked.Drvdcls);
			ReadMethodBody("xVal", isShiftMasked.BuffLength);
			FillPolygonal("yVal", isShiftMasked.OrgCollection);
			FillPolygonal("bubbleSize", isShiftMasked.HTBOTTOMRIGHT);
			InsertRow("bubble3D", isShiftMasked.PrefixText);
			SelectMany(isShiftMasked);
			Output.Diagnostics();
		}

		private void GetGacPath(ProfilingLevel exponent)
		{
			if (exponent == default(ProfilingLevel))
			{
				return;
			}
			Output.OpenScope("sizeRepresents");
			Output.CopyTo("val", SanityTest(exponent));
			Output.Diagnostics();
		}

		/// <summary>
		/// Only HboxBottom maps to "w". Isunaligned and unknown values map to "area".
		/// </summary>
		private string SanityTest(ProfilingLevel innerSelector)
		{
			switch (innerSelector)
			{
				case ProfilingLevel.Isunaligned: return "area";
				case ProfilingLevel.HboxBottom: return "w";
				default: return "area";
			}
		}

		/// <summary>
		/// Picks valAx, catAx, dateAx or serAx from the axis kind and casts to the matching class.
		/// Unlisted kinds write nothing, and a class that does not match its kind throws
		/// InvalidCastException.
		/// </summary>
		private void GetValidator(FormatterBase fastModInsert)
		{
			switch (fastModInsert.HttpPortJson)
			{
				case CacheDecorator.CommonCmdPaths: BindTake((StreamPosition)fastModInsert); break;
				case CacheDecorator.UseCredentials: CreateBlobs((VectorParent)fastModInsert); break;
				case CacheDecorator.ModeImpl: BuildCard((CryptoService)fastModInsert); break;
				case CacheDecorator.CurrentStream: PostAsync((CommitInfo)fastModInsert); break;
			}
		}

		/// <summary>
		/// The valAx element is written even for a null axis, in which case it is empty.
		/// </summary>
		private void BindTake(StreamPosition emptyweight)
		{
			Output.TestQueryNin("valAx", false);
			if (emptyweight != null)
			{
				UpdateUser(emptyweight);
			}
			Output.Diagnostics();
		}

		/// <summary>
		/// Value axis content: the common axis part, crossBetween, majorUnit and minorUnit when set
		/// and positive, dispUnits and ext.
		/// </summary>
		private void UpdateUser(StreamPosition disposition)
		{
			CloneIfShared(disposition);
			OnSending(disposition.CmapEntrySize);
			if (disposition.WriteOps.HasValue)
			{
				SpawnMethod("majorUnit", disposition.WriteOps.Value);
			}
			if (disposition.MathContextVar.HasValue)
			{
				SpawnMethod("minorUnit", disposition.MathContextVar.Value);
			}
			ToConvertible(disposition.AuthFailed);
			ToPercent(disposition.Compact);
		}

		private void OnSending(TChartSeriesLinkList validationData)
		{
			Output.OpenScope("crossBetween");
			Output.CopyTo("val", ReplaceAll(validationData));
			Output.Diagnostics();
		}

		/// <summary>
		/// Only SkillConfig maps to "midCat". Replayed and unknown values map to "between".
		/// </summary>
		private string ReplaceAll(TChartSeriesLinkList bindingContext)
		{
			switch (bindingContext)
			{
				case TChartSeriesLinkList.Replayed: return "between";
				case TChartSeriesLinkList.SkillConfig: return "midCat";
				default: return "between";
			}
		}

		/// <summary>
		/// When no built-in unit is chosen (the default), a custUnit value is written instead.
		/// dispUnitsLbl and ext follow.
		/// </summary>
		private void ToConvertible(TBoolConstToken anotherThing)
		{
			if (anotherThing == null)
				return;
			Output.OpenScope("dispUnits");
			if (anotherThing.PipeBusy == default(HelpHost))
				ReadCustomMods("custUnit", anotherThing.IlKeywords);
			else
				TestHexInfo(anotherThing.PipeBusy);
			SafePeekString(anotherThing.NonExactMatch);
			ToPercent(anotherThing.CalendarName);
			Output.Diagnostics();
		}

		private void TestHexInfo(HelpHost someOtherParam)
		{
			Output.OpenScope("builtInUnit");
			Output.CopyTo("val", SearchForTab(someOtherParam));
			Output.Diagnostics();
		}

		/// <summary>
		/// Maps each built-in display unit to its word. Any other value is reported as ErrInternal
		/// through FlxMessages instead of being given a text.
		/// </summary>
		private string SearchForTab(HelpHost firstItem)
		{
			switch (firstItem)
			{
				case HelpHost.PropertyCustom: return "hundreds";
				case HelpHost.MinRevision: return "thousands";
				case HelpHost.TypeGen: return "tenThousands";
				case HelpHost.RootPath: return "hundredThousands";
				case HelpHost.FauxUsername: return "millions";
				case HelpHost.RealmLabel: return "tenMillions";
				case HelpHost.FalseRole: return "hundredMillions";
				case HelpHost.DocumentsList: return "billions";
				case HelpHost.CallerFilePath: return "trillions";
				default:
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					return "";
			}
		}

		private void SafePeekString(MimeTypeList firstRun)
		{
			if (firstRun == null)
			{
				return;
			}
			Output.OpenScope("dispUnitsLbl");
			GetAccessor(firstRun.CurrentLayout, false);
			GetSetting1(firstRun.NestedScope);
			IsClosureType(firstRun.IconRect);
			GetIDList(firstRun.LastMouseXY);
			Output.Diagnostics();
		}

		private void CreateBlobs(VectorParent relevantFormat)
		{
			Output.TestQueryNin("catAx", false);
			if (relevantFormat != null)
			{
				ParseScopeSet(relevantFormat);
			}
			Output.Diagnostics();
		}

		/// <summary>
		/// Category axis content: auto, lblAlgn, lblOffset scaled by 100, then tickLblSkip and
		/// tickMarkSkip only when set and at least 1, then noMultiLvlLbl on every call.
		/// </summary>
		private void ParseScopeSet(VectorParent beginColumn)
		{
			CloneIfShared(beginColumn);
			InsertRow("auto", beginColumn.OutlookTaskUrl);
			StartListener(beginColumn.Unmanaged);
			CanBeEqual("lblOffset", beginColumn.DockBarItem);
			if (beginColumn.Warnings.HasValue) FromObject("tickLblSkip", beginColumn.Warnings.Value);
			if (beginColumn.NoPeriod.HasValue) FromObject("tickMarkSkip", beginColumn.NoPeriod.Value);
			InsertRow("noMultiLvlLbl", beginColumn.MainTryCatch);
			ToPercent(beginColumn.Compact);
		}

		private void StartListener(OPWrapper3 fooValueBar)
		{
			Output.OpenScope("lblAlgn");
			Output.CopyTo("val", AssignSetting(fooValueBar));
			Output.Diagnostics();
		}

		private string AssignSetting(OPWrapper3 rotateCW)
		{
			switch (rotateCW)
			{
				case OPWrapper3.MessageView: return "ctr";
				case OPWrapper3.LoopUntil: return "l";
				case OPWrapper3.OutputBus: return "r";
				default: return "ctr";
			}
		}

		private void BuildCard(CryptoService sourceTypeID)
		{
			Output.TestQueryNin("dateAx", false);
			if (sourceTypeID != null)
			{
				OnConnected(sourceTypeID);
			}
			Output.Diagnostics();
		}

		/// <summary>
		/// Date axis content: baseTimeUnit, majorTimeUnit and minorTimeUnit only when set.
		/// majorUnit and minorUnit are written only when positive.
		/// </summary>
		private void OnConnected(CryptoService addressLine1)
		{
			CloneIfShared(addressLine1);
			InsertRow("auto", addressLine1.Event3);
			CanBeEqual("lblOffset", addressLine1.ShiftLeft);
			ConvertString("baseTimeUnit", addressLine1.HeartbeatInfo);
			SpawnMethod("majorUnit", addressLine1.TheInvoker);
			ConvertString("majorTimeUnit", addressLine1.Hseparator1);
			SpawnMethod("minorUnit", addressLine1.Liquid);
			ConvertString("minorTimeUnit", addressLine1.ContentRange);
			ToPercent(addressLine1.Compact);
		}

		/// <summary>
		/// Zero and negative units are left out. For example, 0 writes nothing and 2.5 writes val
		/// 2.5.
		/// </summary>
		private void SpawnMethod(string jsonEncode, double bundleInit)
		{
			if (bundleInit > 0)
			{
				ReadCustomMods(jsonEncode, bundleInit);
			}
		}

		private void ConvertString(string dumbName, TDateUnits? maxServerCount)
		{
			if (!maxServerCount.HasValue) return;
			Output.OpenScope(dumbName);
			Output.CopyTo("val", IsMapped(maxServerCount.Value));
			Output.Diagnostics();
		}

		/// <summary>
		/// Unknown time units are written as "days".
		/// </summary>
		private string IsMapped(TDateUnits dotLocation)
		{
			switch (dotLocation)
			{
				case TDateUnits.Days: return "days";
				case TDateUnits.Months: return "months";
				case TDateUnits.Years: return "years";
				default: return "days";
			}
		}

		private void PostAsync(CommitInfo privateSetter)
		{
			Output.TestQueryNin("serAx", false);
			if (privateSetter != null)
			{
				GetColorPoints(privateSetter);
			}
			Output.Diagnostics();
		}

		/// <summary>
		/// Series axis content: the common part, then tickLblSkip and tickMarkSkip when set and at
		/// least 1.
		/// </summary>
		private void GetColorPoints(CommitInfo streamRevision)
		{
			CloneIfShared(streamRevision);
			if (streamRevision.Iscarded.HasValue) FromObject("tickLblSkip", streamRevision.Iscarded.Value);
			if (streamRevision.Event9.HasValue) FromObject("tickMarkSkip", streamRevision.Event9.Value);
			ToPercent(streamRevision.Compact);
		}

		/// <summary>
		/// Skip counts below 1 are left out, so 0 writes nothing and 3 writes val 3.
		/// </summary>
		private void FromObject(string deletejob, long cancelAdjust)
		{
			if (cancelAdjust >= 1)
			{
				ArrayFloat(deletejob, cancelAdjust);
			}
		}

		/// <summary>
		/// Common axis part in schema order: axId, scaling, delete, axPos, gridlines, title,
		/// numFmt, tick marks, tickLblPos, spPr, txPr and crossAx. It ends with crossesAt for
		/// NewCredentials, or otherwise with crosses, which is left out at the default.
		/// </summary>
		private void CloneIfShared(FormatterBase createdDate)
		{
			ArrayFloat("axId", createdDate.LineStartPos);
			NoTimeout(createdDate.LineTrackers);
			InsertRow("delete", createdDate.NotModified304);
			AsUnmapKeys(createdDate.TableNameRegex);
			ConvertToType("majorGridlines", createdDate.SingletonOnly);
			ConvertToType("minorGridlines", createdDate.FromIdProperty);
			PageUp(createdDate.Prepares2);
			ResetBarrier(createdDate.OAKLEY768);
			MetaWraps2("majorTickMark", createdDate.InChar);
			MetaWraps2("minorTickMark", createdDate.PftNonZero);
			BitwiseAndNot(createdDate.Chars);
			IsClosureType(createdDate.PopupDefault);
			GetIDList(createdDate.Ldvirtftn);
			ArrayFloat("crossAx", createdDate.Assocs);
			if (createdDate.ScrollTarget == GuidParser.NewCredentials)
			{
				ReadCustomMods("crossesAt", createdDate.CmdPrototype);
			}
			else
			{
				CanBeReference(createdDate.ScrollTarget);
			}
		}

		/// <summary>
		/// logBase is written only for values from 2 through 1000, so 1 or 2000 is left out.
		/// orientation is written on every call, and max and min only when set.
		/// </summary>
		private void NoTimeout(ServiceSuspend showEmailIndex)
		{
			if (showEmailIndex == null)
			{
				return;
			}
			Output.OpenScope("scaling");
			if (showEmailIndex.OrigSize >= 2 && showEmailIndex.OrigSize <= 1000) ReadCustomMods("logBase", showEmailIndex.OrigSize);
			AddWrapper(showEmailIndex.Lifted);
			if (showEmailIndex.Lighting.HasValue) ReadCustomMods("max", showEmailIndex.Lighting.Value);
			if (showEmailIndex.DirectoryRoot.HasValue) ReadCustomMods("min", showEmailIndex.DirectoryRoot.Value);
			ToPercent(showEmailIndex.CatchHandler);
			Output.Diagnostics();
		}

		private void AddWrapper(Runner decimal2)
		{
			Output.OpenScope("orientation");
			Output.CopyTo("val", EmitCleanup(decimal2));
			Output.Diagnostics();
		}

		/// <summary>
		/// Only CorModule maps to "maxMin". Every other value gives "minMax".
		/// </summary>
		private string EmitCleanup(Runner hasWidget)
		{
			switch (hasWidget)
			{
				case Runner.CorModule:
					return "maxMin";
				default: return "minMax";
			}
		}

		private void AsUnmapKeys(ContentFolder headerFontSize)
		{
			Output.OpenScope("axPos");
			Output.CopyTo("val", RemoveTarget(headerFontSize));
			Output.Diagnostics();
		}

		/// <summary>
		/// Unknown axis positions fall back to "l", which is also the mapping for ComparisonMask.
		/// </summary>
		private string RemoveTarget(ContentFolder rectangle)
		{
			switch (rectangle)
			{
				case ContentFolder.ISeqSym: return "b";
				case ContentFolder.ComparisonMask: return "l";
				case ContentFolder.CbThunk: return "r";
				case ContentFolder.DrawFrame: return "t";
				default: return "l";
			}
		}

		/// <summary>
		/// Uses the current default prefix from Output.Example, which is c while GetMemberList
		/// runs.
		/// </summary>
		private void ConvertToType(string simpleVersion, TObjectProperties attendance)
		{
			VisitNewArray(simpleVersion, Output.Example, attendance);
		}

		/// <summary>
		/// Writes an element that contains only a shape. A non-null object with no shape data still
		/// gives an empty element, for example gridlines with default formatting.
		/// </summary>
		private void VisitNewArray(string selectKeyword, string adjustDuration, TObjectProperties onceProp)
		{
			if (onceProp == null)
			{
				return;
			}
			Output.GetResults(selectKeyword, adjustDuration, false);
			IsClosureType(onceProp);
			Output.Diagnostics();
		}

		private void MetaWraps2(string nameChanged, TTickType cANCELLED)
		{
			Output.OpenScope(nameChanged);
			Output.CopyTo("val", WithCount(cANCELLED));
			Output.Diagnostics();
		}

		/// <summary>
		/// Unknown tick mark types are written as "cross".
		/// </summary>
		private string WithCount(TTickType databaseSchema)
		{
			switch (databaseSchema)
			{
				case TTickType.Cross: return "cross";
				case TTickType.Inside: return "in";
				case TTickType.None: return "none";
				case TTickType.Outside: return "out";
				default: return "cross";
			}
		}

		private void BitwiseAndNot(TAxisLabelPosition preRequest)
		{
			Output.OpenScope("tickLblPos");
			Output.CopyTo("val", AnotherAction(preRequest));
			Output.Diagnostics();
		}

		/// <summary>
		/// Unknown label positions are written as "nextTo".
		/// </summary>
		private string AnotherAction(TAxisLabelPosition int32Property)
		{
			switch (int32Property)
			{
				case TAxisLabelPosition.HighEnd: return "high";
				case TAxisLabelPosition.LowEnd: return "low";
				case TAxisLabelPosition.NextToAxis: return "nextTo";
				case TAxisLabelPosition.None: return "none";
				default: return "nextTo";
			}
		}

		/// <summary>
		/// crosses is left out for the default value. ReadRequestId and unknown values are reported
		/// as ErrInternal.
		/// </summary>
		private void CanBeReference(GuidParser someSource)
		{
			if (someSource == default(GuidParser))
				return;
			Output.OpenScope("crosses");
			Output.CopyTo("val", CtorBlank(someSource));
			Output.Diagnostics();
		}

		private string CtorBlank(GuidParser messageList)
		{
			switch (messageList)
			{
				case GuidParser.DriverDelegate: return "autoZero";
				case GuidParser.LpRebootMsg: return "max";
				case GuidParser.IsInfoEnabled: return "min";
				case GuidParser.ReadRequestId: default: FlxMessages.ThrowException(FlxErr.ErrInternal); return "";
			}
		}

		/// <summary>
		/// dTable always writes its four border and key flags, followed by spPr, txPr and ext.
		/// </summary>
		private void LocateCommand(DestDto allowEmpty)
		{
			if (allowEmpty == null)
				return;
			Output.OpenScope("dTable");
			InsertRow("showHorzBorder", allowEmpty.FullProperty);
			InsertRow("showVertBorder", allowEmpty.CountLocals);
			InsertRow("showOutline", allowEmpty.SubHeaps);
			InsertRow("showKeys", allowEmpty.TheEtagRequest);
			IsClosureType(allowEmpty.RemoteAddress);
			GetIDList(allowEmpty.DevOpsScope);
			ToPercent(allowEmpty.PositionStack);
			Output.Diagnostics();
		}

		/// <summary>
		/// legend writes legendPos, every legendEntry, layout, overlay (only when set), spPr, txPr
		/// and ext.
		/// </summary>
		private void WeakSeparator(KeywordEntry repeatcount)
		{
			if (repeatcount == null)
				return;
			Output.OpenScope("legend");
			Download(repeatcount.RecOEM);
			if (repeatcount.RequestUri != null)
				for (int j = 0; j < repeatcount.RequestUri.Length; j++)
					GoToState(repeatcount.RequestUri[j]);
			GetAccessor(repeatcount.Tracks, false);
			CompareTo1("overlay", repeatcount.FCompGenx);
			IsClosureType(repeatcount.TheVarSym);
			GetIDList(repeatcount.FlushDelay);
			ToPercent(repeatcount.Fiber);
			Output.Diagnostics();
		}

		private void Download(TChartLegendPos inKeyword)
		{
			Output.OpenScope("legendPos");
			Output.CopyTo("val", OnScrollChange(inKeyword));
			Output.Diagnostics();
		}

		/// <summary>
		/// Unknown legend positions are written as "r".
		/// </summary>
		private string OnScrollChange(TChartLegendPos unknownSender)
		{
			switch (unknownSender)
			{
				case TChartLegendPos.Bottom: return "b";
				case TChartLegendPos.Corner: return "tr";
				case TChartLegendPos.Left: return "l";
				case TChartLegendPos.Right: return "r";
				case TChartLegendPos.Top: return "t";
				default: return "r";
			}
		}

		/// <summary>
		/// A deleted legend entry writes delete val 1. Otherwise it writes its text properties,
		/// which require SEMICOLON to be non-null.
		/// </summary>
		private void GoToState(InventoryItem isAnsiClass)
		{
			if (isAnsiClass == null)
				return;
			Output.OpenScope("legendEntry");
			ArrayFloat("idx", isAnsiClass.NoRepeat);
			if (isAnsiClass.PackageFolder)
			{
				InsertRow("delete", true);
			}
			else
			{
				GetIDList(isAnsiClass.SEMICOLON.ReturnUrlKey);
			}
			ToPercent(isAnsiClass.MethodFilters);
			Output.Diagnostics();
		}

		private void ValidateLogOn(TPlotEmptyCells aggregateType)
		{
			Output.OpenScope("dispBlanksAs");
			Output.CopyTo("val", OnCompletion(aggregateType));
			Output.Diagnostics();
		}

		/// <summary>
		/// Unknown blank-cell modes are written as "zero", which is also the mapping for Zero.
		/// </summary>
		private string OnCompletion(TPlotEmptyCells counter4)
		{
			switch (counter4)
			{
				case TPlotEmptyCells.Interpolated: return "span";
				case TPlotEmptyCells.NotPlotted: return "gap";
				case TPlotEmptyCells.Zero: return "zero";
				default: return "zero";
			}
		}

		/// <summary>
		/// Shape properties are written by Minfos using MetaName.LinkRegex. They are skipped when
		/// the object or its NotInScriipt is null.
		/// </summary>
		private void IsClosureType(TObjectProperties reviews)
		{
			if (reviews == null || reviews.NotInScriipt == null)
			{
				return;
			}
			Minfos.ChangeLease(MetaName.LinkRegex, reviews);
		}

		/// <summary>
		/// Same null checks as IsClosureType, but written through Minfos.DoNotLog without a
		/// LinkRegex. Used for the c15 data-label shape.
		/// </summary>
		private void Constantify(TObjectProperties conversationId)
		{
			if (conversationId == null || conversationId.NotInScriipt == null)
			{
				return;
			}
			Minfos.DoNotLog(conversationId);
		}

		/// <summary>
		/// Text properties go to Minfos under the name "txPr".
		/// </summary>
		private void GetIDList(DynamicLoader existing)
		{
			Minfos.ParseNumberNaN("txPr", existing, true);
		}

		/// <summary>
		/// The printSettings body comes from InsertionIndex, which receives the flag, the settings
		/// object and the number passed down from GetMemberList.
		/// </summary>
		private void PasswordPrompt(bool COMPLETED, BeforePipeline streamable, int isMultiline)
		{
			Output.OpenScope("printSettings");
			InsertionIndex.IsSameType(COMPLETED, streamable, isMultiline);
			Output.Diagnostics();
		}

		/// <summary>
		/// userShapes is written only when there is at least one shape. The id string from
		/// ArrayChunk.LoadResources is first passed to Output.ProcessCore with
		/// MockLayout.AllCommands and GraphBaseUrl, then written as the element's id attribute.
		/// Both uses must get the same string.
		/// </summary>
		private void LoWord(FieldGatherer primaryMail, int smallThumbnail)
		{
			if (primaryMail == null || primaryMail.Count == 0)
				return;
			string charsetName = ArrayChunk.LoadResources(smallThumbnail);
			Output.ProcessCore(charsetName, MockLayout.AllCommands, TableTriggers.GraphBaseUrl);
			Output.OpenScope("userShapes");
			Output.SimulateEvents("id", Output.RotationY, charsetName);
			Output.Diagnostics();
		}

		/// <summary>
		/// Writes extension entries into the element that is currently open. Most writers call this
		/// just before closing.
		/// </summary>
		private void ToPercent(ThreadScope toolbarIcon)
		{
			Output.ScrollIntoView(toolbarIcon);
		}







		/// <summary>
		/// Writes an element with no val when the flag is true and nothing when it is false.
		/// </summary>
		internal void GetMatch(string isOrganizer, bool afternoon)
		{
			if (!afternoon)
				return;
			Output.TestQueryNin(isOrganizer, false);
			Output.Diagnostics();
		}

		/// <summary>
		/// Leaves the element out when the value is unset, otherwise writes val 1 or 0.
		/// </summary>
		internal void CompareTo1(string object1, bool? newImageHeight)
		{
			if (newImageHeight.HasValue)
				InsertRow(object1, newImageHeight.Value);
		}

		/// <summary>
		/// Like CompareTo1, but the element goes in the given prefix, used here for c15.
		/// </summary>
		internal void DeleteList(string serverVariable, string predecessor, bool? parentId)
		{
			if (parentId.HasValue)
				SetClassLong(serverVariable, predecessor, parentId.Value);
		}

		/// <summary>
		/// Writes the element on every call with val 1 for true and 0 for false.
		/// </summary>
		internal void InsertRow(string studio, bool maxTimeToLive)
		{
			Output.TestQueryNin(studio, false);
			int val = maxTimeToLive ? 1 : 0;
			Output.ClassStart("val", val);
			Output.Diagnostics();
		}

		/// <summary>
		/// Same as InsertRow but in an explicit prefix. TestDateOnly uses it to write
		/// c15:showLeaderLines.
		/// </summary>
		internal void SetClassLong(string valueToCompare, string currentHealth, bool needDuration)
		{
			Output.GetResults(valueToCompare, currentHealth, false);
			int val = needDuration ? 1 : 0;
			Output.ClassStart("val", val);
			Output.Diagnostics();
		}

		/// <summary>
		/// Leaves the element out when the value is unset, otherwise writes it as a double val.
		/// </summary>
		internal void SetAccept(string sourceProjects, double? rememberMeText)
		{
			if (!rememberMeText.HasValue)
				return;
			Output.TestQueryNin(sourceProjects, false);
			Output.DoCommute("val", rememberMeText.Value);
			Output.Diagnostics();
		}

		internal void ReadCustomMods(string quoting, double exportedTypes)
		{
			Output.TestQueryNin(quoting, false);
			Output.DoCommute("val", exportedTypes);
			Output.Diagnostics();
		}

		/// <summary>
		/// Writes an integer val, used for ids, indexes and counts.
		/// </summary>
		internal void ArrayFloat(string endExpression, long asLocalTime)
		{
			Output.TestQueryNin(endExpression, false);
			Output.AddSourceFile("val", asLocalTime);
			Output.Diagnostics();
		}

		/// <summary>
		/// Clamps the value to the given range before writing. For example, -120 with -90 and 90
		/// gives -90.
		/// </summary>
		internal void EncryptDecrypt(string idGenerator, int moveLayerUp, int needDetail, int rootUrl)
		{
			Output.TestQueryNin(idGenerator, false);
			int val = moveLayerUp;
			if (val < needDetail) val = needDetail;
			if (val > rootUrl) val = rootUrl;
			Output.ClassStart("val", val);
			Output.Diagnostics();
		}

		/// <summary>
		/// Turns a fraction into a whole percentage, so 1.5 gives 150 and 0.333 gives 33. The
		/// checked conversion throws OverflowException when the scaled value does not fit in an
		/// int.
		/// </summary>
		internal void CanBeEqual(string publicKeyToken, double eventParsing)
		{
			Output.TestQueryNin(publicKeyToken, false);
			Output.ClassStart("val", checked((int)Math.Round(eventParsing * 100)));
			Output.Diagnostics();
		}

		/// <summary>
		/// Exactly 1.5 (written as 150) is left out, and any other value is written through
		/// CanBeEqual.
		/// </summary>
		internal void AsNullableInt(string autoIndexId, double digitsValue)
		{
			if (digitsValue != 1.5)
				CanBeEqual(autoIndexId, digitsValue);
		}

		/// <summary>
		/// Writes the percentage on every call, with no value left out.
		/// </summary>
		internal void GetPlugins(string defaultLayout, double openingBracket)
		{
			CanBeEqual(defaultLayout, openingBracket);
		}

	}
}
