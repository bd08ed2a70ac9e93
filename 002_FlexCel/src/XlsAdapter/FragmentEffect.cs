/*
 * Forwards its id, byte block and BindingInit argument to HexFixture and adds no behaviour.
 */
namespace FlexCel.XlsAdapter
{
        internal class FragmentEffect : HexFixture
        {
            internal FragmentEffect(int ArgumentCount, byte[] LabelIndent, BindingInit GitRepoRoot)
                : base(ArgumentCount, LabelIndent, GitRepoRoot)
            {
            }
        }
}
