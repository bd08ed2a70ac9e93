/*
 * Maps the view records in LogEnabled to and from a TSheetView. The view type comes from a flag in
 * the CompiledRegex record and the PageBreakView bit, and the zooms come from EndEventNumber and
 * CompiledRegex. MakePhoneCall writes everything back, creating CompiledRegex and PasswordKey when
 * absent and storing in PasswordKey the zoom of the chosen view, with 0 replaced by a fallback.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal abstract partial class MetadataSystem
	{
        internal TSheetView TestParam()
		{
			TSheetViewType viewType = DecompileNodes();
			int normalZoom = this.LogEnabled.EndEventNumber.FirstSegment;
			int pageBreakZoom = this.LogEnabled.EndEventNumber.TheString2;
			bool showFormulas = true;
			bool showRulers = true;
		    // Without a CompiledRegex record both flags default to true and the page-layout zoom
		    // to 0.
		    int pageLayoutZoom = 0;
			
			if (this.LogEnabled.CompiledRegex != null) 
			{
				showFormulas = this.LogEnabled.CompiledRegex.Member4;
				showRulers = this.LogEnabled.CompiledRegex.FavoriteNumber;
				pageLayoutZoom = this.LogEnabled.CompiledRegex.RemoteTrim;
			}

			return new TSheetView(viewType, showFormulas, showRulers, normalZoom, pageLayoutZoom, pageBreakZoom);
		}

        private TSheetViewType DecompileNodes()
		{
			TSheetViewType ret = TSheetViewType.Normal;

			if (this.LogEnabled.CompiledRegex != null && this.LogEnabled.CompiledRegex.ColorReference)
			{
				ret = TSheetViewType.PageLayout;
			}

			// This check runs after the page-layout one, so PageBreakView wins when both are set.
			if ((this.LogEnabled.EndEventNumber.DoubleNull & TSheetOptions.PageBreakView) != 0)
			{
				ret = TSheetViewType.PageBreakPreview;
			}


			return ret;
		}

        internal void MakePhoneCall(TSheetView FilterChain)
		{
			// A null view leaves every record unchanged.
			if (FilterChain == null) return;


			if (this.LogEnabled.CompiledRegex == null) 
				this.LogEnabled.CompiledRegex = new FlexCel.Core.ProgressRing(FilterChain.ZoomPageLayout, FilterChain.ViewType == TSheetViewType.PageLayout, FilterChain.ShowRulers, FilterChain.ShowWhitespace);
			else
			{
				this.LogEnabled.CompiledRegex.RemoteTrim = FilterChain.ZoomPageLayout;
				this.LogEnabled.CompiledRegex.ColorReference = FilterChain.ViewType == TSheetViewType.PageLayout;
				this.LogEnabled.CompiledRegex.FavoriteNumber = FilterChain.ShowRulers;
				this.LogEnabled.CompiledRegex.Member4 = FilterChain.ShowWhitespace;
			}

			this.LogEnabled.EndEventNumber.FirstSegment = FilterChain.ZoomNormal;
			this.LogEnabled.EndEventNumber.TheString2 = FilterChain.ZoomPageBreakPreview;
			// PasswordKey is created before the switch because each case writes its CustomType.
			if (this.LogEnabled.PasswordKey == null) this.LogEnabled.PasswordKey = new ResultPair(100);

			// Only the three listed view types change the flag and the stored zoom; any other
			// value leaves both as they were.
			switch (FilterChain.ViewType)
			{
				case TSheetViewType.Normal:
					this.LogEnabled.EndEventNumber.CancelAdjust &= ~(ushort)TSheetOptions.PageBreakView;
					this.LogEnabled.PasswordKey.CustomType = TestDownload(FilterChain.ZoomNormal, 100);
					break;
				case TSheetViewType.PageLayout:
					this.LogEnabled.EndEventNumber.CancelAdjust &= ~(ushort)TSheetOptions.PageBreakView;
					this.LogEnabled.PasswordKey.CustomType = TestDownload(FilterChain.ZoomPageLayout, 100);
					break;
				case TSheetViewType.PageBreakPreview:
					this.LogEnabled.EndEventNumber.CancelAdjust |= (ushort)TSheetOptions.PageBreakView;
					// Example: ZoomPageBreakPreview 0 stores 60 and sets the PageBreakView bit;
					// ZoomPageBreakPreview 80 stores 80.
					this.LogEnabled.PasswordKey.CustomType = TestDownload(FilterChain.ZoomPageBreakPreview, 60);
					break;
			}
		}

		/// <summary>
		/// The fallback is used only for exactly 0; negative values are returned unchanged.
		/// </summary>
		private int TestDownload(int Calendarname, int WasSuccessful)
		{
			if (Calendarname == 0) return WasSuccessful;
			return Calendarname;
		}
	}
}
