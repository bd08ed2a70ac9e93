/*
 * Writes one dictionary object whose DocMDP entry holds RoleId, under an object number that is
 * reserved the first time it is needed.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class LevelsData : BadJob2
	{
		private int Querystring = -1;

		internal void StartDrag(ResolveFlags Accept, SetChannel CurrentView, int RoleId)
		{
			if (Comment(Accept, CurrentView, RoleId) < 0) return;
			if (RoleId < 0) return;

			BytesFormatter.AddNullType(CurrentView, Accept, Querystring);
			BadJob2.IsNextToMargin(Accept);


			BadJob2.GetReadLock(Accept, TPdfToken.DocMDPName, BytesFormatter.CreateHasher(RoleId));

			BadJob2.OnReconnecting(Accept);
			BytesFormatter.MatchString(Accept);
		}

		/// <summary>
		/// Returns -1 for a negative InsertSQL. Otherwise it takes a number from KeyboardId once
		/// and returns that same number on every later call, so a caller can learn it before
		/// StartDrag writes the object.
		/// </summary>
		internal int Comment(ResolveFlags MarginSize, SetChannel KeyboardId, int InsertSQL)
		{
			if (InsertSQL < 0) return -1;
			if (Querystring < 0)
				Querystring = KeyboardId.ToGdkPoint();
			return Querystring;
		}

	}
}
