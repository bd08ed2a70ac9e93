/*
 * Holds a SecureModule and a ConsoleLogger created with default smoothing and interpolation. It
 * also holds an AfterPipeline taken from that logger, which has SetBehaviors called on it during
 * construction.
 */
using System;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Render
{
	internal class FileTable:IDisposable
	{
		#region Variables
		public readonly SecureModule YRepeat;
		private readonly ConsoleLogger FImage;
		public readonly AfterPipeline HeadersIndex;
		#endregion

		#region Constructors
		internal FileTable()
		{
			YRepeat = new SecureModule();

			FImage = ConsoleLogger.HandleTake(FlxConsts.Children, TUISmoothingMode.Default, true, TUIInterpolationMode.Default, TUIColor.Empty, 1, 1);
			HeadersIndex = FImage.OnSeatAssigned();

			HeadersIndex.SetBehaviors();

		}
		#endregion

		#region IDisposable Members

		public void Dispose()
		{
            // HeadersIndex was obtained from FImage, so TraceEvent runs on it before FImage is
            // disposed, and YRepeat goes last.
            HeadersIndex.TraceEvent();
			FImage.Dispose();
			YRepeat.Dispose();
			GC.SuppressFinalize(this);
		}

		#endregion
	}

}
