/*
 * Wraps one raw byte record, with identifier 214, whose content starts at offset 6, and turns it
 * into cell values. TestSetMaxSize and ForKey both parse the string from offset 6 through
 * TypeSearchMode. TestSetMaxSize then reads a 2-byte run count and that many FirstChar/FontIndex
 * pairs to build a TRichString. ScrollDown and LengthWorks use the bytes past offset 6 directly,
 * so the same 6-byte header is skipped everywhere.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// This class holds a BrtStrInline that can be put directly in a sheet.
    /// It has the structure needed to write a file.
    /// </summary>
    internal sealed class WindowShell : LocalSym
    {
		#region Private Variables
		/// <summary>
		/// Whole record bytes; every member here skips the first 6 bytes.
		/// </summary>
		private readonly byte[] NotPublic;
		#endregion

		#region Constructors

		internal WindowShell(byte[] p)
		{
			NotPublic = p;
		}

		#endregion

		#region Overrides

		internal override int CuisinesGerman
		{
			get
			{
				return 214;
			}
		}

		internal override byte ReducedFrom()
		{
			return 4;
		}

        internal override object TestSetMaxSize(MockSocket ok, ref ResourceLoader qq)
		{
			WebApiConfig str = new WebApiConfig(CuisinesGerman, NotPublic, null);
			int idx = 6;
			TypeSearchMode cachedStr = new TypeSearchMode(ToolBoxPad.TooBig, ref str, ref idx);

			byte[] newBytes = new byte[2];
			// newBytes receives the two bytes that follow the parsed string, and CreateField turns
			// them into the run count. A count of 0 gives an empty run array.
			DateTimeEx.ToAssembly(ref str, ref idx, newBytes);
			TRTFRun[] formats = new TRTFRun[FlexCel.Core.Preferences.CreateField(newBytes, 0)];

			for (int i = 0; i < formats.Length; i++)
			{
				DateTimeEx.ToAssembly(ref str, ref idx, newBytes);
				formats[i].FirstChar = FlexCel.Core.Preferences.CreateField(newBytes, 0);

				DateTimeEx.ToAssembly(ref str, ref idx, newBytes);
				formats[i].FontIndex = FlexCel.Core.Preferences.CreateField(newBytes, 0);
			}

			return new TRichString(cachedStr.CompletionData, formats, ok.ValueIUser.ConnectionMode);
		}

        internal override double JobContinue(out TCellType ct, out TFlxFormulaErrorValue fe)
		{
			ct = TCellType.String;
			fe = TFlxFormulaErrorValue.ErrNA;
			return (int)(JsonMessage.CreateForSpan(true, NotPublic, 6) == 0 ? 0 : 1);
		}

		internal override void ScrollDown(MongoUtils writer, CV_PMFR32_NVMA anchor, int anchorMime)
		{
			writer.CalculateSize(NotPublic, 6, NotPublic.Length - 6);
		}

		internal override int LengthWorks()
		{
			return base.LengthWorks() + NotPublic.Length - 6;
		}

        internal override void ForKey(Repeat msg, int getRand, Placemark g, ConsoleTable kms)
        {
            WebApiConfig str = new WebApiConfig(CuisinesGerman, NotPublic, null);
            int idx = 6;
            TypeSearchMode cachedStr = new TypeSearchMode(ToolBoxPad.TooBig, ref str, ref idx);

            // Marks the cell as an inline string and opens its is element before the text is
            // written.
            msg.ExitSilent("t", "inlineStr");
            msg.ZipCompare("is");

            msg.GetModeMessage(cachedStr, g.CryptoKey, kms.Foldings);

            msg.HtmlEncode();
        }

        #endregion
    }
}
