/*
 * Writes the workbook part of a SpreadsheetML package and drives the rest of the save. GetIndexOf
 * calls every writer in a fixed order, starting with PopTail for the workbook XML. PopTail
 * registers the workbook content type and relationship, then BoundedLength emits the workbook's
 * child elements one helper at a time. Each helper opens an element on the shared IsConverting
 * writer and closes it with Diagnostics. Pivot cache, slicer cache, timeline cache and custom XML
 * part names are built from counters and list positions, and the element writers and part writers
 * build them the same way so the references match.
 */
using System;
using System.Globalization;

namespace FlexCel.XlsAdapter
{
	internal partial class ModelBind
	{
		/// <summary>
		/// Prefix joined with a one-based sheet number to form the key that TestIsKeyword passes to
		/// VisitChoice for each sheet's id.
		/// </summary>
		internal const string ExcludeAll = "\0Sheet\u0002";

		#region Variables
		/// <summary>
		/// Writer that the element, attribute, part and relationship calls in this class go
		/// through; its Example prefix is changed temporarily and restored in SimpleNames and
		/// OnInlineString.
		/// </summary>
		private readonly MethodInput IsConverting;
		/// <summary>
		/// Taken from the writer's PreActions in the constructor; supplies relationship values such
		/// as EndConstructor, DefaultFilter, PTableFile and EventC.
		/// </summary>
		private readonly MockPipelines UserIdProperty;
		/// <summary>
		/// Workbook-level settings read during the save: StrictOpenXml, FileNeedsRecalc,
		/// RecalcVersion and BargeWaitTicks.
		/// </summary>
		private readonly FlexCel.Core.ExcelFile Structure;
		private readonly VenuePage RemoteProxy;
		private readonly OptionAction EventMap;
		private readonly bool SettingsStream;
		/// <summary>
		/// Copied from the ExcelFile in the constructor and passed to the formula rendering in
		/// CreateJObject.
		/// </summary>
		private readonly FlexCel.Core.ProductsModule YieldBreak;
		/// <summary>
		/// Built from the same writer, file and record holder the constructor receives; GetIndexOf
		/// calls FetchChildren(false) on it after the workbook and shared strings are written.
		/// </summary>
		public readonly ArrayChunk DateRange;
		#endregion

		internal ModelBind(MethodInput OriginalObject, FlexCel.Core.ExcelFile IsStartTag, VenuePage Param1,  OptionAction FacebookName, bool MethodHandle)
		{
			IsConverting = OriginalObject;
			UserIdProperty = OriginalObject.PreActions;
			Structure = IsStartTag;
			RemoteProxy = Param1;
			DateRange = new ArrayChunk(OriginalObject, IsStartTag, Param1);
			EventMap = FacebookName;
			SettingsStream = MethodHandle;
			YieldBreak = IsStartTag.BargeWaitTicks;
		}

		/// <summary>
		/// Shorthand for RemoteProxy.ReferenceList, the record holder that nearly every value
		/// written below comes from.
		/// </summary>
		internal IsNotPartial ToolItem
		{
			get { return RemoteProxy.ReferenceList; }
		}


		/// <summary>
		/// Only IsInNativeCode and MouseSelection go unread here; WindowSettings selects
		/// macro-enabled content types in PopTail and is passed on to CommaDelimited, and BaseURI
		/// selects the template content type.
		/// </summary>
		internal void GetIndexOf(FlexCel.Core.TProtection IsInNativeCode, byte[] MouseSelection, bool WindowSettings, bool BaseURI)
		{
			// These two calls run before any part is written.
			RemoteProxy.Shorthand();
			ToolItem.Addresses.ValidateSecret();
			// The workbook part is written first, and ReplaceSelect assigns pivot cache paths onto
			// the cache objects during this step.
			PopTail(WindowSettings, BaseURI);

			EnqueuWorkItem();

			PrintMethod();
			MiLightGreen();
            DateRange.FetchChildren(false);
			MapIdProperty();
			CommaDelimited(WindowSettings);

			LayerPush();
			NameConflict3();

			RemoveBuffer1();
			ColumnDouble();

			CreateRelease();
			DrawEllipse();
			HasNoValue();
			EmitAddressOf();
			IsOptimized();

			WriteZero();
			// Plain slicer caches are created before the x15 ones so part numbers follow the
			// SetProxy scheme, where x15 numbers start after the OwnerEmail count.
			CreatableTypes(false);
			CreatableTypes(true);
			AddProperty();
			ComputeFlags();

			IsValidXri();
			GetUrlHelper();
			OnEndWrite();

			MoreSpecific();
		}

		/// <summary>
		/// Content type example: ClrType true and VersionMajor false gives the macro-enabled sheet
		/// type; both false gives the plain spreadsheetml sheet type.
		/// </summary>
		internal void PopTail(bool ClrType, bool VersionMajor)
		{
			string ContentType;
			if (ClrType)
			{
				ContentType = VersionMajor ? "application/vnd.ms-excel.template.macroEnabled.main+xml" : "application/vnd.ms-excel.sheet.macroEnabled.main+xml";
			}
			else
			{
				ContentType = VersionMajor ? "application/vnd.openxmlformats-officedocument.spreadsheetml.template.main+xml" : "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml";
			}

			// MockPipelines.Param.ToString() is the workbook part name; later relationships use it
			// as their source.
			IsConverting.HasOverrides(MockPipelines.Param.ToString(), ContentType);
			IsConverting.ClearBundles(null, UserIdProperty.EndConstructor);

			// Matched by PrepareCommand at the end of this method, with all workbook children
			// written in between by BoundedLength.
			IsConverting.CloseAsync("workbook", true);
			// The conformance attribute is written only for strict Open XML output.
			if (Structure.StrictOpenXml) IsConverting.CopyTo("conformance", "strict");
			BoundedLength();
			IsConverting.PrepareCommand();
		}

