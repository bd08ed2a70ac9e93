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
		TracedNode EventA;

		protected BooksService(int OriginalPath, TracedNode Opener, AuthorityFake DebugMode)
			: base(OriginalPath)
		{
			EventA = Opener;
			GroupField = DebugMode.Assignment;
			if (DebugMode.NamedArguments != null) DebugMode.NamedArguments.SerializeEnum(DebugMode.Assignment.ThreeSection, Opener, OriginalPath, this);
		}


		internal override TracedNode CheckpointData
		{
			get
			{
				return EventA;
			}
		}

        internal override void GetMethodName(TracedNode TextLines)
		{
			EventA = TextLines;
		}

		internal override TParsedToken ForController(TracedNode BaseUri, CustomNonce DetailColumn)
		{
			if (EventA == BaseUri)
				return this;

			BooksService Def;
			if (DetailColumn.GetBits(GroupField.ThreeSection, BaseUri, Unmanaged, out Def))
				return Def;

			Def = (BooksService)MemberwiseClone();
			Def.EventA = BaseUri;
			DetailColumn.SerializeEnum(GroupField.ThreeSection, BaseUri, Unmanaged, Def);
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
					|| O.Unmanaged != Unmanaged
					|| !ReferenceEquals(O.GroupField, GroupField))
					return false;
			}
			return true;
		}



	}
}
