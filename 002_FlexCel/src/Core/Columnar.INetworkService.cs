/*
 * Abstract PushNegation holding an array of BsonRegex arguments. Equality covers the CoreOutput
 * tag and every element. TryProcess fills another instance with each argument passed through
 * SelectNode.
 */
namespace FlexCel.Core
{
	internal abstract class BitVector16 : PushNegation
	{
		internal BsonRegex[] PencilTipSize;

		internal BitVector16(BsonRegex[] Terminal)
		{
			PencilTipSize = Terminal;
		}

		public override bool Equals(object INCREASING)
		{
			BitVector16 f = INCREASING as BitVector16;
			if (f == null || CoreOutput != f.CoreOutput) return false;
			// Two null arrays are equal. A null array never equals a non-null one.
			if (f.PencilTipSize == null) return this.PencilTipSize == null;
			if (this.PencilTipSize == null) return false;
			if (this.PencilTipSize.Length != f.PencilTipSize.Length) return false;
			for (int i = 0; i < this.PencilTipSize.Length; i++)
			{
				if (this.PencilTipSize[i] != f.PencilTipSize[i]) return false;
			}
			return true;
		}
		public override int GetHashCode()
		{
			// The hash uses only the array. This stays consistent with Equals, which also requires
			// equal arrays.
			return QSimCNOT.GetMappers(this.PencilTipSize);
		}


		internal BitVector16 TryProcess(BitVector16 IsBound, SimpleRecord IsZeroInteger)
		{
			if (PencilTipSize != null)
			{
				// The target gets its own new array. A null source leaves the target's array
				// untouched.
				IsBound.PencilTipSize = new BsonRegex[PencilTipSize.Length];
				for (int i = 0; i < PencilTipSize.Length; i++)
				{
					IsBound.PencilTipSize[i] = PencilTipSize[i].SelectNode(IsZeroInteger);
				}
			}
			return IsBound;
		}
	}
}
