/*
 * Emits a PDF ExtGState through SecondChrome calls: RegisterArea writes its name with the gs
 * command, GetNestedType writes its name with an object number, and PreProcess writes the state
 * object. That object holds a fraction under a chosen token and, when mask content is set, a
 * luminosity soft mask whose transparency-group form XObject CheckFullName writes next. Object
 * numbers come from pdfScope.TestFunctions and are kept in two fields that later calls read, so
 * GetNestedType must run before PreProcess.
 */
using FlexCel.Core;
using System;


namespace FlexCel.Pdf
{
    internal class ClassCast : IComparable
    {
        readonly int HashHandle;

        /// <summary>
        /// State's object number, drawn once by GetNestedType; zero or less means not yet drawn.
        /// </summary>
        int IsDBNullMethod;

        [ShouldBeReadOnly]
        QueryScript MethodData;

        readonly string QuickEdit;
        /// <summary>
        /// Mask form's object number, set by PreProcess only when mask content exists and read by
        /// CheckFullName.
        /// </summary>
        int Reclen;


        readonly int ClassMeta;
        readonly TPdfToken S2dLookupX;

        /// <summary>
        /// Invariant culture keeps the suffix free of locale formatting.
        /// </summary>
        public string GStateName { get => TPdfTokens.GetString(TPdfToken.GStatePrefix) + HashHandle.ToString(System.Globalization.CultureInfo.InvariantCulture); }

        public ClassCast(int cacheKeyHash, int bitsPerComponent, TPdfToken decode, QueryScript script, string blockName)
        {
            this.HashHandle = cacheKeyHash;
            this.ClassMeta = bitsPerComponent;
            this.S2dLookupX = decode;
            this.MethodData = script;
            this.QuickEdit = blockName;
        }

        public void RegisterArea(SecondChrome catalog)
        {
            catalog.AddUnwrapper(GStateName + " " + TPdfTokens.GetString(TPdfToken.Commandgs));
        }
        
        public void GetNestedType(SecondChrome catalog, PopType pdfScope)
        {
            catalog.ClearHandlers(GStateName + " ");
            // Repeated calls reuse the first number drawn.
            if (IsDBNullMethod <= 0)
            {
                IsDBNullMethod = pdfScope.TestFunctions();
            }
            catalog.ConvertEnum(IsDBNullMethod);
        }

        /// <summary>
        /// Each GetTokenSecret below pairs with a later AddFieldLayout, and the mask's pair is
        /// nested inside the state's.
        /// </summary>
        public void PreProcess(SecondChrome catalog, PopType pdfScope)
        {
            pdfScope.ErrorMessage4(catalog, IsDBNullMethod);

            catalog.GetTokenSecret();

            catalog.HandleCreated(TPdfToken.TypeName, TPdfToken.ExtGStateName);
            // Divides by 255 (UInt16.MaxValue >> 8), so 255 gives 1.0 and 128 about 0.502.
            catalog.Intercept(S2dLookupX, ((double)ClassMeta / (UInt16.MaxValue >> 8)).ImplicitGrant());

            // Null or empty mask content skips both the mask entry and the form.
            if (!string.IsNullOrEmpty(MethodData.BasicName))
            {
                Reclen = pdfScope.TestFunctions();
                catalog.AddUnwrapper(TPdfTokens.GetString(TPdfToken.SMaskName));
                catalog.GetTokenSecret();

                catalog.HandleCreated(TPdfToken.TypeName, TPdfToken.MaskName);
                catalog.HandleCreated(TPdfToken.SName, TPdfToken.LuminosityName);
                catalog.ClearHandlers(TPdfTokens.GetString(TPdfToken.GName) + " ");
                catalog.ConvertEnum(Reclen);

                catalog.AddFieldLayout();
            }

            catalog.AddFieldLayout();

            catalog.SetUnchecked();

            // The form is written after the state's last call, SetUnchecked, and only when the
            // mask entry above referred to Reclen.
            if (!string.IsNullOrEmpty(MethodData.BasicName))
            {
                CheckFullName(catalog, pdfScope);
            }

        }

        /// <summary>
        /// Needs Reclen from PreProcess; Length is BasicName's character count, written ahead of
        /// the content.
        /// </summary>
        public void CheckFullName(SecondChrome catalog, PopType pdfScope)
        {
            pdfScope.ErrorMessage4(catalog, Reclen);

            catalog.GetTokenSecret();

            catalog.SetEnd(TPdfToken.LengthName, MethodData.BasicName.Length);

            catalog.HandleCreated(TPdfToken.TypeName, TPdfToken.XObjectName);
            catalog.HandleCreated(TPdfToken.SubtypeName, TPdfToken.FormName);
            catalog.Intercept(TPdfToken.BBoxName, QuickEdit);

            catalog.AddUnwrapper(TPdfTokens.GetString(TPdfToken.GroupName));
            catalog.GetTokenSecret();

            catalog.HandleCreated(TPdfToken.CSName, TPdfToken.DeviceGrayName);
            catalog.HandleCreated(TPdfToken.SName, TPdfToken.TransparencyName);
            
            catalog.AddFieldLayout();


            // Resources appear only when a generator is set; the string it returns is passed on
            // inside them.
            if (MethodData.GeneratedCode != null)
            {
                catalog.AddUnwrapper(TPdfTokens.GetString(TPdfToken.ResourcesName));
                catalog.GetTokenSecret();
                catalog.ClearHandlers(MethodData.GeneratedCode(catalog, pdfScope));
                catalog.AddFieldLayout();
            }

            catalog.AddFieldLayout();

            // Mask content is written between GetTokenName and GetLambda, after the header is
            // closed.
            catalog.GetTokenName();
            catalog.ClearHandlers(MethodData.BasicName);
            catalog.GetLambda();
            catalog.SetUnchecked();
        }

        #region IComparable Members

        /// <summary>
        /// Sorts by bit depth, then token, then mask content, then QuickEdit. HashHandle plays no
        /// part, so two states that differ only in it compare equal. Anything that is not a
        /// ClassCast sorts first.
        /// </summary>
        public int CompareTo(object obj)
        {
            ClassCast b = obj as ClassCast;
            if (b == null) return -1;

            int res = ClassMeta.CompareTo(b.ClassMeta);
            if (res != 0) return res;

            res = ((int)S2dLookupX).CompareTo((int)b.S2dLookupX);
            if (res != 0) return res;

            res = string.Compare(MethodData.BasicName, b.MethodData.BasicName, StringComparison.Ordinal);
            if (res != 0) return res;
            res = string.Compare(QuickEdit, b.QuickEdit, StringComparison.Ordinal);
            if (res != 0) return res;

            return 0;
        }

        #endregion
    }
}
