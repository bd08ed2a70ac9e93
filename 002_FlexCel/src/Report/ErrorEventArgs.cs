/*
 * Value tagged DeleteCol. When the node has a SomeUtcTime target, it hands GetBaseImage a new
 * ActionGroups placed one past the second argument, copying the other two fields from the
 * constructor's template.
 */
namespace FlexCel.Report
{
	internal class ErrorEventArgs: Model3
	{
		ActionGroups Gen0ItemsCount;

		internal ErrorEventArgs(string Channels, TOneCellValue TrackingCommit, ActionGroups ConnectionMode): base(Channels, TValueType.DeleteCol, -1)
		{
			Gen0ItemsCount = ConnectionMode;
		}

		protected override void ProcessStream(int ButtonText, int ParsedValue, int Claims, int Values2, FieldRVATable Representation)
		{
			if (Representation.SomeUtcTime != null)
			{
				ActionGroups bf = new ActionGroups(ParsedValue + 1, Gen0ItemsCount.FloatProperty, Gen0ItemsCount.IsLifted);
				Representation.SomeUtcTime.GetBaseImage(bf);
			}
			base.ProcessStream(ButtonText, ParsedValue, Claims, Values2, Representation);
		}
	}
}
