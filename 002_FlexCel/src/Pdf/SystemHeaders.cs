/*
 * Base class for annotations: holds the annotation's rectangle and two object numbers, and writes
 * the parts that every annotation shares. Callers first run FinalizeResult to fix DisposeMe, then
 * the subclass's CalculateJDate. That method opens the object with TraceWindow, adds its own keys
 * and finishes with EncryptWith. TraceWindow reserves a second number for the appearance stream,
 * and EncryptWith writes that stream as a separate object after closing the annotation.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal abstract class SystemHeaders : TypeDefTable
	{
		#region Variables
		/// <summary>
		/// Object number of the annotation itself, set by FinalizeResult and returned by the
		/// subclasses.
		/// </summary>
		internal int DisposeMe;
        /// <summary>
        /// Object number of the appearance stream, taken inside TraceWindow.
        /// </summary>
        internal int CtorInfo;

        internal double CodeWScope;
        internal double SegCod;
        internal double CaretOpacity;
        internal double Interactivity;
		#endregion

		internal abstract void CalculateJDate(BaseSource ThrowError, AnyActionMatch VimBuffer, OneRowTable OriginalEvent);
		protected SystemHeaders(double SourceCount, double IsRetargetable, double GuidProperty, double IsGuid)
		{
			CodeWScope = SourceCount;
			SegCod = IsRetargetable;
			CaretOpacity = GuidProperty;
			Interactivity = IsGuid;
		}

		internal virtual int FinalizeResult(AnyActionMatch Pooled)
		{
			DisposeMe = Pooled.PeekUpperChar();
			return DisposeMe;
		}

		protected void TraceWindow(BaseSource Neighborhood, AnyActionMatch ClientType)
		{
			TagController.UploadTextFile(ClientType, Neighborhood, DisposeMe);
			RunAsPrompt(Neighborhood);
			ToNative(Neighborhood, TPdfToken.TypeName, TPdfToken.AnnotName);

			// Rect is a TUIRectangle built from the four constructor values and written by its
			// Left, Top, Right and Bottom.
			StopService(Neighborhood, TPdfToken.RectName, PairingHeap.UnaryOperator(new TUIRectangle(CodeWScope, SegCod, CaretOpacity, Interactivity), true));

			DateTime DateCreated = AuthModule.HandleSort();
			StopService(Neighborhood, TPdfToken.MName, AuthModule.GetDefault(DateCreated));

		    // F 4 is the PDF Print flag, so the annotation is kept when the page is printed.
		    GetLeaseId(Neighborhood, TPdfToken.FName, 4);
			ToNative(Neighborhood, TPdfToken.BorderName, TPdfToken.Border0);
            ParseCRegTest(Neighborhood, ClientType);
		}

		protected void EncryptWith(BaseSource OperationState, AnyActionMatch InputStream)
		{
			IsNegative(OperationState);
			TagController.IsInvocable(OperationState);
            AsInt64Test(OperationState, InputStream);
		}

		#region Private Methods
		private void AsInt64Test(BaseSource ServiceType, AnyActionMatch Object1)
		{
			TagController.UploadTextFile(Object1, ServiceType, CtorInfo);
			RunAsPrompt(ServiceType);

            GetLeaseId(ServiceType, TPdfToken.LengthName, 0);
			ToNative(ServiceType, TPdfToken.TypeName, TPdfToken.XObjectName);
			ToNative(ServiceType, TPdfToken.SubtypeName, TPdfToken.FormName);

			// BBox is written from Left, Top, Width and Height of a rectangle anchored at 0,0 with
			// the last two constructor values.
			StopService(ServiceType, TPdfToken.BBoxName, PairingHeap.GetLCID(new TUIRectangle(0, 0, CaretOpacity, Interactivity), true));

			IsNegative(ServiceType);

            KVPair.StartingWith(ServiceType);
			KVPair.PrintVersion(ServiceType);

			TagController.IsInvocable(ServiceType);
		}

        private void ParseCRegTest(BaseSource HasIntent, AnyActionMatch SyncingFolder)
        {
            CtorInfo = SyncingFolder.PeekUpperChar();
            BoxedDateTime.SetStartMode(HasIntent, TPdfTokens.GetString(TPdfToken.APName));
            RunAsPrompt(HasIntent);
            StopService(HasIntent, TPdfToken.NName, TagController.SwitchOverBool(CtorInfo));
            IsNegative(HasIntent);
        }
		#endregion
	}
}
