/*
 * Holds one read-only entry: an integer id, a name, two integer counts, a return kind and a string
 * of type codes, plus settable flags and an optional ConversionAux. Every constructor delegates
 * down to the seven-argument one, which checks the name and sets the base fields, and each longer
 * overload then fills its extra fields. Passes reads the type-code string to find a return kind
 * for an argument position, and AccessToken builds a prefixed name from the flags.
 */
using System;

namespace FlexCel.Core
{
	internal class ChildObject
	{
		private readonly int Keyword;
		private readonly string AllEvents;
		private readonly int GenericWrite;
		private readonly int IsDependency;
		private readonly bool IdleWatch;
		private readonly TFmReturnType CellSize;
		private readonly string LineStrings;
		private readonly bool CachedLength;
		public readonly ConversionAux Grocery;
		public bool NElectrons;
		public bool OpenIdCategory;
		public bool SenderName;


		public int ArrowToken
		{
			get { return Keyword; }
		}

		public string MyAmbrosia
		{
			get { return AllEvents; }
		}

		public int ImageFormats
		{
			get { return GenericWrite; }
		}

		public int ForwardMessage
		{
			get 
			{
                // Under the global v97_2003 setting the stored value is capped, so a stored 255
                // reads as 30. Under any other setting the stored value is returned unchanged.
                if (FlxConsts.Payment == TExcelVersion.v97_2003 && IsDependency > 30) return 30;
				return IsDependency; 
			}
		}

		public bool Matchers
		{
			get { return IdleWatch; }
		}

		public bool DelegateToken
		{
			get { return CachedLength; }
		}

		public string AccessToken
		{
			get
			{

				// SenderName takes precedence over NElectrons: for name X with both set the result
				// is "_xlfn._xlws.X", and with neither set the result is null.
				if (SenderName) return "_xlfn._xlws." + MyAmbrosia;
				if (NElectrons) return "_xlfn." + this.MyAmbrosia;
				return null;
			}
		}

		public TFmReturnType IsDirty
		{
			get { return CellSize; }
		}

		public string EventLog
		{
			get { return LineStrings; }
		}

		/// <summary>
		/// Maps an argument position to a return kind. Positions past the end repeat the last code
		/// ("VA" at position 5 reads A), or, when the string has a "(", cycle through the codes
		/// between "(" and the final character.
		/// </summary>
		public TFmReturnType Passes(int IsPrimaryBlob)
		{
			int ShellMethod = LineStrings.IndexOf("(", StringComparison.Ordinal);
			int WhiteString = LineStrings.Length - 1;

			// A position at or past "(" moves one to the right to skip it, and the last usable
			// index drops by one so the final character is left out.
			if (ShellMethod >= 0 && IsPrimaryBlob >= ShellMethod)
			{
				IsPrimaryBlob++;
				WhiteString--;
			}

			if (IsPrimaryBlob > WhiteString)
			{
				if (ShellMethod < 0) IsPrimaryBlob = LineStrings.Length - 1;
				else
				{
				    // With "VR(AV)", positions 0, 1 and 2 read V, R and A, 3 reads V, 4 wraps to A
				    // and 5 to V. LargeQuart is the size of the repeating group, 2 here.
				    int LargeQuart = LineStrings.Length - ShellMethod - 2;
					IsPrimaryBlob = ShellMethod + 1 + ((IsPrimaryBlob - ShellMethod - 1) % LargeQuart);
				}
			}

            // Only A, R, V and '-' are valid codes; any other character raises an internal error.
            switch (LineStrings[IsPrimaryBlob])
			{
				case 'A': return TFmReturnType.Array;
                case 'R': return TFmReturnType.Ref;
                case 'V': return TFmReturnType.Value;
                case '-': return TFmReturnType.Value;
				default: 
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					return TFmReturnType.Value;
			}
		}

		public ChildObject(int EndTime, string ChunkHeader, int ILRange, int HttpsRequired, bool NumberToReturn, TFmReturnType ExitKind, string DBHost)
		{
			if (ChunkHeader == null) throw new ArgumentNullException("aName");

			this.Keyword = EndTime;
			this.AllEvents = ChunkHeader;
			this.GenericWrite = ILRange;
			this.IsDependency = HttpsRequired;
			// The stored flag is the inverse of the argument, so passing true makes Matchers
			// return false.
			this.IdleWatch = !NumberToReturn;
			this.CellSize = ExitKind;
			this.LineStrings = DBHost;
		}

		public ChildObject(int IsImport, string CustomType, int BsonType, int GrocerySynonym, bool SomeStrings, TFmReturnType SomeOtherValue, string SafePaths, bool ScriptName)
			: this(IsImport, CustomType, BsonType, GrocerySynonym, SomeStrings, SomeOtherValue, SafePaths)
		{
			CachedLength = ScriptName;
		}

		public ChildObject(int Detail, string PublicBlobName, int IntendedFiles, int ParsedFile, bool FontSize, TFmReturnType DataUnitType, string ListName, bool Contacts, ConversionAux Conversation)
			: this(Detail, PublicBlobName, IntendedFiles, ParsedFile, FontSize, DataUnitType, ListName, Contacts)
		{
			Grocery = Conversation;
		}

		/// <summary>
		/// Clears SenderName, so entries built here can only get the shorter "_xlfn." prefix.
		/// </summary>
		public ChildObject(int NotEqual, string InnerException, int NamespaceCount, int CommitSequence, bool IsProcessing, TFmReturnType SubProp, string Expressions, bool SkipPhrases, bool TotalSize) : 
			this(NotEqual, InnerException, NamespaceCount, CommitSequence, IsProcessing, SubProp, Expressions)
		{
			this.NElectrons = SkipPhrases;
			this.OpenIdCategory = TotalSize;
			this.SenderName = false;
		}

		public ChildObject(int FinallyBlock, string ShowLogo, int ConfigLock, int PreferTable, bool CssRule, TFmReturnType DoubleNull, string GlobalId, bool Binary, bool BeginCount, bool SiteUrl) :
			this(FinallyBlock, ShowLogo, ConfigLock, PreferTable, CssRule, DoubleNull, GlobalId)
		{
			this.NElectrons = Binary;
			this.OpenIdCategory = BeginCount;
			this.SenderName = SiteUrl;
		}

		public ChildObject(int FireTimeUtc, string Scores, int LockStatement, int IsByReference, bool SuggestedState, TFmReturnType NuSpec, string IsInNativeCode, ConversionAux DatabaseSchema) : 
			this(FireTimeUtc, Scores, LockStatement, IsByReference, SuggestedState, NuSpec, IsInNativeCode)
		{
			this.Grocery = DatabaseSchema;
		}
	}
}
