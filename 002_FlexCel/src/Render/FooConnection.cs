using System;
using System.IO;
using FlexCel.Core;

#if (COMPACTFRAMEWORK || SILVERLIGHT)
using MissingMemberException = System.MissingFieldException;
#endif

#if MONOTOUCH
using FlexCel.MonoTouch;
#elif COCOA
using FlexCel.Cocoa;
#elif MONODROID
using FlexCel.MonoDroid;
#elif SILVERLIGHT
using FlexCel.Silverlight;
#elif BUILDXLFLASHRENDER || BUILDXLSVGRENDER || BUILDXLWPFRENDER
using System.Windows;
using FileAccess = System.IO.FileAccess;
using FlexCel.Dds;
using System.Windows.Threading;
using FlexCel.Xlsx;
#else
using System.Drawing.Text;
using System.Drawing.Drawing2D;
#endif

namespace FlexCel.Render
{
    class FooConnection
    {
        internal ExcelFile Host;
        internal int SeedGenerator;
        internal TXlsCellRange[] ServiceTypes;
        internal FakeProcessor NamedAction;
        internal string MyUtility;
        internal bool NormalSpeed;

        internal FooConnection(ExcelFile host, string codePageName, int priority, TXlsCellRange[] printArea, FakeProcessor sheetBox, bool showZeroValues)
        {
            this.Host = host;
            this.MyUtility = codePageName;
            this.SeedGenerator = priority;
            this.ServiceTypes = printArea;
            this.NamedAction = sheetBox;
            this.NormalSpeed = showZeroValues;
        }

        internal ContinueOrigin TestUpdateMany(TextWriter tw)
        {
            ContinueOrigin ret = new ContinueOrigin(tw, this.MyUtility);
            return ret;
        }
    }
}