		/// <summary>
		/// Emits the workbook children in a fixed order that the element order in the file depends
		/// on.
		/// </summary>
		private void BoundedLength()
		{
			Create2();

			TestUnderflow();
			CreateIdMap();
			RemoveSegment();

			ReadDateTime();
			EndOfWord7();
			ConvertToSByte();
			WriteOid();
			ValidateObject();
			TestFirebird();
			PostEvent();
			AddBefore();
			// Counter for pivot cache definition numbers, passed by reference so the x14 and x15
			// caches written in IsWrappedBy keep counting from where the plain caches stopped.
			int pContinueDiagAttrId = 0;
			// The empty prefix writes the plain pivotCaches element; TwoJoins reuses AddToUri with
			// x14 or x15 prefixes.
			AddToUri(ToolItem.HasStackTrace, ref pContinueDiagAttrId, "");
			NoAreaUrl();
			InvokeToString();
			GetModel();
			TranslateFlag();
			HasDocs();

			IsWrappedBy( ref pContinueDiagAttrId);
		}

		private void Create2()
		{
			//Do not change order of the elements.
			IsConverting.OpenScope("fileVersion");
			IsConverting.CopyTo("appName", "xl");
			IsConverting.CopyTo("rupBuild", "4506");
			IsConverting.CopyTo("lastEdited", "4");
			IsConverting.CopyTo("lowestEdited", "4");
			IsConverting.CopyTo("codeName", ToolItem.HasRepeat);
			IsConverting.Diagnostics();
		}

		private void TestUnderflow()
		{
			// The fileSharing element is left out entirely when there is no file sharing record.
			if (ToolItem.LoginValidator.DisposedPool == null) return;
			IsConverting.OpenScope("fileSharing");
				IsConverting.PeekReturnsVal("readOnlyRecommended", ToolItem.LoginValidator.DisposedPool.ImportPaths, false);
				string specIdephemeral = ToolItem.LoginValidator.DisposedPool.BlobEndpoint;

				if (RemoteProxy.ReferenceList.LoginValidator.ReplyAction != null)
				{
					IsConverting.WriteObjectId("reservationPassword", ToolItem.LoginValidator.DisposedPool.WindowCommands, 4);
					// When a reservation password is written, an empty user name is replaced by a
					// single space so userName is never written as an empty string in that case.
					if (string.IsNullOrEmpty(specIdephemeral)) specIdephemeral = " ";
				}

				IsConverting.CopyTo("userName", specIdephemeral);
			IsConverting.Diagnostics();
		}

		private void CreateIdMap()
		{
			// Attributes below are written in alphabetical order, which is why MediaTypeKey is
			// tested three separate times instead of once.
			IsConverting.TestQueryNin("workbookPr", false);
			IsConverting.PeekReturnsVal("autoCompressPictures", ToolItem.SubValue, true);
			IsConverting.PeekReturnsVal("backupFile", ToolItem.Digested, false);
			// Written as true only when both flags are set.
			IsConverting.PeekReturnsVal("checkCompatibility", ToolItem.IsGenericTask && ToolItem.Deflate, false);
			IsConverting.CopyTo("codeName", ToolItem.RangeStop);
			IsConverting.PeekReturnsVal("date1904", ToolItem.Route, false);
			IsConverting.GetMembers("defaultThemeVersion", ToolItem.NewAction.ThemeVersion, 0);

			if (ToolItem.MediaTypeKey != null)
			{
				IsConverting.PeekReturnsVal("filterPrivacy", ToolItem.MediaTypeKey.IsPreserveSig, false);
				IsConverting.PeekReturnsVal("hidePivotFieldList", ToolItem.MediaTypeKey.AppGuid, false);
				IsConverting.PeekReturnsVal("promptedSolutions", ToolItem.MediaTypeKey.Touched, false);
				IsConverting.PeekReturnsVal("publishItems", ToolItem.MediaTypeKey.Creates, false);
			}

			IsConverting.PeekReturnsVal("refreshAllConnections", ToolItem.LastPunct, false);
			IsConverting.PeekReturnsVal("saveExternalLinkValues", ToolItem.PressAnyKey, true);
			// The stored flag is inverted before writing.
			IsConverting.PeekReturnsVal("showBorderUnselectedTables", !ToolItem.MaxLevel, true);

			if (ToolItem.MediaTypeKey != null)
			{
				IsConverting.PeekReturnsVal("showInkAnnotation", ToolItem.MediaTypeKey.DataTypeId, true);
			}

			FlexCel.Core.THideObjects ShowObjects = ToolItem.DesaturateOp;
			// Any other value writes no showObjects attribute.
			switch (ShowObjects)
			{
				case FlexCel.Core.THideObjects.ShowPlaceholder:
					IsConverting.CopyTo("showObjects", "placeholders");
					break;
				case FlexCel.Core.THideObjects.HideAll:
					IsConverting.CopyTo("showObjects", "none");
					break;
			}

			if (ToolItem.MediaTypeKey != null)
			{
				IsConverting.PeekReturnsVal("showPivotChartFilter", ToolItem.MediaTypeKey.Layouts, false);
			}

			AuthDialog LinkUpdate = ToolItem.Capped;
			// Any other value writes no updateLinks attribute.
			switch (LinkUpdate)
			{
				case AuthDialog.Prepare3:
					IsConverting.CopyTo("updateLinks", "never");
					break;
				case AuthDialog.Event8:
					IsConverting.CopyTo("updateLinks", "always");
					break;
			}
		

			IsConverting.Diagnostics();
		}


