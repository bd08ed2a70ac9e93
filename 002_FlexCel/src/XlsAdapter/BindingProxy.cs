/*
 * Holds a set of options, including a nested Base64Helpers, and copies them; copying and updating
 * the effect use the same BaseEffect helpers as the nested type.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class BindingProxy 
	{

		
		internal long Scrollable;
		internal bool Reordering;
		internal Base64Helpers Direct;
		internal bool AllToDoItems;
		internal long? OutputPolicy;
		internal TObjectProperties InsertionIndex;
		internal TableOperators CneHasValue;
		public BaseEffect EventAddition;	

		/// <summary>
		/// Value fields and the nullable long are copied as they are; the three reference members
		/// are copied only when not null, each through its own copy method, so a null stays null in
		/// the copy.
		/// </summary>
		internal BindingProxy MoveCaretDown1()
		{
			BindingProxy rt = new BindingProxy();
			rt.Scrollable = Scrollable;
			rt.Reordering =  Reordering;
			if (Direct != null) rt.Direct = Direct.MaybeBox();
			rt.AllToDoItems = AllToDoItems;
			rt.OutputPolicy = OutputPolicy;
			if (InsertionIndex != null) rt.InsertionIndex = (TObjectProperties)InsertionIndex.Clone();
			if (CneHasValue != null) rt.CneHasValue = CneHasValue.MAsync();
			rt.EventAddition = BaseEffect.AsyncMethod(EventAddition);
			return rt;
		}
	
		
		
		internal void VolatileRead(LeafReal80 Counter8)
		{
			BaseEffect.CreateAndMap(ref EventAddition, Counter8);	
		}
		

	}
}
