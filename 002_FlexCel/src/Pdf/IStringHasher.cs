using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;

#if (MONOTOUCH || COMPACTFRAMEWORK || SILVERLIGHT)
#else
#endif

namespace FlexCel.Pdf
{
	internal class UriExtensions: LocalVariable
	{
		private ModuleRefTable usedChars;
		private int descriptiveName;
		private int StateDeleted;
		private int TextProperty;
		private int MaximumItems;
		private int GitBinPath;
		private int Ensures;
		private AstBuilder ToUnicode;
		private bool fullEmbed;

        public UriExtensions(TUIFont DynamicModule, int ever, TFontSubset Export, bool sharedKey, bool NestingType, LeafMFunc LogPath, TUIFontStyle shallSkip, CV_special2 typeNames)
            : base(DynamicModule, ever, sharedKey, NestingType, LogPath, shallSkip, typeNames)
		{
			ToUnicode = new AstBuilder();
			usedChars = new ModuleRefTable();
			fullEmbed = Export == TFontSubset.Subset;
		}

        private static string Divide()
        {
            return NameMatcher.CreateMiniNode(TPdfToken.IdentityHName);
        }

		#region Static
		internal static void TestSaturation(byte[] Counter8, int profilerId, int Discard)
		{
			Counter8[profilerId + 1] = (byte)(Discard);
			Counter8[profilerId] = (byte)(Discard >> 8);
		}
		#endregion

		internal override byte[] GuessHintType(string IsShuttingDown)
		{
			byte[] encoded = new byte[IsShuttingDown.Length*2];
			
			int j=0;
			for (int i = 0; i < IsShuttingDown.Length; i++)
			{
				if (OutputTarget.TryGetProvider(IsShuttingDown, i))
				{
					int cc = OutputTarget.MakeTreeNode(IsShuttingDown, i);
					int Result = HeaderName.MakeReadOnly(cc, true);
					TestSaturation(encoded, j, UriRegex.GetNamedValue(Result, cc));
					j += 2; i++;
				}
				else
				{
					int Result = HeaderName.MakeReadOnly(IsShuttingDown[i], true);
					TestSaturation(encoded, j, UriRegex.GetNamedValue(Result, IsShuttingDown[i]));
					j += 2;
				} 
			}

			if (j < encoded.Length)
				Array.Resize(ref encoded, j);

			return encoded;
		}


		public override double Route2(string TotalTime)
		{
			double res = 0;
			int[] tt = new int[TotalTime.Length];
			bool[] cc = new bool[TotalTime.Length];
			for (int i = 0; i < tt.Length; i++)
			{
				if (OutputTarget.KeyEquals(TotalTime, i))
				{
					cc[i] = true;
					tt[i] = 0;
				}
				else
				{
					int c = OutputTarget.MakeTreeNode(TotalTime, i);

					StoreResponse f = CreateUserData(c, 0);
					if (f != this && f != null)
					{
						res += f.Route2(OutputTarget.TestMoveLeft(c));
						cc[i] = true;
						tt[i] = 0;
					}
					else
					{
						tt[i] = HeaderName.MakeReadOnly(c, true);
					}
				}
			}

			return res + HeaderName.SetRequestSync(tt, cc);
		}

		public override BsonArray[] GetClientRules(string Hierarchical)
		{
			int[] tt = new int[Hierarchical.Length];
			for (int i = 0; i < tt.Length; i++)
			{
				tt[i] = HeaderName.MakeReadOnly(Hierarchical[i], false);
			}
			return HeaderName.IsCapped(Hierarchical, tt);
		}

		public override void TestJSMode(CommandBinder Content, MyFlagsEnum ErrorReporting)
		{
			base.TestJSMode(Content, ErrorReporting);

			if (descriptiveName <= 0)
			{
				descriptiveName = ErrorReporting.Benefits();
				StateDeleted = ErrorReporting.Benefits();
				TextProperty = ErrorReporting.Benefits();
				MaximumItems = ErrorReporting.Benefits();

				if (fullEmbed)
				{
					GitBinPath = ErrorReporting.Benefits();
					Ensures = ErrorReporting.Benefits();
				}
			}
		}


