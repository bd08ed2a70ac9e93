namespace FlexCel.XlsAdapter
{
    internal class DemandLevel : ToDoCommonUtil
    {
        internal DemandLevel(int Rotate180, byte[] NameChanged, TFormulaChain NoWildcardUri) : base(Rotate180, NameChanged, NoWildcardUri)
        {
            // A short payload from a file is grown to the full 23 bytes; the default fields are
            // written first and the original bytes are then copied over them, so read values take
            // priority.
            if (TextConvert.Length < 23)
            {
                TextConvert = new byte[23];
                TextConvert[19] = 0x44; //Flags "Behaves like a BIFF8 Format" and C=0 (do not close this workbook)
                //No normal Constructor has been called, so we have to initialize it ourselves.
                System.Array.Copy(NameChanged, 0, this.TextConvert, 0, NameChanged.Length);
                TopIntent();
            }
        }

        /// <summary>
        /// Writes the fixed header values at offsets 0, 11 and 15.
        /// </summary>
        internal void TopIntent()
        {
            TestFloat(0, 0x867);
            GetKeyInput(11, 0x1000200L);
            GetKeyInput(15, 0xffffffffL);
        }

        internal DemandLevel() : base(0x867, new byte[23], null)
        {
            TopIntent();
            TextConvert[19] = 0x44; //Flags "Behaves like a BIFF8 Format" and C=0 (do not close this workbook)
        }

        /// <summary>
        /// Tests bit ServiceCfg of the flag byte at offset 19.
        /// </summary>
        internal bool EmptyLineLoose(int ServiceCfg)
        {
            return (Calculate(19) & (1 << ServiceCfg))!=0;
        }

        /// <summary>
        /// Sets or clears one bit at offset 19 and leaves the other bits as they were.
        /// </summary>
        internal void RemoveBuffer1(int ErrorStream, bool PageBytes)
        {
            if (PageBytes)
                TestFloat(19, Calculate(19) | (1 << ErrorStream));
            else
                TestFloat(19, Calculate(19) & (~(1 << ErrorStream)));
        }
    }
}