		private void RemoveSegment()
		{
			// The element is left out when none of the three lock records and no password record
			// exist.
			if (ToolItem.HardwareId.AcceptPoolSize == null &&
				ToolItem.HardwareId.Trace == null &&
				ToolItem.HardwareId.CssSettings == null &&
				ToolItem.HardwareId.KeyGenerator == null) return;

			IsConverting.OpenScope("workbookProtection");
			if (ToolItem.HardwareId.KeyGenerator != null)
			{
				// AllRules selects the single legacy workbookPassword attribute; otherwise
				// AStringArray selects the algorithm, hash, salt and spin count set, and with
				// neither no password attribute is written.
				if (ToolItem.HardwareId.KeyGenerator.AllRules)
				{
                    IsConverting.WriteObjectId("workbookPassword", ToolItem.HardwareId.KeyGenerator.LogoutAsync(), 0);
				}
				else
				{
					if (ToolItem.HardwareId.KeyGenerator.AStringArray)
					{
						IsConverting.CopyTo("workbookAlgorithmName", ToolItem.HardwareId.KeyGenerator.Unique);
                        IsConverting.CopyTo("workbookHashValue", ToolItem.HardwareId.KeyGenerator.Utterances);
                        IsConverting.CopyTo("workbookSaltValue", ToolItem.HardwareId.KeyGenerator.Derived);

                        IsConverting.ClassStart("workbookSpinCount", ToolItem.HardwareId.KeyGenerator.FdPrivate);
					}
				}
			}

			// Each lock is true only when its record exists and its Following flag is set, so a
			// missing record counts as unlocked.
			IsConverting.PeekReturnsVal("lockStructure", ToolItem.HardwareId.AcceptPoolSize != null && ToolItem.HardwareId.AcceptPoolSize.Following, false);
			IsConverting.PeekReturnsVal("lockWindows", ToolItem.HardwareId.Trace != null && ToolItem.HardwareId.Trace.Following, false);
			IsConverting.PeekReturnsVal("lockRevision", ToolItem.HardwareId.CssSettings != null && ToolItem.HardwareId.CssSettings.Following, false);
			IsConverting.Diagnostics();
		}

		private void ReadDateTime()
		{
			IsConverting.OpenScope("bookViews");
			foreach (RuntimeOS bookView in ToolItem.ColorOutLow)
			{
				// Null entries in the view list are skipped rather than written as empty views.
				if (bookView == null) continue;
				ProcessWrite(bookView);
			}
			IsConverting.Diagnostics();
		}


		private void ProcessWrite(RuntimeOS IsRetryable)
		{
			IsConverting.OpenScope("workbookView");
			// activeTab and firstSheet are written only when greater than zero; zero writes
			// nothing.
			if (IsRetryable.HttpGone > 0)
			{
				IsConverting.ClassStart("activeTab", IsRetryable.HttpGone);
			}
			if (IsRetryable.ConnectionPool > 0)
			{
				IsConverting.ClassStart("firstSheet", IsRetryable.ConnectionPool);
			}
			IsConverting.ClassStart("xWindow", IsRetryable.LastEventId);
			IsConverting.ClassStart("yWindow", IsRetryable.NotAvailable);
			IsConverting.ClassStart("windowWidth", IsRetryable.FamilyName);
			IsConverting.ClassStart("windowHeight", IsRetryable.InMainThread);
            // 600 is left out; any other ratio is written.
            if (IsRetryable.SiteUrl != 600) IsConverting.ClassStart("tabRatio", IsRetryable.SiteUrl);
			// The third argument of each call equals the SpreadsheetML default of that attribute.
			IsConverting.PeekReturnsVal("minimized", (IsRetryable.AllFolders & 0x2) != 0, false);
			IsConverting.PeekReturnsVal("showHorizontalScroll", (IsRetryable.AllFolders & 0x8) != 0, true);
			IsConverting.PeekReturnsVal("showVerticalScroll", (IsRetryable.AllFolders & 0x10) != 0, true);
			IsConverting.PeekReturnsVal("showSheetTabs", (IsRetryable.AllFolders & 0x20) != 0, true);
		    // Bit 0x40 is inverted: autoFilterDateGrouping is true when the bit is clear, so
		    // AllFolders 0x40 writes false.
		    IsConverting.PeekReturnsVal("autoFilterDateGrouping", (IsRetryable.AllFolders & 0x40) == 0, true);
			// 0x4 wins over 0x1, so AllFolders 0x5 writes veryHidden.
			if ((IsRetryable.AllFolders & 0x4) != 0)
			{
				IsConverting.CopyTo("visibility", "veryHidden");
			}
			else if ((IsRetryable.AllFolders & 0x1) != 0)
			{
				IsConverting.CopyTo("visibility", "hidden");
			}

			IsConverting.ScrollIntoView(IsRetryable.Fontsize);
			IsConverting.Diagnostics();
		}

