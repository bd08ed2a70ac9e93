/*
 * A node type built on ArrayRangeNode whose non-literal lookups both use the fixed
 * ListLayoutAuto.Batch setting and whose QueueId is always true. Incoming values pass through
 * PushComments and JobsResumed on construction and again in AddLocations. HighlightUpTo copies the
 * node as another ActionJackson, while GetUsedMethods returns a plain ArrayRangeNode.
 */
namespace FlexCel.Core
{
	internal sealed class ActionJackson: ArrayRangeNode
	{
		internal ActionJackson(MouseLLHook StartPosition, int Occupied, int IsStaticCall, bool SetIsSpecified, bool NestedSource,  ListLayoutAuto HasParams):
			base(StartPosition, PushComments(Occupied, SetIsSpecified, HasParams), JobsResumed(IsStaticCall, NestedSource, HasParams), SetIsSpecified, NestedSource)
		{
		}
		
		
		/// <summary>
		/// When IsLiteral is false, the three integer arguments are summed into one value for
		/// FindMethod and SourceFile is ignored: Person 3, DynInitHelper 4 and HasLoadError 0 give
		/// FindMethod(7, Batch). GetStackTrace below does the same with VisitBinding.
		/// </summary>
		internal override int InState(int Person, bool IsLiteral, bool SourceFile, int DynInitHelper, int HasLoadError)
		{
			if (IsLiteral) return base.InState(Person, IsLiteral, SourceFile, DynInitHelper, HasLoadError);
			return FindMethod(Person + DynInitHelper + HasLoadError, ListLayoutAuto.Batch);
		}

		internal override int GetStackTrace(int DefaultCursor, bool BehaviorId, bool ServiceTypes, int Restore, int SelectLambda)
		{
			if (BehaviorId) return base.GetStackTrace(DefaultCursor, BehaviorId, ServiceTypes, Restore, SelectLambda);
			return VisitBinding(DefaultCursor + Restore + SelectLambda, ListLayoutAuto.Batch);
		}

		internal override bool QueueId
		{
			get
			{
				return true;
			}
		}

		internal override void CSharpName()
		{
			// A true ShowStores() result leaves Doubleclick as it is; otherwise its enum value
			// moves down by two, with no check that the result is a defined member.
			if (ShowStores()) return;
			Doubleclick = (MouseLLHook)((int)Doubleclick - 2);
		}

		internal override HardEncoder GetUsedMethods(int StockCount, int ParentContext, ListLayoutAuto IsCached)
		{
			int[] Locations = {(int)OptionIndex, 36,44};
            // Only the low byte of OptionIndex is kept, then 8 is taken off (36 - 44): a value of
            // 300 keeps byte 44 and yields 36.
            int ret0 = (byte)Locations[0] + Locations[1] - Locations[2];
			int ret1 = LocationPrompt? Shutdown: FindMethod(Shutdown + StockCount, IsCached);
			int ret2 = Paths? HexInteger: VisitBinding(HexInteger + ParentContext, IsCached);
			// The result is a plain ArrayRangeNode, so none of these overrides apply to it.
			return new ArrayRangeNode((MouseLLHook) ret0, ret1, (short) ret2 , LocationPrompt, Paths);
			
		}

		internal override void AddLocations(int MapBsonArrayTo, int IsUnsafe, ListLayoutAuto Groups)
		{
			// Each value is shifted only when its own flag is false, so a set LocationPrompt or
			// Paths keeps that value fixed.
			if (!LocationPrompt)
			{
				Shutdown = PushComments(Shutdown + MapBsonArrayTo, LocationPrompt, Groups);
			}
			if (!Paths)
			{
				HexInteger = (short)JobsResumed(HexInteger + IsUnsafe, Paths, Groups);
			}
		}
		
		internal override StatusCode HighlightUpTo()
		{
			return new ActionJackson(Doubleclick, Shutdown, HexInteger, LocationPrompt, Paths, ListLayoutAuto.Batch);
		}

	
	}
		
}