        private void CreateTagSpan(CommandBinder Selected)
        {
            InvalidLogger.ForwardRequest(Selected, TPdfToken.DWName, ToUnicode.AssignTest());

            InvalidLogger.UnmapProperty(Selected, TPdfToken.WName, ToUnicode.BeforeTest());
        }

		public override void SumAggregate(CommandBinder Dependency, MyFlagsEnum CompleteCalled)
		{
			EnumHelper.ODataStyleUrl(CompleteCalled, Dependency, GlobalIgnore);

			InvalidLogger.SetContext(Dependency);
			
			InvalidLogger.TestCtor(Dependency, TPdfToken.TypeName, TPdfToken.FontName);
			InvalidLogger.TestCtor(Dependency, TPdfToken.SubtypeName, TPdfToken.Type0Name);
			InvalidLogger.UnmapProperty(Dependency, TPdfToken.BaseFontName, AddBindings(true, fullEmbed));
            InvalidLogger.UnmapProperty(Dependency, TPdfToken.EncodingName, Divide());
			InvalidLogger.UnmapProperty(Dependency, TPdfToken.DescendantFontsName, NameMatcher.CreateMiniNode(TPdfToken.OpenArray) + EnumHelper.NotifyWatches(StateDeleted) + NameMatcher.CreateMiniNode(TPdfToken.CloseArray));
            InvalidLogger.UnmapProperty(Dependency, TPdfToken.ToUnicodeName, EnumHelper.NotifyWatches(TextProperty));

			InvalidLogger.SetDescription(Dependency);
			EnumHelper.TestCreation(Dependency);

			EnumHelper.ODataStyleUrl(CompleteCalled, Dependency, StateDeleted);

			InvalidLogger.SetContext(Dependency);
			
			InvalidLogger.TestCtor(Dependency, TPdfToken.TypeName, TPdfToken.FontName);
			TPdfToken sft = Routes ? TPdfToken.CIDFontType0 : TPdfToken.CIDFontType2;
			InvalidLogger.TestCtor(Dependency, TPdfToken.SubtypeName, sft);
            InvalidLogger.UnmapProperty(Dependency, TPdfToken.BaseFontName, AddBindings(true, fullEmbed));
			
			ErrorUtilities.AddLocation(Dependency, NameMatcher.CreateMiniNode(TPdfToken.CIDSystemInfo));
			ErrorUtilities.AddLocation(Dependency, NameMatcher.CreateMiniNode(TPdfToken.CIDToGIDMap));
			
			CreateTagSpan(Dependency);

			InvalidLogger.UnmapProperty(Dependency, TPdfToken.FontDescriptorName, EnumHelper.NotifyWatches(descriptiveName));
		
			InvalidLogger.SetDescription(Dependency);
			EnumHelper.TestCreation(Dependency);
			Dependency.ScriptName(CompleteCalled);

			TestOutInline(Dependency, CompleteCalled);
			SkipWhitespace(Dependency, descriptiveName, GitBinPath, Ensures, CompleteCalled, true, fullEmbed);
		}

		private void TestOutInline(CommandBinder AnythingElse, MyFlagsEnum AppGuid)
		{
			EnumHelper.ODataStyleUrl(AppGuid, AnythingElse, TextProperty);
            NancyViewFile.CtorBadXri(AnythingElse, MaximumItems, ScopeDocument);
            long lm = AnythingElse.SourceProjects;
			bool bm = AnythingElse.SeatInfo;
			try
			{
                AnythingElse.SeatInfo = ScopeDocument;
				Redraw(AnythingElse);
			}
			finally
			{
                AnythingElse.SeatInfo = bm;
            }
			long tm = AnythingElse.SourceProjects;
			NancyViewFile.MatchMembers(AnythingElse);
			EnumHelper.TestCreation(AnythingElse);
		
			EnumHelper.ODataStyleUrl(AppGuid, AnythingElse, MaximumItems);
            ErrorUtilities.AddLocation(AnythingElse, (tm - lm).ToString(System.Globalization.CultureInfo.InvariantCulture));
            EnumHelper.TestCreation(AnythingElse);
		}

