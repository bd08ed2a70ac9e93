/*
 * Emits fragments of PDF syntax through the static writer helpers ObjNameSym, QueryBlock and
 * PersonForXml. Objects derived from AcceptJson write a reference made of a prefix token, their
 * number and an id that is fetched lazily and then cached. Computer combines these pieces into a
 * tiling pattern wrapping one image: first the pattern dictionary, then its content stream, then
 * the image object. WithContainer writes stream dictionaries and stream delimiters on top of
 * QueryBlock's dictionary primitives. NativeJob formats local times as PDF date strings.
 */
namespace FlexCel.Pdf
{
using System;
using System.Text;
using System.IO;
using System.Globalization;

    /// <summary>
    /// Base class for objects written as a reference: the prefix token, the object number, then an
    /// id held in CallFilters.
    /// </summary>
    internal abstract class AcceptJson
    {
        protected int ZoneNumeric;

        /// <summary>
        /// Zero or negative means no id has been assigned yet. Succeed fills it on first use, and
        /// Computer.NotQuery passes it on when writing the object.
        /// </summary>
        protected int CallFilters;

        TPdfToken AddSettings;

        protected AcceptJson(int objectNumber, TPdfToken dictionaryType)
        {
            this.ZoneNumeric = objectNumber;
            this.AddSettings = dictionaryType;
        }

        /// <summary>
        /// For object number 3, this writes the prefix token followed by "3 ", then the id through
        /// PersonForXml.UpdateContent.
        /// </summary>
        public void Succeed(GoogleClient f, FailFastLogger st)
        {
            ObjNameSym.OnPaste(f, Subscriptions.FixupElement(AddSettings) + ZoneNumeric.ToString(CultureInfo.InvariantCulture) + " ");
            // Once the id is positive it is kept, so later calls write the same id even when given
            // a different FailFastLogger.
            if (CallFilters <= 0)
            {
                CallFilters = st.ColumnName16();
            }
            PersonForXml.UpdateContent(f, CallFilters);
        }
    }

    /// <summary>
    /// Represents an object that could be added to the cross reference table.
    /// </summary>
    internal abstract class CustomProfile1: AcceptJson
    {
        protected CustomProfile1(int objectNumber, TPdfToken dictionaryType) : base(objectNumber, dictionaryType)
        {
        }
    }

    internal class Computer: CustomProfile1, IComparable
    {
        private StackFrameNode image;
        private int w;
        private int h;

        private double[] currents;

        /// <summary>
        /// Width and height are truncated to int. The image is wrapped with a rectangle that covers
        /// it entirely from the origin.
        /// </summary>
        public Computer(int objectNumber, FlexCel.Core.TUIImage img, double[] current, bool fixCache) : base(objectNumber, TPdfToken.PatternPrefix)
        {
            this.w = (int)img.Width;
            this.h = (int)img.Height;
            this.currents = current;
            this.image = new StackFrameNode(img, 0, null, -1, false, fixCache, new FlexCel.Core.TUIRectangle(0, 0, w, h));
        }

        /// <summary>
        /// Writes content operators that select the pattern colour space and then this pattern,
        /// named by the pattern prefix plus the object number.
        /// </summary>
        public void AjaxRequest(GoogleClient f)
        {
            ObjNameSym.MakePhoneCall(f, 
                Subscriptions.FixupElement(TPdfToken.PatternName) + " " +
                Subscriptions.FixupElement(TPdfToken.Commandcs) + " " +
                Subscriptions.FixupElement(TPdfToken.PatternPrefix) + this.ZoneNumeric.ToString(CultureInfo.InvariantCulture) + " " +
                Subscriptions.FixupElement(TPdfToken.Commandscn));
        }

