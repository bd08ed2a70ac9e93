/*
 * NoWritersMatch stores three integers and writes them to a ProductsModule as three 16-bit values.
 * NamedEnum reports a total by summing PrintByteArray over its items.
 */
using System;
namespace FlexCel.XlsAdapter
{
	internal class NoWritersMatch
	{
		internal UInt16 RepoHookRead;
		internal int Elemtype;
		internal int FloorTypeName;

		/// <summary>
		/// FirstItem is truncated to 16 bits at construction. For example, 70000 is stored as 4464,
		/// which is 70000-65536.
		/// </summary>
		internal NoWritersMatch(int FirstItem, int DateTimeUtc, int PreField)
		{
			RepoHookRead = (UInt16)FirstItem;
			Elemtype = DateTimeUtc;
			FloorTypeName = PreField;
		}

		/// <summary>
		/// Writes the values in a fixed order: first, then second, then third. The two int fields
		/// are truncated to 16 bits only at write time.
		/// </summary>
		internal void SelectAll(ProductsModule TrimTo, DockToolButton Values2)
		{
			TrimTo.CommitSingle(RepoHookRead);
			TrimTo.CommitSingle((UInt16)Elemtype);
			TrimTo.CommitSingle((UInt16)FloorTypeName);
		}

	}

    internal class NamedEnum : RegistryImport<DropTarget>
    {
        /// <summary>
        /// Sums PrintByteArray over the first OuterSelector items, so a count of zero yields 0.
        /// </summary>
        internal override Int64 DateTimeLocal
        {
            get
            {
                Int64 CalculatedChangeCount = 0;
                for (int i = 0; i < OuterSelector; i++)
                {
                    CalculatedChangeCount += this[i].PrintByteArray();
                }
                return CalculatedChangeCount;
            }
        }
    }
}
