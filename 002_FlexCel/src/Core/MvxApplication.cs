/*
 * Abstract base for nodes that hold a Geometry array. Equals compares SUCCESSFUL first and then
 * the arrays element by element, and GetHashCode hashes the array. OperName fills a
 * caller-supplied instance with per-element results of CheckedHandler and returns that same
 * instance.
 */
namespace FlexCel.Core
{
	internal abstract class MvxApplication: MessageOpcode
	{
		internal Geometry[] NameDefault;

		internal MvxApplication(Geometry[] NumberTwo): base()
		{
			NameDefault = NumberTwo;
		}

		public override bool Equals(object CommitID)
		{
			MvxApplication CF = CommitID as MvxApplication;


			if (CF == null || SUCCESSFUL != CF.SUCCESSFUL) return false;

			// A null array equals only another null array.
			if (CF.NameDefault == null) return NameDefault == null;
			if (NameDefault == null) return false;
			if (NameDefault.Length != CF.NameDefault.Length) return false;


			for (int i = 0; i < NameDefault.Length; i++)
			{
				if (NameDefault[i] != CF.NameDefault[i]) return false;
			}

			return true;
		}

		public override int GetHashCode()
		{
			return LeafLabel.GetBitArray(NameDefault);
		}

		internal MvxApplication OperName(MvxApplication DeliveryDate, MainProgram AutoIndexId)
		{
			// When the array is null, the target's NameDefault is left as it was.
			if (NameDefault != null)
			{
				DeliveryDate.NameDefault = new Geometry[NameDefault.Length];
				for (int i = 0; i < NameDefault.Length; i++)
				{
					DeliveryDate.NameDefault[i] = NameDefault[i].CheckedHandler(AutoIndexId);
				}
			}
			return DeliveryDate;
		}

	}
}