        /// <summary>
        /// The content bytes are built first so their length can go into the dictionary before the
        /// stream body is written.
        /// </summary>
        public void NotQuery(GoogleClient Modify, FailFastLogger MsDateUtc)
        {
            byte[] o = TestCountOne();

            PersonForXml.Base64Encode(MsDateUtc, Modify, this.CallFilters);
            QueryBlock.KillCursor(Modify); //Open dict

            QueryBlock.CalcMD5(Modify, TPdfToken.TypeName, TPdfToken.PatternName);
            QueryBlock.TestPullQuery(Modify, TPdfToken.PatternTypeName, "1");
            QueryBlock.TestPullQuery(Modify, TPdfToken.PaintTypeName, "1");
            // BBox, XStep and YStep all equal the image size, so each tile is exactly one image
            // with no gap. Matrix is formatted from the array given to the constructor.
            QueryBlock.TestPullQuery(Modify, TPdfToken.TilingTypeName, "2");
            QueryBlock.TestPullQuery(Modify, TPdfToken.BBoxName, string.Format(CultureInfo.InvariantCulture, "[0 0 {0} {1}]", this.w, this.h));
            QueryBlock.TestPullQuery(Modify, TPdfToken.XStepName, StepDefinition.IsAjaxRequest(this.w));
            QueryBlock.TestPullQuery(Modify, TPdfToken.YStepName, StepDefinition.IsAjaxRequest(this.h));
            QueryBlock.TestPullQuery(Modify, TPdfToken.MatrixName, StepDefinition.IsMaxima(this.currents, true));

            QueryBlock.AddOnce(Modify, TPdfToken.LengthName, o.Length);
            
            // Resources contains an XObject dictionary whose entry is written by the image itself.
            // The three AddPart calls below close XObject, Resources and the pattern dictionary,
            // in that order.
            ObjNameSym.MakePhoneCall(Modify, Subscriptions.FixupElement(TPdfToken.ResourcesName));
            QueryBlock.KillCursor(Modify); //resources dict
            ObjNameSym.MakePhoneCall(Modify, Subscriptions.FixupElement(TPdfToken.XObjectName));
            QueryBlock.KillCursor(Modify); //xobject dict

            image.NameParameter(Modify, MsDateUtc);

            QueryBlock.AddPart(Modify);//close xobject dict
            QueryBlock.AddPart(Modify);//close resources dict
            QueryBlock.AddPart(Modify);//close catalog dict

            WithContainer.GetStructInfo(Modify); //stream
            Modify.AddFault(o);
            WithContainer.ToFloat64(Modify);
            PersonForXml.IsOverridden(Modify);

            // The image object is written after the pattern's stream has been closed.
            image.LiftResult(Modify, MsDateUtc);
        }

        /// <summary>
        /// A non-Computer is ordered by type full name, comparing the other object's name against
        /// this one's. Otherwise the arrays are compared element by element, and the image decides
        /// only on a tie. For example, [1,0] against [1,2] returns negative at the second element.
        /// </summary>
        public int CompareTo(Object obj)
        {
            Computer a = obj as Computer;
            if (a == null) return obj.GetType().FullName.CompareTo(this.GetType().FullName);

            for (int i = 0; i < this.currents.Length; i++)
            {
                int r = this.currents[i].CompareTo(a.currents[i]);
                if (r != 0) return r;
            }

            return this.image.CompareTo(a.image);
        }



        /// <summary>
        /// Builds a content stream that scales the unit image square to w by h and paints it. With
        /// w=10 and h=20 the text begins "10 0 0 20 0 0 cm", followed by the image prefix with 0
        /// and the Do token, encoded as UTF-8.
        /// </summary>
        private byte[] TestCountOne()
        {
            string appearanceStream = string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5} cm", this.w, 0, 0, this.h, 0, 0);
            appearanceStream += " " + Subscriptions.FixupElement(TPdfToken.ImgPrefix) + "0 " + Subscriptions.FixupElement(TPdfToken.CommandDo);

