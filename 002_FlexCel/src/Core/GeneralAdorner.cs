namespace FlexCel.Core
{
	#region Conditional
	internal sealed class GeneralAdorner : ProfilingLevel
	{
		internal GeneralAdorner(int a, MyController b, TwoEndpoint c):
			base(a, b, c, 0, true, false)
		{
		}

		/// <summary>
		/// Evaluates using the shared operator object, with the last flag false.
		/// </summary>
		internal override object FindFieldProps(BlueFunction rdLink, Operator RequestEventStreamId, HeadResponse AngularJs, SpecialsBag DontNotify, GreenFoo JFieldType)
		{
			return Parses(rdLink, RequestEventStreamId, Always.CenterThumb, DontNotify, JFieldType, false);
		}
	}
	#endregion
}
