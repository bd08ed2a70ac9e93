/*
 * Repeats a text a given number of times. The count is read first, then the text; a count that
 * GetSomeList rejects, or a negative one, ends with an error.
 */
using System.Text;

namespace FlexCel.Core
{
	internal sealed class ServiceControl : CSDemo
	{
		#region Constructors
		internal ServiceControl(OAuthProvider Collection, TrampolineSym RangeStop) : base(2, Collection, RangeStop)
		{
		}
		#endregion

		#region Overrides
		internal override object TryGetType(ChangePassword RemoveDevices, DoubleOps Status, MisfireHandler Paintcan, TEvalState IsDisabled, CodeTimer BoundType)
		{
			object o = RemoveDevices.Reshow(Status, IsDisabled, BoundType);
			if (o is TFlxFormulaErrorValue) return o;

			TFlxFormulaErrorValue err;
			int times;
			if (!NotFound.GetSomeList(o, out times, out err)) return err;
			if (times < 0) return TFlxFormulaErrorValue.ErrValue;

			object st = RemoveDevices.Reshow(Status, IsDisabled, BoundType);
			if (st is TFlxFormulaErrorValue) return st;
			string sst = LogWriter.RemoveHandlers(st);
			// A result longer than 32767 characters is #VALUE!.
			if ((long)sst.Length * times > 32767) return TFlxFormulaErrorValue.ErrValue;

			// The length check before this keeps sst.Length * times within 32767, so the capacity
			// cannot overflow; "ab" repeated 3 times gives "ababab".
			StringBuilder sb = new StringBuilder(sst.Length * times + 1);
			for (int i = 0; i< times; i++) sb.Append(sst);
			return sb.ToString();
		}
		#endregion
	}
}
