#if (!WPF && !REPORTING)
using FlexCel.Core;
#else
#if WPF
using FlexCel.Report;
using FlexCel.Core;
#else
#if REPORTING
using FlexCel.Report;
using FlexCel.Core;
#endif
#endif
#endif
using System.Globalization;

namespace FlexCel.Pdf
{
    internal abstract class FlexReadBuffer : DefaultSource
    {
        #region Variables

        internal int LiteralInteger;
        internal int Linsiz;
        internal double CommentParser;
        internal double ErrMsgFormat;
        internal double Wildcard;
        internal double SeeOther;
        #endregion

        internal abstract void PromptToDelete(ModuleWriter pdfWriter, ActivityDay p, MemberGetter fonts);
        protected FlexReadBuffer(double left, double top, double right, double bottom)
        {
            CommentParser = left;
            ErrMsgFormat = top;
            Wildcard = right;
            SeeOther = bottom;
        }
        internal virtual int PushTail(ActivityDay p)
        {
            LiteralInteger = p.Redefine();
            return LiteralInteger;
        }
        protected void AsInt64Test(ModuleWriter pdfWriter, ActivityDay p)
        {
            LogRecordType.InSearch1(p, pdfWriter, LiteralInteger);
            DefaultSource.Invert(pdfWriter);
            DefaultSource.TestOneMinute(pdfWriter, TPdfToken.TypeName, TPdfToken.AnnotName);

            DefaultSource.InitResolver(pdfWriter, TPdfToken.RectName, OtherDest.OnInlineInt64(new TUIRectangle(CommentParser, ErrMsgFormat, Wildcard, SeeOther), true));

            System.DateTime creationDate = StreamPosition.WriteInt64();
            DefaultSource.InitResolver(pdfWriter, TPdfToken.MName, StreamPosition.TestTicks(creationDate));

            DefaultSource.CloneAndSet(pdfWriter, TPdfToken.FName, 4);

            DefaultSource.TestOneMinute(pdfWriter, TPdfToken.BorderName, TPdfToken.Border0);
            WriteAppearanceRef(pdfWriter, p);
        }

        private void WriteAppearanceRef(ModuleWriter pdfWriter, ActivityDay p)
        {
            Linsiz = p.Redefine();

            ListComparer.GetStartOfRun(pdfWriter, TPdfTokens.GetString(TPdfToken.APName));

            DefaultSource.Invert(pdfWriter);

            DefaultSource.InitResolver(pdfWriter, TPdfToken.NName, LogRecordType.RemoveBuffer2(Linsiz));
            DefaultSource.ProcessSend(pdfWriter);
        }

        protected void GetBodyStream(ModuleWriter pdfWriter, ActivityDay p)
        {
            DefaultSource.ProcessSend(pdfWriter);
            LogRecordType.TestInt64RefId(pdfWriter);
            WriteAppearanceStream(pdfWriter, p);
        }

        private void WriteAppearanceStream(ModuleWriter pdfWriter, ActivityDay p)
        {
            LogRecordType.InSearch1(p, pdfWriter, Linsiz);
            DefaultSource.Invert(pdfWriter);
            DefaultSource.CloneAndSet(pdfWriter, TPdfToken.LengthName, 0);
            DefaultSource.TestOneMinute(pdfWriter, TPdfToken.TypeName, TPdfToken.XObjectName);
            DefaultSource.TestOneMinute(pdfWriter, TPdfToken.SubtypeName, TPdfToken.FormName);
            DefaultSource.InitResolver(pdfWriter, TPdfToken.BBoxName, OtherDest.JsonBody(new TUIRectangle(0, 0, Wildcard, SeeOther), true));
            DefaultSource.ProcessSend(pdfWriter);
            CheckIdWindow.LastSearch2(pdfWriter);
            CheckIdWindow.CreateView(pdfWriter);
            LogRecordType.TestInt64RefId(pdfWriter);
        }
    }

    internal class ByteSerializer : FlexReadBuffer
    {
        #region Variables
        private readonly string EncodedLink;
        private readonly string LinkText;
        private int ActionObjectId;
        #endregion

