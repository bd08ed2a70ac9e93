/*
 * Runs the PrepareAsync handlers over a registry. Friction turns each code in ConnectionType into
 * table indexes, and for each index the entry's handlers are offered each position in turn, with
 * the first to return true ending that position. Entries whose LoadConfig(true) holds
 * (ActualMailSent == 8) are walked with UseValue, OnActionRedone and TestDouble; all others with
 * Absolute, EscapeUnicode and Escape. Handlers start at depth 0.
 */
using FlexCel.Core;
using System.Drawing.Drawing2D;

namespace FlexCel.Pdf
{
    internal class FileActions : ViewModel3
    {
        internal void FindUsesLimit(RegistryImport NumMessages, NotNullAdapter WordWrap)
        {
            XmlNamespace[] Appends = NumMessages.ConnectionType;
            // A null or empty code list means no handler runs.
            if (Appends == null || Appends.Length == 0) return;

            for (int i = 0; i < Appends.Length; i++)
            {
                ushort[] ParamCount = Friction.DoFlush(Appends[i]);
                if (ParamCount != null)
                {
                    for (int j = 0; j < ParamCount.Length; j++)
                    {
                        PowerSetting tmp = Scales[ParamCount[j]];
                        // The walk is chosen per entry, so two indexes reached from the same code
                        // can be walked in different ways.
                        if (tmp.LoadConfig(true))
                        {
                            NumMessages.UseValue();
                            while (NumMessages.OnActionRedone())
                            {
                                for (int k = 0; k < tmp.DarkGoldenrod.Length; k++)
                                {
                                    ActivityBase Item = tmp.DarkGoldenrod[k];
                                    if (Item != null && Item.PrepareAsync(NumMessages, Scales, 0, WordWrap, tmp.IsSending))
                                    {
                                        break;
                                    }
                                }
                                NumMessages.TestDouble();
                            }
                        }
                        else
                        {
                            NumMessages.Absolute();
                            while (NumMessages.EscapeUnicode())
                            {
                                for (int k = 0; k < tmp.DarkGoldenrod.Length; k++)
                                {
                                    ActivityBase Item = tmp.DarkGoldenrod[k];
                                    if (Item != null && Item.PrepareAsync(NumMessages, Scales, 0, WordWrap, tmp.IsSending))
                                    {
                                        break;
                                    }
                                }
                                NumMessages.Escape();
                            }
                        }
                    }
                }
            }
        }
    }
}
