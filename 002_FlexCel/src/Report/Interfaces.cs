/*
 * Declares two report interfaces: one turns a string into a ComboBoxWidget, and the other exposes
 * two read-only integers.
 */
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.Pdf;
using FlexCel.XlsAdapter;

namespace FlexCel.Report
{
	#region ColorParser
	internal interface LeafVFTPath
	{
        ComboBoxWidget CoerceValue(string SupportsMeta);
	}

    #endregion

    internal interface SByteEnum
    {
        int RetentionDays { get; }
        int Supported { get; }

    }
}
