/*
 * Accumulates the size of a line built from successive text runs. Each RedirectToUrl call measures
 * one string, either with the default font or with a font derived from a TFlxFont. It adds the
 * width to a running total and keeps the tallest height seen. TestCommon and ToResult read the
 * totals once all runs are added.
 */
namespace FlexCel.Render
{
	using System;
	using FlexCel.Core;

	internal class HostMetaProxy : ScriptServices
	{
		private FlexCel.Core.TTextAndUnicodeInfo DataSlot;
		private IFlxGraphics Receiver;
        private FlexCel.Core.TUIFont RightMargin;
        private UshortParser MHWNDSource;
		
		private double PreviewPlace;

		private double TagExpr;
		private double Scientific;
		private double XmlSerializer;
		
		/// <summary>
		/// Largest and smallest RunInsertTest values over the styled runs. Both start at zero, so
		/// the first stays at zero or above and the second at zero or below.
		/// </summary>
		private double Timestamps;
		private double ReceiveBuffer;


        public HostMetaProxy(FlexCel.Core.TTextAndUnicodeInfo Mapped3, IFlxGraphics ILRanges, FlexCel.Core.TUIFont FileReader, UshortParser GitCommitId, double CartSuppliers, double UseInlinePath)
		{
			DataSlot = Mapped3;
			Receiver = ILRanges;
			RightMargin = FileReader;
			MHWNDSource = GitCommitId;
			PreviewPlace = CartSuppliers;
			TagExpr = UseInlinePath;
		}


		public void RedirectToUrl(string AddNewLines, TFlxFont HasScopes)
		{
			// Reading order comes from the text info given at construction, not from the string.
			FlexCel.Core.TTextAndUnicodeInfo teui = new FlexCel.Core.TTextAndUnicodeInfo((TRichString)AddNewLines, DataSlot.DefinedReadingOrder());
			if (HasScopes == null)
			{
				TUISize S = Receiver.MeasureStringEmptyHasHeight(teui, RightMargin, null);
				Scientific += S.Width;
				XmlSerializer = Math.Max(XmlSerializer, S.Height);
			}
			else
			{
				SimpleJob1 sscr = new SimpleJob1(HasScopes.Style);
				// The derived font is requested with TagExpr multiplied by the SystemFilename
				// value of the style helper.
				TUIFont FileLocations = MHWNDSource.TestTwoInts(HasScopes, TagExpr * sscr.SystemFilename);
				GetMaster(Receiver, ref Timestamps, ref ReceiveBuffer, ref sscr, FileLocations);

				TUISize S = Receiver.MeasureStringEmptyHasHeight(teui, FileLocations, null);
				Scientific += S.Width;
				// Subtracting ReceiveBuffer, which is zero or negative, adds the deepest negative
				// offset seen so far to the height.
				XmlSerializer = Math.Max(XmlSerializer, S.Height - ReceiveBuffer);
				// PreviewPlace starts at the constructor value and only ever grows.
				PreviewPlace = Math.Max(PreviewPlace, Receiver.FontDescent(FileLocations) + sscr.RunInsertTest(Receiver, FileLocations));
			}
		}

		private static void GetMaster(IFlxGraphics ImageUrl, ref double HasAutoIncPK, ref double CorValue, ref SimpleJob1 WebMethod, TUIFont HmacLength)
		{
			// Widens the running range of offsets in place through the ref arguments.
			double Tm = WebMethod.RunInsertTest(ImageUrl, HmacLength);
			if (Tm > HasAutoIncPK) HasAutoIncPK = Tm;
			if (Tm < CorValue) CorValue = Tm;
		}

		/// <summary>
		/// The height adds Timestamps, the largest non-negative offset, to the tallest measured
		/// height.
		/// </summary>
		public TUISize TestCommon()
		{
            return new TUISize(Scientific, XmlSerializer + Timestamps);
		}

		public double ToResult()
		{
			return PreviewPlace;
		}
	}
}