		private void EndOfWord7()
		{
			IsConverting.OpenScope("sheets");
			// Loops over FillColor sheets, indexing IsoDateLocal and MethodGroup in step with it.
			for (int i = 0; i < ToolItem.FillColor; i++)
			{
				// Sheets of type Other get no sheet element, but i still advances, so later sheets
				// keep their own position-based id.
				if (RemoteProxy.IsoDateLocal[i].SpaRoom10 == FlexCel.Core.TSheetType.Other) continue;
				TestIsKeyword(ToolItem.MethodGroup.IsSprite[i], ToolItem.MethodGroup.RaiseCompleted(i), i);
			}
			IsConverting.Diagnostics();
		}

		private void TestIsKeyword(TypeIcon RecoveryResult, int ItemType, int ProfileValues)
		{
			IsConverting.TestQueryNin("sheet", false);
			IsConverting.CreatePush("name", RecoveryResult.OutStream, false);
			IsConverting.ClassStart("sheetId", ItemType);
			// The id key is built from the zero-based loop position plus one: ProfileValues 0
			// gives ExcludeAll followed by 1.
			IsConverting.LeftBalance("id", UserIdProperty.DefaultFilter, IsConverting.VisitChoice(MockPipelines.Param.ToString(), ExcludeAll + (ProfileValues + 1).ToString(CultureInfo.InvariantCulture), false));
			// Bit 0x2 wins over 0x1, giving veryHidden before hidden; no state attribute is
			// written when both bits are clear.
			if ((RecoveryResult.MasterName & 0x2) != 0)
			{
				IsConverting.CopyTo("state", "veryHidden");
			}
			else if ((RecoveryResult.MasterName & 0x1) != 0)
			{
				IsConverting.CopyTo("state", "hidden");
			}
			IsConverting.Diagnostics();
		}

		private void ConvertToSByte()
		{
		}

		private void WriteOid()
		{
			IsConverting.OpenScope("externalReferences");
			for (int i = 0; i < ToolItem.LoadedSchemas.Remaining.Changing; i++)
			{
                // Skipped links still use up their position, because the part number below is i +
                // 1 and not a count of written links.
                if (!CacheMidpoints(ToolItem.LoadedSchemas.Remaining[i])) continue;
				IsConverting.OpenScope("externalReference");
                IsConverting.SimulateEvents("id", MockPipelines.Param.ToString(), MethodInput.FindSection("/xl/externalLinks/externalLink", i + 1));
				IsConverting.Diagnostics();

			}
			IsConverting.Diagnostics();
		}

		private void ValidateObject()
		{
			IsConverting.OpenScope("definedNames");
			for (int i = 0; i < ToolItem.VolumeInfo.Changing; i++)
			{
				string pfxName = ToolItem.VolumeInfo[i].NotNullOne;
				// A name that is exactly one carriage return is skipped unless CleanMessage
				// reports its sheet index as valid and AddSibling returns true.
				if (pfxName != null && pfxName.Length == 1 && pfxName[0] == '\r' && !CleanMessage(ToolItem.VolumeInfo[i])) continue;

				IsConverting.OpenScope("definedName");
				CreateJObject(ToolItem.VolumeInfo[i]);
				IsConverting.Diagnostics();
			}
			IsConverting.Diagnostics();
		}

		/// <summary>
		/// Returns false for a sheet index below zero or at least UpdateObject, so an out-of-range
		/// index never reaches the indexer.
		/// </summary>
		private bool CleanMessage(FakeProducer DateOfBirth)
		{
			int pSheetIndex = DateOfBirth.IsProduction;
			if (pSheetIndex < 0 || pSheetIndex >= RemoteProxy.IsoDateLocal.UpdateObject) return false;
			return RemoteProxy.IsoDateLocal[pSheetIndex].AddSibling();
		}


