/*
 * Describes one graphics state with opacity, blend mode and an optional mask, and writes both its
 * uses and its object definitions. CreateAction writes the state's name with a reference and
 * assigns XObjectNumber on first use. GetConnection writes the definition under that number. When
 * FillOpts holds content, GetConnection also assigns SmaskNumber, references it and then writes
 * that mask object through AddMark. CompareTo lets equal states be recognized regardless of Id.
 */
using System;
using System.Globalization;
#pragma warning disable 1591

namespace FlexCel.Pdf
{
    internal class QualifiedType: IComparable
    {
        private int Id;
        private int XObjectNumber;
        private FooCommand FillOpts;
        private string FillOptsResNames;
        private int SmaskNumber;
        /// <summary>
        /// Alpha from 0 to 255; GetConnection passes Opacity / 255.0 to Resizer.SkipShouldSkip, so
        /// 128 yields about 0.502.
        /// </summary>
        private int Opacity;
        private TPdfToken BlendMode;

        public QualifiedType(int Id, int alpha, TPdfToken blendMode, FooCommand fillOpts, string FillOptsResNames)
        {
            this.Id = Id;
            this.Opacity = alpha;
            this.BlendMode = blendMode;
            this.FillOpts = fillOpts;
            this.FillOptsResNames = FillOptsResNames;
        }

        public void UpdateStates(CatchClause DataStream)
        {
            // Writes the state name followed by the Commandgs operator token.
            FancyReader.CreateDirsTest(DataStream, AddingSnapshot + " " + BarResolver.GetMethodInfo(TPdfToken.Commandgs));
        }

        public void CreateAction(CatchClause DataStream, XshdSpan target)
        {
            FancyReader.EnumeratorTest(DataStream, AddingSnapshot + " ");
            // The object number is taken from target only once, so every later reference and
            // GetConnection use the same number.
            if (XObjectNumber <= 0)
            {
                XObjectNumber = target.ConvertCast();
            }
            DockedPane.InitResolver(DataStream, XObjectNumber);
        }

        public string AddingSnapshot
        {
            get
            {
                return BarResolver.GetMethodInfo(TPdfToken.GStatePrefix) + Id.ToString(CultureInfo.InvariantCulture);
            }
        }

        public void GetConnection(CatchClause group, XshdSpan pdfTargetDt)
        {
            // Relies on XObjectNumber having been set by CreateAction; the definition is written
            // under that number.
            DockedPane.Calculate(pdfTargetDt, group, XObjectNumber);
            SqlCeDialect.EvenPow(group);
            SqlCeDialect.LoadCodeFor(group, TPdfToken.TypeName, TPdfToken.ExtGStateName);
            SqlCeDialect.DetectFileType(group, BlendMode, Resizer.SkipShouldSkip(Opacity / 255.0));

            // The mask gets a fresh object number here, before AddMark needs it, and is referenced
            // through GName.
            if (FillOpts.IsInType != null)
            {
                SmaskNumber = pdfTargetDt.ConvertCast();
                FancyReader.CreateDirsTest(group, BarResolver.GetMethodInfo(TPdfToken.SMaskName));
                SqlCeDialect.EvenPow(group);
                SqlCeDialect.LoadCodeFor(group, TPdfToken.TypeName, TPdfToken.MaskName);
                SqlCeDialect.LoadCodeFor(group, TPdfToken.SName, TPdfToken.LuminosityName);
                FancyReader.EnumeratorTest(group, BarResolver.GetMethodInfo(TPdfToken.GName) + " ");
                DockedPane.InitResolver(group, SmaskNumber);
                SqlCeDialect.AddUIElement(group);

            }

            // This AddUIElement pairs with the EvenPow before the ExtGStateName entry; the one
            // inside the block pairs with the EvenPow after SMaskName.
            SqlCeDialect.AddUIElement(group);
            DockedPane.MergeImpl(group);

            if (FillOpts.IsInType != null)
            {
                // The mask object is written only after the state object is finished with
                // MergeImpl.
                AddMark(group, pdfTargetDt);
            }
        }

        public void AddMark(CatchClause DataStream, XshdSpan pdfTargetDt)
        {
            DockedPane.Calculate(pdfTargetDt, DataStream, SmaskNumber);
            SqlCeDialect.EvenPow(DataStream);
            // Length comes from the character count of IsInType.
            SqlCeDialect.TryFindColumn(DataStream, TPdfToken.LengthName, FillOpts.IsInType.Length);
            SqlCeDialect.LoadCodeFor(DataStream, TPdfToken.TypeName, TPdfToken.XObjectName);
            SqlCeDialect.LoadCodeFor(DataStream, TPdfToken.SubtypeName, TPdfToken.FormName);
            SqlCeDialect.DetectFileType(DataStream, TPdfToken.BBoxName, FillOptsResNames);
            FancyReader.CreateDirsTest(DataStream, BarResolver.GetMethodInfo(TPdfToken.GroupName));
            SqlCeDialect.EvenPow(DataStream);
            SqlCeDialect.LoadCodeFor(DataStream, TPdfToken.CSName, TPdfToken.DeviceGrayName);
            SqlCeDialect.LoadCodeFor(DataStream, TPdfToken.SName, TPdfToken.TransparencyName);
            SqlCeDialect.AddUIElement(DataStream);
            // Resources are written only when the callback is set, and its returned text becomes
            // the dictionary body.
            if (FillOpts.CurrentSize != null)
            {
                FancyReader.CreateDirsTest(DataStream, BarResolver.GetMethodInfo(TPdfToken.ResourcesName));
                SqlCeDialect.EvenPow(DataStream);
                FancyReader.EnumeratorTest(DataStream, FillOpts.CurrentSize(DataStream, pdfTargetDt));
                SqlCeDialect.AddUIElement(DataStream);
            }

            SqlCeDialect.AddUIElement(DataStream);
            // The IsInType content is written between CastToString and Extend, after the
            // dictionary is closed.
            DispatchReader.CastToString(DataStream);
            FancyReader.EnumeratorTest(DataStream, FillOpts.IsInType);
            DispatchReader.Extend(DataStream);
            DockedPane.MergeImpl(DataStream);
        }
        #region IComparable Members

        /// <summary>
        /// Equality ignores Id, so two states with the same opacity, blend mode, mask content and
        /// bounding box compare as equal. A non-QualifiedType sorts first.
        /// </summary>
        public int CompareTo(object other)
        {
            QualifiedType GS = other as QualifiedType;
            if (GS == null) return -1;

            int res;
            res = Opacity.CompareTo(GS.Opacity);
            if (res != 0) return res;
            // Blend mode is compared boxed as an enum. string.Compare orders null FillOpts strings
            // before any text, and the CurrentSize callback is not compared at all.
            res = BlendMode.CompareTo((object)GS.BlendMode);
            if (res != 0) return res;
            res = string.Compare(FillOpts.IsInType, GS.FillOpts.IsInType, StringComparison.Ordinal);
            if (res != 0) return res;
            res = string.Compare(FillOptsResNames, GS.FillOptsResNames, StringComparison.Ordinal);
            if (res != 0) return res;

            return 0;
        }

        #endregion
    }
}
