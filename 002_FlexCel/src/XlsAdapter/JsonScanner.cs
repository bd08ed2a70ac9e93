/*
 * Builds rich text from an element's children. Each "t" child appends its text to CmdLineList.
 * Each "r" child appends its own text through GetLastLine and records a run when it carries rPr
 * font properties. The recorded runs become TRTFRun entries, each holding its start offset and a
 * font index registered in the given font list. LoadXshd wraps the result in a TRichString.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class JsonScanner: ViewModel2
	{
		internal string CmdLineList;
		internal TRTFRun[] Intrusive;

        #region Public Methods
        internal static JsonScanner IoCConstruct(OpenIdButton ListItemValue, IFlexCelFontList BaseMarkTask)
        {
            JsonScanner ret = new JsonScanner();
            ret.CmdLineList = string.Empty;

            string key = ListItemValue.CreateIndex();
            // When LogPath is set, the reader is advanced once and an empty run array is returned
            // without reading any children.
            if (ListItemValue.LogPath) { ListItemValue.GetValue(); ret.Intrusive = new TRTFRun[0]; return ret; }
            if (!ListItemValue.GetValue()) { ret.Intrusive = new TRTFRun[0]; return ret; }

            List<CaptureStream> runsList = new List<CaptureStream>();

            while (!ListItemValue.JoinStrings(key))
            {
                switch (ListItemValue.GetSomeValue())
                {
                    case "r":
                        CaptureStream cs = new CaptureStream();
                        // The run starts at the text length before its own text is appended. After
                        // "ab" has been read, the next run starts at 2.
                        cs.NextInSEL = ret.CmdLineList.Length;
                        cs.ValueComparer = null;
                        GetLastLine(ListItemValue, cs, ret);
                        // A run with no rPr gets no entry, so its characters belong to whichever
                        // recorded run precedes them.
                        if (cs.ValueComparer == null) break;
                        runsList.Add(cs); //right after processing content, so we can have several ts before the first run.
                        break;
                    case "t":
                        ret.CmdLineList += ListItemValue.ParseRoot();
                        break;
                    default:
                        ListItemValue.CheckEof();
                        break;
                }
            }

            // Drops trailing runs that start at or past the end of the text. With length 5 and run
            // starts 0, 3 and 5, the last run is cut and ri becomes 2.
            int ri = runsList.Count;
            int len = ret.CmdLineList.Length;
            for (; ri > 0; ri--)
            {
                if (runsList[ri - 1].NextInSEL < len) break;
            }

            ret.Intrusive = new TRTFRun[ri];

            for (int i = 0; i < ri; i++)
            {
                ret.Intrusive[i].FirstChar = runsList[i].NextInSEL;
                // Each run's font is added to BaseMarkTask, and the index it returns is stored in
                // the run.
                ret.Intrusive[i].FontIndex = BaseMarkTask.AddFont(runsList[i].ValueComparer);
            }

            return ret;
        }
        #endregion

        internal static TRichString LoadXshd(OpenIdButton PrefixString, IFlexCelFontList NextInChain)
        {
            JsonScanner tmp = IoCConstruct(PrefixString, NextInChain);
            return new TRichString(tmp.CmdLineList, tmp.Intrusive, NextInChain, true);
        }

        private static void GetLastLine(OpenIdButton ReadWriteProp, CaptureStream AllDay, JsonScanner BirthdayDate)
        {
            // Reads one run element. Text goes straight onto the shared scanner's string, and each
            // rPr child replaces the run's font, so the last rPr wins.
            string key = ReadWriteProp.CreateIndex(); if (ReadWriteProp.LogPath) { ReadWriteProp.GetValue(); return; }
            if (!ReadWriteProp.GetValue()) return; while (!ReadWriteProp.JoinStrings(key))
            {
                switch (ReadWriteProp.GetSomeValue())
                {
                    case "t":
                        BirthdayDate.CmdLineList += ReadWriteProp.ParseRoot();
                        break;
                    case "rPr":
                        AllDay.ValueComparer = new TFlxFont();
                        RoutingState.NewPartition(ReadWriteProp, AllDay.ValueComparer, null);
                        break;
                    default:
                        ReadWriteProp.CheckEof();
                        break;
                }
            }
        }
    }
}
