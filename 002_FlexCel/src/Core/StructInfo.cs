/*
 * Node holding two ints, with IsNotId fixed to OAuthProvider.IgnoredObject. Equality compares both
 * ints after the base check. Evaluating it always yields ErrNA, whatever the inputs.
 */
namespace FlexCel.Core
{
	internal class StructInfo: NotFound
	{
		internal int LogsEnabled;
		internal int Oldval;
		
		internal StructInfo(int aRw, int aCol)
			:base(0)
		{
			LogsEnabled = aRw;
			Oldval = aCol;
		}

		internal override OAuthProvider IsNotId { get { return OAuthProvider.IgnoredObject; } }

		internal override bool MyExCommand(NotFound obj)
		{
			if (!base.MyExCommand(obj)) return false;

			StructInfo? antr = obj as StructInfo;
			if (antr == null) return false;

			if (antr.LogsEnabled != LogsEnabled || antr.Oldval != Oldval) return false;

			return true;
		}

		internal override object TryGetType(ChangePassword ctx, DoubleOps wb, MisfireHandler workingCell, TEvalState throwOnError, CodeTimer enableIterations)
		{
			return TFlxFormulaErrorValue.ErrNA;
		}
	}
}
