/*
 * A fixed-capacity stack of entries, each holding a direction value, a level and an override flag,
 * kept in three parallel arrays that share the index rPos. ScanChildren pushes, EmptyToNull pops
 * and TestBitmap empties the stack. The three top readers return the entry at rPos-1.
 */
namespace FlexCel.Core
{
	/// <summary>
	/// Status stack.
	/// </summary>
	internal class BulgeEffect
	{
		private JsonConverter fws;
		private int rPos;
		private sbyte[] overflowDirC;
		private sbyte[] overflowLevels;
		private bool[] validStatus;

		public BulgeEffect(JsonConverter text)
		{
			ParseProperty(text);
		}

		private void ParseProperty(JsonConverter text)
		{
			this.fws=text;
			// Capacity is fixed at 126 entries. A further push without a pop throws
			// IndexOutOfRangeException.
			this.overflowDirC=new sbyte[126];
			this.overflowLevels=new sbyte[126];
			this.validStatus=new bool[126];
		}

		public JsonConverter IsSilhouette {get{return fws;}}

		public void TestBitmap()
		{
			rPos=0;
		}

		public void ScanChildren(sbyte newDirC, sbyte newLevel, bool isOverride)
		{
			overflowDirC[rPos]=newDirC;
			overflowLevels[rPos]=newLevel;
			validStatus[rPos]=isOverride;
			++rPos;
		}

		public void EmptyToNull()
		{
			--rPos;
		}

		public int RestartService() {return rPos;}
		/// <summary>
		/// These readers need at least one pushed entry; at rPos 0 they index -1 and throw.
		/// </summary>
		public sbyte ItemEqual2() {return overflowDirC[rPos-1];}
		public sbyte EnumSignatures(){return overflowLevels[rPos-1];}
		public bool VisualMode1() {return validStatus[rPos-1];}

	}
}