            return Encoding.UTF8.GetBytes(appearanceStream);

        }

    }

    class DbReference
    {
    }

    /// <summary>
    /// Only ThreadName is set by the constructor; every other field keeps its default until
    /// assigned.
    /// </summary>
    internal sealed class CookieInfo
    {

    internal long OpenId11;
    internal long Silent;
    internal byte ArgLocals;
    internal byte EventXml;
    internal byte BlockComment;
    internal byte JobFired;
    internal byte Iso8601Format;
    internal double Prototype;
    internal double TheObjectDef;
    internal MemoryStream ThreadName;
    internal byte[] CodeSettings;
    internal byte[] MaxToken;
    internal byte[] DoNothing;
    internal byte[] CompileLock;

        internal CookieInfo(MemoryStream st) { ThreadName = st; }
    }

    internal class QueryBlock: ObjNameSym
    {
        public static void KillCursor(GoogleClient dict)
        {
            ObjNameSym.OnPaste(dict, Subscriptions.FixupElement(TPdfToken.StartDictionary));
        }

        public static void AddPart(GoogleClient dict)
        {
            ObjNameSym.MakePhoneCall(dict, Subscriptions.FixupElement(TPdfToken.EndDictionary));
        }

        /// <summary>
        /// Writes the key token, a space, then the value text unchanged.
        /// </summary>
        public static void TestPullQuery(GoogleClient dict, TPdfToken key, string value)
        {
            ObjNameSym.OnPaste(dict, Subscriptions.FixupElement(key) + " " + value);
        }

        /// <summary>
        /// Writes the value through StarRegister1 between the open-string and close-string tokens,
        /// instead of as raw text.
        /// </summary>
        public static void ParseBlobEntry(GoogleClient dict, TPdfToken key, string value)
        {
            ObjNameSym.OnPaste(dict, Subscriptions.FixupElement(key) + Subscriptions.FixupElement(TPdfToken.OpenString));
            ObjNameSym.StarRegister1(dict, value);
            ObjNameSym.OnPaste(dict, Subscriptions.FixupElement(TPdfToken.CloseString));
        }

        public static void AddOnce(GoogleClient dict, TPdfToken key, int value)
        {
            TestPullQuery(dict, key, StepDefinition.AddSecondary(value));
        }

        /// <summary>
        /// A space is added only when the second token does not start with '/'. A PDF name delimits
        /// itself, so two names join directly, while a name followed by a number is separated by a
        /// space.
        /// </summary>
        internal static void CalcMD5(GoogleClient dict, TPdfToken startKey, TPdfToken enumKey)
        {
            string start = Subscriptions.FixupElement(startKey);
            string end = Subscriptions.FixupElement(enumKey);
            if (end[0] != '/') start+=" ";

            ObjNameSym.OnPaste(dict, start + end);
        }

    }

 
    /// <summary>
    /// Contains static methods to create the different types of PdfDictionaries and streams.
    /// </summary>
    internal static class WithContainer
    {


        public static void SetOption(GoogleClient f, int length, bool AddSettings)
        {
            GetStringValue(f, length, AddSettings, null, null);
        }

        public static void GetStringValue(GoogleClient f, int length, bool StoreSettings, TPdfToken[] s1, string[] s2)
        {
            CloneStream(f, length, StoreSettings, s1, s2, null);
        }

        /// <summary>
        /// The other two overloads pass null for the missing arrays, which means no extra entries.
        /// When s1 is given, s2 must have an entry for each index. A true in xmlge selects the
        /// string-literal form for that index.
        /// </summary>
        public static void CloneStream(GoogleClient f, int length, bool StoreSettings,  TPdfToken[] s1, string[] s2, bool[] xmlge)
        {
            QueryBlock.KillCursor(f);
            ObjNameSym.OnPaste(f, Subscriptions.FixupElement(TPdfToken.LengthName) + " ");
            PersonForXml.UpdateContent(f, length);
            if (s1 != null)
            {
                for (int i = 0; i < s1.Length; i++)
                {
                    if (xmlge!=null && xmlge[i])	QueryBlock.ParseBlobEntry(f, s1[i], s2[i]);
                    else QueryBlock.TestPullQuery(f, s1[i], s2[i]);
                }
            }
            // The FlateDecode filter entry is written only when requested, after Length and any
            // extra entries.
            if (StoreSettings) SetPEBytes(f);
            QueryBlock.AddPart(f);
            GetStructInfo(f);
        }

        public static void SetPEBytes(GoogleClient f)
        {
            QueryBlock.CalcMD5(f, TPdfToken.FilterName, TPdfToken.FlateDecodeName);
        }

        public static void GetStructInfo(GoogleClient f)
        {
            ObjNameSym.MakePhoneCall(f, Subscriptions.FixupElement(TPdfToken.Stream));
        }

        /// <summary>
        /// Writes the separator string from Subscriptions, then the endstream token, closing what
        /// GetStructInfo opened.
        /// </summary>
        public static void ToFloat64(GoogleClient f)
        {
            ObjNameSym.OnPaste(f, Subscriptions.MdPinvokeImpl);
            ObjNameSym.MakePhoneCall(f, Subscriptions.FixupElement(TPdfToken.EndStream));
        }


    }







    internal static class NativeJob
    {
        /// <summary>
        /// Produces a PDF date such as "(D:yyyyMMddHHmmss" followed by the signed hour offset from
        /// "zz". The minutes of the local UTC offset are inserted between quotes as a literal. An
        /// offset of -03:30 ends the string with "-03'30')".
        /// </summary>
        internal static string SwitchMode(DateTime toFormat)
        {
            return toFormat.ToString("(D:yyyyMMddHHmmsszz\\'" + Math.Abs(TimeZoneInfo.Local.GetUtcOffset(toFormat).Minutes).ToString("00", System.Globalization.CultureInfo.InvariantCulture) + "\\')", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns local time, which matches SwitchMode because that method reads the local zone's
        /// offset for the given time.
        /// </summary>
        internal static System.DateTime ProcessAllFor()
        {
            return DateTime.Now;
        }
    }
}
