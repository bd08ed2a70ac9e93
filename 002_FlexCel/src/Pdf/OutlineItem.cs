/*
 * Writes two kinds of PDF link annotations. LeafULong links to an action. Its text becomes a PDF
 * string literal when it is built, and CommandRan2 reserves an object position. GetOnUnix then
 * writes the annotation with an /A reference to that position and writes the action object there.
 * CurvesEffect links straight to a spot on a page through an /XYZ destination array. Both rely on
 * Facebook for the shared entries written by CharNoCast and CreateRuns.
 */
using System.Text;
using FlexCel.Core;




#region Using Directives

#endregion

namespace FlexCel.Pdf
{
    internal class LeafULong : Facebook
    {
        private readonly string _byFtpSecure;
        private readonly string _settingsFile;
        private int _outlinePosition;

        internal LeafULong(double connection, double streamWriter, double supports, double seller, string winMaj) :
            base(connection, streamWriter, supports, seller)
        {
            // The bytes pass through FastSerializer.IsTask before being wrapped in string
            // delimiters; _settingsFile keeps the raw text for /Contents.
            var bytes = FastSerializer.IsTask(EncodingHelper.ASCII.GetBytes(winMaj));
            _byFtpSecure = TPdfTokens.GetString(TPdfToken.OpenString) + EncodingHelper.ASCII.GetString(bytes, 0, bytes.Length) + TPdfTokens.GetString(TPdfToken.CloseString);
            _settingsFile = winMaj;
        }

        internal override int CommandRan2(ReadOnlySet inputKeys)
        {
            base.CommandRan2(inputKeys);
            // _outlinePosition is only set here, so CommandRan2 must run before GetOnUnix, or /A
            // and the action object point at position 0.
            _outlinePosition = inputKeys.BeforeStart();
            return ReturnVariable;
        }

        internal override void GetOnUnix(Int32JsonToken dictionary, ReadOnlySet trueEnbed, UsersSample data)
        {
            CharNoCast(dictionary, trueEnbed);
            TypePair.DoFind(dictionary, TPdfToken.SubtypeName, TPdfToken.LinkName);
            TypePair.GetModuleList(dictionary, TPdfToken.AName, CaptureProxy.OnDeleteLine(_outlinePosition));
            TypePair.OnRowDeleting(dictionary, TPdfToken.ContentsName, _settingsFile);
            CreateRuns(dictionary, trueEnbed);
            // The action object is written after the annotation's own entries, at the position
            // reserved in CommandRan2.
            FolderExists(dictionary, trueEnbed); 
        }

        private void FolderExists(Int32JsonToken iText7, ReadOnlySet wolvenkit)
        {
            CaptureProxy.IanaToWindows(wolvenkit, iText7, _outlinePosition);

            TypePair.GetMethodProps(iText7);
            // LinkData is a format string whose placeholder is filled by the delimited literal
            // built in the constructor.
            CurrentChain.TryGetMethod(iText7, string.Format(System.Globalization.CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.LinkData), _byFtpSecure));

            TypePair.SetMaxScan(iText7);
            CaptureProxy.TestSave(iText7);
        }
    }



    internal class CurvesEffect : Facebook
    {

        private readonly int _pageIndex;
        private readonly double _left;
        private readonly double _top;



        internal CurvesEffect(double connection, double streamWriter, double supports, double seller, int pageIndex, double left, double top) :
            base(connection, streamWriter, supports, seller)
        {
            _pageIndex = pageIndex;
            _left = left;
            _top = top;
        }

        internal override void GetOnUnix(Int32JsonToken dictionary, ReadOnlySet trueEnbed, UsersSample data)
        {
            CharNoCast(dictionary, trueEnbed);
            // When GetThisValue returns true for this page, only the shared entries are written,
            // with no /Subtype, /Dest or /Contents.
            if (!data.GetThisValue(_pageIndex))
            {
                TypePair.DoFind(dictionary, TPdfToken.SubtypeName, TPdfToken.LinkName);
                TypePair.GetModuleList(dictionary, TPdfToken.DestName, AddNewLayer(data));
                // Invariant culture keeps the digits locale independent, so index 3 always gives
                // "Page 3".
                TypePair.OnRowDeleting(dictionary, TPdfToken.ContentsName, "Page " + _pageIndex.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            CreateRuns(dictionary, trueEnbed);
        }

        private string AddNewLayer(UsersSample pages)
        {
            var pageRef = CaptureProxy.OnDeleteLine(pages.StartSearch(_pageIndex));
            // Builds [pageRef /XYZ left top null]; in a PDF /XYZ destination a null zoom leaves
            // the viewer's zoom unchanged.
            return
                TPdfTokens.GetString(TPdfToken.OpenArray) +
                pageRef +
                TPdfTokens.GetString(TPdfToken.XYZName) +
                " " +
                ConsoleMain.MiLightRed(_left) +
                " " +
                ConsoleMain.MiLightRed(_top) +
                " null" +
                TPdfTokens.GetString(TPdfToken.CloseArray);

        }
    }
}
