/*
 * Writes two kinds of annotation entries through a shared base (a page link with an XYZ
 * destination array, and a comment with subtype, text, icon and optional opacity), holds small
 * attachment and font records, and resolves a font name plus bold/italic style to a font file on
 * disk. Resolution goes through one shared NormalRequest guarded by a lock. Its case-insensitive
 * map from family-plus-style keys to file paths is filled by scanning semicolon-separated folders.
 * For the same folder list it rescans at most once per 1500 seconds, and when the exact style is
 * missing it tries sibling styles in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;
using System.IO;


namespace FlexCel.Pdf
{
	#region Helpers
	/// <summary>
	/// Annotation that points at another page: the page number and two coordinates are fixed at
	/// construction, and the other four values go to the base.
	/// </summary>
	internal class SparkleGitBin : RegisterAbout
	{
		private readonly int TagExpr;
		private readonly double GroupByMap;
		private readonly double Opacity;

		internal SparkleGitBin(double ErrorStream, double ContainerName, double AsBytes, double WriteCallCount, int RuntimeValue, double IsReference, double ReservedSeats)
			: base(ErrorStream, ContainerName, AsBytes, WriteCallCount)
		{
			this.TagExpr = RuntimeValue;
			this.GroupByMap = IsReference;
			this.Opacity = ReservedSeats;
		}

		/// <summary>
		/// ResultUpdated and Tailoff run whether or not the link entries are written. Subtype,
		/// destination and contents are added only when ExceptionGuard returns false for the stored
		/// page number, so for page 3 the contents text is "Page 3".
		/// </summary>
		internal override void OnDestroyed(ComponentDTO ActualName, CatchClause AcceptWildcard, YieldReturn NonceStore)
		{
			ResultUpdated(ActualName, AcceptWildcard);

			if (!NonceStore.ExceptionGuard(TagExpr))
			{
				AQueryClause.IsComAttribute(ActualName, TPdfToken.SubtypeName, TPdfToken.LinkName);
				AQueryClause.IntersectWith(ActualName, TPdfToken.DestName, Intersects(NonceStore));
				// Invariant culture keeps the page number free of locale-specific digits or
				// separators.
				AQueryClause.RemoveHandlers(ActualName, TPdfToken.ContentsName, "Page " + TagExpr.ToString(System.Globalization.CultureInfo.InvariantCulture));
			}

			Tailoff(ActualName, AcceptWildcard);
		}

		/// <summary>
		/// Builds the destination text in this order: open-array token, the text GetKeyNames makes
		/// from VersionHeader for the page, the XYZ name token, the two stored coordinates
		/// formatted by ValidateError and separated by spaces, the literal null, and the
		/// close-array token.
		/// </summary>
		private string Intersects(YieldReturn UseRegexText)
		{
			string al = GeneralDTO.GetKeyNames(UseRegexText.VersionHeader(TagExpr));

			return TGsubTable.IsVisible(TPdfToken.OpenArray) + al + TGsubTable.IsVisible(TPdfToken.XYZName) + " " + JsonSchemaNode.ValidateError(GroupByMap) + " " + JsonSchemaNode.ValidateError(Opacity) + " null" + TGsubTable.IsVisible(TPdfToken.CloseArray);
		}
	}

	/// <summary>
	/// Annotation with a text and a TPdfCommentProperties whose type, icon and opacity decide the
	/// subtype, name and opacity entries.
	/// </summary>
	internal class EquatableModel : RegisterAbout
	{
		private readonly string TheRelativeUrl;
		private readonly TPdfCommentProperties ServiceEvents;

		internal EquatableModel(double OtherMethods, double JsonEncode, double InferenceScore, double EnableSsl, string Wanted, TPdfCommentProperties StringValue)
			: base(OtherMethods, JsonEncode, InferenceScore, EnableSsl)
		{
			this.TheRelativeUrl = Wanted;
			this.ServiceEvents = StringValue;

		}
		/// <summary>
		/// Runs the base step for its side effects, then reports RootStatement instead of the
		/// base's return value.
		/// </summary>
		internal override int OnParsed(CatchClause IsNegative)
		{
			base.OnParsed(IsNegative);

			return RootStatement;

		}

		/// <summary>
		/// Subtype and icon are written as a slash followed by the text InsertMessage produces for
		/// the enum value. The opacity entry is emitted only when the target's RemoteUrl flag is
		/// set; with it off, no CA entry appears whatever the stored opacity.
		/// </summary>
		internal override void OnDestroyed(ComponentDTO Typeface, CatchClause TopFrames, YieldReturn EscapedValue)
		{
			ResultUpdated(Typeface, TopFrames);

			AQueryClause.IntersectWith(Typeface, TPdfToken.SubtypeName, "/" + FlexCel.Core.QSimReset.InsertMessage(typeof(TPdfCommentType), ServiceEvents.CommentType));
			AQueryClause.RemoveHandlers(Typeface, TPdfToken.ContentsName, TheRelativeUrl);
			AQueryClause.IntersectWith(Typeface, TPdfToken.NameName, "/" + FlexCel.Core.QSimReset.InsertMessage(typeof(TPdfCommentIcon), ServiceEvents.Icon));
			if (Typeface.RemoteUrl)
			{
				AQueryClause.IntersectWith(Typeface, TPdfToken.CAName, JsonSchemaNode.SetModuleProps(ServiceEvents.Opacity));
			}
			Tailoff(Typeface, TopFrames);
		}

	}
	#endregion

	#region Constructors

	/// <summary>
	/// Read-only attachment record. The constructor takes two strings, the time, the kind and then
	/// the provider, which is not the field order, so match arguments to the constructor's
	/// parameter list.
	/// </summary>
	internal struct Source2
	{
		public readonly TPdfAttachmentDataProviderDelegate Th32ProcessID;
		public readonly string ErrorException;
		public readonly System.DateTime Opcast;
		public readonly string AvgSentiment;
		public readonly TPdfAttachmentKind IDENTIFIER;

		public Source2(string OnFound, string PackingJsFile, System.DateTime ConnectionMode, TPdfAttachmentKind People
			, TPdfAttachmentDataProviderDelegate RequestLimit
			)
		{
			Th32ProcessID = RequestLimit;
			ErrorException = OnFound;
			AvgSentiment = PackingJsFile;
			Opcast = ConnectionMode;
			IDENTIFIER = People;
		}


	}

	/// <summary>
	/// Font substitution setting: an action value plus a font name that may be null or empty.
	/// </summary>
	internal struct Constructor
	{
		public TUnlicensedFontAction Global;
		public string OffColumnStart;

		/// <summary>
		/// Falls back to "Arial" when no name is set, so callers always get a non-empty name.
		/// </summary>
		internal string EventPublished() { return string.IsNullOrEmpty(OffColumnStart) ? "Arial" : OffColumnStart; }
		/// <summary>
		/// Default settings: Error action and no name, which EventPublished turns into "Arial".
		/// </summary>
		internal static Constructor SpriteImages() { return new Constructor() { Global = TUnlicensedFontAction.Error, OffColumnStart = null }; }
	}


	internal class ToDoCommonUtil : System.Collections.Generic.Dictionary<string, string>
	{ }

	#endregion

	#region PSC

	#region Embossed effect

	/// <summary>
	/// Static entry point for font-file lookup; every caller shares one NormalRequest, so its
	/// caches and rescan throttle are process-wide.
	/// </summary>
	internal static class EmbossEffect
	{
		private static readonly NormalRequest FileBlobType = new NormalRequest();
		private static readonly object ConfirmAccept = new object();

		public static AndMatcher GeoSpatial(FlexCel.Core.TUIFont CallbackUrl, string IsErrorEnabled)
		{
			string fileName = null;
			// NormalRequest changes its dictionaries during lookups and rescans and has no locking
			// of its own, so all access goes through this lock; the file read in PerformCut
			// happens outside it.
			lock (ConfirmAccept)
			{
				fileName = FileBlobType.ActiveBuffer2(IsErrorEnabled, CallbackUrl.Name, CallbackUrl.Style);
			}
			// A null result means neither the exact style nor any fallback style was found after
			// scanning; the font name is then passed to ThrowException.
			if (fileName == null) PdfMessages.ThrowException(PdfErr.ErrFontNotFound, CallbackUrl.Name);

			return PerformCut(fileName);
		}

		/// <summary>
		/// Opens the file read-only while letting others read and write it, and sizes an AndMatcher
		/// to the file length. It then registers a callback that fills a given buffer from offset 0
		/// for its whole length through ElementRule.CheckIndices.
		/// </summary>
		public static AndMatcher PerformCut(string IsBsonMaxKey)
		{
			using (FileStream Local_fs = new FileStream(IsBsonMaxKey, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				var FormData = new AndMatcher((int)Local_fs.Length);
				FormData.Definition(WasDisposed => { ElementRule.CheckIndices(Local_fs, WasDisposed, 0, WasDisposed.Length); });
				return FormData;
			}
		}
	}

	/// <summary>
	/// Dictionary whose comparer is chosen at construction: true gives ordinal case-insensitive
	/// keys, false ordinal case-sensitive ones.
	/// </summary>
	internal class AcceptElement : System.Collections.Generic.Dictionary<string, string>
	{
		internal AcceptElement(bool ListenPrefixes)
			: base(ListenPrefixes ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal)
		{
		}

		/// <summary>
		/// Hides the base indexer so a missing key reads as null instead of throwing; this holds
		/// only when the instance is used through the AcceptElement type. Setting adds or
		/// overwrites.
		/// </summary>
		internal new string this[string Millis]
		{
			get
			{
				string value;
				return TryGetValue(Millis, out value) ? value : null;
			}
			set
			{
				base[Millis] = value;
			}
		}
	}

	internal class NormalRequest
	{
		/// <summary>
		/// Instance fields, so the rescan throttle belongs to each instance, as the caches do.
		/// </summary>
		private DateTime VisualChild = DateTime.MinValue;
		/// <summary>
		/// Folder list used by the last scan; together with VisualChild it decides whether a rescan
		/// is skipped.
		/// </summary>
		private string StateUnfocused = null;

		/// <summary>
		/// Case-insensitive map from StartUndoGroup keys to font file paths.
		/// </summary>
		private readonly AcceptElement AlteredText;
		/// <summary>
		/// Case-sensitive set of font file names (values are null) already handed to the parser. A
		/// name is recorded before parsing, so a file that fails is not retried, and a file with
		/// the same name in another folder is skipped.
		/// </summary>
		private readonly AcceptElement VoidMethod;

		internal NormalRequest()
		{
			AlteredText = new AcceptElement(true);
			VoidMethod = new AcceptElement(false);
		}

		#region Table
		/// <summary>
		/// Fallback orders tried after an exact miss: this one for regular requests (Bold, Italic,
		/// then BoldItalic), the next for bold-only, then italic-only, then bold-and-italic
		/// requests.
		/// </summary>
		private static readonly FlexCel.Core.TUIFontStyle[] VisualLocation = new[] { FlexCel.Core.TUIFontStyle.Bold, FlexCel.Core.TUIFontStyle.Italic, FlexCel.Core.TUIFontStyle.Bold | FlexCel.Core.TUIFontStyle.Italic };
		private static readonly FlexCel.Core.TUIFontStyle[] RuleBuilder = new[] { FlexCel.Core.TUIFontStyle.Bold | FlexCel.Core.TUIFontStyle.Italic, FlexCel.Core.TUIFontStyle.Regular, FlexCel.Core.TUIFontStyle.Italic };
		private static readonly FlexCel.Core.TUIFontStyle[] Level2 = new[] { FlexCel.Core.TUIFontStyle.Bold | FlexCel.Core.TUIFontStyle.Italic, FlexCel.Core.TUIFontStyle.Regular, FlexCel.Core.TUIFontStyle.Bold };
		private static readonly FlexCel.Core.TUIFontStyle[] ThreadId = new[] { FlexCel.Core.TUIFontStyle.Bold, FlexCel.Core.TUIFontStyle.Italic, FlexCel.Core.TUIFontStyle.Regular };
		#endregion
		/// <summary>
		/// Key is the family name followed by one character per flag, bold first then italic: 1
		/// when set and 0 otherwise. Other style bits are ignored. For "Arial" with Bold the key is
		/// "Arial" plus \x0001 then \x0000.
		/// </summary>
		private static string StartUndoGroup(string AllFoldings, FlexCel.Core.TUIFontStyle CustomProperty)
		{
			string wt = AllFoldings;
			if ((CustomProperty & FlexCel.Core.TUIFontStyle.Bold) != 0)
				wt += "\x0001";
			else
				wt += "\x0000";

			if ((CustomProperty & FlexCel.Core.TUIFontStyle.Italic) != 0)
				wt += "\x0001";
			else
				wt += "\x0000";

			return wt;
		}

		/// <summary>
		/// Lookup order: cached exact key, then a throttled rescan of Quality and a second exact
		/// lookup, then the fallback table for the requested style, returning the first hit.
		/// Example: Italic alone misses, so Level2 tries BoldItalic, Regular, then Bold. Returns
		/// null when all fail.
		/// </summary>
		internal string ActiveBuffer2(string Quality, string States, FlexCel.Core.TUIFontStyle CtorInfo)
		{
			string fileName = AlteredText[StartUndoGroup(States, CtorInfo)];
			if (fileName == null)
			{
				CopyWholeLine(Quality, States);
				fileName = AlteredText[StartUndoGroup(States, CtorInfo)];
			}
			if (fileName == null)
			{
				FlexCel.Core.TUIFontStyle[] normalStyle = null;

				// Bold-and-italic must be tested first, since the single-flag tests below would
				// also match it.
				if ((CtorInfo & (FlexCel.Core.TUIFontStyle.Bold | FlexCel.Core.TUIFontStyle.Italic)) == (FlexCel.Core.TUIFontStyle.Bold | FlexCel.Core.TUIFontStyle.Italic))
					normalStyle = ThreadId;
				else if ((CtorInfo & FlexCel.Core.TUIFontStyle.Italic) != 0)
					normalStyle = Level2;
				else if ((CtorInfo & FlexCel.Core.TUIFontStyle.Bold) != 0)
					normalStyle = RuleBuilder;
				else
					normalStyle = VisualLocation;

				foreach (FlexCel.Core.TUIFontStyle style in normalStyle)
				{
					fileName = AlteredText[StartUndoGroup(States, style)];
					if (fileName != null)
						return fileName;
				}

			}
			return fileName;
		}

		private void CopyWholeLine(string AreaName, string Plugin)
		{
			// Skips the scan when under 1500 seconds (25 minutes) have passed and the folder list
			// matches ignoring case; a different list always rescans. Time and list are stored
			// only after ToUInt32 returns, so a scan that throws is retried on the next call.
			if (DateTime.Now - VisualChild < TimeSpan.FromSeconds(1500) && string.Equals(AreaName, StateUnfocused, StringComparison.OrdinalIgnoreCase))
				return;

			// The pattern picks candidate files; the extension switch keeps only .ttc, .otf and
			// .ttf.
			ToUInt32(AreaName, "*.?t?");
			VisualChild = DateTime.Now;
			StateUnfocused = AreaName;


		}

		/// <summary>
		/// Each non-empty entry of the semicolon-separated list must exist and hold at least one
		/// matching file anywhere beneath it, or ThrowException is called. Each folder gets its own
		/// SharpenData collection.
		/// </summary>
		private void ToUInt32(string PackageVersion, string CanAdd)
		{

			foreach (string folder in PackageVersion.Split(';'))
			{
				if (string.IsNullOrEmpty(folder)) continue;

				if (!System.IO.Directory.Exists(folder))
					FlxMessages.ThrowException(FlxErr.ErrPDFFontFolderDoesntExist, folder);

				DirectoryInfo dirinfo = new DirectoryInfo(folder);
				FileInfo[] fileNames = dirinfo.GetFiles(CanAdd, SearchOption.AllDirectories);
				if (fileNames.Length == 0)
					FlxMessages.ThrowException(FlxErr.ErrEmptyFolder, folder, CanAdd);

				var FontList = new SharpenData();

				foreach (FileInfo file in fileNames)
				{
					// Extension is lowercased first, so .TTF and .ttf are treated alike.
					switch (file.Extension.ToLowerInvariant())
					{
						case ".ttc":
						case ".otf":
						case ".ttf":
							if (!VoidMethod.ContainsKey(file.Name))
							{
								VoidMethod.Add(file.Name, null);
								try
								{
									InitLookup(file.FullName, FontList);
									break;
								}
								catch (Exception ex)
								{
									if (FlexCelTrace.DelegateType)
										FlexCelTrace.AsImage(new FlexCel.Core.TPdfCorruptFontInFontFolderError(ex.Message, file.FullName));
								}
							}
							break;
					}
				}
			}
		}

		/// <summary>
		/// Keeps the stream open while TryAddRule reads the file and its results are indexed, then
		/// closes it.
		/// </summary>
		private void InitLookup(string PingWindow, SharpenData MidName)
		{
			using (FileStream fs = new FileStream(PingWindow, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				MidName.TryAddRule(fs);
				TraceException(PingWindow, MidName);
			}
		}

		/// <summary>
		/// Every family name of every entry NormalizePath yields is mapped to this path, using the
		/// style from AddAsMaster. A later file with the same family and style replaces the earlier
		/// path.
		/// </summary>
		private void TraceException(string ViewBag, SharpenData FoundAsset)
		{
			foreach (XmlDocRenderer fontInfo in SampleWcf2.NormalizePath(FoundAsset))
			{
				foreach (string family in fontInfo.Output)
				{
					AlteredText[StartUndoGroup(family, XmlDocRenderer.AddAsMaster(fontInfo.Creating))] = ViewBag;
				}
			}
		}
	}

	/// <summary>
	/// Value key of a name, a style and a number. Equality compares all three fields: the name by
	/// ordinal string equality and the number with ==.
	/// </summary>
	internal struct RegExNode
	{
		public string GenericTask;
		public FlexCel.Core.TUIFontStyle XmlData2;
		public double FINALLY;

		public RegExNode(string ModifierToken, FlexCel.Core.TUIFontStyle TrueExpression, double QuitMenuItem)
		{
			this.GenericTask = ModifierToken;
			this.XmlData2 = TrueExpression;
			this.FINALLY = QuitMenuItem;
		}

		public override bool Equals(object EditMode)
		{
			if (!(EditMode is RegExNode)) return false;
			RegExNode other = (RegExNode)EditMode;

			return other.GenericTask == GenericTask && XmlData2 == other.XmlData2 && FINALLY == other.FINALLY;
		}

		/// <summary>
		/// A null name contributes 0, and RgbFixture.Uncache combines the three parts, so equal
		/// values give equal hashes.
		/// </summary>
		public override int GetHashCode()
		{
			int hash = ((GenericTask == null) ? 0 : GenericTask.GetHashCode());
			return RgbFixture.Uncache(hash, ((int)XmlData2).GetHashCode(), FINALLY.GetHashCode());
		}

		/// <summary>
		/// Routes through object.Equals, which boxes both values and ends in the Equals override
		/// above.
		/// </summary>
		public static bool operator ==(RegExNode OnceProperties, RegExNode SubCategory)
		{
			return Equals(OnceProperties, SubCategory);
		}

		public static bool operator !=(RegExNode OnceProperties, RegExNode SubCategory)
		{
			return !(OnceProperties == SubCategory);
		}
		/// <summary>
		/// Clears the name, removes only the Italic bit (Bold stays) and sets the number to -1,
		/// changing this value in place.
		/// </summary>
		internal void CtorNullString()
		{
			GenericTask = null;
			XmlData2 &= ~FlexCel.Core.TUIFontStyle.Italic;
			FINALLY = -1;
		}
	}

	internal sealed class AmbrosiaOutput : Dictionary<string, ContentTypes>
	{
		internal System.Collections.Generic.List<string> ClusterDnsJson;

		/// <summary>
		/// Replaces ClusterDnsJson with a new empty list; it stays null until first called, and any
		/// earlier list is dropped.
		/// </summary>
		internal void ReplaceNumber() { ClusterDnsJson = new System.Collections.Generic.List<string>(); }
	}
	#endregion
	#endregion
}
