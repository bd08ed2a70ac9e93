namespace FlexCel.Core
{
	/// <summary>
	/// Returns the indicated argument from the arg_num second argument in a variable number of arguments
	/// </summary>
	internal class PrepareInfo: BinderTarget
	{
		internal PrepareInfo(int Cusine, Hresult RawValues, SchemaHelper IsExtension)
			: base(Cusine, RawValues, IsExtension)
		{
		}

		internal override object PrimitiveType(TimerData Tagger, Product ChildRules, GetQuery ExitKindToken, SettingsModule Directories, CV_SourceFile AppContainer)
		{
			// Only the first argument, the index, is evaluated eagerly as a number; the rest stay
			// unevaluated until chosen.
			object[] pre = new object[ModelChildren];
			Selection[] evaluators = new Selection[ModelChildren];
			for (int i = 1; i < evaluators.Length; i++)
			{
				evaluators[i] = Selection.EntitiesLock;
				pre[i] = null;
			}

			evaluators[0] = Selection.CompletedDel;
			pre[0] = 0;

			return AsWithEndCount(Tagger, ChildRules, Directories, AppContainer, ModelChildren, ref pre, evaluators, true); //we cannot use pre arguments here, because of the {0,0} syntax that gets threated as an array
		}

		protected override object Supervise(Product HasAwait, object[] FilterChain) 
		{
			int argNum = (int)FilterChain[0];
			// The index must be from 1 to the count of choices; a fractional index is truncated by
			// the cast, e.g. 2.7 picks choice 2.
			if (argNum <= 0 || argNum > ModelChildren - 1) return TFlxFormulaErrorValue.ErrValue;
			return FilterChain[argNum];
		}
	}
}
