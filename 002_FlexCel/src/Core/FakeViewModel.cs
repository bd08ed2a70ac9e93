using System;
namespace FlexCel.Core
{
	/// <summary>
	/// Parameter token with its value already bound. SparkleShare.MinimumMaximum makes one when the
	/// values it is given hold the name; the value is then evaluated instead of being looked up.
	/// </summary>
	[Alias("TFormulaValue")]
	internal sealed class FakeViewModel: NormHiLoKey
	{
		[Alias("TFormulaValue")]
		private readonly object FValue;

		internal FakeViewModel(string name, object value): base(name)
		{
			FValue = value;
		}

		internal override object Evaluate(TParsedTokenList token, TFormulaCellContext context, TRangeAggregator stack, TEvalState ranges, TEvaluationId watcher)
		{
			return NormHiLoKey.FindTypeMapFor(context, stack, ranges, watcher, FValue);
		}

		internal override object ReadResolution(TParsedTokenList token, TFormulaCellContext context, TEvalState ranges, TEvaluationId watcher)
		{
			return SetSortMode(context, FValue);
		}

		/// <summary>
		/// Bound values are compared by reference, so equal-looking values in different objects
		/// differ.
		/// </summary>
		internal override bool GetCursorPos(TParsedToken other)
		{
			if (!base.GetCursorPos(other)) return false;
			FakeViewModel token = other as FakeViewModel;
			if (token == null) return false;
			return ReferenceEquals(token.FValue, FValue);
		}

		internal override TParsedTokenKind CommandNames
		{
			get {return TParsedTokenKind.LambdaParamUse2;}
		}

		internal override TParsedTokenKind CacheManager
		{
			get {return TParsedTokenKind.LambdaParamUse2;}
		}

		internal override TParsedToken TestNoLock()
		{
			return new FakeViewModel(TheServices, FValue);
		}
	}
}