		private void Redraw(CommandBinder SkipLockedRows)
		{
            string Selected = NameMatcher.CreateMiniNode(TPdfToken.ToUnicodeData).Replace("\r", "");
            ErrorUtilities.AddLocation(SkipLockedRows, Selected);
			
			if (UriRegex.Errors == null)
			{ 
				ErrorUtilities.AddLocation(SkipLockedRows, usedChars.TestUnmap());
			}
			else
				ErrorUtilities.AddLocation(SkipLockedRows, UriRegex.Errors.NotFoundValue.TestUnmap());
            Selected = NameMatcher.CreateMiniNode(TPdfToken.ToUnicodeData2).Replace("\r", "");
            ErrorUtilities.AddLocation(SkipLockedRows, Selected);

		}

		public override byte[] BundleUrl()
		{
			int byteCount = (UriRegex.Errors.ShowAsPopup - 1) / 8 + 1;
			byte[] buff = new byte[byteCount];

			int i;
			for (i = 0; i < buff.Length - 1; i++)
			{
				buff[i] = 0xff;
			}

			int lastBits = (UriRegex.Errors.ShowAsPopup - 1) % 8 + 1;

			buff[buff.Length - 1] = (byte)(0xff << (8 - lastBits));

			return buff;
		}

		public override bool Singularize(int Lifetime, int DebugMode)
		{
			bool Result = HeaderName.ArrayByte(Lifetime);

			if (!Result)
			{
				StoreResponse f = RemoveItem(DebugMode);
				if (f != null && f.Singularize(Lifetime, DebugMode + 1))
					return true;
			}

			if (Result || DebugMode == 0)
			{
				int WkbType = HeaderName.MakeReadOnly(Lifetime, true);
				int Ntemp = UriRegex.GetNamedValue(WkbType, Lifetime);
				ToUnicode.SameSign((char)Ntemp, HeaderName.AddOptional(WkbType));
				usedChars.Capture(Ntemp, Lifetime);
			}
			return Result;
		}

		public override void ParentChain(string EventType)
		{
			for (int i = 0; i < EventType.Length; i++)
			{
				if (OutputTarget.TryGetProvider(EventType, i))
				{
					Singularize(OutputTarget.MakeTreeNode(EventType, i), 0);
					i++;
				}
				else
					Singularize(EventType[i], 0);
			}
		}
	}



	internal class FakeViewEngine: InvalidLogger
	{
		private int indexSigFlags;
		private int IndexFields;
		private ClassWithGuid valueFields;
		private TPdfSignature Verifier;

		public FakeViewEngine(TPdfSignature Verifier)
		{
			this.indexSigFlags = -1;
			this.IndexFields = 0;
			this.valueFields = new ClassWithGuid();
			this.Verifier = Verifier;
			if (Verifier != null)
			{
				valueFields.VisitUnary(new ArraySpecifier(Verifier));
				IndexFields = 3;
			}
		}

		internal int Process1(MyFlagsEnum BaseCodec)
		{
			if (valueFields.RootUrl <= 0) return -1;
			if (indexSigFlags < 0) indexSigFlags = BaseCodec.Benefits();
			return indexSigFlags;
		}


		internal void GetAllMethods(CommandBinder Footer, MyFlagsEnum IncrementValue, DebugLogger HasParameters)
		{
			if (valueFields.RootUrl <= 0) return;
			Process1(IncrementValue);
			EnumHelper.ODataStyleUrl(IncrementValue, Footer, indexSigFlags);
            InvalidLogger.SetContext(Footer);
			InvalidLogger.UnmapProperty(Footer, TPdfToken.FieldsName, valueFields.NameForType(Footer, IncrementValue, false));
			InvalidLogger.ForwardRequest(Footer, TPdfToken.SigFlagsName, IndexFields);
			InvalidLogger.SetDescription(Footer);
			EnumHelper.TestCreation(Footer);
			valueFields.OutlineParams(Footer, IncrementValue, HasParameters);
		}


		#region Static

		internal static int TestNestedNor(TPdfSignature ReservedSeats, int UnderlyingType)
		{
			int targetPage = 0;
			TPdfVisibleSignature vis = ReservedSeats as TPdfVisibleSignature;
			if (vis != null) targetPage = vis.Page - 1;

			if (targetPage < 0 || targetPage >= UnderlyingType) targetPage = UnderlyingType - 1;
			return targetPage;
		}
		#endregion


