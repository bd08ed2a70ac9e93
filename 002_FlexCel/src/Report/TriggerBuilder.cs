using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace FlexCel.Report
{
	#region #BEGIN UNSUPPORTED
#if(COREFX)
	using Color = System.Windows.Media.Color;
#endif
	#endregion #END UNSUPPORTED

	internal class TriggerBuilder: IDisposable
	{
		internal TOneCellValue[] ToolbarBottom;
		internal int PostIncrement;
		internal TOneCellValue[] InChar;

		#region IDisposable Members

		public void Dispose()
		{
			if (ToolbarBottom != null) foreach(TOneCellValue t in ToolbarBottom) if (t != null) t.Dispose();
			if (InChar != null) foreach(TOneCellValue t in InChar) if (t != null) t.Dispose();

			GC.SuppressFinalize(this);
        }

		#endregion
    }
}
