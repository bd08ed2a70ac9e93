/*
 * Holds a record that pairs an integer id with a string, built either from raw record bytes or
 * from values checked in the second constructor. ActiveFormTest and Download both reject ids
 * outside 0 to 382 before writing, and EmitContainer and SimplePInvoke report the sizes that
 * Download produces. Equals and GetHashCode both use the id and the string, so records that
 * compare equal also hash alike.
 */
using System.Text;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class MySubSource: MvxSetupState
    {
        private readonly int ImportNothing;

        private readonly string LazyLoading;

        internal MySubSource(int FauxHomePath, byte[] MultiMedia)
        {

            // The id is read from offset 0, and the string starts at offset 2, right after it.
            ImportNothing = StringPair.FromGammaValue(MultiMedia, 0);
            long BytesUsed;
            UshortParser.OpenQueryScope(true, MultiMedia, 2, false, 0, out LazyLoading, out BytesUsed);
        }


        internal MySubSource(string IsApproved, int MsDateLocal, bool ProxyFormat, string NestedStruct)
        {
            // A null or over-255-character string throws unless ProxyFormat is set; in that case
            // it is only traced when listeners exist, and it is still stored unchanged. A negative
            // id throws in both cases.
            if (IsApproved == null || IsApproved.Length > 255)
            {
                //We won't throw an exception, we will log a problem if possible, and we will try to repair it our way.
                if (ProxyFormat)
                {
                    if (FlexCelTrace.HasListeners)
                    {
                        string rpt = IsApproved == null ? "" : IsApproved;						
						FlexCelTrace.Write(new TRecoveryInvalidFormat(XlsMessages.GetString(XlsErr.RecoveryInvalidFormat), NestedStruct, rpt));
                    }
                }
                else
                {
                    XlsMessages.ThrowException(XlsErr.ErrInvalidFormatStringLength, IsApproved);
                }
            }

            if (MsDateLocal < 0) XlsMessages.ThrowException(XlsErr.ErrInvalidFormatId);

            ImportNothing = MsDateLocal;
            LazyLoading = IsApproved;

        }


        internal int HasFields { get { return ImportNothing; } }

        internal string TaggerFactory { get { return LazyLoading; } }

        


        internal override void ActiveFormTest(OAuthWorkflow KeyToken, int Creates, AddressType GoToFileReturn)
        {
            if (ImportNothing < 0 || ImportNothing > 382) XlsMessages.ThrowException(XlsErr.ErrInvalidFormatId);
            base.ActiveFormTest(KeyToken, Creates, GoToFileReturn);
			KeyToken.CreateAction(30);
			KeyToken.XmlAndHtml(TaggerFactory);
        }

        protected override MvxSetupState DoUpdateQuery(FooLayout NextActionTime)
        {
            // The copy passes ProxyFormat false, so a null or over-255-character string throws
            // when copied.
            return new MySubSource(LazyLoading, ImportNothing, false, "");
        }


        internal override void Download(ExistsCommand RequiredProps, FubuRuntime SessionRep, int ShouldBeAllowed)
        {
            if (ImportNothing < 0 || ImportNothing > 382) XlsMessages.ThrowException(XlsErr.ErrInvalidFormatId);

            // Encodes the string into a buffer sized by ReadIdent. The record length is that size
            // plus 2 for the id, and the checked casts throw OverflowException if either value
            // exceeds 65535.
            StopBuilder pl = new StopBuilder(JsonToken.TheContentType, TaggerFactory, null, false);
            int TextLen = pl.ReadIdent();
            
            byte[] temp = new byte[TextLen];
            pl.MyMethod(temp, 0);

            RequiredProps.ShowWidget(1054, checked((ushort)(temp.Length + 2)));
            RequiredProps.TestNameUnique(checked((ushort)ImportNothing));
            RequiredProps.ProcessBuffers(temp, 0, temp.Length);


        }

        internal override int EmitContainer()
        {
            StopBuilder pl = new StopBuilder(JsonToken.TheContentType, TaggerFactory, null, false);
            int l = pl.ReadIdent();
            // Matches the data length that Download writes: 2 bytes of id plus the encoded string.
            // Example: a string encoding to 10 bytes gives 12 here and 16 from SimplePInvoke.
            return 2 + l;
        }

        internal override int SimplePInvoke()
        {
            return 4 + EmitContainer(); //RecordId + len;
        }		

		internal override int OnceProp { get { return 1054; } }

		public override bool Equals(object CallbackUri)
		{
			MySubSource sAnnot = CallbackUri as MySubSource;
			if (sAnnot == null) return false;

			return sAnnot.LazyLoading == LazyLoading && sAnnot.ImportNothing == ImportNothing;
		}


		public override int GetHashCode()
		{
            // A null format string hashes as 0.
            return Executor.Test2x2x2(ImportNothing, LazyLoading == null ? 0 : LazyLoading.GetHashCode());
		}
    }
}
