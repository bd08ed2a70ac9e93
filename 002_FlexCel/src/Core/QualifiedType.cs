namespace FlexCel.Core
{
    /// <summary>
    /// Maximum like the class above, but built with the first base flag set and using a different
    /// target.
    /// </summary>
    internal sealed class QualifiedType : PropertyKey
    {
        internal QualifiedType(int theCount, TracedNode guidbytes, AuthorityFake ftpsite)
            : base(theCount, guidbytes, ftpsite, 0, true, false)
        {
        }

        internal override void Start4(double d, ref double res, bool first, BoxedCast target)
        {
            if (first || d > res)
            {
                res = d;
            }
        }

        internal override object AddSubscriber(TParsedTokenList editLine, TFormulaCellContext lParams, BoxedCast targetParent, TEvalState appDir, TEvaluationId PageContext)
        {
            return base.AddSubscriber(editLine, lParams, (BoxedCast)SharpGridView.Consecutive, appDir, PageContext);
        }
    }
}
