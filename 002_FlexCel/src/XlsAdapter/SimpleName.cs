/*
 * Byte codes grouped into numeric constants and range or set predicates. Most predicates accept
 * one value in three forms: the value itself, the value plus 32 and the value plus 64. TestEq1
 * combines twelve of these sets, and GetNestedType folds the two upper forms down by 64 or 32
 * before testing a fixed list.
 */
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;

#pragma warning disable 1591
#pragma warning disable 0078

namespace FlexCel.XlsAdapter
{
    internal static class SimpleName
    {
        #region Culture tokens
		internal const int StateError=1;
		internal const int OuterIndent=2;
		internal const int Pseudo=22;
		internal const int TheRights=23;
		internal const int EnqueuedKeys=25;
		internal const int BufferStream=26;
		internal const int CSByte=27;
		internal const int TimeDefault=28;
		internal const int EventId0=29;
		internal const int EagerMapTypes=30;
		internal const int CommonWeb=31;
		internal const int NameBytes=38;
		internal const int ModulusRole=39;
		internal const int MaxJsonLength=40;
		internal const int ScopeDocument=41;
		internal const int FixedYear=46;
		internal const int CancelledLock=47;

		/// <summary>
		/// Pairs here share values: ScssOption and DataFormat are both 6, TheContent and Pack2 are
		/// both 2, and DefaultExpr and Locator are both -2.
		/// </summary>
		internal const int ScssOption=6;
		internal const int DataFormat=6;
		internal const int TheContent=2;
		internal const int Pack2=2;
		internal const int DefaultExpr=-2;
		internal const int Locator=-2;

		/// <summary>
		/// Both bounds are inclusive: 3 to 17 here, 18 to 21 in Protect.
		/// </summary>
		internal static bool Macroexpand(byte FamilyName)
        {
			return FamilyName >= 3 && FamilyName <= 17;
        }

		internal static bool Protect(byte OpenCount)
        {
			return OpenCount >= 18 && OpenCount <= 21;
        }

		/// <summary>
		/// Each accepted value is 33 plus 0, 32 or 64; the predicates below follow the same pattern
		/// with their own base.
		/// </summary>
		internal static bool OpenCreate(byte OrderItem)
        {
			return OrderItem == 33 || OrderItem == 65 || OrderItem == 97;
        }

		internal static bool CacheFileInfo(byte LastEventId)
        {
			return LastEventId == 34 || LastEventId == 66 || LastEventId == 98;
        }

		internal static bool ToDefinition(byte CallZone)
        {
			return CallZone == 32 || CallZone == 64 || CallZone == 96;
        }

		internal static bool DecodeCookie(byte FavoriteTeams)
        {
			return FavoriteTeams == 35 || FavoriteTeams == 67 || FavoriteTeams == 99;
        }

		internal static bool ToMemberGetter(byte EndRegexType)
        {
			return EndRegexType == 36 || EndRegexType == 68 || EndRegexType == 100;
        }

		internal static bool TryParseDate(byte SomeProperty)
        {
			return SomeProperty == 37 || SomeProperty == 69 || SomeProperty == 101;
        }

		internal static bool VisitGetItem(byte Verifier)
        {
			return Verifier == 42 || Verifier == 74 || Verifier == 106;
        }

		internal static bool CheckExponent(byte TypeInstance)
        {
			return TypeInstance == 43 || TypeInstance == 75 || TypeInstance == 107;
        }

		internal static bool VariadicArgs3d(byte ServiceClient)
        {
			return ServiceClient == 44 || ServiceClient == 76 || ServiceClient == 108;
        }

		internal static bool HtmlEncode(byte LChevronToken)
        {
			return LChevronToken == 45 || LChevronToken == 77 || LChevronToken == 109;
        }

		internal static bool AddAfterStart(byte NotLike)
        {
			return NotLike == 57 || NotLike == 89 || NotLike == 121;
        }

		internal static bool IfDelete(byte Secondaries)
        {
			return Secondaries == 58 || Secondaries == 90 || Secondaries == 122;
        }

		internal static bool TestOutMerge(byte KeysAsStrings)
        {
			return KeysAsStrings == 59 || KeysAsStrings == 91 || KeysAsStrings == 123;
        }

		internal static bool ParsePageRange(byte TimeReporter)
        {
			return TimeReporter == 60 || TimeReporter == 92 || TimeReporter == 124;
        }

		internal static bool BaseImplements(byte SecondId)
        {
			return SecondId == 61 || SecondId == 93 || SecondId == 125;
        }

		/// <summary>
		/// True for 35 to 37, 42 to 45 and 57 to 61, and for the same values plus 32 or 64. The
		/// sets of ToDefinition, OpenCreate and CacheFileInfo are not included.
		/// </summary>
		internal static bool TestEq1(byte MaxVersion)
        {
			return DecodeCookie(MaxVersion) || ToMemberGetter(MaxVersion) || TryParseDate(MaxVersion) || VisitGetItem(MaxVersion)|| CheckExponent(MaxVersion) || VariadicArgs3d(MaxVersion) || HtmlEncode(MaxVersion) || AddAfterStart(MaxVersion) || IfDelete(MaxVersion) || TestOutMerge(MaxVersion) || ParsePageRange(MaxVersion) || BaseImplements(MaxVersion);
        }

		internal static bool GetNestedType(byte StateMachine)
        {
			// Values 96 to 125 drop by 64 and values 64 to 93 drop by 32, so 100 and 68 both
			// become 36. The values 94, 95 and anything above 125 are tested unchanged.
			if (StateMachine >= 96 && StateMachine <= 125) StateMachine = (byte)(StateMachine - 64);
			else if (StateMachine >= 64 && StateMachine <= 93) StateMachine = (byte)(StateMachine - 32);

			// Unlike TestEq1, this also accepts 32, 64 and 96: for example, 96 folds to 32 and
			// returns true, while 65 folds to 33 and returns false.
			return StateMachine == 32 || (StateMachine >= 35 && StateMachine <= 37) || (StateMachine >= 42 && StateMachine <= 45) || (StateMachine >= 57 && StateMachine <= 61);
		}
        #endregion
    }
}
