/*
 * Two delete nodes, one for rows and one for columns. When RootModule.ClassKeyword is set, each
 * builds a range at the position it is evaluated at, completes it with two values from its stored
 * range, and passes it to ApplyToAll before the base evaluation.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	#region LookupMode
	internal class LookupMode: ProcSym32
	{
		private readonly TBandType BsonValue;
		internal LookupMode(string UsedNamespaces, TOneCellValue OptionalInt, TBandType PackageVersion): base(UsedNamespaces, TValueType.DeleteRow, -1)
		{
			BsonValue = PackageVersion;
		}

		#region Overrides
		protected override void ToLineRange(int ModelValidator, int CancelAdjust, int FormsService, int IsRuntime, RootModule TestServer)
		{
			if (TestServer.ClassKeyword != null) 
			{
				// The first two int arguments are shifted by one; for example, 4 and 2 give (5,
				// EmptyTemplate, NoGrip, 3). checked makes an int.MaxValue position throw
				// OverflowException instead of wrapping.
				TBandType HideAt = checked(new TBandType(ModelValidator + 1, BsonValue.EmptyTemplate, BsonValue.NoGrip, CancelAdjust + 1));
				TestServer.ClassKeyword.ApplyToAll(HideAt);
			}
			base.ToLineRange(ModelValidator, CancelAdjust, FormsService, IsRuntime, TestServer);
		}
		#endregion
	}
	#endregion

	#region BsonToken
	internal class BsonToken: ProcSym32
	{
		private readonly XmlBamlElement UncheckedState;

		internal BsonToken(string EventHubName, TOneCellValue ArgExpr, XmlBamlElement ImportsClauses)
			: base(EventHubName, TValueType.DeleteCol, -1)
		{
			UncheckedState = ImportsClauses;
		}

		#region Overrides
		protected override void ToLineRange(int OpenTime, int ToolItem, int ExplicitHeight, int IsThreadSafe, RootModule OnDeserialized)
		{
			if (OnDeserialized.ClassKeyword != null) 
			{
				// The order is reversed from LookupMode: with OpenTime 4 and ToolItem 2 this
				// builds (3, EndKey, NumRefires, 5). checked throws on overflow here as well.
				XmlBamlElement UnHideAt = checked(new XmlBamlElement(ToolItem + 1,  UncheckedState.EndKey , UncheckedState.NumRefires , OpenTime + 1 ));
				OnDeserialized.ClassKeyword.ApplyToAll(UnHideAt);
			}
			base.ToLineRange(OpenTime, ToolItem, ExplicitHeight, IsThreadSafe, OnDeserialized);
		}
		#endregion
	}
	#endregion
}
