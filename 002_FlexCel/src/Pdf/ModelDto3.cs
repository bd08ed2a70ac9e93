/*
 * Represents one graphics-state resource and writes it to PDF output through the PersonModel
 * writer. Its number builds the resource name, TestKey is an opacity stored in 0..255,
 * DetailsString is the key it is written under, and an optional content string with a bounding box
 * adds a soft mask backed by a form XObject. Callers must use ReadUInt8 first, which takes an
 * object number from the Identifier, then GetNextInAEL, which writes that object and, when mask
 * content exists, a second object through ForwardRequest. CompareTo lets equal states be found and
 * shared.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Globalization;

#pragma warning disable 1591

namespace FlexCel.Pdf
{
    internal class ModelDto3 : IComparable
    {
        private int EagerMapTypes;
        private int EnvVar1Value;
        private readonly TPdfToken DetailsString;
        private string XmlCloseTag;
        private string Translations;
        private int ModelChildren;
        /// <summary>
        /// Written as TestKey / 255.0, so 255 gives 1.0 and 128 gives about 0.502.
        /// </summary>
        private int TestKey;

        public ModelDto3(int CurrentLayout, int MoreData, TPdfToken Dictionary, string RequestId, string IsDisplayClass)
        {
            EagerMapTypes = CurrentLayout;
            TestKey = MoreData;
            DetailsString = Dictionary;
            XmlCloseTag = RequestId;
            Translations = IsDisplayClass;
        }

        /// <summary>
        /// Emits this resource's name followed by the token for the gs command. This is the usage
        /// form written into content.
        /// </summary>
        public void SiteResource(PersonModel Substitution)
        {
            SomeSettings.OpenWriteAsync(Substitution, HeaderFontSize + " " + OrderStatus.CheckIt(TPdfToken.Commandgs));
        }

        /// <summary>
        /// Writes the name and then the object number allocated here. EnvVar1Value is set only by
        /// this call, so it must run before GetNextInAEL, or that method writes object 0.
        /// </summary>
        public void ReadUInt8(PersonModel RetryText, Identifier ExpirationDate)
        {
            SomeSettings.TestNestedNor(RetryText, HeaderFontSize + " ");
            EnvVar1Value = ExpirationDate.AddToSelf(RetryText);
            Manifest.GetBit(RetryText, EnvVar1Value);
        }

        #region Xml
        public string HeaderFontSize
        {
            get
            {
                // Appends the number in invariant culture to the prefix token. Number 12 always
                // gives the prefix followed by "12", whatever the current locale.
                return OrderStatus.CheckIt(TPdfToken.GStatePrefix) + EagerMapTypes.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Opens object EnvVar1Value and writes a dictionary with Type ExtGState and DetailsString
        /// set to the opacity. When mask content exists, it nests an SMask entry. The object is
        /// ended before the mask form is written as its own object.
        /// </summary>
        public void GetNextInAEL(PersonModel Clauses, Identifier ArgTypes)
        {
            ArgTypes.MatchReference(EnvVar1Value, Clauses);
            Manifest.HasView(Clauses, EnvVar1Value);

            WritePrepares.TestJoinConfig(Clauses);
            WritePrepares.LoadResources(Clauses, TPdfToken.TypeName, OrderStatus.CheckIt(TPdfToken.ExtGStateName));
            WritePrepares.LoadResources(Clauses, DetailsString, ToolBarLabel.GetGuid(TestKey / 255.0));

            if (XmlCloseTag != null)
            {
                // The second object number is taken here, and ModelChildren holds it for the G
                // entry and for ForwardRequest. The two CompleteItem calls close the mask
                // dictionary and then the outer one.
                ModelChildren = ArgTypes.AddToSelf(Clauses);
                SomeSettings.OpenWriteAsync(Clauses, OrderStatus.CheckIt(TPdfToken.SMaskName));
                WritePrepares.TestJoinConfig(Clauses);
                WritePrepares.LoadResources(Clauses, TPdfToken.TypeName, OrderStatus.CheckIt(TPdfToken.MaskName));
                WritePrepares.LoadResources(Clauses, TPdfToken.SName, OrderStatus.CheckIt(TPdfToken.AlphaName));
                SomeSettings.TestNestedNor(Clauses, OrderStatus.CheckIt(TPdfToken.GName) + " ");
                Manifest.GetBit(Clauses, ModelChildren);
                WritePrepares.CompleteItem(Clauses);
            }

            WritePrepares.CompleteItem(Clauses);
            Manifest.PrintString(Clauses);

            if (XmlCloseTag != null)
            {
                ForwardRequest(Clauses, ArgTypes);
            }
        }

        /// <summary>
        /// Must follow GetNextInAEL, which sets ModelChildren, and needs XmlCloseTag to be non-null
        /// because its Length is read. The Length entry is taken from the string's character count.
        /// Translations is written as the BBox value, and the content is written between the two
        /// V1Loader calls.
        /// </summary>
        public void ForwardRequest(PersonModel IsBsonDateTime, Identifier SaveAs)
        {
            SaveAs.MatchReference(ModelChildren, IsBsonDateTime);
            Manifest.HasView(IsBsonDateTime, ModelChildren);
            WritePrepares.TestJoinConfig(IsBsonDateTime);
            WritePrepares.IsNamespace(IsBsonDateTime, TPdfToken.LengthName, XmlCloseTag.Length);
            WritePrepares.LoadResources(IsBsonDateTime, TPdfToken.TypeName, OrderStatus.CheckIt(TPdfToken.XObjectName));
            WritePrepares.LoadResources(IsBsonDateTime, TPdfToken.SubtypeName, OrderStatus.CheckIt(TPdfToken.FormName));
            WritePrepares.LoadResources(IsBsonDateTime, TPdfToken.BBoxName, Translations);
            SomeSettings.OpenWriteAsync(IsBsonDateTime, OrderStatus.CheckIt(TPdfToken.GroupName));
            WritePrepares.TestJoinConfig(IsBsonDateTime);
            WritePrepares.LoadResources(IsBsonDateTime, TPdfToken.SName, OrderStatus.CheckIt(TPdfToken.TransparencyName));
            WritePrepares.CompleteItem(IsBsonDateTime); //group
            WritePrepares.CompleteItem(IsBsonDateTime); //form

            V1Loader.GetHRESULT(IsBsonDateTime);
            SomeSettings.TestNestedNor(IsBsonDateTime, XmlCloseTag);
            V1Loader.GetNamespaces(IsBsonDateTime);
            Manifest.PrintString(IsBsonDateTime);
        }
        #endregion

        /// <summary>
        /// Orders by opacity, then key token, then mask content and bounding box, compared ordinally. Any
        /// non-ModelDto3 sorts after this one. EagerMapTypes and the object numbers are ignored, so
        /// identical states compare equal for deduplication.
        /// </summary>
        public int CompareTo(object Surrounding)
        {
            ModelDto3 Attribute2 = Surrounding as ModelDto3;
            if (Attribute2 == null) return -1;

            int Order = TestKey.CompareTo(Attribute2.TestKey);
            if (Order != 0) return Order;

            Order = DetailsString.CompareTo(Attribute2.DetailsString);
            if (Order != 0) return Order;

            Order = string.Compare(XmlCloseTag, Attribute2.XmlCloseTag, StringComparison.Ordinal);
            if (Order != 0) return Order;
            Order = string.Compare(Translations, Attribute2.Translations, StringComparison.Ordinal);
            if (Order != 0) return Order;

            return 0;
        }

    }

    /// <summary>
    /// A named map type for the uint-to-int tables that Deleted.GetModel fills from the resource.
    /// </summary>
    internal sealed class PosterizePixel : Dictionary<uint, int>
    {
    }
}
