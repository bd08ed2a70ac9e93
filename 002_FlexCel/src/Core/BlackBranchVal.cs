/*
 * Holds an array of Intent values for a DoubleOps subclass. Equals needs the same TxtPassword and
 * then compares the arrays element by element. BeginExists fills another instance with a copy of
 * each element made by AnimateShow.
 */
using RDConnection = FlexCel.Core.Intent;

namespace FlexCel.Core
{
	internal abstract class BlackBranchVal: DoubleOps
	{
		internal RDConnection[] Spreadsheets;

		internal BlackBranchVal(RDConnection[] OpenCount)
		{
			Spreadsheets = OpenCount;
		}

		public override bool Equals(object Members)
		{
			BlackBranchVal obj2 = Members as BlackBranchVal;
			if (obj2 == null || TxtPassword != obj2.TxtPassword) return false;


			// Two null arrays count as equal, and a null on one side only does not.
			if (obj2.Spreadsheets == null) return (Spreadsheets == null);
			if (Spreadsheets == null) return false;
			if (Spreadsheets.Length != obj2.Spreadsheets.Length) return false;
			for(int i = 0; i < Spreadsheets.Length; i++)
			{
				if (Spreadsheets[i] != obj2.Spreadsheets[i]) return false;
			}

			return true;
		}

		public override int GetHashCode()
		{
			return LogLevel.TestReplaceAll(Spreadsheets);
		}

		/// <summary>
		/// Fills the given instance with copies of the values in this one and returns it.
		/// </summary>
		internal BlackBranchVal BeginExists(BlackBranchVal BlargPlus3, MongoDefaults UserInfo)
		{
			if (Spreadsheets != null)
			{
				BlargPlus3.Spreadsheets = new RDConnection[Spreadsheets.Length];
				for(int i = 0; i < Spreadsheets.Length; i++)
				{
					// Each element must be non-null here. When Spreadsheets is null, the target's
					// array is left as it was.
					BlargPlus3.Spreadsheets[i] = Spreadsheets[i].AnimateShow(UserInfo);
				}
			}

			return BlargPlus3;
		}
	}
}