        internal ByteSerializer(double left, double top, double right, double bottom, string link)
            : base(left, top, right, bottom)
        {
            byte[] Encoded = MvxDebugTrace.CheckNaming(FlexCel.Core.EncodingHelper.ASCII.GetBytes(link));

            EncodedLink = TPdfTokens.GetString(TPdfToken.OpenString) +
                FlexCel.Core.EncodingHelper.ASCII.GetString(Encoded, 0, Encoded.Length) +
                TPdfTokens.GetString(TPdfToken.CloseString);
            LinkText = link;
        }

        internal override int PushTail(ActivityDay p)
        {
            base.PushTail(p);
            ActionObjectId = p.Redefine();
            return LiteralInteger;
        }

        internal override void PromptToDelete(ModuleWriter pdfWriter, ActivityDay p, MemberGetter fonts)
        {
            AsInt64Test(pdfWriter, p);
            DefaultSource.TestOneMinute(pdfWriter, TPdfToken.SubtypeName, TPdfToken.LinkName);

            DefaultSource.InitResolver(pdfWriter, TPdfToken.AName, LogRecordType.RemoveBuffer2(ActionObjectId));

            DefaultSource.RemoveLine(pdfWriter, TPdfToken.ContentsName, LinkText);

            GetBodyStream(pdfWriter, p);
            WriteLinkData(pdfWriter, p);
        }

