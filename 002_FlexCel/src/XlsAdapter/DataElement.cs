/*
 * Reads a rich-text element from a NodeData stream into plain text and a list of font runs.
 * UpdateFont walks the children: each r element becomes a run that starts at the current text
 * length, with its text and rPr font read by Dimension, while bare t elements only add text. The
 * runs are then trimmed and their fonts registered in the font list, and RangeOfNumbers wraps the
 * result in a TRichString.
 */
using FlexCel.Core;
using FlexCel.Render;
using System.Collections.Generic;


namespace FlexCel.XlsAdapter
{
	internal class DataElement: StringOperator
	{
		#region Private Members

		/// <summary>
		/// The text gathered from all t elements, in document order.
		/// </summary>
		internal string AsLongLong;
		/// <summary>
		/// Runs, each holding its first character and its index in the font list.
		/// </summary>
		internal TRTFRun[] AsShort;

		/// <summary>
		/// For an empty element, or when AddKeyword fails, the text stays empty and the runs come
		/// from PersonalInfo.ToHttpCall.
		/// </summary>
		internal static DataElement UpdateFont(NodeData xr, IFlexCelFontList sol)
		{
            DataElement cm = new DataElement();
            cm.AsLongLong = string.Empty;

			string alist = xr.CtorBadXri();
            if (xr.ShowSpinner)
            {
                xr.AddKeyword();
                cm.AsShort = PersonalInfo.ToHttpCall<TRTFRun>();
                return cm;
            }
            
			if (!xr.AddKeyword())
			{
                cm.AsShort = PersonalInfo.ToHttpCall<TRTFRun>();
				return cm;
			}

			//Runs must be in ascending order, so we need to read the lists first and add the chars later.
			List<BinarySubtype> runList = new List<BinarySubtype>();
            while (!xr.AddMembers(alist))
			{
                string xrLocalName = xr.ResolveTypeId();
                switch (xrLocalName)
				{
					case "r":
						{
                            BinarySubtype nr = new BinarySubtype();
                            // A run starts where the text stands before its own t content is
                            // added.
                            nr.DateOnlyString = cm.AsLongLong.Length;
							nr.MutableS = null;
							Dimension(xr, nr, cm);
							// A run without rPr adds text but no run, so that text keeps the
							// previous run's font.
							if (nr.MutableS != null) runList.Add(nr);
						}
						break;

					case "t":
                        cm.AsLongLong += xr.TestFirst();
						break;

					default:
                        xr.AppendCSS();
						break;
				}
			}

            int count = runList.Count;
            int charLength = cm.AsLongLong.Length;
            // Trailing runs that start at or past the end of the text are dropped. For example,
            // text "abc" with runs at 0 and 3 keeps only the first; empty text keeps none.
            while (count > 0)
            {
                if (runList[count - 1].DateOnlyString < charLength) break;
                count--;
            }
            
            cm.AsShort = new TRTFRun[count];

            for (int i = 0; i < count; i++)
            {
                cm.AsShort[i].FirstChar = runList[i].DateOnlyString;
                // AddFont's return value becomes the run's font index.
                cm.AsShort[i].FontIndex = sol.AddFont(runList[i].MutableS);
            }
            return cm;

		}

		internal static TRichString RangeOfNumbers(NodeData aListItem, IFlexCelFontList some_YourPageSections)
		{
            DataElement cm = UpdateFont(aListItem, some_YourPageSections);
            return new TRichString(cm.AsLongLong, cm.AsShort, some_YourPageSections, true);
		}

        private static void Dimension(NodeData LocationData, BinarySubtype runs, DataElement f)
        {
            string qualifier = LocationData.CtorBadXri();
            // An empty r element adds nothing and leaves runs.MutableS null.
            if (LocationData.ShowSpinner)
            {
                LocationData.AddKeyword();
                return;
            }

            if (!LocationData.AddKeyword())
                return;

            while (!LocationData.AddMembers(qualifier))
			{
                string aSmtpClient = LocationData.ResolveTypeId();
                switch (aSmtpClient)
				{
					case "t":
						{
                            f.AsLongLong += LocationData.TestFirst();
						}
						break;

					// A later rPr in the same run replaces the font read by an earlier one.
					case "rPr":
						{
							runs.MutableS = new TFlxFont();
                            HomogenizeEx.HandleMaximize(LocationData, runs.MutableS, null);
						}
						break;

					default:
                        LocationData.AppendCSS();
						break;
				}
            }
        }
		#endregion
	}

}
