/*
 * Two record classes that add nothing of their own and pass their constructor arguments straight
 * to their base classes.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class AliasedMember: PreludeScript
	{
		#region Constructors
		internal AliasedMember(int IsMissing, byte[] CanDragDrop, MemberCache IdCodeKey):base(IsMissing, CanDragDrop, IdCodeKey)
		{
		}
		#endregion
	}

    internal class PropertyTable : RegRel32
    {
        internal PropertyTable(int IsAnsiClass, byte[] IndexCount, MemberCache SourceProjects)
            : base(IsAnsiClass, IndexCount, SourceProjects) { }

        /// <summary>
        /// Default instance: fixed first argument, a zeroed two-byte buffer and a null third
        /// argument.
        /// </summary>
        internal PropertyTable()
            : base(221, new byte[2], null)
        {
        }



    }
}
