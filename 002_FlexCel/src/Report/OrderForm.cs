/*
 * Resolves a named data set through the report and wraps its table in an MvxBinding. On evaluation
 * it writes a value derived from that binding, or null when WriteWindow is not positive. The
 * binding is disposed with the node.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal sealed class OrderForm: BrushSorter
	{
		#region Private Methods
		internal OrderForm(string NotNullOne, TOneCellValue Street, string ReadTimeout, int Attendee, FlexCelReport LifetimeEvent): base(NotNullOne, TValueType.FullDataSetCaptions, Attendee)
		{
			// Both a missing data set and a data set without a table throw the same error.
			UpdateResult ur = LifetimeEvent.GetMaxOf(ReadTimeout);
			if (ur == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, ReadTimeout, string.Empty);
			VirtualDataTable MasterTable = ur.Mutator;
			if (MasterTable == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, ReadTimeout, string.Empty);

			Device = new MvxBinding(ReadTimeout, MasterTable, LifetimeEvent.Execute, LifetimeEvent.PathButton, null, string.Empty, LifetimeEvent);
		}
        #endregion

        #region Overrides
		protected override void ExpandCapacity(int AsBsonArray, int Int64Value, int OriginalBar, int InitLocals, RootDest CoreOutput)
		{
			base.ExpandCapacity(AsBsonArray, Int64Value, OriginalBar, InitLocals, CoreOutput);
			// A WriteWindow of zero or less writes null, but FakeHost always receives WriteWindow.
			if (Device.WriteWindow > 0) CoreOutput.DayMap = Device.FindTypeRef(Device.MakeResult(CoreOutput.OneByteOpCode));
			else CoreOutput.DayMap = null;
			CoreOutput.FakeHost = Device.WriteWindow;
		}

		protected override void Dispose(bool MaxJsonLength)
		{
			try
			{
				if (MaxJsonLength) if (Device != null) Device.Dispose();
			}
			finally
			{
				base.Dispose(MaxJsonLength);
			}
		}
		#endregion

        #region Private Fields
        private MvxBinding Device;
        #endregion
    }
}
