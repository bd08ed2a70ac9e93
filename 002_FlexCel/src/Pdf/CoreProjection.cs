/*
 * Writes a PDF graphics-state object whose one numeric entry is mPriority scaled by 1/255,
 * optionally with an alpha soft mask drawn from a form object that carries the content string of
 * xrdsStrings. DefineCtor writes the state's name with the gs operator into a content stream.
 * EndFile writes the name with a reference to object number mK. GetPacks then writes that object
 * and, when a mask exists, the form object numbered mKeyNode through AddDeclarator. GetPacks
 * relies on EndFile having already assigned mK.
 */
#region Using directives

using System;
using FlexCel.Core;
using System.Globalization;
using System.Security.Cryptography.Pkcs;
#endregion

namespace FlexCel.Pdf
{
    internal class CoreProjection : IComparable
    {
        private int mNumber;
        private int mK;
        private XrdsStrings xrdsStrings;
        private string maximum;
        private int mKeyNode;
        private int mPriority;
        private TPdfToken transferFunction;

        public CoreProjection(int number, int priority, TPdfToken xForm, XrdsStrings xrds, string maximum)
        {
            mNumber = number;
            mPriority = priority;
            transferFunction = xForm;
            xrdsStrings = xrds;
            this.maximum = maximum;
        }

        public void DefineCtor(Scanline scl)
        {
            GuidList.RShiftSByte(scl, Comments + " " + SepCodSym.AssignSetting(TPdfToken.Commandgs));
        }

        public void EndFile(Scanline scl, InputKind kind)
        {
            GuidList.Custom(scl, Comments + " ");
            // The object number is taken from kind only on the first call, so later calls
            // reference the same object.
            if (mK <= 0)
                mK = kind.GetAdapter();
            DeniedToHandle.TestValue(scl, mK);
        }
        public string Comments
        {
            get { return SepCodSym.AssignSetting(TPdfToken.GStatePrefix) + mNumber.ToString(CultureInfo.InvariantCulture); }
        }

        public void GetPacks(Scanline scl, InputKind kind)
        {
            DeniedToHandle.OnConnected(kind, scl, mK);
            LeafEndPreComp.DoDeactivated(scl);
            LeafEndPreComp.GetSpan(scl, TPdfToken.TypeName, TPdfToken.ExtGStateName);
            // The value under the transferFunction key is mPriority / 255, so 255 gives 1.0 and
            // 128 gives about 0.502.
            LeafEndPreComp.RemoveAllLinks(scl, transferFunction,
                SparkleDelay.GenerateValue(mPriority / 255.0));

            // A mask is written only when there is content for it; its G entry refers to a second
            // object, numbered here, which AddDeclarator writes after ResetColor has finished this
            // one.
            if (xrdsStrings.NonDBFile != null)
            {
                mKeyNode = kind.GetAdapter();
                GuidList.RShiftSByte(scl, SepCodSym.AssignSetting(TPdfToken.SMaskName));
                LeafEndPreComp.DoDeactivated(scl);
                LeafEndPreComp.GetSpan(scl, TPdfToken.TypeName, TPdfToken.MaskName);
                LeafEndPreComp.GetSpan(scl, TPdfToken.SName, TPdfToken.AlphaName);
                GuidList.Custom(scl, SepCodSym.AssignSetting(TPdfToken.GName) + " ");
                DeniedToHandle.TestValue(scl, mKeyNode);
                LeafEndPreComp.DoResolveName(scl);
            }
            LeafEndPreComp.DoResolveName(scl);
            DeniedToHandle.ResetColor(scl);

            if (xrdsStrings.NonDBFile != null) AddDeclarator(scl, kind);

        }

        /// <summary>
        /// Expects NonDBFile to be non-null and mKeyNode to have been set by GetPacks; the Length
        /// entry is the string's character count.
        /// </summary>
        public void AddDeclarator(Scanline scl, InputKind kind)
        {
            DeniedToHandle.OnConnected(kind, scl, mKeyNode);
            LeafEndPreComp.DoDeactivated(scl);
            LeafEndPreComp.TestFile(scl, TPdfToken.LengthName, xrdsStrings.NonDBFile.Length);
            LeafEndPreComp.GetSpan(scl, TPdfToken.TypeName, TPdfToken.XObjectName);
            LeafEndPreComp.GetSpan(scl, TPdfToken.SubtypeName, TPdfToken.FormName);
            LeafEndPreComp.RemoveAllLinks(scl, TPdfToken.BBoxName, maximum);
            GuidList.RShiftSByte(scl, SepCodSym.AssignSetting(TPdfToken.GroupName));

            LeafEndPreComp.DoDeactivated(scl);
            LeafEndPreComp.GetSpan(scl, TPdfToken.SName, TPdfToken.TransparencyName);
            LeafEndPreComp.DoResolveName(scl);

            // The Resources entry is written only when a builder is supplied, with its text taken
            // from calling the builder on the same scanline and kind.
            if (xrdsStrings.StartOffset != null)
            {
                GuidList.RShiftSByte(scl, SepCodSym.AssignSetting(TPdfToken.ResourcesName));
                LeafEndPreComp.DoDeactivated(scl);
                GuidList.Custom(scl, xrdsStrings.StartOffset(scl, kind));
                LeafEndPreComp.DoResolveName(scl);
            }
            LeafEndPreComp.DoResolveName(scl);

            ArraySeq_int.PopAllColors(scl);

            GuidList.Custom(scl, xrdsStrings.NonDBFile);

            ArraySeq_int.Orders(scl);

            DeniedToHandle.ResetColor(scl);
        }

        /// <summary>
        /// Orders by priority, then token, then content and bounding-box strings compared
        /// ordinally, with a null string sorting first; object numbers take no part, so equal data
        /// compares as 0. A non-CoreProjection argument gives -1.
        /// </summary>
        public int CompareTo(object obj)
        {
            CoreProjection o = obj as CoreProjection;
            if (o == null) return -1;

            int ret = mPriority.CompareTo(o.mPriority);
            if (ret != 0) return ret;
            ret = transferFunction.CompareTo(o.transferFunction);
            if (ret != 0) return ret;
            ret = String.Compare(xrdsStrings.NonDBFile, o.xrdsStrings.NonDBFile, StringComparison.Ordinal);
            if (ret != 0) return ret;
            ret = String.Compare(maximum, o.maximum, StringComparison.Ordinal);
            if (ret != 0) return ret;
            return 0;
        }
    }
}