        private void WriteLinkData(ModuleWriter pdfWriter, ActivityDay p)
        {
            LogRecordType.InSearch1(p, pdfWriter, ActionObjectId);
            DefaultSource.Invert(pdfWriter);
            ListComparer.GetStartOfRun(pdfWriter,
                string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.LinkData), EncodedLink));
            DefaultSource.ProcessSend(pdfWriter);
            LogRecordType.TestInt64RefId(pdfWriter);
        }
    }

    internal class MapObservable : FlexReadBuffer
    {
        #region Variables
        private readonly int associatedIdx;
        private readonly double DestLeft;
        private readonly double DestTop;
        #endregion

        internal MapObservable(double left, double top, double right, double bottom, int associatedIdx, double destLeft, double destTop)
            : base(left, top, right, bottom)
        {
            this.associatedIdx = associatedIdx;
            DestLeft = destLeft;
            DestTop = destTop;
        }

        internal override void PromptToDelete(ModuleWriter pdfWriter, ActivityDay p, MemberGetter fonts)
        {
            AsInt64Test(pdfWriter, p);

            if (!fonts.ReadNonFlushed(associatedIdx))
            {
                DefaultSource.TestOneMinute(pdfWriter, TPdfToken.SubtypeName, TPdfToken.LinkName);

                DefaultSource.InitResolver(pdfWriter, TPdfToken.DestName, GetDestination(fonts));
                DefaultSource.RemoveLine(pdfWriter, TPdfToken.ContentsName, "Page " + associatedIdx.ToString(CultureInfo.InvariantCulture)); //NO Loca
            }

            GetBodyStream(pdfWriter, p);
        }

        private string GetDestination(MemberGetter fonts)
        {
            string pageRef = LogRecordType.RemoveBuffer2(fonts.GetSegment(associatedIdx));

            return TPdfTokens.GetString(TPdfToken.OpenArray) + pageRef + TPdfTokens.GetString(TPdfToken.XYZName) +
                " " + OtherDest.DoAsserts(DestLeft) +
                " " + OtherDest.DoAsserts(DestTop) +
                " null" + TPdfTokens.GetString(TPdfToken.CloseArray);
        }
    }

    internal struct ProgramBase
    {
        #region Variables
        public TUnlicensedFontAction IsLarger;
        public string ScrollViewport;
        #endregion

        internal string CopyTo()
        {
            if (!string.IsNullOrEmpty(ScrollViewport)) return ScrollViewport;
            return "Arial"; // No Loca.
        }

        internal static ProgramBase AtSecond()
        {
            return new ProgramBase()
            {
                IsLarger = TUnlicensedFontAction.Error,
                ScrollViewport = null
            };
        }
    }

    internal class RpcTypes : System.Collections.Generic.Dictionary<string, string>
    {

    }

    internal static class OtherDest
    {
        public const double MaxDoubleValue = 4e6;
        public const double MinDoubleValue = -4e6;
        public static string DoAsserts(double value)
        {
            if (value > MaxDoubleValue) value = MaxDoubleValue;
            if (value < MinDoubleValue) value = MinDoubleValue;

            string str = value.ToString("0.####", CultureInfo.InvariantCulture);
            if (str == "-0") return "0";
            return str;
        }

        public static string OnPromptAsync(double Value)
        {
            string str = Value.ToString("0.####", CultureInfo.InvariantCulture);
            if (str == "-0") return "0";
            return str;
        }

        public static string EmitSideEffect(long Value)
        {
            return Value.ToString(CultureInfo.InvariantCulture);
        }

        public static string ShowView(TUIColor Value)
        {
            return
                DoAsserts(Value.R / 255.0) + " " +
                DoAsserts(Value.G / 255.0) + " " +
                DoAsserts(Value.B / 255.0);
        }

        public static string OnInlineInt64(TUIRectangle rect, bool Array)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (Array) sb.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
            sb.Append(DoAsserts(rect.Left)); sb.Append(' ');
            sb.Append(DoAsserts(rect.Top)); sb.Append(' ');
            sb.Append(DoAsserts(rect.Right)); sb.Append(' ');
            sb.Append(DoAsserts(rect.Bottom));
            if (Array) sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
            return sb.ToString();
        }

        public static string JsonBody(TUIRectangle Value, bool b)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (b) sb.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
            sb.Append(DoAsserts(Value.Left)); sb.Append(' ');
            sb.Append(DoAsserts(Value.Top)); sb.Append(' ');
            sb.Append(DoAsserts(Value.Width)); sb.Append(' ');
            sb.Append(DoAsserts(Value.Height));
            if (b) sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
            return sb.ToString();
        }
        public static string EndpointFor(double[] values, bool Array)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (Array) sb.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
            for (int i = 0; i < values.Length; i++)
            {
                sb.Append(DoAsserts(values[i]));
                if (i < values.Length - 1) sb.Append(' ');
            }
            if (Array) sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
            return sb.ToString();
        }
        public static string JobPaused(int[] values, bool Array)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (Array) sb.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
            for (int i = 0; i < values.Length; i++)
            {
                sb.Append(EmitSideEffect(values[i]));
                if (i < values.Length - 1) sb.Append(' ');
            }
            if (Array) sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
            return sb.ToString();
        }

        public static string PathIsRoot(byte[] idData, bool b)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(idData.Length * 2 + 4);
            if (b) sb.Append('<');
            for (int i = 0; i < idData.Length; i++)
            {
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0:X2}", idData[i]);
            }
            if (b) sb.Append('>');
            return sb.ToString();
        }
    }

    internal static class JObject
    {
        #region Variables
        private static readonly SourceObject FontFinder = new SourceObject();
        private static readonly object FontLock = new object();
        #endregion

        public static TChunkByteArray UsesFormatter(FlexCel.Core.TUIFont Font, string fontPath, TPdfFontFolderNotFoundAction Action)
        {
            string FileName;
            lock (FontLock)
            {
                FileName = FontFinder.ProcessRPC(fontPath, Font.Name, Font.Style, Action);
            }
            if (FileName == null)
            {
                PdfMessages.ThrowException(PdfErr.ErrFontNotFound, Font.Name);
            }
            return GetObjectIndex(FileName);
        }

        public static TChunkByteArray GetObjectIndex([FlexCel.Core.Keep]string Path)
        {
            using (System.IO.FileStream Local_fs = new System.IO.FileStream(Path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
            {
                TChunkByteArray Local_Result = new TChunkByteArray((int)Local_fs.Length);
                Local_Result.Walk(Local_Ar => { Sh.Read(Local_fs, Local_Ar, 0, Local_Ar.Length); });
                return Local_Result;
            }
        }
    }

    internal class NewInitialize : System.Collections.Generic.Dictionary<string, string>
    {
        internal NewInitialize(bool CaseInsenstive)
            : base(CaseInsenstive ? System.StringComparer.OrdinalIgnoreCase : System.StringComparer.Ordinal)
        {
        }

        internal string this[string key]
        {
            get
            {
                string ret;
                if (TryGetValue(key, out ret)) return ret;
                return null;
            }
            set
            {
                base[key] = value;
            }
        }
    }
}
