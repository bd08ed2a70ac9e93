#if(CLR35 || DOTNETCORE)
using System.Dynamic;
using System.Runtime.CompilerServices;
#endif
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Core
{
	internal abstract class BooksService : StatusCode
	{
		[Borrower]
		protected OPWrapper2 GroupField;
		MouseLLHook EventA;

		protected BooksService(int OriginalPath, MouseLLHook Opener, ThreadScope DebugMode)
			: base(OriginalPath)
		{
			EventA = Opener;
			GroupField = DebugMode.Assignment;
			if (DebugMode.NamedArguments != null) DebugMode.NamedArguments.SerializeEnum(DebugMode.Assignment.ThreeSection, Opener, OriginalPath, this);
		}


		internal override MouseLLHook OptionIndex
		{
			get
			{
				return EventA;
			}
		}

        internal override void GetMethodName(MouseLLHook TextLines)
		{
			EventA = TextLines;
		}

		internal override StatusCode WriteType(MouseLLHook BaseUri, OperationType DetailColumn)
		{
			if (EventA == BaseUri)
				return this;

			BooksService Def;
			if (DetailColumn.GetBits(GroupField.ThreeSection, BaseUri, FakeControl, out Def))
				return Def;

			Def = (BooksService)MemberwiseClone();
			Def.EventA = BaseUri;
			DetailColumn.SerializeEnum(GroupField.ThreeSection, BaseUri, FakeControl, Def);
			return Def;
		}

		internal override StatusCode HighlightUpTo()
		{
			return this;
		}

		internal OPWrapper2 GetFilledData() { return GroupField; }

		internal override bool InvocableRule2(StatusCode TagName)
		{
			BooksService O = TagName as BooksService;
			if (O == null) return false;
			{
				if (O.EventA != EventA
					|| O.FakeControl != FakeControl
					|| !ReferenceEquals(O.GroupField, GroupField))
					return false;
			}
			return true;
		}



	}
}
