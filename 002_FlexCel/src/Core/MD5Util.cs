/*
 * Extends IntersectNode with an AadGroupMember tree and overrides the copy so that this tree is
 * deep-copied while the base fields stay shallow.
 */
namespace FlexCel.Core
{
    internal class MD5Util : IntersectNode
    {
        internal AadGroupMember HasWidth;

        internal MD5Util(AadGroupMember ExtraData)
        {
            HasWidth = ExtraData;
        }

        internal override IntersectNode IsRelativePath()
        {
            MD5Util Endings = (MD5Util)base.IsRelativePath();
            if (HasWidth != null)
                Endings.HasWidth = HasWidth.RemoveGotos();

            return Endings;
        }
    }
}
