/*
 * Holds the PDF state of one embedded font: a lazily reserved object id, an optional id-remapping
 * table (FOrdinal), and the code that writes the font stream and its XMP metadata stream.
 * DeleteTemplate must reserve the id before HandleGrouping will write anything, and HandleGrouping
 * writes at most once. GetEndOfDay and Intern route ids through FOrdinal when it exists and pass
 * them through unchanged otherwise.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class SpecialType
    {
        private const string RdfNamespace = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";

        /// <summary>
        /// -1 means no object id has been reserved yet.
        /// </summary>
        private int MachineKeyImpl;
        /// <summary>
        /// Set once the font has been written, so HandleGrouping runs only once.
        /// </summary>
        private bool DefaultValue;

        public TPdfType DevicesPath;


        internal CustomLock FOrdinal;
        internal readonly UlongParser MethodPtr;
        /// <summary>
        /// Passed to MethodPtr.NewLines, which receives it on every GetEndOfDay call.
        /// </summary>
        internal HashSet<int> RxBool = new HashSet<int>();

        internal SpecialType(bool DisplayTime, UlongParser RequestUrl, TPdfType ThreadPoolSize)
        {
            // The font is created without an id, so HandleGrouping does nothing until
            // DeleteTemplate has run.
            this.MachineKeyImpl = -1;

            if (DisplayTime)
            {
                FOrdinal = new CustomLock();
                FOrdinal.ToColor(0, 0);
            }

            MethodPtr = RequestUrl;
            DevicesPath = ThreadPoolSize;
            DefaultValue = false;
        }

        /// <summary>
        /// The first call reserves an id from String1. Later calls return that same id and ignore
        /// their arguments.
        /// </summary>
        internal int DeleteTemplate(RefundStatus OnMono, TokenRegistry String1)
        {
            if (MachineKeyImpl == -1)
            {
                MachineKeyImpl = String1.BindWhere();
            }

            return MachineKeyImpl;
        }

        internal void HandleGrouping(RefundStatus AllTargets, TokenRegistry LineRange, bool Balance, string SigningHost)
        {
            if (DefaultValue || MachineKeyImpl == -1)
            {
                return;
            }

            DefaultValue = true;
            // Two more ids are reserved. iID1 receives the stream's byte length as a separate
            // object, and FontID2 holds the metadata stream referenced from this dictionary.
            int iID1 = LineRange.BindWhere();
            int FontID2 = LineRange.BindWhere();
            ListItemData.ParseTo(LineRange, AllTargets, MachineKeyImpl);
            Shortcut Font1 = MethodPtr.Directive(FOrdinal);
            TPdfToken[] OdbcSettingsKeys;
            string[] OdbcSettingsValues;
            // When JustADouble is true, the dictionary also gets a Subtype of CIDFontType0C.
            if (MethodPtr.JustADouble)
            {
                OdbcSettingsKeys = new TPdfToken[] { TPdfToken.Length1Name, TPdfToken.MetadataName, TPdfToken.SubtypeName };
                OdbcSettingsValues = new string[] { Font1.PackingJsFile.ToString(System.Globalization.CultureInfo.InvariantCulture), ListItemData.NestedArray(FontID2), TPdfTokens.GetString(TPdfToken.CIDFontType0CName) };
            }
            else
            {
                OdbcSettingsKeys = new TPdfToken[] { TPdfToken.Length1Name, TPdfToken.MetadataName };
                OdbcSettingsValues = new string[] { Font1.PackingJsFile.ToString(System.Globalization.CultureInfo.InvariantCulture), ListItemData.NestedArray(FontID2) };
            }

            DocumentScript.GetLog(AllTargets, iID1, Balance, OdbcSettingsKeys, OdbcSettingsValues);
            long Cur = AllTargets.AfterMap;


            // The flag is set to Balance only while the font bytes are written, and the finally
            // block restores it even if writing throws.
            bool OldDeflate = AllTargets.TypeSpec;
            try
            {
                AllTargets.TypeSpec = Balance;

                Font1.FindNodeByPath(delegate(byte[] HeaderTemplate)
                {
                    AllTargets.WordBoundary5(HeaderTemplate);
                });
            }
            finally
            {
                AllTargets.TypeSpec = OldDeflate;
            }

            long Next = AllTargets.AfterMap;
            DocumentScript.TestQuartz558(AllTargets);
            ListItemData.GetNextBatch(AllTargets);
            ListItemData.ParseTo(LineRange, AllTargets, iID1);
            // The length is the number of bytes written between Cur and Next. For example, Cur
            // 1000 and Next 1500 gives "500", written as object iID1 after the stream is closed.
            MisfireJob.AddJobListener(AllTargets, (Next - Cur).ToString(System.Globalization.CultureInfo.InvariantCulture));
            ListItemData.GetNextBatch(AllTargets);
            GetSentences3(AllTargets, LineRange, FontID2, SigningHost);
        }

        /// <summary>
        /// Writes the XMP packet as a Type Metadata, Subtype XML stream under id Writers. It uses
        /// the same measured-length pattern as HandleGrouping, with the flag forced to false during
        /// the write.
        /// </summary>
        private void GetSentences3(RefundStatus HasRows, TokenRegistry IsSilhouette, int Writers, string StrictMode)
        {
            ListItemData.ParseTo(IsSilhouette, HasRows, Writers);
            int ObjCacheID = IsSilhouette.BindWhere();

            DocumentScript.GetLog(HasRows, ObjCacheID, false, new TPdfToken[] { TPdfToken.TypeName, TPdfToken.SubtypeName }, new string[] { TPdfTokens.GetString(TPdfToken.MetadataName), TPdfTokens.GetString(TPdfToken.XMLName) });
            long Cur = HasRows.AfterMap;


            bool OldDeflate = HasRows.TypeSpec;
            try
            {
                HasRows.TypeSpec = false;
                this.RestartEvery(HasRows, StrictMode);
            }
            finally
            {
                HasRows.TypeSpec = OldDeflate;
            }
            long Next = HasRows.AfterMap;
            DocumentScript.TestQuartz558(HasRows);
            ListItemData.GetNextBatch(HasRows);
            ListItemData.ParseTo(IsSilhouette, HasRows, ObjCacheID);
            MisfireJob.AddJobListener(HasRows, (Next - Cur).ToString(System.Globalization.CultureInfo.InvariantCulture));
            ListItemData.GetNextBatch(HasRows);
        }

        /// <summary>
        /// The dc section records InvalidDSig as the title and MethodPtr.OutputType as the rights.
        /// The xmpRights section sets Marked to True and records the owner and usage terms. Each
        /// WriteEndElement closes an element opened by the CreatePrepared helpers, so their order
        /// must match.
        /// </summary>
        private void RestartEvery(RefundStatus ImageFileName, string InvalidDSig)
        {

            using (System.Xml.XmlWriter x = CreatePrepared.RemoveItemRec(ImageFileName))
            {
                CreatePrepared.OnValidate(x);
                string DcNamespace = CreatePrepared.OnQueryCursor(x, "dc", "http://purl.org/dc/elements/1.1/");
                CreatePrepared.OnWarning(InvalidDSig, "title", x, RdfNamespace, DcNamespace);
                CreatePrepared.OnWarning(MethodPtr.OutputType, "rights", x, RdfNamespace, DcNamespace);
                x.WriteEndElement();

                string RightsNamespace = CreatePrepared.OnQueryCursor(x, "xmpRights", "http://ns.adobe.com/xap/1.0/rights/");
                x.WriteElementString("Marked", RightsNamespace, "True");
                CreatePrepared.IsOwnerOf(MethodPtr.Discount, "Owner", x, RdfNamespace, RightsNamespace);
                CreatePrepared.OnWarning(MethodPtr.IdGenerator, "UsageTerms", x, RdfNamespace, RightsNamespace);
                x.WriteEndElement();
                x.WriteEndElement();
                x.WriteEndElement();
            }

            CreatePrepared.ParseUGate(ImageFileName);
        }

        /// <summary>
        /// Returns 0 when there is no FOrdinal. Otherwise MethodPtr.NewLines maps Expando, and an
        /// id that FOrdinal does not yet know is registered under its current TrackingNumber.
        /// </summary>
        internal int GetEndOfDay(int Expando)
        {
            if (FOrdinal == null)
                return 0;

            int CatalogID = MethodPtr.NewLines(Expando, true, DevicesPath, RxBool);

            if (!FOrdinal.LengthShouldBe(CatalogID))
            {
                FOrdinal.UpdateFont(CatalogID, FOrdinal.TrackingNumber, new BuilderBase(Expando));
            }

            return CatalogID;
        }

        /// <summary>
        /// Without FOrdinal, ids pass through unchanged. An id that is already mapped returns its
        /// stored value. For example, if TrackingNumber is 5 and 40 is unseen, 40 is mapped to 5
        /// and 5 is returned.
        /// </summary>
        internal int Intern(int UserID, BuilderBase FloatRect)
        {
            if (FOrdinal == null)
                return UserID;

            int rv;
            if (FOrdinal.EchoValue(UserID, out rv))
                return rv;

            int NewID = FOrdinal.TrackingNumber;

            FOrdinal.UpdateFont(UserID, NewID, FloatRect);

            return NewID;
        }

        /// <summary>
        /// FOrdinal exists only when the object was built with DisplayTime true. Calling this
        /// otherwise throws NullReferenceException.
        /// </summary>
        internal int ReturnPort()
        {
            return FOrdinal.ParseTwoGate();
        }

    }
}