		private void CreateJObject(FakeProducer MsGraphToken)
		{
			// Nothing is written for names with SystemFlags set, and nothing is written when the
			// rendered formula is null or empty.
			if (MsGraphToken.SystemFlags) return;

			// Renders the name's formula text, limited to Max_FormulaStringConstant, with ToolItem
			// and YieldBreak as context.
			string FromAddr = ToolBoxWidget.InsertComments(MsGraphToken.MatchDocument, 0, 0, null, ToolItem, FlexCel.Core.FlxConsts.Max_FormulaStringConstant, true, YieldBreak);
			if (FromAddr == null || FromAddr.Length == 0) return;

			IsConverting.CopyTo("name", FlexCel.Core.TXlsNamedRange.NestedTypes(MsGraphToken.NotNullOne));

			int options = MsGraphToken.ContentMD5;
			IsConverting.PeekReturnsVal("hidden", (options & 0x01) != 0, false); //1
			IsConverting.PeekReturnsVal("function", (options & 0x02) != 0, false); //2
			IsConverting.PeekReturnsVal("vbProcedure", (options & 0x04) != 0, false); //4
			IsConverting.PeekReturnsVal("xlm", (options & 0x08) != 0, false); //8
			// Bits 6 to 11 hold the function group: options 0x00C0 gives (0xC0 >> 6) & 0x3F = 3,
			// written as functionGroupId 3; zero writes nothing.
			int functionGroupId = (options >> 6) & (0x3F); //3F << 6
			if (functionGroupId > 0)
				IsConverting.ClassStart("functionGroupId", functionGroupId);

			IsConverting.PeekReturnsVal("publishToServer", (options & 0x2000) != 0, false); //2000
			IsConverting.PeekReturnsVal("workbookParameter", (options & 0x4000) != 0, false); //4000 

			IsConverting.CopyTo("shortcutKey", MsGraphToken.AutoHideSize);
			// A negative index means no localSheetId attribute is written.
			if (MsGraphToken.IsProduction >= 0) IsConverting.ClassStart("localSheetId", MsGraphToken.IsProduction); 
			IsConverting.CopyTo("customMenu", MsGraphToken.SetMemberCall);
			IsConverting.CopyTo("description", MsGraphToken.KeyByte);
			IsConverting.CopyTo("help", MsGraphToken.LITERAL);
			IsConverting.CopyTo("statusBar", MsGraphToken.EndRowKey);
			IsConverting.CopyTo("comment", MsGraphToken.Stateless);
			// The formula text goes last, after all attributes.
			IsConverting.BinaryGcd(FromAddr);
		}
	

		private void TestFirebird()
		{
			IsConverting.OpenScope("calcPr");
			AddAndWait();
			// Any other calculation mode writes no calcMode attribute.
			switch (ToolItem.QuotedString.LogimelnoTrale)
			{
				case FlexCel.Core.TSheetCalcMode.Manual:
					IsConverting.CopyTo("calcMode", "manual");
					break;
				case FlexCel.Core.TSheetCalcMode.AutomaticExceptTables:
					IsConverting.CopyTo("calcMode", "autoNoTable");
					break;
			}
			// In Automatic mode fullCalcOnLoad is written only when the file needs a
			// recalculation; AlwaysRecalc always writes true; any other mode writes nothing.
			switch (ToolItem.TableMappings)
			{
				case FlexCel.Core.TFullRecalcOnLoadMode.Automatic:
					if (Structure.FileNeedsRecalc)
					{
						IsConverting.PeekReturnsVal("fullCalcOnLoad", ToolItem.AssertUser, false);
					}
					break;
				case FlexCel.Core.TFullRecalcOnLoadMode.AlwaysRecalc:
					IsConverting.PeekReturnsVal("fullCalcOnLoad", true, false);
					break;
			}
			// R1C1 is written only when JtSquare is false.
			if (!ToolItem.QuotedString.JtSquare) IsConverting.CopyTo("refMode", "R1C1");
			IsConverting.PeekReturnsVal("iterate", ToolItem.QuotedString.CSharp4, false);
			// Written only when the values differ from 100 iterations and a 0.001 delta.
			if (ToolItem.QuotedString.ThreadRand != 100) IsConverting.ClassStart("iterateCount", ToolItem.QuotedString.ThreadRand);
			if (ToolItem.QuotedString.FooWaiter != 0.001) IsConverting.DoCommute("iterateDelta", ToolItem.QuotedString.FooWaiter);
			IsConverting.PeekReturnsVal("fullPrecision", !ToolItem.LogicalChild, true);
			IsConverting.PeekReturnsVal("calcOnSave", ToolItem.QuotedString.Loader, true);
			IsConverting.PeekReturnsVal("concurrentCalc", ToolItem.MapValue != 0, true);
			// A zero MapValue writes concurrentCalc as false and no manual count.
			if (ToolItem.MapValue > 0) IsConverting.ClassStart("concurrentManualCount", ToolItem.MapValue);
			IsConverting.PeekReturnsVal("forceFullCalc", ToolItem.LastLineNumber, false);
			IsConverting.Diagnostics();
		}

		/// <summary>
		/// Excel2003 writes no calcId; SameAsInputFile writes the stored id only when one exists
		/// and is nonzero; other versions write the id that RedirectToCall maps from the version.
		/// </summary>
		private void AddAndWait()
		{
			switch (Structure.RecalcVersion)
			{
				case FlexCel.Core.TRecalcVersion.Excel2003:
					break;
				case FlexCel.Core.TRecalcVersion.SameAsInputFile:
					if (ToolItem.SearchMode != null && ToolItem.SearchMode.IsUnreachable != 0)
					{
						IsConverting.AddSourceFile("calcId", ToolItem.SearchMode.IsUnreachable);
					}
					break;
				default:
					IsConverting.AddSourceFile("calcId", NLogApiMerger.RedirectToCall(Structure.RecalcVersion));
					break;
			}
		}

		private void PostEvent()
		{
		}

		private void AddBefore()
		{
			
		}

		/// <summary>
		/// A null cache list writes nothing, not even an empty pivotCaches element.
		/// </summary>
		private void AddToUri(ColorFunction ActiveText, ref int ChildRules, string FillSelection)
		{
            if (ActiveText == null) return;
			IsConverting.GetResults("pivotCaches", FillSelection, true);

			ReplaceSelect(ActiveText, ref ChildRules, false);

			IsConverting.Diagnostics();
		}


