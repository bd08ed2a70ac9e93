/*
 * SqlCeDialect holds three tables shared by its subclasses: DelegateEqual, Preferred, which turns
 * a Section into rule indexes, and OriginalStart, the rules those indexes select. MockObj.GetProxy
 * runs the rules for each Section in InferenceScore.DirectionToken over InferenceScore.
 * Redirect.ReadDigit(true) chooses which of two kinds of pass each rule uses. In each pass, the
 * rule's entries are tried through UpdateIndices until one accepts.
 */
namespace FlexCel.Pdf
{
	abstract internal class SqlCeDialect
	{
		public FieldSig DelegateEqual = new FieldSig();
		public MessageSender Preferred = new MessageSender();
		/// <summary>
		/// OriginalStart must be filled by GetAllTypes before any rule is looked up, since its
		/// indexer reads an array that is null until then.
		/// </summary>
		public OrderItem OriginalStart = new OrderItem();
	}

	internal class MockObj : SqlCeDialect
	{
        internal void GetProxy(DataElement InferenceScore, HeapBuffer ViewState)
        {
            Section[] a = InferenceScore.DirectionToken;
            if (a == null || a.Length == 0) return;

            int n = a.Length;
            for (int i = 0; i < n; i++)
            {
                ushort[] opkeys = Preferred.BeginCreate(a[i]);
                if (opkeys != null)
                {
                    int keyl = opkeys.Length;
                    for (int j = 0; j < keyl; j++)
                    {
                        Redirect strh = OriginalStart[opkeys[j]];
                        // When true, the pass is driven by ToFullUrl, TestPower and
                        // GetRouteValues. When false, it is driven by AddInstruction,
                        // IsUriAllowable and TryDeleteIndex, as in TwoExtension.ExecuteRedo.
                        if (strh.ReadDigit(true))
                        {
                            InferenceScore.ToFullUrl();
                            while (InferenceScore.TestPower())
                            {
                                for (int k = 0; k < strh.HeightSpinner.Length; k++)
                                {
                                    BundlePipeline fp = strh.HeightSpinner[k];
                                    // Null entries, and entries that keep the base UpdateIndices,
                                    // never stop the search, because the base returns false.
                                    if (fp != null && fp.UpdateIndices(InferenceScore,OriginalStart,0, ViewState, strh.AltCtorDrops))
                                    {
                                        break; // only process one rule
                                    }
                                }

                                InferenceScore.GetRouteValues();
                            }
                        }
                        else
                        {
                            InferenceScore.AddInstruction();
                            while (InferenceScore.IsUriAllowable())
                            {
                                for (int k = 0; k < strh.HeightSpinner.Length; k++)
                                {
                                    BundlePipeline fp = strh.HeightSpinner[k];
                                    if (fp != null && fp.UpdateIndices(InferenceScore,OriginalStart,0, ViewState, strh.AltCtorDrops))
                                    {
                                        break; // only process one rule
                                    }
                                }

                                InferenceScore.TryDeleteIndex();
                            }
                        }
                    }
                }
            }
        }
    }
}
