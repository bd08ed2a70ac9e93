/*
 * Writes the parts of a zipped XML package: a package driver built from the given stream creates
 * each named part, and an XmlWriter is pointed at the current part's stream. Opening a part closes
 * the previous writer, first writes any binary parts queued with OpenDefault, and registers the
 * part name so that a repeated name raises an internal error. Element writing is deferred through
 * a stack: a pending start element is written only once an attribute, text or child is written
 * inside it, so an element that gets no content vanishes when popped. Relative link targets are
 * computed from the current part's name, and text and attribute values pass through an escaper for
 * characters XML cannot carry.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Globalization;
using System.IO;
using FlexCel.Core;
using FlexCel.Pdf;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Xml;
using FlexCel.Render;
using System.Runtime.InteropServices;

namespace FlexCel.XlsAdapter
{
	#region Private Classes

	/// <summary>
	/// Keeps one XML writer open at a time; each element pushed with EvalAssign or its wrappers
	/// must be matched by an ExecuteAsync pop.
	/// </summary>
	internal sealed class MediaType: Win32Exception, IDisposable
	{
		#region Variables
		/// <summary>
		/// Writer for the part being filled; the old one is closed whenever a new part is opened or
		/// a binary part is written, so it is null right after DrawImage.
		/// </summary>
		private XmlWriter DetailsString;
		/// <summary>
		/// Package driver; null when the constructor got no stream, which Dispose tolerates.
		/// </summary>
		private Driver V10aVersion;
		/// <summary>
		/// Part most recently opened by NonJson; its RootVisual name is the source for relative
		/// targets and IsArbiterOnly. DrawImage clears it.
		/// </summary>
		private CurvesDialog AcceptEncoding;

		/// <summary>
		/// Element stack: a non-null entry is pending (start tag not yet written), a null entry was
		/// written and needs WriteEndElement when popped.
		/// </summary>
		private List<AssetLink> Filters;
		/// <summary>
		/// Names of the parts created so far, used to reject duplicates and by NotACmd to pick a
		/// free name.
		/// </summary>
		private HashSet <string> Ambiguous = new HashSet <string>();
		/// <summary>
		/// Binary parts queued by OpenDefault, written and cleared on the next part opening or on
		/// Dispose.
		/// </summary>
		private List<TopicSettings> ResultAt;
		/// <summary>
		/// Id prefix, "rId" or "flId" by the constructor flag; NormalCurve and TryResolve append a
		/// number.
		/// </summary>
		internal string TopHeight;
		/// <summary>
		/// Prefix used by the short element and attribute helpers; VerifyProtocol strips a
		/// redundant declaration of it.
		/// </summary>
		internal string SearchService;
		/// <summary>
		/// Next number to hand out for each part-name prefix.
		/// </summary>
		private Dictionary<string, int> CmapIndex;
		/// <summary>
		/// Shared settings for part writers; CloseOutput false keeps the part stream open when the
		/// writer is closed.
		/// </summary>
		private XmlWriterSettings OpenIdProvider;
		#endregion

		#region Constructor & Destructor
		/// <summary>
		/// The stream, when given, must be readable; DirectionToken picks the id prefix.
		/// </summary>
		public MediaType (Stream ExtraMembers, bool LabelText, bool DirectionToken, AlwaysTrue HasOperators):
			base (HasOperators)
		{
			// A null stream is accepted and leaves V10aVersion unset.
			if (ExtraMembers != null)
			{
				// A stream without read access is reported with ErrStreamNeedsReadAccess before
				// the driver is built.
				if (!ExtraMembers.CanRead) SparkleGitBin.EnumSamples(XlsErr.ErrStreamNeedsReadAccess);
				V10aVersion = new Driver(ExtraMembers);
			}

			CmapIndex = new Dictionary<string, int>();
			Filters = new List <AssetLink>();
			ResultAt = new List<TopicSettings>();
			OpenIdProvider = new XmlWriterSettings();
            OpenIdProvider.CloseOutput = false;

			if (DirectionToken)
				TopHeight = "rId"; 
			else
				TopHeight = "flId"; 

		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Describes the next sheet part of a kind: numbered part name, content type, relationship
		/// type and root element name. Each call consumes a number, so two worksheets get
		/// sheet1.xml and sheet2.xml. NamespaceCount picks the international macro sheet, numbered
		/// separately under its own prefix.
		/// </summary>
		internal FlexCel.Core.InMemoryCache TestHashed(TSheetType EnableRunAs, bool NamespaceCount)
		{
			switch (EnableRunAs)
			{
				case TSheetType.Worksheet:
					return new FlexCel.Core.InMemoryCache(
						CreateBundle("/xl/worksheets/sheet"), 
						"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml",
						NoContent.CronEx, 
						"worksheet");

				case TSheetType.Chart:
					return new FlexCel.Core.InMemoryCache(
						CreateBundle("/xl/chartsheets/sheet"), 
						"application/vnd.openxmlformats-officedocument.spreadsheetml.chartsheet+xml",
						NoContent.EventStream, 
						"chartsheet");

				case TSheetType.Dialog:
					return new FlexCel.Core.InMemoryCache(
						CreateBundle("/xl/dialogsheets/sheet"), 
						"application/vnd.openxmlformats-officedocument.spreadsheetml.dialogsheet+xml",
						NoContent.VimBuffer, 
						"dialogsheet");


				case TSheetType.Macro:
					if (NamespaceCount) return new FlexCel.Core.InMemoryCache(
						CreateBundle("/xl/macrosheets/intlsheet"), 
						"application/vnd.ms-excel.intlmacrosheet+xml",
						"http://schemas.microsoft.com/office/2006/relationships/xlIntlMacrosheet",
						"macrosheet");

					return new FlexCel.Core.InMemoryCache(
						CreateBundle("/xl/macrosheets/sheet"), 
						"application/vnd.ms-excel.macrosheet+xml",
						"http://schemas.microsoft.com/office/2006/relationships/xlMacrosheet",
						"macrosheet");

				// Unknown sheet types raise an internal error.
				default:
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					return null;
			}
		}

		/// <summary>
		/// Counts per exact prefix from 1: the first call stores 2 and returns 1, later calls
		/// return the stored value and then increment it, so "/xl/worksheets/sheet" yields
		/// sheet1.xml, sheet2.xml, sheet3.xml.
		/// </summary>
		private string CreateBundle(string RangeValidator)
		{
			int i;
			if (!CmapIndex.TryGetValue(RangeValidator, out i))
			{
				i = 1;
				CmapIndex[RangeValidator] = 2;
			}
			else
				CmapIndex[RangeValidator]++;

			return WithOptional(RangeValidator, i);
		}
		
		/// <summary>
		/// Prefix plus invariant number plus ".xml", e.g. ("/xl/charts/chart", 3) gives
		/// "/xl/charts/chart3.xml".
		/// </summary>
		internal static string WithOptional (string Sprites, int HasVariables)
		{
			return Sprites + HasVariables.ToString(CultureInfo.InvariantCulture) + ".xml";
		}

		/// <summary>
		/// Opens a new part and points DetailsString at it with the shared settings; NonJson closes
		/// the previous writer.
		/// </summary>
		internal void ScrollToLine(string DetailKey, string NewState)
		{
			Stream s = NonJson(DetailKey, NewState);
			DetailsString = XmlWriter.Create(s, OpenIdProvider);
		}

		/// <summary>
		/// Writes to an outside stream instead of a package part, with a caller-chosen encoding;
		/// the stream stays open after the writer closes and no part name is registered.
		/// </summary>
		internal void GetMessage (Stream WriteCount3, Encoding ParentProperty)
		{
			XmlWriterSettings ws = new XmlWriterSettings();
            ws.CloseOutput = false;
			ws.Encoding = ParentProperty;
			DetailsString = XmlWriter.Create(WriteCount3, ws);
		}

		/// <summary>
		/// Order matters: close the previous writer, write queued binary parts, reserve the name,
		/// then create the part and return its stream.
		/// </summary>
		internal Stream NonJson(string ReduceFunction, string NoSpellCheck)
		{
			if (DetailsString != null)
			{
				DetailsString.Close();
				DetailsString = null;
			}

			AddReader();
			GetEndOfRun(ReduceFunction);
			AcceptEncoding = V10aVersion.SortProperties(ReduceFunction, NoSpellCheck);
			return AcceptEncoding.CreateAsync();
		}

		/// <summary>
		/// Reserves a part name; the same name twice is an internal error, so names that may clash
		/// go through NotACmd first.
		/// </summary>
		private void  GetEndOfRun(string CurrentManager)
		{
			if (Ambiguous.Contains(CurrentManager))
				FlxMessages.ThrowException(FlxErr.ErrInternal);

			Ambiguous.Add(CurrentManager);
		}

		/// <summary>
		/// Returns the name unchanged if unused; otherwise keeps the extension from the last dot,
		/// reads up to five digits just before it as the current number and counts upward until
		/// free. Example: "image1.png" taken gives prefix "image", num 1, then tries "image2.png",
		/// "image3.png"; "chart.xml" becomes "chart1.xml"; a name without a dot gets the number at
		/// the end.
		/// </summary>
		private string  NotACmd(string RegisterValue)
		{
			if (!Ambiguous.Contains(RegisterValue)) return RegisterValue;
	
			string s = RegisterValue;
			int dot = s.LastIndexOf('.');
			if (dot < 0) dot = s.Length;
			string end = dot < s.Length ? s.Substring(dot) : "";
			int start;
			
			for (start = dot - 1; start >= 0; start--)
				if (s[start] < '0' || s[start] > '9' || dot - start >= 6) break;

			string cStart = s.Substring(0, start + 1);
			int num = 0;
			if (start + 1 < dot) num = int.Parse(s.Substring(start + 1, dot - start - 1), NumberStyles.Integer);
		
			do
			{
				// Past this bound the counter restarts and an "a" goes before the extension, so
				// num++ cannot overflow.
				if (num > 1073741823) //we've already done this more than 1 billion times, we'll need to start appending!
				{
					end = "a" + end;
					num = 0;
				}

				num++;
				s = cStart + num.ToString(CultureInfo.InvariantCulture) + end;
			} while (Ambiguous.Contains(s));

			return s;
		}

		/// <summary>
		/// Each queued part is written through DrawImage, which also closes the current XML writer.
		/// </summary>
		private void AddReader()
		{
			foreach (TopicSettings ns in ResultAt)
			{
				string mime = ns.FreePageMap;
				GenVar(mime, ns.Pipelines, ns.GrowAsNeeded);
			}
			ResultAt.Clear();
		}

		/// <summary>
		/// Writes the whole byte array as a new part.
		/// </summary>
		internal void GenVar(string Counter9, string Numeric, byte[] Formats)
		{
			DrawImage(Counter9, Numeric, Formats, 0);
		}

		internal void OpenDefault(string TotalSize, string ImportsClauses, byte[] MaximumAge)
		{
			ResultAt.Add(new TopicSettings(TotalSize, ImportsClauses, MaximumAge));
		}

		/// <summary>
		/// Closes the current writer, clears the current part, reserves the name and copies bytes
		/// from offset EffectiveName to the end, e.g. 10 bytes at offset 4 writes 6. A null array
		/// gives an empty part; the stream is disposed on exit.
		/// </summary>
		internal void DrawImage(string VisibleFlag, string FormattingMode, byte[] SomeDate, int EffectiveName)
		{
			if (DetailsString != null)
			{
				DetailsString.Close();
				DetailsString = null;
			}
			AcceptEncoding = null;
			GetEndOfRun(VisibleFlag);
			using (Stream stm = V10aVersion.SortProperties(VisibleFlag, FormattingMode).CreateAsync())
			{
				if (SomeDate != null)
					stm.Write(SomeDate, EffectiveName, SomeDate.Length - EffectiveName);
			}
		}

        /// <summary>
        /// Numbered id, e.g. Weights 3 with prefix "rId" gives "rId3".
        /// </summary>
        internal void MixedMethod(string CommandSuffix, string Employee, int Weights)
        {
            SqlDecl(CommandSuffix, Employee, NormalCurve(Weights));
        }

        public string NormalCurve(int Value)
		{
			return TopHeight + Value.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Passes a link to the driver whose target is the current part: with a null source the
		/// path is relative to the package root, otherwise to the source part, e.g.
		/// "/xl/workbook.xml" to "/xl/worksheets/sheet1.xml" gives "worksheets/sheet1.xml". Needs a
		/// current part.
		/// </summary>
		internal void SqlDecl(string BeginCount, string DeletedCount, string LockOnInsert)
        {
			string path;
			if (BeginCount == null)
			{
				path = GetNextFolding(string.Empty, AcceptEncoding.RootVisual);
				V10aVersion.Diagnostics("", path.ToString (), MemberGetter.Binders, DeletedCount, LockOnInsert);
			}
			else
			{
				string begin = GetNextFolding(BeginCount, AcceptEncoding.RootVisual);
				V10aVersion.Diagnostics(BeginCount, begin, MemberGetter.Binders, DeletedCount, LockOnInsert);
			}
		}

        /// <summary>
        /// Same driver call with the current part as source.
        /// </summary>
        internal void OnDragOver(string InnerException, MemberGetter AlsoInPath, string Buffers, string DebuggerCore)
        {
            V10aVersion.Diagnostics(IsArbiterOnly, InnerException, AlsoInPath, Buffers, DebuggerCore);
        }

        /// <summary>
        /// Passes all five values straight through when both ends are known.
        /// </summary>
        internal void VisitSelect(string IsCheckable, string SubscriptionId, MemberGetter Whatever, string OnceProp, string Value)
		{
			V10aVersion.Diagnostics(IsCheckable, SubscriptionId, Whatever, OnceProp, Value);
		}

		/// <summary>
		/// Needs a current part; there is none after DrawImage.
		/// </summary>
		internal string IsArbiterOnly
		{
			get
			{
				return AcceptEncoding.RootVisual;
			}
		}
		#endregion

		#region New Xml api

		/// <summary>
		/// For part writers this comes from the shared settings, for GetMessage from the caller.
		/// </summary>
		public Encoding UtcIssued
        {
            get { return DetailsString.Settings.Encoding; }
        }

		/// <summary>
		/// A fixed dummy host turns both names into absolute URIs so Uri.MakeRelativeUri can
		/// compute the path; an empty first argument gives the second name without its slash, e.g.
		/// "" to "/xl/workbook.xml" gives "xl/workbook.xml".
		/// </summary>
		private static string GetNextFolding (string DefaultRadius2, string DateTimeLocal)
		{
			Uri start = new Uri("http://root" + DefaultRadius2);
			Uri end = new Uri("http://root" + DateTimeLocal);
			return start.MakeRelativeUri(end).ToString();
		}

		/// <summary>
		/// Characters at or below space and U+FFFE/U+FFFF become _xHHHH_, except space, tab and
		/// newline; an underscore opening a literal "_xHHHH_" run is escaped as _x005F_ so the run
		/// survives reading back. RangeStop is set for leading, trailing or doubled whitespace,
		/// which callers answer with xml:space="preserve". E.g. "a\rb" gives "a_x000D_b". Unescaped
		/// input is returned as is.
		/// </summary>
		private static string WhatIWantToDo(string HasStackTrace, out bool RangeStop)
		{
			RangeStop = false;
			if (string.IsNullOrEmpty(HasStackTrace)) 
				return HasStackTrace;

			StringBuilder sb = null;

			int i = 0;
			bool lastIsBlank = true;
			for (int ix = 0; ix < HasStackTrace.Length; ix++)
			{
				if (HasStackTrace[ix] > '\uFFFD' || HasStackTrace[ix] <= ' ')
				{
					if (HasStackTrace[ix] == ' ' || HasStackTrace[ix] == '\t' || HasStackTrace[ix] == '\n')
					{
						// lastIsBlank starts true, so a leading blank counts like a doubled one.
						if (lastIsBlank) RangeStop = true;
						else
							lastIsBlank = true; 

						continue;
					}

					lastIsBlank = false;
				}
				else
				{
					lastIsBlank = false;
                    // Only underscore, "x", four hex digits, underscore is escaped; other
                    // underscores are copied unchanged.
                    if (HasStackTrace[ix] == '_' && ix + 6 < HasStackTrace.Length && HasStackTrace[ix + 1] == 'x' && HasStackTrace[ix + 6] == '_')
					{
						bool allHex = true;
						for (int j = ix + 2; j < ix + 6; j++)
						{
							if (!(HasStackTrace[j] >= '0' && HasStackTrace[j] <= '9')
								&& !(HasStackTrace[j] >= 'a' && HasStackTrace[j] <= 'f')
								&& !(HasStackTrace[j] >= 'A' && HasStackTrace[j] <= 'F'))
							{
								allHex = false;
								break;
							}
						}

						if (!allHex) continue;
					}
					else
						continue;
				}


				// The builder is created lazily; the untouched run since the last escape is copied
				// before the four-digit uppercase code.
				if (sb == null) sb = new StringBuilder(HasStackTrace.Length + 30);
				sb.Append(HasStackTrace, i, ix - i);
                sb.Append("_x");
                sb.Append(((int)HasStackTrace[ix]).ToString("X4", CultureInfo.InvariantCulture));
                sb.Append("_");
				i = ix + 1;

			}

			// A trailing blank also needs preservation.
			if (lastIsBlank) RangeStop = true;

			if (sb == null) return HasStackTrace;
			sb.Append(HasStackTrace, i, HasStackTrace.Length - i);
			return sb.ToString();
		}


		/// <summary>
		/// Must come right after the start tag, before any text.
		/// </summary>
		private void Transform()
		{
			DetailsString.WriteAttributeString("xml", "space", null, "preserve");
		}
		/// <summary>
		/// Starts a standalone document with the root in the NoContent.EmptyArray namespace,
		/// optionally declaring the "r" prefix.
		/// </summary>
		internal void GetUsername(string DaysOfWeek, bool SetIsSpecified)
		{
			DetailsString.WriteStartDocument(true);
			DetailsString.WriteStartElement(DaysOfWeek, NoContent.EmptyArray);
			if (SetIsSpecified) DetailsString.WriteAttributeString("xmlns", "r", null, NoContent.TreeFlattener);
		}
		/// <summary>
		/// WriteStartElement takes prefix, local name, namespace, so RecentData is the prefix.
		/// </summary>
		internal void ToNumber(string PreRequestHook, string RecentData, string RelativePath)
		{
			DetailsString.WriteStartDocument(true);
			DetailsString.WriteStartElement(RecentData, PreRequestHook, RelativePath);
		}

		/// <summary>
		/// Closes the root and the document opened by GetUsername or ToNumber.
		/// </summary>
		internal void MergeImpl()
		{
			DetailsString.WriteEndElement();
			DetailsString.WriteEndDocument();
		}

		/// <summary>
		/// Pushes a pending SearchService-prefixed element, written only if something is written
		/// inside it before it is popped.
		/// </summary>
		internal void BuildResultEx(string TypeProperty)
		{
			IsValidPath(TypeProperty, true);
		}

		internal void  IsValidPath(string AnyChar, bool GitVersion)
		{
			DeleteById(AnyChar, SearchService, GitVersion);
		}

		internal void DeleteById(string Rulers, string ThreadPoolType, bool Symbols) 
        {
	         EvalAssign(Rulers, ThreadPoolType, Symbols, null);
        }

		/// <summary>
		/// With IsPrimary true the entry stays pending; with false every pending entry, outer ones
		/// included, is written at once, so the element appears even if empty.
		/// </summary>
		internal void EvalAssign(string ExceptionCode, string ExternAlias, bool IsPrimary, string LeafChildren) 
		{
			Filters.Add(new AssetLink(ExceptionCode, ExternAlias, LeafChildren));
			if (!IsPrimary) OnPostScavenge();
		}

        /// <summary>
        /// Writes pending start tags from the bottom up so ancestors open first, then marks them
        /// written; the three-argument overload is used when a prefix or namespace is set.
        /// </summary>
        private void OnPostScavenge()
		{
			for (int i = 0; i < Filters.Count; i++)
			{
				if (Filters[i] == null) continue;
				if (Filters[i].NodePool != null || Filters[i].Trials != null)
					DetailsString.WriteStartElement(Filters[i].NodePool, Filters[i].Rmeove, Filters[i].Trials);
				else
					DetailsString.WriteStartElement(Filters[i].Rmeove);

				Filters[i] = null;
			}
		}

		/// <summary>
		/// A written entry gets its end tag; a pending one is dropped with nothing written, which
		/// removes empty optional elements.
		/// </summary>
		internal void ExecuteAsync()
		{
            AssetLink el = Filters[Filters.Count - 1];
            Filters.RemoveAt(Filters.Count - 1);

			if (el == null) DetailsString.WriteEndElement();
		}

		/// <summary>
		/// Pending entries only sit above written ones, because any write flushes the whole stack,
		/// so checking the top is enough.
		/// </summary>
		private void GetMetaInfo()
		{
			if (Filters.Count == 0) return;
			if (Filters[Filters.Count - 1] == null) return;

			OnPostScavenge();
		}

		/// <summary>
		/// SearchService-prefixed text element, with xml:space="preserve" when needed.
		/// </summary>
		internal void AcquireLease (string TheInt2, string Information)
		{
			ToHtmlString(TheInt2, Information, true);
		}

		/// <summary>
		/// (true, false) writes the element with val="0"; InlineCssFiles true writes it without
		/// val; (false, false) writes nothing.
		/// </summary>
		internal void BitwiseOrTest(string AcceptWildcard, bool PreComments, bool InlineCssFiles)
		{
			if (!PreComments && !InlineCssFiles) return;

			GetMetaInfo();
			DetailsString.WriteStartElement(SearchService, AcceptWildcard, null);
			if (PreComments && !InlineCssFiles) OpenAssembly("val", InlineCssFiles);
			DetailsString.WriteEndElement();
		}

		internal void ToHtmlString(string RenderThreads, string Levels, bool NumberOfErrors)
		{
			ZipItem1(RenderThreads, Levels, NumberOfErrors, SearchService, null);
		}

		/// <summary>
		/// The preserve attribute needs an explicit start tag, so the long form is used only when
		/// the text has edge whitespace and Opener allows it.
		/// </summary>
		internal void ZipItem1(string IndexCounters, string OnFound, bool Opener, string Postal, string VarCallsites)
		{
			GetMetaInfo();
			
			bool changed;
			string text = WhatIWantToDo(OnFound, out changed);

			if (changed && Opener)
			{
				DetailsString.WriteStartElement(Postal, IndexCounters, VarCallsites);
				Transform();
				DetailsString.WriteString(text);
				DetailsString.WriteEndElement();
			}
			else
				DetailsString.WriteElementString(Postal, IndexCounters, VarCallsites, text);
		}

		internal void VolatileField(string OriginName)
		{
			ThenContains(OriginName, true);
		}

		/// <summary>
		/// The preserve attribute must come before any content of the element, so this must be the
		/// first write inside it when preservation may apply.
		/// </summary>
		internal void ThenContains(string ExtraParam, bool CurrentTokens)
		{
			GetMetaInfo();
			
			bool changed;
			string text = WhatIWantToDo(ExtraParam, out changed);
			
			if (changed && CurrentTokens) Transform();
			DetailsString.WriteString(text);
		}

		/// <summary>
		/// Number and flag elements use the SearchService prefix and invariant formatting.
		/// </summary>
		internal void GetAvatar (string ProxyType, uint AsBsonArray)
		{
			GetMetaInfo();
			DetailsString.WriteElementString(SearchService, ProxyType, null, AsBsonArray.ToString(CultureInfo.InvariantCulture));
		}

		internal void GetMaximaPair(string IsProcessing, bool OpenDocuments)
		{
			GetMetaInfo();
			string val = OpenDocuments ? "1" : "0";
            DetailsString.WriteElementString(SearchService, IsProcessing, null, val);
		}
		
		internal void GetClassMap(string RouteIndex, double ThreadPoolSize)
		{
			GetMetaInfo();
            // "R" keeps the double round-trippable.
            DetailsString.WriteElementString(SearchService, RouteIndex, null, ThreadPoolSize.ToString("R", CultureInfo.InvariantCulture));
		}

		internal void UpdateTab (string TypeAttr, int RecurMismatch)
		{
			GetMetaInfo();
			DetailsString.WriteElementString(SearchService, TypeAttr, null, RecurMismatch.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Both delegate to SourceClass, passing this writer.
		/// </summary>
		internal void ReadUTF8String(WriteFn Password, IFlexCelFontList Permissions)
		{
			SourceClass.RemoveBuffer2(this, Permissions, Password);
		}

		internal void IsValidUri (TRichString InMainThread, IFlexCelFontList RightMost)
		{
			SourceClass.NextResult(this, RightMost, InMainThread);
		}

		/// <summary>
		/// Writes a 1/0 attribute only when it differs from the default, e.g. (x, true, true)
		/// writes nothing.
		/// </summary>
		internal void UnsafeCode(string DBHost, bool IndentString, bool CanGet)
		{
			if (IndentString == CanGet) return;
			OpenAssembly(DBHost, IndentString);
		}

		/// <summary>
		/// IsUnix forces the attribute even when it equals the default.
		/// </summary>
		internal void HandleGrouping(string VerticalRuler, bool ScheduledItems, bool ProgressDialog, bool IsUnix)
		{
			if (ScheduledItems == ProgressDialog && !IsUnix) return;
			OpenAssembly(VerticalRuler, ScheduledItems);
		}

		/// <summary>
		/// Attribute helpers call GetMetaInfo first so a pending element is written and the
		/// attribute lands on it, not on its parent.
		/// </summary>
		internal void OpenAssembly(string StringA, bool Centimeters)
		{
			string val = Centimeters ? "1" : "0";
			GetMetaInfo();
			DetailsString.WriteAttributeString(StringA, val);
		}

		internal void Test1x2x0(string DatabaseSchema, bool IsSpecialName)
		{
			string val = IsSpecialName ? "true" : "false";
			GetMetaInfo();
			DetailsString.WriteAttributeString(DatabaseSchema, val);
		}

		internal void OnLoaded(string Explain, int Suspended)
		{
            string val = Convert.ToString(Suspended, CultureInfo.InvariantCulture);
			GetMetaInfo(); 
			DetailsString.WriteAttributeString(Explain, val);
		}

        /// <summary>
        /// Skips the default; WithEventType does the same for longs.
        /// </summary>
        internal void UpdateSeat(string OverloadedData, int RequestEmail, int CurrentPolicy)
        {
            if (RequestEmail != CurrentPolicy) OnLoaded(OverloadedData, RequestEmail); 
        }

		internal void SetDropDups(string KeyFile, long CurrentDomain)
		{
			string val = Convert.ToString(CurrentDomain, CultureInfo.InvariantCulture);
			GetMetaInfo();
			DetailsString.WriteAttributeString(KeyFile, val);
		}

        internal void WithEventType(string ExplicitWidth, long Schemas, long Balance)
        {
            if (Schemas != Balance) SetDropDups(ExplicitWidth, Schemas);
        }

        internal void DoXmlEscape(string FrameworkName, double PressAnyKey)
        {
            string val = Convert.ToString(PressAnyKey, CultureInfo.InvariantCulture);
            GetMetaInfo(); 
            DetailsString.WriteAttributeString(FrameworkName, val);
        }

		/// <summary>
		/// Null or empty values write nothing; the whitespace flag is not used.
		/// </summary>
		internal void TestOneMinute(string StringC, string EncryptedKey)
		{
			if (string.IsNullOrEmpty(EncryptedKey)) return;

			bool changed;
			string val = WhatIWantToDo(EncryptedKey, out changed);
			GetMetaInfo();
			DetailsString.WriteAttributeString(StringC, val);
		}

		/// <summary>
		/// Order is prefix, local name, namespace, value; the value is not escaped.
		/// </summary>
		internal void PushNewItem (string KnownKeys, string Employer, string IsAbsoluteUrl, string IsRetargetable)
		{
			GetMetaInfo();
			DetailsString.WriteAttributeString(KnownKeys, IsAbsoluteUrl, Employer, IsRetargetable);
		}

		/// <summary>
		/// An empty value writes name="" when IdProperty is false and nothing when true.
		/// </summary>
		internal void GetFieldGetter(string FooterView, string InPath, bool IdProperty)
		{
			if (!IdProperty && string.IsNullOrEmpty(InPath))
			{
				FieldTests(FooterView);
				return;
			}
			TestOneMinute(FooterView, InPath);
		}

		internal void FieldTests(string LabelIndent)
		{
			GetMetaInfo();
			DetailsString.WriteAttributeString(LabelIndent, string.Empty);
		}

		internal void LoadFromString(string NextInChain, string HttpGone, string CurrentEntries)
		{
			if (string.IsNullOrEmpty(CurrentEntries)) return;

			bool changed;
			string val = WhatIWantToDo(CurrentEntries, out changed);
			GetMetaInfo();
			DetailsString.WriteAttributeString(NextInChain, HttpGone, val);
		}

		/// <summary>
		/// With prefix "xmlns" this declares a namespace, as IsSpecified does.
		/// </summary>
		internal void ReadXmlContent(string FloatGlobalId, string PrivateRead, string StringProperty, string Conferences)
		{
			if (string.IsNullOrEmpty(Conferences)) return;

			bool changed;
			string val = WhatIWantToDo(Conferences, out changed);
			GetMetaInfo();
			DetailsString.WriteAttributeString(FloatGlobalId, PrivateRead, StringProperty, val);
		}

		/// <summary>
		/// Uppercase hex zero-padded to at least LastExpr digits, e.g. 255 with 4 gives "00FF";
		/// longer values are not cut.
		/// </summary>
		internal void TestCommit(string QueueLimit, long RawOptions, int LastExpr)
		{
			string val = Convert.ToString(RawOptions, 16).ToUpperInvariant();
			if (val.Length < LastExpr) val = val.PadLeft(LastExpr, '0');
			GetMetaInfo();
			DetailsString.WriteAttributeString(QueueLimit, val);
		}

		/// <summary>
		/// At least six hex digits; with TestClient a six-digit value gets "FF" in front (0xFF0000
		/// gives "FFFF0000") and a seven-digit one is padded to eight.
		/// </summary>
		internal void AsXmlDocument(string WatermarkText, long Average, bool TestClient)
		{
			string val = Convert.ToString(Average, 16).ToUpperInvariant();
			if (val.Length < 6) val = val.PadLeft(6, '0');

			if (TestClient)
			{
				if (val.Length == 6)
					val = "FF" + val;
				else
					val = val.PadLeft(8, '0');
			}
			
			GetMetaInfo();
			DetailsString.WriteAttributeString(WatermarkText, val);
		}

		internal void IndentLine(string MockDatabase, double RealmUrl)
		{
			// Scales by 100000, e.g. 0.25 gives "25000"; Math.Round rounds halves to even.
			string val = Convert.ToString((int)Math.Round(RealmUrl * 100000.0), CultureInfo.InvariantCulture);
			GetMetaInfo();
			DetailsString.WriteAttributeString(MockDatabase, val);
		}

		internal void WithTimeout(string ClientName, double EncodedName, double WriterType)
		{
			// Skips the default; ResolveSubs scales by 60000, e.g. 1.5 gives 90000.
			if (EncodedName != WriterType) ResolveSubs(ClientName, EncodedName);
		}

		internal void ResolveSubs(string ChannelType, double ResponseStatus)
		{
			OnLoaded(ChannelType, (int)Math.Round(ResponseStatus * 60000.0));
		}

        internal void CanCutOrCopy(string IsRoot, TCellAddress IsObjectId)
		{
			if (IsObjectId == null) return;
			TestOneMinute(IsRoot, IsObjectId.CellRef);
		}

		internal void TryRead (string LazyLoading, TXlsCellRange Indexed, bool HttpsRequired)
		{
			if (Indexed == null) return;
			TestOneMinute(LazyLoading, OpenMethod(Indexed, HttpsRequired));
		}

		/// <summary>
		/// StartColor false adds 1 to row and column; a one-cell range gives one address, otherwise
		/// both corners joined by the range separator token.
		/// </summary>
		private static string OpenMethod(TXlsCellRange Localization, bool StartColor)
		{
			int start = StartColor ? 0 : 1;

			TCellAddress ad1 = new TCellAddress(Localization.Top + start, Localization.Left + start);
			TCellAddress ad2 = new TCellAddress(Localization.Bottom + start, Localization.Right + start);
			
			string cell1 = ad1.CellRef;
			string cell2 = ad2.CellRef;
			
			if (cell1 == cell2) return cell1;
			return cell1 + TFormulaMessages.TokenString(TFormulaToken.fmRangeSep) + cell2;
		}

        /// <summary>
        /// A null array writes nothing; all-null ranges give "", which TestOneMinute skips.
        /// </summary>
        internal void TryRequireSsl(string JobInstance, TXlsCellRange[] Birthday, bool HostScreen)
        {
            if (Birthday == null) return;
            string val = Test0x0(Birthday, HostScreen);
            TestOneMinute(JobInstance, val); 
        } 

		/// <summary>
		/// Space-separated references, null entries skipped.
		/// </summary>
		internal static string Test0x0(TXlsCellRange[] CatchToken, bool XapFile)
		{
			if (CatchToken == null) return "";

			StringBuilder sb = new StringBuilder();
			foreach (TXlsCellRange rg in CatchToken)
			{
				if (rg == null) continue;
				if (sb.Length > 0) sb.Append(" ");
				sb.Append(OpenMethod(rg, XapFile));
			}
			return sb.ToString();
		}

		/// <summary>
		/// With SelectedText true, val="0" is written only when HasChildren is false; otherwise the
		/// pending element is dropped by ExecuteAsync. With SelectedText false, val is always
		/// written.
		/// </summary>
		internal void GetBaseMember(string DummyDataTable, bool HasChildren, bool SelectedText)
        {
            BuildResultEx(DummyDataTable);
            if (SelectedText) UnsafeCode("val", HasChildren, true);
            else OpenAssembly("val", HasChildren);
            ExecuteAsync();
		}

        internal static string GetMembersImpl(TDrawingCoordinate IsEventBus)
        {
            return IsEventBus.Emu.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

		/// <summary>
		/// r-prefixed attribute holding the id prefix plus number, e.g. "rId5".
		/// </summary>
		internal void TryResolve(string CurrentPage, int DefaultToken)
		{
			string id = TopHeight + Convert.ToString(DefaultToken, CultureInfo.InvariantCulture);
			GetMetaInfo();
			DetailsString.WriteAttributeString("r", CurrentPage, NoContent.TreeFlattener, id);
		}

		/// <summary>
		/// Writes a fragment verbatim, first cutting one declaration of the SearchService prefix
		/// when the writer already maps its namespace to that prefix, e.g. with prefix "x", "&lt;a
		/// xmlns:x="u"&gt;" becomes "&lt;a&gt;". Only the first occurrence is checked.
		/// </summary>
		internal void VerifyProtocol(string BreakAfter)
		{
			GetMetaInfo();

			if (!string.IsNullOrEmpty(SearchService))
			{
				string prog = " xmlns:" + SearchService + "=\"";

				int index = BreakAfter.IndexOf(prog, StringComparison.Ordinal);
				if (index > 0)
				{
					string sub = BreakAfter.Substring(index + prog.Length);
					int end = sub.IndexOf("\"");
					if (end > 0)
					{
						sub = sub.Substring(0, end);
						if (SearchService == DetailsString.LookupPrefix(sub))
							BreakAfter = BreakAfter.Remove(index, prog.Length + sub.Length + 1);
					}
				}
			}

			DetailsString.WriteRaw(BreakAfter);
		}

		internal void GetFooterBytes(SymbolicValue Expired)
		{
			TestUnsetArray(Expired, null, null);
		}

		/// <summary>
		/// Writes stored fragments in order, skipping names in PeopleList; with SelectColumns only
		/// the first case-insensitive match is written. A wrapper element, if any, is written at
		/// once with its attributes and closed after the fragment.
		/// </summary>
		internal void TestUnsetArray(SymbolicValue RotationZ, string SelectColumns, string[] PeopleList)
		{
			if (RotationZ == null) return;
			GetMetaInfo();
			for (int i = 0; i < RotationZ.IsExplicit; i++)
			{
				if (SelectColumns != null && !string.Equals(RotationZ[i].DropCollection(), SelectColumns, StringComparison.OrdinalIgnoreCase)) continue;
				if (ReadBlobIndex(PeopleList, RotationZ[i].DropCollection())) continue;

				BigDecimalOps wi = RotationZ[i].VisitImport();
				bool hasOpenDirective = wi.BadOtp != null;

				if (hasOpenDirective)
				{
					EvalAssign(wi.BadOtp, wi.BitNot, false, wi.CommandKind); 
					foreach (RestClient a in wi.DarkGreen)
						PushNewItem(a.FileFlags, a.VERSION, a.Calendars, a.ParseLock);
				}

				DetailsString.WriteRaw(RotationZ[i].KILLED);

				if (hasOpenDirective)
				{
					ExecuteAsync();
				}

				if (SelectColumns != null) break;
			}
		}

		/// <summary>
		/// Case-insensitive; a null list contains nothing.
		/// </summary>
		private bool ReadBlobIndex(string[] IsGranted, string CompletionData)
		{
			if (IsGranted == null) return false;
			foreach (string s in IsGranted)
				if (string.Equals(s, CompletionData, StringComparison.OrdinalIgnoreCase)) return true;

			return false;
		}


		/// <summary>
		/// Written at once; Choice and Fallback branches go inside.
		/// </summary>
		internal void CheckNext()
		{
			EvalAssign("AlternateContent", "mc", false, "http://schemas.openxmlformats.org/markup-compatibility/2006");
		}

		/// <summary>
		/// Fallback for v2003/v2007; Choice with namespace declaration and Requires for v2010,
		/// picking the namespace by BreakToken; other formats are an internal error. The caller
		/// closes the branch with ExecuteAsync.
		/// </summary>
		internal void IsSpecified(TExcelFileFormat Accepts, bool BreakToken)
		{
			switch (Accepts)
			{
				case TExcelFileFormat.v2003:
				case TExcelFileFormat.v2007:
					EvalAssign("Fallback", "mc", false, "http://schemas.openxmlformats.org/markup-compatibility/2006");
					break;

				case TExcelFileFormat.v2010:
					EvalAssign("Choice", "mc", false, "http://schemas.openxmlformats.org/markup-compatibility/2006");
					if (BreakToken)
					{
						ReadXmlContent("xmlns", "a14", null, "http://schemas.microsoft.com/office/drawing/2010/main");
						TestOneMinute("Requires", "a14");
					}
					else
					{
						ReadXmlContent("xmlns", "x14", null, "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main");
						TestOneMinute("Requires", "x14");
					}
					break;

				case TExcelFileFormat.v2016:
				default:
					SparkleGitBin.EnumSamples(XlsErr.ErrInternal);
					break;
			}

		}

        internal void ChildRulesTest(string IsHoisted, string ResponseTo)
        {
            EvalAssign("Choice", "mc", false, "http://schemas.openxmlformats.org/markup-compatibility/2006");
            ReadXmlContent("xmlns", IsHoisted, null, ResponseTo);
            TestOneMinute("Requires", IsHoisted); 
        }

		/// <summary>
		/// Queued binary parts are written before the writer is closed and the driver's ConvertPath
		/// is called.
		/// </summary>
		public void Dispose()
		{
			AddReader();
			if (DetailsString != null) DetailsString.Close();
			if (V10aVersion != null) V10aVersion.ConvertPath();
			GC.SuppressFinalize(this);
		}

		#endregion

		/// <summary>
		/// Derives the child name from the parent name and mask, renumbers it if taken, records the
		/// link with ScriptArgs as id, writes the bytes, then recurses with the child as parent.
		/// </summary>
		internal void Parens (string ScriptArgs, string IsConnected, ListBlobEntry HasOutModifier)
		{
			string child = Win32Exception.IsDeleteRight(IsConnected, HasOutModifier.ColorDodgeOp.LogicalMask);
			child = NotACmd(child);
			VisitSelect(IsConnected, child, HasOutModifier.ColorDodgeOp.TheFactory, HasOutModifier.ColorDodgeOp.DockBarRight, ScriptArgs);
			Stream content = NonJson(child, HasOutModifier.JavaLegacy);
			if (HasOutModifier.HandlerMock != null) content.Write(HasOutModifier.HandlerMock, 0, HasOutModifier.HandlerMock.Length);
			foreach (ListBlobEntry lbr in HasOutModifier.LiteralString)
				Parens(lbr.ColorDodgeOp.Intensity, child, lbr);	
		}

		internal void ReadNewLines()
		{
			DetailsString.Flush();
		}
	}
	#endregion
}