		/// <summary>
		/// MissingElement true keeps caches with TypeArgument set and false keeps those with
		/// ClassSym set, so the same list feeds both the plain and the timeline pivot cache lists.
		/// </summary>
		private void ReplaceSelect(ColorFunction CodeColumn, ref int AllPlans, bool MissingElement)
		{
			foreach (GameObject c in CodeColumn.SeatInfoId)
			{
				if (MissingElement == true && !c.TypeArgument) continue;
				if (MissingElement == false && !c.ClassSym) continue;
		
				IsConverting.OpenScope("pivotCache");
				IsConverting.AddSourceFile("cacheId", c.TheGuid1);
				// The counter is increased before use, so with AllPlans 0 the first cache gets
				// pivotCacheDefinition1.xml and AllPlans ends at 1.
				AllPlans++;
				// Records the assigned path on the cache object, and the same path is resolved to
				// the relationship id written below.
				c.REFVALUE = "/xl/pivotCache/pivotCacheDefinition" + AllPlans.ToString(CultureInfo.InvariantCulture) + ".xml";
				string pfxVisitLast = c.REFVALUE;
				IsConverting.LeftBalance("id", UserIdProperty.DefaultFilter, IsConverting.VisitChoice(MockPipelines.Param.ToString(), pfxVisitLast, false));
				IsConverting.Diagnostics();


			}
		}

		private void NoAreaUrl()
		{
		}

		private void InvokeToString()
		{

		}

		private void GetModel()
		{
			
		}

		private void TranslateFlag()
		{
			
		}

		private void HasDocs()
		{
			
		}

		private void IsWrappedBy(ref int FriendlyDate)
		{
			// The ScrollIntoView calls place stored values between the generated ext entries, so
			// their position in the output is fixed by this order.
			IsConverting.ScrollIntoView(ToolItem.PtMinTrackSize);
			// The extLst element is written only when there is something to put in it.
			if (ToolItem.CheckFloat() || ToolItem.OwnerEmail.Count>0 || ToolItem.OpenMethods.Count>0 || ToolItem.String3.Count>0)
			{
				IsConverting.OpenScope("extLst");
				if (ToolItem.Loadsize != null)
				{
					TwoJoins(ToolItem.Loadsize, ref FriendlyDate, "x14", "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main", "{876F7934-8845-4945-9796-88D515C7AA90}");
				}
				SimpleNames(false);

				IsConverting.ScrollIntoView(ToolItem.Command3);
				TwoJoins(ToolItem.CommandOffset, ref FriendlyDate, "x15", "http://schemas.microsoft.com/office/spreadsheetml/2010/11/main", "{841E416B-1EF1-43b6-AB56-02D37102CBD5}");
				IsConverting.ScrollIntoView(ToolItem.CheckMessages);
				PersistCommit(ref FriendlyDate);

				OnInlineString();
				SimpleNames(true);

				IsConverting.ScrollIntoView(ToolItem.Unidentified);

				IsConverting.Diagnostics();
			}
		}

		/// <summary>
		/// Skips caches whose list has no MatcherNames; after writing, the counter also moves ahead
		/// by MatcherNames.
		/// </summary>
		private void TwoJoins(ColorFunction BytesSent, ref int ScriptPack, string ModulesFolder, string CommitID, string IsElevated)
		{
			if (BytesSent == null || BytesSent.MatcherNames == 0) return;

			IsConverting.TestQueryNin("ext", false);
			IsConverting.WithParentKey("xmlns", ModulesFolder, null, CommitID);
			IsConverting.CopyTo("uri", IsElevated);

			AddToUri(BytesSent, ref ScriptPack, ModulesFolder);

	
			IsConverting.Diagnostics();
			ScriptPack += BytesSent.MatcherNames;
		}

		private void SimpleNames(bool LayoutProperty)
		{
			// LayoutProperty true selects the x15 slicer list, false the x14 one.
			System.Collections.Generic.List<string> Slicers = LayoutProperty ? ToolItem.OpenMethods : ToolItem.OwnerEmail;

			const string prefix = "x14";
			const string nsSlicer = "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main";
			const string uri = "{BBE1A952-AA13-448e-AADC-164F8A28A991}";

			const string prefix2 = "x15";
			const string nsSlicer2 = "http://schemas.microsoft.com/office/spreadsheetml/2010/11/main";
			const string uri2 = "{46BE6895-7355-4a93-B00E-2C351335B9C9}";

			string PrefixToUse = LayoutProperty ? prefix2 : prefix;
			string NsToUse = LayoutProperty ? nsSlicer2 : nsSlicer;
			string UriToUse = LayoutProperty ? uri2 : uri;

			// The constants are computed before this check, but nothing is written for an empty
			// list.
			if (Slicers.Count == 0) return;

			IsConverting.TestQueryNin("ext", false);
			IsConverting.WithParentKey("xmlns", PrefixToUse, null, NsToUse);
			IsConverting.CopyTo("uri", UriToUse);

			string OldPrefix = IsConverting.Example;
			try
			{
				// The child elements use the x14 prefix in both cases; the finally block puts the
				// old prefix back even if writing fails.
				IsConverting.Example = prefix;
				if (LayoutProperty)
				{
					IsConverting.GetResults("slicerCaches", prefix2, false);
					// For the x15 variant, the x14 namespace is declared on the x15 slicerCaches
					// element so its x14 children resolve.
					IsConverting.WithParentKey("xmlns", prefix, null, nsSlicer);
				}
				else
				{
					IsConverting.OpenScope("slicerCaches");
				}

				for (int i = 0; i < Slicers.Count; i++)
				{
					GetSerializer(i, LayoutProperty);
				}
				// The inner close ends slicerCaches and the later one ends ext.
				IsConverting.Diagnostics();
			}
			finally
			{
				IsConverting.Example = OldPrefix;
			}

			IsConverting.Diagnostics();
		}


