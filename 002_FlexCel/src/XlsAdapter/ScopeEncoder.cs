/*
 * Declares four internal enums with fixed numeric values, a struct pairing a string array with an
 * untyped object field, and an interface of five members; nothing here runs on its own.
 */
using FlexCel.Core;
using System.Xml.Schema;

namespace FlexCel.XlsAdapter
{
    #pragma warning disable CS0162 // Unreachable code detected
    #pragma warning disable CS0219 // The variable 'x' is assigned but its value is never used
    #pragma warning disable CS0414 // The private field 'x' is assigned but its value is never used
    #pragma warning disable CS0162 // Unreachable code detected

    /// <summary>
    /// Values are assigned explicitly and jump from 2 to 18, so each member's number stays fixed
    /// even if members are added or reordered.
    /// </summary>
    internal enum ScopeEncoder {
			Gender = 0,
			
			YyNames = 1,

			Thumbnail = 2,

			TargetRole = 18,
			NoCodec = 20,
			CorAppDomain = 24,
			ApiKey = 28,
			LassoPolygon = 32,
			SecureToken = 33,
			ILOnly = 34,
			UriBaseV2 = 35,
			LogStream = 36,
		}
		internal struct TriggerBuilder {
			/// <summary>
			/// A default TriggerBuilder leaves this array null, so readers should check it before
			/// indexing.
			/// </summary>
			public string[] HeaderSize;
			/// <summary>
			/// Typed as object, so any value can be stored here and readers must cast it back.
			/// </summary>
			[Alias("TFormulaOrCellArray")]
			public object ParseButton;
		}
		internal enum _Entities {
			CommentRegex = 0,
			NoPeriod = 1,
			GroupNames = 2,
			RequestScheme = 3,
			ColumnIntProp1 = 4,
		}
		/// <summary>
		/// Numbers 1 through 3 have no member, so casting those integers to this enum gives an
		/// unnamed value.
		/// </summary>
		internal enum UserValidator {
			Outlining = 0,
			TotalFileSize = 4,
			HasChanged = 5,
			NewIn20 = 6,
			Wildcard = 7,
			SearchTexts = 8,
			HttpProxy = 9,
			Verisign = 10,
			CustomMods = 11,
			EmptyDefaults = 12,
			ViewLocator = 13,
			SourceCopy = 14,
			SchedType = 15,
			Infinite = 16,
			LastdayOfMonth = 17,
			MachineName = 18,
			SenderFactory = 19,
			LineStrings = 20,
			BadLength = 21,
		
		}
		internal enum SectionAuto {
			InnerInvoke = 0,
			Dialect = 1,
		}
		internal interface SharpTreeView {
			void Casting(int MaxVersion, int Int64Property, int DelayStatus, bool ClientName);
			int RemoveLeft();
			int GetVirtualPath();
			DestinationBar WriteSingle(int OptionalInt);
			bool InSearch3();
		}

}
