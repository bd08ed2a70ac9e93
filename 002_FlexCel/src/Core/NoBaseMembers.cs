/*
 * Supplies a leaf server whose operations do no lookups. A range request becomes a TXls3DRange
 * built from its six integer arguments, the two-argument call always yields ErrNA, and an array is
 * returned unchanged. RequestFormat is a shared instance that callers can use instead of creating
 * their own.
 */
using FlexCel.XlsAdapter;

namespace FlexCel.Core
{
	/// <summary>
    /// Base class for a service server that doesn't have any base methods.
	/// </summary>
	internal class NoBaseMembers: LeafTypeServer
	{
        internal static readonly NoBaseMembers RequestFormat = new NoBaseMembers();

        public NoBaseMembers()
		{
		}

        internal override object RShiftInteger(FooConnection AppContainer, int CommitPosition, int HeaderTemplate, int MapReduce, int LabelToken, int Extends, int Wanted, WhenFooFilter Humidity, FakePolicy4 Clustered)
		{
			return new TXls3DRange(CommitPosition, HeaderTemplate, MapReduce, LabelToken, Extends, Wanted);
		}

		internal override object CreateMultiple(object RawImage, object MinSize)
		{
			return TFlxFormulaErrorValue.ErrNA;
		}

        internal override object OpenBlock(object[,] Protected)
		{
			return Protected;
		}
	}
}