		private void GetSerializer(int AnimalProperty, bool FSyncTrue)
		{
			IsConverting.OpenScope("slicerCache");
			// Uses the same naming as CreatableTypes, so the id written here points to the part
			// that CreatableTypes creates.
			string pifnFileName = SetProxy(FSyncTrue, AnimalProperty);
            IsConverting.SimulateEvents("id", IsConverting.RotationY, pifnFileName);

			IsConverting.Diagnostics();
		}

		/// <summary>
		/// Creates one slicer cache part per list entry, registering its content type and a
		/// relationship before writing the entry's content.
		/// </summary>
		private void CreatableTypes(bool DateTimeLocal)
		{
			System.Collections.Generic.List<string> Slicers = DateTimeLocal ? ToolItem.OpenMethods : ToolItem.OwnerEmail;
			for (int i = 0; i < Slicers.Count; i++)
			{
                string pifnFileName = SetProxy(DateTimeLocal, i);
				IsConverting.HasOverrides(pifnFileName, "application/vnd.ms-excel.slicerCache+xml");
                IsConverting.ClearBundles(MockPipelines.Param.ToString(), "http://schemas.microsoft.com/office/2007/relationships/slicerCache");

				IsConverting.Receive(Slicers[i]);
			}
		}

		/// <summary>
		/// Numbers x15 caches after the x14 ones: with two OwnerEmail entries, x14 index 0 gives
		/// slicerCache1.xml and x15 index 0 gives slicerCache3.xml.
		/// </summary>
		private string SetProxy(bool BreakBefore, int ContentToShow)
		{
            int numSelectorGroups = BreakBefore ? ToolItem.OwnerEmail.Count : 0;
            return "/xl/slicerCaches/slicerCache" + (ContentToShow + 1 + numSelectorGroups).ToString(CultureInfo.InvariantCulture) + ".xml";
		}

		private void PersistCommit(ref int CheckpointData)
		{
			// Depends on the timeline list, not the pivot cache list, to decide whether to write
			// anything.
			if (ToolItem.String3.Count == 0) return;

			IsConverting.TestQueryNin("ext", false);
			IsConverting.WithParentKey("xmlns", "x15", null, "http://schemas.microsoft.com/office/spreadsheetml/2010/11/main");
			IsConverting.CopyTo("uri", "{A2CB5862-8E78-49c6-8D9D-AF26E26ADB89}");
			IsConverting.ToEditSpan("timelineCachePivotCaches", "x15", true, "http://schemas.microsoft.com/office/spreadsheetml/2010/11/main");

			// Filters on TypeArgument and continues the shared pivot cache counter.
			ReplaceSelect(ToolItem.HasStackTrace, ref CheckpointData, true);

			// Two closes: the first ends timelineCachePivotCaches, the second ends ext.
			IsConverting.Diagnostics();
			IsConverting.Diagnostics();
		}

		private void OnInlineString()
		{
			if (ToolItem.String3.Count == 0) return;

			IsConverting.TestQueryNin("ext", false);
			IsConverting.WithParentKey("xmlns", "x15", null, "http://schemas.microsoft.com/office/spreadsheetml/2010/11/main");
			IsConverting.CopyTo("uri", "{D0CA8CA8-9F24-4464-BF8E-62219DCF47F9}");


			string OldPrefix = IsConverting.Example;
			try
			{
				// The prefix is switched to x15 for the references and restored in finally even on
				// failure.
				IsConverting.Example = "x15";
				IsConverting.OpenScope("timelineCacheRefs");

				for (int i = 0; i < ToolItem.String3.Count; i++)
				{
					StartNewTask(i);
				}
				IsConverting.Diagnostics();
			}
			finally
			{
				IsConverting.Example = OldPrefix;
			}
			IsConverting.Diagnostics();
		}

		private void StartNewTask(int FormattedPhone)
		{
			IsConverting.OpenScope("timelineCacheRef");
			string pifnFileName = DecompileQuery(FormattedPhone);

            IsConverting.SimulateEvents("id", IsConverting.RotationY, pifnFileName);
			IsConverting.Diagnostics();
		}

		private void AddProperty()
		{
			for (int i = 0; i < ToolItem.String3.Count; i++)
			{
				string pifnFileName = DecompileQuery(i);
				IsConverting.HasOverrides(pifnFileName, "application/vnd.ms-excel.timelineCache+xml");
                IsConverting.ClearBundles(MockPipelines.Param.ToString(), "http://schemas.microsoft.com/office/2011/relationships/timelineCache");


				IsConverting.Receive(ToolItem.String3[i]);
			}
		}

		/// <summary>
		/// Zero-based index to one-based part name: 0 gives /xl/timelineCaches/timelineCache1.xml,
		/// the same name used by StartNewTask and AddProperty.
		/// </summary>
		private static string DecompileQuery(int Confidence)
		{
			return "/xl/timelineCaches/timelineCache" + (Confidence + 1).ToString(CultureInfo.InvariantCulture) + ".xml";
		}



