/*
 * Applies the rules inherited from SqlCeDialect to IsDisabled. For each Section in LuisResult,
 * Preferred.BeginCreate yields rule indexes, and each index runs one pass over IsDisabled. At
 * every position of that pass, the rule's entries are offered to BindModel in turn.
 */
namespace FlexCel.Pdf
{
    internal class TwoExtension : SqlCeDialect
    {
        internal void ExecuteRedo(DataElement IsDisabled, int[] RouteName, int Shield, HeapBuffer InitialValue)
        {
            Section[] a = IsDisabled.LuisResult;
            if (a == null || a.Length == 0) return;

            int n = a.Length;
            for (int i = 0; i < n; i++)
            {
                // A null result means no rules apply to this section.
                ushort[] opkeys = Preferred.BeginCreate(a[i]);
                if (opkeys != null)
                {
                    int keyl = opkeys.Length;
                    for (int j = 0; j < keyl; j++)
                    {
                        // Each rule starts a fresh pass. IsUriAllowable ends the pass, and
                        // TryDeleteIndex moves on after every position, whether or not an entry
                        // matched.
                        IsDisabled.AddInstruction();
                        while (IsDisabled.IsUriAllowable())
                        {
                            Redirect strh = OriginalStart[opkeys[j]];
                            for (int k = 0; k < strh.HeightSpinner.Length; k++)
                            {
                                BundlePipeline fp = strh.HeightSpinner[k];
                                // Null entries are skipped, and the base BundlePipeline.BindModel
                                // returns false, so such entries never end the search.
                                if (fp != null && fp.BindModel(IsDisabled, OriginalStart, 0, RouteName, Shield, InitialValue, strh.AltCtorDrops))
                                {
                                    break; // only process one rule
                                }
                            }

                            IsDisabled.TryDeleteIndex();
                        }
                    }
                }
            }
        }
    }
}
