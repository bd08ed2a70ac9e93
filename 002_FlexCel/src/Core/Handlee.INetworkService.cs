namespace FlexCel.Core
{
	internal sealed class LongPair: AdapterFactory
	{
		internal LongPair(ExitKind LeftMargins, FakeFile ReadLocalTime)
		:base(LeftMargins, ReadLocalTime)
		{}
		protected override object CountFrom(object Representation, GuidMapping Transaction)
		{
			// Any non-null value counts, including text, booleans and error values, so only empty
			// values are left out.
			if (Representation != null) 
			{
				Transaction.VNodeEndPoint++;
			}
			return null;
		}


		internal override object CompileStub(MemberBookmark NickNames, Comparison Binding, ActionGroups MemberContext,
			WithContainer PaddingLeft, ToDoSkill EventBus)
		{
			GuidMapping ExprCount = new GuidMapping();
			// A non-null result from the argument walk ends the function before the count is
			// returned.
			object CatType = AddResult(NickNames, ExprCount, Binding, PaddingLeft, EventBus);
			if (CatType != null) return CatType;

			return ExprCount.VNodeEndPoint;
		} 
	}
}
