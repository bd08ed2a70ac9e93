/*
 * Writes pieces of PDF output. Notify emits object headers, end markers and references from
 * TPdfTokens formats, and Balancing turns a DateTime into a PDF date string. MetaExpr collects the
 * resources a content stream uses and reuses any equal entry already registered, so each distinct
 * resource is stored once. UnselectAll writes the named resource sections (FontName, XObjectName,
 * PatternName, ColorSpaceName, ExtGStateName), and FindBy writes each resource's own data. Both
 * write through the same DockContainer and DatabaseSchema. When a TextMessage is attached with
 * WhenAny, each registration is also reported to it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf
{
   /// <summary>
   /// Forwards a raw string to Choice.BuildRoute unchanged.
   /// </summary>
   internal static class MapEnumerator
   {
      public static void GoToNextNode(DockContainer Threshold, string Producers)
      {
         Choice.BuildRoute(Threshold, Producers);
      }
   }

   internal static class Notify
   {
      /// <summary>
      /// Starts an object numbered IsDead. When ContainerName is true, the header goes through
      /// RenderBody. Otherwise ForJob is called and the Obj token, formatted with the number, is
      /// written.
      /// </summary>
      public static void IsPathRooted(DatabaseSchema LoadedJobs, DockContainer OriginName, int IsDead)
      {
         if (OriginName.ContainerName)
         {
            OriginName.SetDisabled(LoadedJobs, IsDead);
            LoadedJobs.RenderBody(IsDead, OriginName.AppendDigit(LoadedJobs), OriginName.NumberScanned);
         }
         else
         {
            LoadedJobs.ForJob(IsDead, OriginName);
            Choice.BuildRoute(OriginName, string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.Obj), IsDead));
         }
      }

      /// <summary>
      /// Closes an object opened by IsPathRooted. EndObj is written only for the branch where
      /// ContainerName is false, which is the branch that wrote the Obj header.
      /// </summary>
      public static void PassThruArray(DockContainer IsVariadic)
      {
         if (!IsVariadic.ContainerName)
         {
            Choice.BuildRoute(IsVariadic, TPdfTokens.GetString(TPdfToken.EndObj));
         }
      }

      /// <summary>
      /// Writes a reference to object MojePrezime, using the same CallObj format that TryMasterJoin
      /// returns as a string.
      /// </summary>
      public static void TestFalse(DockContainer InDocument, int MojePrezime)
      {
         Choice.BuildRoute(InDocument, string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.CallObj), MojePrezime));
      }

      public static string TryMasterJoin(int FidOrder)
      {
         return string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.CallObj), FidOrder);
      }
   }

   internal static class Balancing
	{
		#region Internal Methods

		/// <summary>
		/// The zz specifier gives the signed hour offset. Minutes of a negative offset is negative,
		/// so Abs is applied before padding. For an offset of -03:30, the zone part is -03'30' and
		/// the whole string is wrapped as (D:...).
		/// </summary>
		internal static string GetEvenNumbers(DateTime CategoryName)
		{
	   return CategoryName.ToString("(D:yyyyMMddHHmmsszz\\'" + Math.Abs(TimeZoneInfo.Local.GetUtcOffset(CategoryName).Minutes).ToString("00", CultureInfo.InvariantCulture) +
			"\\')", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Returns local time, which matches the local zone offset that GetEvenNumbers formats.
		/// </summary>
		internal static DateTime Inflate()
		{
			return DateTime.Now;
		}
		#endregion
	}

	internal class MetaExpr
    {
        /// <summary>
        /// Font cache keyed by the string from MaxAggregate. InlineBrTarget holds the key list used
        /// for writing.
        /// </summary>
        private OrderSeat PixelDepth;
        private ObjChain3 LassoPolygon;
        private List<OptionValue> LeftMargin;
        private List<SendMailJob> Dispatch;
        private List<SqlBuilder> TokenParameter;
        private List<ElementAccess> LineFeed;
        private List<Setting> QueueHash;
        private List<SanityCheck2> StartTimeout;
        /// <summary>
        /// Value passed by ref to SendMailJob.OnInlineInt64 in ValidateHour, then handed to
        /// SendMailJob.UniqueImports in FindBy.
        /// </summary>
        internal int HboxBottom;
        private SourceObject Section;
        private bool SpriteList;
        /// <summary>
        /// Entries of the semicolon-separated list given to the constructor. It stays null when
        /// that argument is null, and then KeepRetrying always returns null.
        /// </summary>
        private string[] LeakDetector;
        private TextMessage ValuesSet;

        #region constructor

        internal MetaExpr(string TypeArguments, bool TheString2, SourceObject AssignmentsId)
		{
			this.PixelDepth = new OrderSeat();
	 this.LassoPolygon = new ObjChain3();
			this.LeftMargin = new List<OptionValue>();
			this.Dispatch = new List<SendMailJob>();
			this.TokenParameter = new List<SqlBuilder>();
			this.LineFeed = new List<ElementAccess>();
			this.QueueHash = new List<Setting>();
			this.StartTimeout = new List<SanityCheck2>();
			this.SpriteList = TheString2;
	 this.Section = AssignmentsId;

	 if (TypeArguments != null)
			{
	  // Empty entries are kept, so "A;;B" yields three entries with an empty middle one.
	  this.LeakDetector = TypeArguments.Split(new char[] { ';' });
			}
		}
		#endregion

        public BazViewModel KeepRetrying(int BehaviorId, TUIFontStyle Instructions, bool InputItems)
        {
	  // Returns null when the requested index is past the end of the list.
	  if (this.LeakDetector == null || this.LeakDetector.Length <= BehaviorId)
			{
				return null;
			}

	  // The font is created at 10 points and disposed when this block ends, after IsManaged has
	  // returned its cache entry.
	  using (TUIFont baseFont = TUIFont.Create(this.LeakDetector[BehaviorId], 10d, Instructions))
			{
	    BazViewModel t = this.IsManaged(TFontMapping.DontReplaceFonts, baseFont, true, TFontEmbed.Embed, TFontSubset.Subset, InputItems, TPdfType.Standard, Kernel32.CreateNew());
		return t;
			}
		}

		#region internal methods
		/// <summary>
		/// Writes one resource section per non-empty collection, in the order FontName,
		/// XObjectName, patterns, then ExtGStateName. When TokenPosition is true, the whole output
		/// is bracketed by ArglistCall and GetAssetUrls, the same pair that wraps each section.
		/// </summary>
		internal void UnselectAll(DockContainer AllPlans, DatabaseSchema Journal, bool TokenPosition)
		{
			if (TokenPosition)
			{
				Utilities.ArglistCall(AllPlans);
			}

			CloseContainer(AllPlans, Journal, this.PixelDepth);
			Test2x2x2(AllPlans, Journal, this.LeftMargin);
			ValidateHour(AllPlans, Journal, this.Dispatch, this.TokenParameter, this.LineFeed, ref this.HboxBottom);
			FormatObject(AllPlans, Journal, this.StartTimeout);

			if (TokenPosition)
			{
				Utilities.GetAssetUrls(AllPlans);
			}
		}

		/// <summary>
		/// Fills InlineBrTarget with every cache key and sorts it, so fonts are written in key
		/// order. Only fonts whose StartPoint is true are written.
		/// </summary>
		internal static void CloseContainer(DockContainer Status, DatabaseSchema RollbackCalled, OrderSeat ReadOnlyProxy)
		{
			int fontCount = ReadOnlyProxy.Count;
			if (fontCount <= 0) return;

			Choice.BuildRoute(Status, TPdfTokens.GetString(TPdfToken.FontName));
			Utilities.ArglistCall(Status);
			ReadOnlyProxy.CloseBlock();

			foreach (string key in ReadOnlyProxy.Keys)
			{
				ReadOnlyProxy.InlineBrTarget.Add(key);
			}

			ReadOnlyProxy.InlineBrTarget.Sort();
			BazViewModel font;

			foreach (string key in ReadOnlyProxy.InlineBrTarget)
			{
				font = ReadOnlyProxy[key];
				if (font.StartPoint)
				{
					font.TestRename(Status, RollbackCalled);
				}
			}

			Utilities.GetAssetUrls(Status);
		}

		internal static void Test2x2x2(DockContainer RootPath, DatabaseSchema IsGeneral, List<OptionValue> ResourceLoader)
		{
			int count = ResourceLoader.Count;
			if (count <= 0) return;

			Choice.BuildRoute(RootPath, TPdfTokens.GetString(TPdfToken.XObjectName));
			Utilities.ArglistCall(RootPath);
			for (int i = 0; i < count; i++)
			{
				ResourceLoader[i].TryParseEnum(RootPath, IsGeneral);
			}

			Utilities.GetAssetUrls(RootPath);
		}

		/// <summary>
		/// The pattern, shading and ElementAccess lists share one PatternName section, which is
		/// skipped only when all three are empty. A ColorSpaceName section follows only when the
		/// first list has entries, and it updates IsIdentity through SendMailJob.OnInlineInt64.
		/// </summary>
		internal static void ValidateHour(DockContainer ToPath, DatabaseSchema ToolBar, List<SendMailJob> Filename, List<SqlBuilder> RandomBytes, List<ElementAccess> ButtonToolTip, ref int IsIdentity)
		{
			int pt = Filename.Count;
			int im = RandomBytes.Count;
			int fm = ButtonToolTip.Count;
			if (pt + fm + im <= 0) return;

			Choice.BuildRoute(ToPath, TPdfTokens.GetString(TPdfToken.PatternName));
			Utilities.ArglistCall(ToPath);
			for (int i = 0; i < pt; i++)
			{
				Filename[i].GetStatus(ToPath, ToolBar);
			}

			for (int i = 0; i < im; i++)
			{
				RandomBytes[i].GetStatus(ToPath, ToolBar);
			}

			for (int i = 0; i < fm; i++)
			{
				ButtonToolTip[i].GetStatus(ToPath, ToolBar);
			}

			Utilities.GetAssetUrls(ToPath);

			if (pt <= 0) return;

			Choice.BuildRoute(ToPath, TPdfTokens.GetString(TPdfToken.ColorSpaceName));
			Utilities.ArglistCall(ToPath);
			IsIdentity = SendMailJob.OnInlineInt64(ToPath, ToolBar, IsIdentity);
			Utilities.GetAssetUrls(ToPath);
		}

		internal static void FormatObject(DockContainer ContentVisible, DatabaseSchema SpanColor, List<SanityCheck2> ReadBufferFull)
		{
			int count = ReadBufferFull.Count;
			if (count <= 0) return;

			Choice.BuildRoute(ContentVisible, TPdfTokens.GetString(TPdfToken.ExtGStateName));
			Utilities.ArglistCall(ContentVisible);
			for (int i = 0; i < count; i++)
			{
				ReadBufferFull[i].IsRLine(ContentVisible, SpanColor);
			}

			Utilities.GetAssetUrls(ContentVisible);
		}

		/// <summary>
		/// Walks InlineBrTarget, which in this class is filled only by CloseContainer. Fonts are
		/// therefore written only for keys listed there by an earlier CloseContainer call.
		/// </summary>
		internal void FindBy(DockContainer OnKeyword, DatabaseSchema Evaluating)
		{
	  if (this.PixelDepth.Count > 0)
			{
                OnKeyword.ToString2(Evaluating);

		foreach (string key in this.PixelDepth.InlineBrTarget)
				{
		BazViewModel font = PixelDepth[key];
					if (font.StartPoint)
					{
						font.OnBeginOpen(OnKeyword, Evaluating);
					}
				}
				
                OnKeyword.GetCaller(Evaluating);
			}

			{
	   int imageCount = LeftMargin.Count;
	   for (int i = 0; i < imageCount; i++)
	   {
	    LeftMargin[i].IsFullyTrusted(OnKeyword, Evaluating);
	   }

	   imageCount = Dispatch.Count;
	   for (int i = 0; i < imageCount; i++)
	   {
	    Dispatch[i].PrepareMessage(OnKeyword, Evaluating);
	   }
	   
       // At this point imageCount still holds Dispatch.Count, so UniqueImports runs only when
       // patterns were registered.
       if (imageCount > 0)
	   SendMailJob.UniqueImports(OnKeyword, Evaluating, HboxBottom);
	   
       imageCount = TokenParameter.Count;
	   for (int i = 0; i < imageCount; i++)
	   {
	    TokenParameter[i].SaveContext(OnKeyword, Evaluating);
	   }
	   
       imageCount = LineFeed.Count;
	   for (int i = 0; i < imageCount; i++)
	   {
	    LineFeed[i].TestDivideInt(OnKeyword, Evaluating);
	   }

	   imageCount = QueueHash.Count;
	   for (int i = 0; i < imageCount; i++)
	   {
	    // QueueHash is never added to directly here. It is passed to each ElementAccess
	    // constructor in MakeShort.
	    QueueHash[i].GivenAssetPath(OnKeyword, Evaluating, SpriteList);
	   }

	   imageCount = StartTimeout.Count;
	   for (int i = 0; i < imageCount; i++)
	   {
	    StartTimeout[i].OnPoolDisposed(OnKeyword, Evaluating);
	   }
			}
		}


		/// <summary>
		/// Registers or reuses the font, then passes the text to EvaluateAsInt and writes it with
		/// EndOfLine2 at the font's point size, updating Public by ref.
		/// </summary>
		internal BazViewModel NotNullOrEmpty(DockContainer ILOffset, TFontMapping SymbolFile, TUIFont Website, string DateOfBirth, 
			TFontEmbed PapePolicies, TFontSubset IsNestedFamily, bool RegisterUrl, TPdfType DefaultCreator, Kernel32 StockCount,  ref string Public)
	  {
	   BazViewModel f = TestCleanup(SymbolFile, Website, DateOfBirth, PapePolicies, IsNestedFamily, RegisterUrl, DefaultCreator, StockCount);
	   f.EvaluateAsInt(DateOfBirth);
	   f.EndOfLine2(ILOffset, Website.SizeInPoints, ref Public);
	   return f;
	  }

	  internal static string IsActive(TUIFont Dispatcher, bool IsWindows)
	  {
	   return MaxAggregate(Dispatcher.Name, Dispatcher.Italic, Dispatcher.Bold, IsWindows);
	  }

	  /// <summary>
	  /// Builds a cache key from three flag characters followed by the name. MaxAggregate("Arial",
	  /// true, false, true) gives "110Arial": Metadata first, then IsMapReduce, then FavoriteTeams.
	  /// </summary>
	  internal static string MaxAggregate(string QueryCompleted, bool IsMapReduce, bool FavoriteTeams, bool Metadata)
	  {
	   string prefixk = Metadata ? "1" : "0";
	   string prefixb = IsMapReduce ? "1" : "0";
	   string prefixi = FavoriteTeams ? "1" : "0";
	   return prefixk + prefixb + prefixi + QueryCompleted;
	  }

	  internal BazViewModel TestCleanup(TFontMapping Modifier, TUIFont Recipient, string LocationsBag, TFontEmbed SomeField1, TFontSubset ModifierType, bool Operators, TPdfType SerializedType, Kernel32 SetOnly)
		{
			// The third key flag comes from MessagePart.PutAll applied to the text, so the same
			// font can get two cache entries depending on that result.
			bool isWindows = MessagePart.PutAll(LocationsBag);
		 return IsManaged(Modifier, Recipient, isWindows, SomeField1, ModifierType, Operators, SerializedType, SetOnly);
		}

	  /// <summary>
	  /// A new font is created only on a cache miss. It receives PixelDepth.Count as its number, so
	  /// fonts are numbered 0, 1, 2 in first-use order. ValuesSet is notified on hits and misses
	  /// alike.
	  /// </summary>
	  internal BazViewModel IsManaged(TFontMapping Transition, TUIFont CurrentSize, bool PurgeStorage, TFontEmbed CanAccept, 
	   TFontSubset TheProperty, bool EntityId, TPdfType IsDestructor, Kernel32 InitialValue)
	  {
	   string key = IsActive(CurrentSize, PurgeStorage);
	   BazViewModel font;
	   if (PixelDepth.ContainsKey(key))
	   {
		   font = PixelDepth[key];
	   }
	   else
	   {
		   font = BazViewModel.LoadPostData(Transition, CurrentSize, PurgeStorage,
			 PixelDepth.Count, CanAccept, TheProperty, SpriteList, EntityId, IsDestructor, Section, LassoPolygon, this, InitialValue);
		   PixelDepth.Add(key, font);
	   }

	   if (ValuesSet != null)
		   ValuesSet.IsIPv6Loopback(key, font);

	   return font;
	  }

	  internal void Resolved(DockContainer HostFactories, TUIImage Nullreal, Stream HasOutModifier, long FakeContainer, bool DateTime1, TUIRectangle TableMappings)
	  {
	   OptionValue image = PopFront(Nullreal, HasOutModifier, FakeContainer, DateTime1, HostFactories.CompareTo, TableMappings);
	   image.RemoveMark(HostFactories);
	  }

	  internal OptionValue PopFront(TUIImage FillSelection, Stream OnlyInB, long SkipDbVerify, bool IsFriend, bool FaultedMessage, TUIRectangle ReceiveCalls)
	  {
	   OptionValue image = new OptionValue(FillSelection, LeftMargin.Count, OnlyInB, SkipDbVerify, IsFriend, FaultedMessage, ReceiveCalls);
	   // A null comparer uses the default ordering, so LeftMargin stays sorted. An equal existing
	   // image is reused and the new candidate is dropped. With three images and a result of -2,
	   // ~(-2) = 1 inserts the candidate at position 1, and it keeps number 3.
	   int index = LeftMargin.BinarySearch(0, LeftMargin.Count, image, null);
	   if (index < 0)
	   {
		   LeftMargin.Insert(~index, image);
	   }
	   else
	   {
		   image = LeftMargin[index];
	   }

	   if (ValuesSet != null)
		   ValuesSet.EvaluateImage(image);

	   return image;
	  }

		internal void NodeAt(DockContainer RawDocument, TUIHatchStyle ErrorSubcode, TUIColor IsLocked)
		{
			// Uses the same sorted find-or-insert as PopFront: the candidate is numbered by the
			// list size and kept only if no equal pattern exists.
			SendMailJob pattern = new SendMailJob(Dispatch.Count, ErrorSubcode);
			int index = Dispatch.BinarySearch(0, Dispatch.Count, pattern, null);
			if (index < 0)
			{
				Dispatch.Insert(~index, pattern);
			}
			else
			{
				pattern = Dispatch[index];
			}

			if (ValuesSet != null)
				ValuesSet.TokenFromBson(pattern);

			pattern.OnPostVisiting(RawDocument, IsLocked);
		}

		internal void PutContentType(DockContainer MoveLayerDown, TUIImage IsStarted, double[] Navigate)
		{
			// Find-or-insert into TokenParameter, keyed by the default ordering. The
			// DockContainer's CompareTo flag is part of the candidate.
			SqlBuilder sh = new SqlBuilder(TokenParameter.Count, IsStarted, Navigate, MoveLayerDown.CompareTo);
			int index = TokenParameter.BinarySearch(0, TokenParameter.Count, sh, null);
			if (index < 0)
			{
				TokenParameter.Insert(~index, sh);
			}
			else
			{
				sh = TokenParameter[index];
			}

			if (ValuesSet != null)
				ValuesSet.ByName(sh);

			sh.PerformPaste(MoveLayerDown);
		}

	  internal void WriteBySize(DockContainer JsonConvert, MongoMaxKey MasterColumn, TUIColorBlend Client, TUIRectangle NotifyChange, TPointF SomeValue, TUIRectangle IsDoubleColon, string RequestID)
	  {
	   ElementAccess sv = MakeShort(MasterColumn, Client, NotifyChange, SomeValue, IsDoubleColon, RequestID);
	   sv.TestGetStats(JsonConvert);
	  }

	  /// <summary>
	  /// Find-or-insert into LineFeed. The candidate also receives QueueHash and the current
	  /// ValuesSet.
	  /// </summary>
	  internal ElementAccess MakeShort(MongoMaxKey Values6, TUIColorBlend AutoShowDelay, TUIRectangle LeaseDuration, TPointF LastTag, TUIRectangle Tracks, string Maximize)
	  {
	   ElementAccess sv = new ElementAccess(LineFeed.Count, Values6, AutoShowDelay, LeaseDuration, LastTag, Tracks, Maximize, QueueHash, ValuesSet);
	   int index = LineFeed.BinarySearch(0, LineFeed.Count, sv, null);
	   if (index < 0)
	   {
		   LineFeed.Insert(~index, sv);
	   }
	   else
	   {
		   sv = LineFeed[index];
	   }

	   if (ValuesSet != null)
		   ValuesSet.GoToDefinition(sv);

	   return sv;
	  }

		internal void ConvertCall(DockContainer AsToken, int Padding, TPdfToken IsSprite, ClassWithTitle IndexSize, string NonceContext)
		{
			// Nothing is registered or written when CompareTo is false.
			if (!AsToken.CompareTo) return;

			SanityCheck2 c = ReadCurrent(Padding, IsSprite, IndexSize, NonceContext);
			c.GetHistory(AsToken);
		}

	  internal SanityCheck2 ReadCurrent(int NewRangeStart, TPdfToken ToplevelTypes, ClassWithTitle StreamsToSend, string Personal)
	  {
	   // Find-or-insert into StartTimeout, with the candidate numbered by the current list size.
	   SanityCheck2 c = new SanityCheck2(StartTimeout.Count, NewRangeStart, ToplevelTypes, StreamsToSend, Personal);
	   int index = StartTimeout.BinarySearch(0, StartTimeout.Count, c, null);
	   if (index < 0)
	   {
		   StartTimeout.Insert(~index, c);
	   }
	   else
	   {
		   c = StartTimeout[index];
	   }

	   if (ValuesSet != null)
		   ValuesSet.GetNestedTypes(c);

	   return c;
	  }

		/// <summary>
		/// Attaches the listener that each later registration reports to. Passing null stops the
		/// reports.
		/// </summary>
		internal void WhenAny(TextMessage LookAhead)
	  {
	   ValuesSet = LookAhead;
	  }

		internal void Route4(BazViewModel AnotherThing)
		{
			// Rebuilds the cache key from the font's own fields, with the first flag fixed to
			// true, and reports the font under that key.
			string key = MaxAggregate(AnotherThing.IsReadyForSend, AnotherThing.SomeProp, AnotherThing.Severity, true);
			if (ValuesSet != null)
				ValuesSet.IsIPv6Loopback(key, AnotherThing);
		}
        #endregion
    }

   /// <summary>
   /// Empty class whose only member is a parameterless constructor.
   /// </summary>
   internal class PlacedSurface
   {
    #region Constructor
    public PlacedSurface()
    {
    }
    #endregion
	}
}
