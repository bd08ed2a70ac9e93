namespace FlexCel.Core
{
	internal sealed class CompileLess : AdapterFactory
	{
		internal CompileLess(ExitKind ForwardMessage, FakeFile OnErrorHook)
		:base(ForwardMessage, OnErrorHook)
		{}
		/// <summary>
		/// Only double values add to the count; text, booleans, errors and empty values are
		/// skipped, so an error does not stop the count.
		/// </summary>
		protected override object CountFrom(object Plugins, GuidMapping BirthDate)
		{
			if (Plugins is double)
			{
				BirthDate.VNodeEndPoint++;
			}
			return null;
		}

		internal override object CompileStub(MemberBookmark UserId, Comparison OnlyInB, ActionGroups Amounts,
			WithContainer EndColor, ToDoSkill Successor)
		{
			GuidMapping ExprCount = new GuidMapping();
			// A non-null result is an error or early result from the argument walk and is returned
			// in place of the count.
			object CatType = AddResult(UserId, ExprCount, OnlyInB, EndColor, Successor);
			if (CatType != null) return CatType;

			return ExprCount.VNodeEndPoint;
		}
	}
}
