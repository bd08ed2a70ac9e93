/*
 * Pairs an AttributeType with an optional UIntLogTable. Two instances are equal when both fields
 * are equal, and SetFilePointer builds a deep copy by copying each part with the given argument.
 */
using FlexCel.Core;


namespace FlexCel.Core
{
	internal class CaptureGui
	{
		internal Deleted AttributeType;
		internal TFChunkWriter UIntLogTable;

		public override bool Equals(object ContextType)
		{
			CaptureGui t = ContextType as CaptureGui;
			if (t == null) return false;

			if (!Equals(AttributeType, t.AttributeType)) return false;
			if (!Equals(UIntLogTable, t.UIntLogTable)) return false;

			return true;
		}

		public override int GetHashCode()
		{
			return ReadDirection.Except(AttributeType, UIntLogTable);
		}
		
		internal CaptureGui SetFilePointer(PropertyGetter DisplayTime)
		{
			CaptureGui t = new CaptureGui();
			// AttributeType is used without a null check, so it must be set before copying.
			t.AttributeType = AttributeType.DoAsserts(DisplayTime);
			// A missing UIntLogTable stays null in the copy.
			if (UIntLogTable != null) t.UIntLogTable = UIntLogTable.ReadImage(DisplayTime);
			return t;
		}
	}
}
