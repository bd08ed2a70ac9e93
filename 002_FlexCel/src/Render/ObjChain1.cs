using FlexCel.Core;

namespace FlexCel.Render
{
    //This object is the main key for this renderer,
    //so it should contain everything that can make a difference in the rendering of this fill.
    //It is used to cache it.
	internal struct ObjChain1
	{
        public LeafAlias OuterJoined;

        public LeafAlias[] NotInheritable;

		#region Generated Operators
		/// <summary>
		/// Compares the outer element and then each child in order. A key whose NotInheritable is
		/// null would throw when its Length is read.
		/// </summary>
		public static bool operator ==(ObjChain1 IntValue, ObjChain1 Fingerprint)
		{
			if (IntValue.OuterJoined != Fingerprint.OuterJoined) return false;

			if (IntValue.NotInheritable.Length != Fingerprint.NotInheritable.Length) return false;
			for (int i = 0; i < IntValue.NotInheritable.Length; i++)
			{
				if (IntValue.NotInheritable[i] != Fingerprint.NotInheritable[i]) return false;
			}

			return true;
		}

		public static bool operator !=(ObjChain1 IntValue, ObjChain1 Fingerprint)
		{
			return !(IntValue == Fingerprint);
		}

		public override bool Equals(object AllSchedulers)
		{
			if (!(AllSchedulers is ObjChain1)) return false;
			return (ObjChain1)AllSchedulers == this;
		}

		/// <summary>
		/// Combines hashes of the outer element and the children, in line with the == operator.
		/// </summary>
		public override int GetHashCode()
		{
			return NoOpJob.AddPInvokeInfo(this.OuterJoined.GetHashCode(), NoOpJob.ShowDialog(this.NotInheritable));
		}
		#endregion
	}
}