		private void ComputeFlags()
		{
            // Without a byte array no customUI part or relationship is written.
            if (ToolItem.IlStart == null) return;
            IsConverting.DecompileEvent("", "/userCustomization/customUI.xml", FlexCel.Core.MockLayout.AllCommands, "http://schemas.microsoft.com/office/2006/relationships/ui/userCustomization");

            // The part is written with the whole array, from offset 0 to its full length.
            IsConverting.ReadNormal("/userCustomization/customUI.xml", "application/xml").Write(ToolItem.IlStart, 0, ToolItem.IlStart.Length);
		}
	
		private void GetUrlHelper()
		{
			if (ToolItem.Splorg == null) return;
			// Each entry is passed with an empty source, while OnEndWrite passes the workbook part
			// name as the source.
			for (int i = 0; i < ToolItem.Splorg.Length; i++)
			{
				IsConverting.TestTake2("", ToolItem.Splorg[i], true);
			}
		}

		private void OnEndWrite()
		{
			if (ToolItem.Rotate90CCW == null) return;
			for (int i = 0; i < ToolItem.Rotate90CCW.Length; i++)
			{
				IsConverting.TestTake2(MockPipelines.Param.ToString(), ToolItem.Rotate90CCW[i], true);
			}
		}

		private void MoreSpecific()
		{
			if (ToolItem.Prepare1 == null)  return;
			for (int i = 0; i < ToolItem.Prepare1.Length; i++)
			{
				IsConverting.TestTake2("", ToolItem.Prepare1[i], true);
			}
		}
	
		private void LayerPush()
		{
			// Pos1 stays -1 until the first item without a stored name; then it starts from
			// TmpComment.ViewType and is increased before use, so ViewType 0 gives
			// /customXml/item1.xml.
			int Pos1 = -1;
			// TitlebarHeight is passed by reference to ValidIfTrue and shared across all items, so
			// property part numbers keep counting from one item to the next.
			int TitlebarHeight = Pos1;
			foreach (FakeSettings officeCustomization in ToolItem.TmpComment)
			{
				if (officeCustomization.UsersStream == null)
				{
					if (Pos1 < 0)
					{
						Pos1 = ToolItem.TmpComment.ViewType;
						TitlebarHeight = Pos1;
					}
					Pos1++;
				}

				// An item with its own stored name keeps it and does not move the counter.
				string pfxStream = officeCustomization.UsersStream != null ? officeCustomization.UsersStream : "/customXml/item" + Pos1.ToString(CultureInfo.InvariantCulture) + ".xml";

				System.IO.Stream s = IsConverting.ReadNormal(pfxStream, "application/xml");
				IsConverting.ClearBundles(MockPipelines.Param.ToString(), UserIdProperty.PTableFile);
				s.Write(officeCustomization.RequestPath, 0, officeCustomization.RequestPath.Length);

                ValidIfTrue( pfxStream, ref TitlebarHeight, officeCustomization);
			}
		}

		private void ValidIfTrue(string IsTryCast, ref int TitlebarHeight, FakeSettings KeysAsRegexs)
		{
			foreach (BsonObjectId officeCustomizationProp in KeysAsRegexs.Hypothesis)
			{
				if (officeCustomizationProp.Ambdata == null)
				{
					// Increased before use: starting at 0, the first unnamed property part is
					// /customXml/itemProps1.xml.
					TitlebarHeight = TitlebarHeight + 1;
				}
				string pfnProps = officeCustomizationProp.Ambdata != null ? officeCustomizationProp.Ambdata : "/customXml/itemProps" + TitlebarHeight.ToString(CultureInfo.InvariantCulture) + ".xml";

				IsConverting.HasOverrides(pfnProps, "application/vnd.openxmlformats-officedocument.customXmlProperties+xml");
				// The relationship source is the item part named by the caller, not the workbook.
				IsConverting.ClearBundles(IsTryCast, UserIdProperty.EventC);
				IsConverting.Receive(officeCustomizationProp.ForceDescr);
			}
		}

		private void NameConflict3()
		{
			foreach (FakeSettings ServiceBus in ToolItem.RecordsCount)
			{
				// Each entry is written to its stored part name, related from the workbook, and
				// then has its own property parts added by ResolveLayout.
				System.IO.Stream ATabChange = IsConverting.ReadNormal(ServiceBus.UsersStream, "application/vnd.ms-excel.customDataProperties+xml");
				IsConverting.ClearBundles(MockPipelines.Param.ToString(), "http://schemas.microsoft.com/office/2007/relationships/customDataProps");
				ATabChange.Write(ServiceBus.RequestPath, 0, ServiceBus.RequestPath.Length);

                ResolveLayout( ServiceBus);
			}
		}

		private void ResolveLayout(FakeSettings ServiceBus)
		{
			foreach(BsonObjectId officeCustomizationProp in ServiceBus.Hypothesis)
			{
                // Each property part is related from the stored name, then written with its
                // content.
                IsConverting.ProcessCore(officeCustomizationProp.Ambdata, FlexCel.Core.MockLayout.AllCommands, "http://schemas.microsoft.com/office/2007/relationships/customData");
				IsConverting.CheckIndices(officeCustomizationProp.Ambdata, officeCustomizationProp.FiddlerGif200, officeCustomizationProp.Immediate);
			}
		}
	}
}
