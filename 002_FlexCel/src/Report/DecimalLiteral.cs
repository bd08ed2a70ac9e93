/*
 * An HTML-typed value that, on each evaluation, writes the output mode chosen at construction onto
 * the result table and then hands off to the base evaluation.
 */
namespace FlexCel.Report
{
	internal class DecimalLiteral : Model3
    {
		 MvxFullBinding FullOutput;
		
		internal DecimalLiteral(string GroupKeyword, TOneCellValue EndTagEvent, bool IsCompleted):
			base(GroupKeyword, TValueType.Html)
		{
			if (IsCompleted) 
				FullOutput = MvxFullBinding.StreamsStream;
			else
				FullOutput = MvxFullBinding.OpBytes;
		}

		protected override void ProcessStream(int Signature, int Construct, int ClusterBlock, int ExprItng, FieldRVATable Humidity)
		{
			Humidity.Oldest = FullOutput;

			base.ProcessStream (Signature, Construct, ClusterBlock, ExprItng, Humidity);
		}

	}
}
