/*
 * Wraps a ChangePassword that may be null, together with a flag, and treats null as empty:
 * AllowedMethods reports true, SetData does nothing and AsString returns an empty string. Offset
 * builds a new wrapper from the DeleteTeam result after CompileSass.ExitThread adjusts it, keeping
 * the flag.
 */
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.XlsAdapter
{
	internal class StringBuffer
	{
		public readonly FlexCel.Core.ChangePassword FnDo11;
		public readonly bool AuthorityType;

		public StringBuffer(FlexCel.Core.ChangePassword RawDocuments, bool TargetPort)
		{
			FnDo11 = RawDocuments;
			AuthorityType = TargetPort;
		}

        public bool AllowedMethods
        {
            // Also true when PostComments is zero, not only when nothing is held.
            get { return FnDo11 == null || FnDo11.PostComments == 0; }
        }

		public StringBuffer Offset(MvxImageCache CountryType, int PreviousPath, int NetworkWrites, TXlsCellRange AllAfter)
		{
			FlexCel.Core.ChangePassword c = null;
			if (FnDo11 != null)
			{
				c = FnDo11.DeleteTeam();
				// Only the new object is passed to ExitThread; this instance's FnDo11 is not
				// changed here.
				CompileSass.ExitThread(c, AllAfter, -1, -1, 0, 0, PreviousPath, NetworkWrites, CountryType, true, null);
			}
			return new StringBuffer(c, AuthorityType);
		}

		public void UpdateReferences(MvxImageCache VisualTop)
		{
			CompileSass.OnAnyFailure(FnDo11, VisualTop);
		}

		public void ArrangeReferences(GcStats SafeMode)
		{
			CompileSass.RoundUp(FnDo11, SafeMode);
		}

		public void SetData(string ServiceUris, string BuiltInClient)
		{
			if (FnDo11 != null) FnDo11.SetData(ServiceUris, BuiltInClient);
		}

		public string AsString(TChartFontIndexRecord TopFrames)
		{
			if (FnDo11 == null) return "";
			return ToolBoxWidget.ReadBlob(FnDo11, 0, 0, TopFrames, TopFrames.ScanInterval, FlxConsts.Max_FormulaStringConstant, false, false, false, false, ProductsModule.DefaultCodecs);
		}
	}
}
