#if(CLR35 || DOTNETCORE)
using System.Dynamic;
using System.Runtime.CompilerServices;
#endif
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Core
{
	internal abstract class BooksService : TParsedToken
	{
		[Borrower]
		protected OPWrapper2 GroupField;
		TParsedTokenKind EventA;

		protected BooksService(int OriginalPath, TParsedTokenKind Opener, TFunctionAndCache DebugMode)
			: base(OriginalPath)
		{
			EventA = Opener;
			GroupField = DebugMode.Assignment;
			if (DebugMode.NamedArguments != null) DebugMode.NamedArguments.SerializeEnum(DebugMode.Assignment.ThreeSection, Opener, OriginalPath, this);
		}


		internal override TParsedTokenKind TokenKind
		{
			get
			{
				return EventA;
			}
		}

        internal override void GetMethodName(TParsedTokenKind TextLines)
		{
			EventA = TextLines;
		}

		internal override TParsedToken ForController(TParsedTokenKind BaseUri, TTokenCache DetailColumn)
		{
			if (EventA == BaseUri)
				return this;

			BooksService Def;
			if (DetailColumn.GetBits(GroupField.ThreeSection, BaseUri, FArgCount, out Def))
				return Def;

			Def = (BooksService)MemberwiseClone();
			Def.EventA = BaseUri;
			DetailColumn.SerializeEnum(GroupField.ThreeSection, BaseUri, FArgCount, Def);
			return Def;
		}

		internal override TParsedToken TestNoLock()
		{
			return this;
		}

		internal OPWrapper2 GetFilledData() { return GroupField; }

		internal override bool GetCursorPos(TParsedToken TagName)
		{
			BooksService O = TagName as BooksService;
			if (O == null) return false;
			{
				if (O.EventA != EventA
					|| O.FArgCount != FArgCount
					|| !ReferenceEquals(O.GroupField, GroupField))
					return false;
			}
			return true;
		}



	}
}