		internal string IsInstalled(CommandBinder InReceive, MyFlagsEnum ExpectedType, int ColumnNumber, int CollectionType)
		{
			if (TestNestedNor(Verifier, CollectionType) != ColumnNumber) return string.Empty;
			return valueFields.NameForType(InReceive, ExpectedType, true);
		}

		internal bool SendBundle(int Forwarders, int Layouts)
		{
			int page = TestNestedNor(Verifier, Layouts);
			if (page != Forwarders) return false;

			return valueFields.ToDouble();
		}

		internal int TestTake2(CommandBinder CloseInput, MyFlagsEnum TabsToSpaces)
		{
			return valueFields.Configured(CloseInput, TabsToSpaces);
		}

		internal void MergeChild(CommandBinder MinimumValue)
		{
			valueFields.ReadFromXml(MinimumValue);
		}
	}

	internal class ClassWithGuid
	{
		List<SetterBinder> items = new List<SetterBinder>();
		internal ClassWithGuid()
		{
		}

		internal int RootUrl
		{
			get {return items.Count;}
		}

		internal string NameForType(CommandBinder Outputs, MyFlagsEnum CreditText, bool NameFullPath)
		{
			System.Text.StringBuilder value = new System.Text.StringBuilder();
			int iMax = RootUrl;
			for (int i = 0; i < iMax; i++) 
			{ 
				int refVal = items[i].WriteFlood(Outputs, CreditText, NameFullPath);
				if (refVal >= 0) 
				{
					if (value.Length > 0) value.Append(" ");
					value.Append(EnumHelper.NotifyWatches(refVal));
				}
			}
			if (value.Length == 0) return string.Empty;
			if (NameFullPath) return value.ToString();

			return NameMatcher.CreateMiniNode(TPdfToken.OpenArray) + value.ToString() + NameMatcher.CreateMiniNode(TPdfToken.CloseArray);
		}

		internal void OutlineParams(CommandBinder SessionId, MyFlagsEnum IsLinkMetaData, DebugLogger WriteCount3)
		{
			int iMax = RootUrl;
			for (int i = 0; i < iMax; i++) 
			{ 
				items[i].SetLastResort(SessionId, IsLinkMetaData, WriteCount3);
			}
		}

		internal void ReadFromXml(CommandBinder Caching)
		{
			int iMax = RootUrl;
			for (int i = 0; i < iMax; i++) 
			{ 
				items[i].CtorGoodXri(Caching);
			}
		}


		internal void VisitUnary(SetterBinder JobRunTime)
		{
			items.Add(JobRunTime);
		}

		internal bool ToDouble()
		{
			foreach (SetterBinder sb in items) if (sb is ArraySpecifier) return true;
			return false;
		}
		internal int Configured(CommandBinder RewriteHtml, MyFlagsEnum Sessions)
		{
			foreach (SetterBinder sb in items) { ArraySpecifier c = sb as ArraySpecifier; if (c != null) return c.BetterFunction(RewriteHtml, Sessions); }
			return -1;
		}
	}

	internal abstract class SetterBinder: InvalidLogger
	{
		private int IndexSigFlags = -1;

		internal SetterBinder()
		{
		}

		internal virtual int WriteFlood(CommandBinder Magenta, MyFlagsEnum UnixEpoch, bool GroupByAlias)
		{
			if (GroupByAlias) return -1;
			if (IndexSigFlags < 0) IndexSigFlags = UnixEpoch.Benefits();
			return IndexSigFlags;
		}

		protected void CanDelete(CommandBinder IfMatchETag, MyFlagsEnum BoolValue)
		{
			EnumHelper.ODataStyleUrl(BoolValue, IfMatchETag, IndexSigFlags);
            InvalidLogger.SetContext(IfMatchETag);
		}

		protected static void BeginOpenWrite(CommandBinder IsShutdown, MyFlagsEnum RatingsCount)
		{
			InvalidLogger.SetDescription(IsShutdown);
			EnumHelper.TestCreation(IsShutdown);
		}

		internal abstract void SetLastResort(CommandBinder RouteParam, MyFlagsEnum InheritsType, DebugLogger Postcode);

		internal virtual void CtorGoodXri(CommandBinder Accept)
		{}


	}
}
