/*
 * Writes PDF annotation objects to a shared output stream. The base class keeps the annotation
 * rectangle and the object numbers it reserves, and the link subclass builds on it. A caller first
 * calls IsATrueValue so that object numbers are reserved from the xref, then calls TestGetIndexes
 * to write the objects. GetNextState starts the annotation object and writes the shared Type,
 * Rect, M, F, Border, NM, P and AP entries, reserving the appearance object number as it goes.
 * TryFindColumn then ends the annotation object and writes an empty Form XObject sized to the
 * rectangle as its appearance.
 */
using System;
using System.Text;

using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Pdf
{
    internal abstract class ProcSymIa64 : NLogApiMerger
    {
     /// <summary>
     /// Object number of the annotation itself, set by IsATrueValue; GetNextState and the NM entry
     /// both read it, so IsATrueValue must run first.
     /// </summary>
     internal int MockModule3;
     /// <summary>
     /// Object number of the appearance stream, reserved inside CreateEvent and read by
     /// AddGlobalValue, so it is only valid once GetNextState has run.
     /// </summary>
     internal int Parrot;
     /// <summary>
     /// Key looked up in the pages table for the P entry; when it is zero or negative, no P entry
     /// is written.
     /// </summary>
     internal int MockConfig;
     /// <summary>
     /// Annotation rectangle in constructor order: left, top, width, height.
     /// </summary>
     internal double MessageQueue;
     internal double SyncUp;
     internal double FalseRole;
        internal double StatePrep;

/// <summary>
/// Writes the whole annotation and any objects it owns; implementations call GetNextState first and
/// TryFindColumn afterwards.
/// </summary>
internal abstract void TestGetIndexes(SecondChrome dataStream, PopType xRef, IntHashTable pages);

  protected ProcSymIa64(double left, double top,
   double width,
   double height)
  {
      MessageQueue = left;
      SyncUp = top;
      FalseRole = width;
    StatePrep = height;
  }
        /// <summary>
        /// Reserves the next object number from the xref for this annotation and returns it.
        /// </summary>
        internal virtual int IsATrueValue(PopType xRef)
        {
            MockModule3 = xRef.TestFunctions();
            return MockModule3;
        }
        /// <summary>
        /// Value written as the F entry; subclasses may override the default of 4.
        /// </summary>
        protected virtual int AnnotationFlags
        {
            get
            {
                return 4;
            }
        }
        /// <summary>
        /// The order is fixed: the object header and dictionary opening come first, then the common
        /// entries, and CreateEvent goes last because it reserves Parrot, which TryFindColumn needs
        /// later.
        /// </summary>
        protected void GetNextState(SecondChrome dataStream, PopType xRef, IntHashTable pages)
        {
            BodyExpr.ErrorMessage4(xRef, dataStream, MockModule3);

            NLogApiMerger.GetTokenSecret(dataStream);

            NLogApiMerger.HandleCreated(dataStream, TPdfToken.TypeName, TPdfToken.AnnotName);
            NLogApiMerger.Intercept(dataStream, TPdfToken.RectName, PdfConvert.RectToString(new FlexCel.Core.TUIRectangle(MessageQueue, SyncUp, FalseRole, StatePrep),true));
            // M is stamped with the time of writing, so two runs over the same input produce
            // different bytes here.
            System.DateTime now = WriteHtml.InjectYield();
            NLogApiMerger.Intercept(dataStream, TPdfToken.MName, WriteHtml.DeleteIndices(now));
            NLogApiMerger.SetEnd(dataStream, TPdfToken.FName, AnnotationFlags);
            NLogApiMerger.HandleCreated(dataStream, TPdfToken.BorderName, TPdfToken.Border0);

            WriteEnumValue(dataStream);
            PostEvents(dataStream, pages);
            CreateEvent(dataStream, xRef);
        }
        private void WriteEnumValue(SecondChrome dataStream)
        {
            // NM is the letter a followed by the object number in invariant digits, wrapped in
            // string delimiters; object 12 gives a12.
            NLogApiMerger.Intercept(dataStream, TPdfToken.NMName, TPdfTokens.GetString(TPdfToken.OpenString) + "a" + MockModule3.ToString(System.Globalization.CultureInfo.InvariantCulture) + TPdfTokens.GetString(TPdfToken.CloseString));

        }

        private void PostEvents(SecondChrome dataStream, IntHashTable pages)
        {
            // P is written only when a pages table is given, MockConfig is positive and
            // OnValueChanged returns false for that key.
            if (pages != null && MockConfig > 0 && !pages.OnValueChanged(MockConfig))
                NLogApiMerger.Intercept(dataStream, TPdfToken.PName, BodyExpr.NameContains(pages.MultiPoint(MockConfig)));
        }

        private void CreateEvent(SecondChrome dataStream, PopType xRef)
        {
            Parrot = xRef.TestFunctions();
            HtmlOptions.ClearHandlers(dataStream, TPdfTokens.GetString(TPdfToken.APName));

            NLogApiMerger.GetTokenSecret(dataStream);
            // N points at the appearance object reserved just above, which AddGlobalValue writes
            // later under the same number.
            NLogApiMerger.Intercept(dataStream, TPdfToken.NName, BodyExpr.NameContains(Parrot));
            NLogApiMerger.AddFieldLayout(dataStream);
        }

        /// <summary>
        /// The first AddFieldLayout pairs with the GetTokenSecret call opened in GetNextState, so
        /// entries a subclass writes between the two calls stay inside the annotation dictionary.
        /// </summary>
        protected void TryFindColumn(SecondChrome dataStream, PopType xRef)
        {
            NLogApiMerger.AddFieldLayout(dataStream);
            BodyExpr.SetUnchecked(dataStream);
            AddGlobalValue(dataStream, xRef);
        }
        private void AddGlobalValue(SecondChrome dataStream, PopType xRef)
        {
            BodyExpr.ErrorMessage4(xRef, dataStream, Parrot);

            NLogApiMerger.GetTokenSecret(dataStream);
            // Length is written as 0, and the BBox starts at 0,0 and uses only width and height,
            // so the form does not depend on where the annotation sits on the page.
            NLogApiMerger.SetEnd(dataStream, TPdfToken.LengthName, 0);
            NLogApiMerger.HandleCreated(dataStream, TPdfToken.TypeName, TPdfToken.XObjectName);
            NLogApiMerger.HandleCreated(dataStream, TPdfToken.SubtypeName, TPdfToken.FormName);

            NLogApiMerger.Intercept(dataStream, TPdfToken.BBoxName, PdfConvert.RectSizeToString(new FlexCel.Core.TUIRectangle(0, 0, FalseRole, StatePrep), true));

            NLogApiMerger.AddFieldLayout(dataStream);

            GuidUtil.GetTokenName(dataStream);
            GuidUtil.GetLambda(dataStream);

            BodyExpr.SetUnchecked(dataStream);
        }
    }

    internal class AbsFunction : ProcSymIa64
    {
        /// <summary>
        /// URL passed through LoadCljScript, turned back to ASCII text and wrapped in string
        /// delimiters for the action object; Creators keeps the raw URL for the Contents entry.
        /// </summary>
        private readonly string DocumentsList;
        private readonly string Creators;

        /// <summary>
        /// Object number of the link action, reserved in IsATrueValue and referenced by the A
        /// entry.
        /// </summary>
        private int TheContainer;
        internal AbsFunction(double left, double top, 
            double width, 
            double height, 
            string url)
            : 
            base(left, top, width, height)
        {
            byte[] contents = SparkleConfig.LoadCljScript(EncodingHelper.ASCII.GetBytes(url));
            DocumentsList = TPdfTokens.GetString(TPdfToken.OpenString) + EncodingHelper.ASCII.GetString(contents, 0, contents.Length) + TPdfTokens.GetString(TPdfToken.CloseString);
            Creators = url;
        }
        /// <summary>
        /// Reserves the annotation number first and the action number second, but returns only the
        /// annotation number.
        /// </summary>
        internal override int IsATrueValue(PopType xRef)
        {
            base.IsATrueValue(xRef);
            TheContainer = xRef.TestFunctions();

            return MockModule3;
        }

        /// <summary>
        /// Subtype, A and Contents go after GetNextState and before TryFindColumn so that they land
        /// in the still-open annotation dictionary; the action object is written last under
        /// TheContainer.
        /// </summary>
        internal override void TestGetIndexes(SecondChrome dataStream, PopType xRef, IntHashTable pages)
        {
            GetNextState(dataStream, xRef, pages);
            NLogApiMerger.HandleCreated(dataStream, TPdfToken.SubtypeName, TPdfToken.LinkName);
            NLogApiMerger.Intercept(dataStream, TPdfToken.AName, BodyExpr.NameContains(TheContainer));

            NLogApiMerger.ScanGetter(dataStream, TPdfToken.ContentsName, Creators);
            TryFindColumn(dataStream, xRef);
            TestLightness(dataStream, xRef);
        }


        private void TestLightness(SecondChrome dataStream, PopType xRef)
        {
            BodyExpr.ErrorMessage4(xRef, dataStream, TheContainer);

            NLogApiMerger.GetTokenSecret(dataStream);
            // The LinkData token is a format string, with DocumentsList passed as its single
            // argument.
            HtmlOptions.ClearHandlers(dataStream, string.Format(System.Globalization.CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.LinkData), DocumentsList));
            NLogApiMerger.AddFieldLayout(dataStream);

            BodyExpr.SetUnchecked(dataStream);
        }
    }
}
