namespace FlexCel.Core
{
	/// <summary>
	/// Immutable node holding a LeaseStatus, an int and a flag. Equality compares all three after
	/// the base check. DefineParam can return this same instance instead of a copy because every
	/// field is readonly.
	/// </summary>
	internal class FnMode: Element
	{
        internal readonly bool EventTypes;
		internal readonly LeaseStatus Authenticators;
		internal readonly int SpinOutHigh;

		internal FnMode(LeaseStatus aConstant, int aExternBook, bool aBuiltIn)
			:base(0)
		{
			Authenticators = aConstant;
			SpinOutHigh = aExternBook;
            EventTypes = aBuiltIn;
		}

		internal override bool MyExCommand(NotFound obj)
		{
			if (!base.MyExCommand(obj)) return false;

			FnMode? antr = obj as FnMode;
			if (antr == null) return false;

            if (antr.EventTypes != EventTypes || antr.SpinOutHigh != SpinOutHigh || antr.Authenticators != Authenticators) return false;

			return true;
		}

		internal override NotFound DefineParam()
		{
			return this;
		}

}
}
