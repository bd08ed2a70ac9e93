/*
 * Sums the values AddFunction feeds in: AddEdge adds a value only when its flag is set, Unescape
 * ignores its input, and AssertInstance returns the running total with no count or division.
 */
namespace FlexCel.Core
{
	#region StdAdoDelegate
	/// <summary>
	/// A call to a SUM function.
	/// </summary>
	internal class StdAdoDelegate: AddFunction
	{
        internal StdAdoDelegate(int Medium, TParsedTokenKind NavigateToData, TFunctionAndCache AccessorSecond)
            : base(Medium, NavigateToData, AccessorSecond)
		{
		}

		protected override void AddEdge(double ShowPrevious, bool VariableName, ref TValueAndCount Handler)
		{
			if (VariableName) Handler.Value += ShowPrevious;
		}

		protected override void Unescape(long RequestEmail, long LogEvent, ref TValueAndCount AspectRatio, EquatableModel CountChanging)
		{
		}

		protected override object AssertInstance(TValueAndCount TypeArgument)
		{
			return TypeArgument.Value;
		}
	}
	#endregion
}
