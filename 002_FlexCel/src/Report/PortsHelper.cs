/*
 * Formula-typed report value that sets FlagSealed on the UpdateHelper and then passes evaluation
 * on, unchanged, to the base ReadIndexStats implementation.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class PortsHelper : ReadIndexStats
	{
		internal PortsHelper(string IsBackground, TOneCellValue WrappedMap):
			base(IsBackground, TValueType.Formula, -1)
		{
		}

		protected override void ReadXmlString(int BrushWidth, int SecretLength, int PrecedingQuery, int ContinueLabel, UpdateHelper AgeSpecified)
		{
			AgeSpecified.FlagSealed = true;
			base.ReadXmlString(BrushWidth, SecretLength, PrecedingQuery, ContinueLabel, AgeSpecified);
		}
	}
}
