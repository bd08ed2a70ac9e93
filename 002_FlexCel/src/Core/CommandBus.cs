/*
 * Pairs a name with an index. Ordering, equality and hashing all use only the name, compared
 * ordinally and ignoring case, so instances can be sorted or looked up by name while carrying the
 * index along.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal struct CommandBus : IComparable<CommandBus>
	{
		public string DeserializeOption;
		public int UpdaterClass;

		public CommandBus(string Name, int Index)
		{
			DeserializeOption = Name;
			UpdaterClass = Index;
		}

		#region IComparable<CommandBus> Members

		/// <summary>
		/// "Sum" and "SUM" compare as 0 whatever their indexes are.
		/// </summary>
		public int CompareTo(CommandBus other)
		{
			return string.Compare(this.DeserializeOption, other.DeserializeOption, StringComparison.OrdinalIgnoreCase);
		}

		#endregion
		
		public override bool Equals(object obj)
		{
			if (!(obj is CommandBus)) return false;

			return string.Equals(((CommandBus)obj).DeserializeOption, DeserializeOption, StringComparison.OrdinalIgnoreCase);
		}

		public override int GetHashCode()
		{
			// A null name hashes to 0. Otherwise the hash uses the same comparer as Equals, so
			// equal names hash alike.
			return (DeserializeOption == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(DeserializeOption));
		}
	}
}
