/*
 * Accumulator of a double value and a long count. Each combining method returns a new instance and
 * adds the counts in checked arithmetic, so a long overflow throws.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal class SomethingB
	{
		public double Ambcode;
		public long CacheFilePath;
		public bool NElectrons;
		public TFlxFormulaErrorValue Stderr;

		public SomethingB(double Sensors, long DatabaseReset)
		{
			Ambcode = Sensors;
			CacheFilePath = DatabaseReset;
			NElectrons = false;
		}

		internal SomethingB DeleteNode(SomethingB LocalSettings)
		{
			return new SomethingB(this.Ambcode + LocalSettings.Ambcode, checked(this.CacheFilePath + LocalSettings.CacheFilePath));
		}

		/// <summary>
		/// Multiplies the values. A zero count marks an empty side that acts as the identity: an
		/// object with count 0 combined with (3, count 1) returns that second object itself.
		/// </summary>
		internal SomethingB SetBehaviors(SomethingB IsCharSetAnsi)
		{
			if (CacheFilePath == 0) return IsCharSetAnsi;
			if (IsCharSetAnsi.CacheFilePath == 0) return this;
			return new SomethingB(this.Ambcode * IsCharSetAnsi.Ambcode, checked(this.CacheFilePath + IsCharSetAnsi.CacheFilePath));
		}

		//for avg.
		internal SomethingB NamedArgs(SomethingB DeltaSinceLast, double IndentLengths)
		{
			return new SomethingB(this.Ambcode + DeltaSinceLast.Ambcode, checked(this.CacheFilePath + DeltaSinceLast.CacheFilePath));
		}

		/// <summary>
		/// As in NamedArgs and ListContinuous, the extra parameters are ignored and the values and
		/// counts are simply added.
		/// </summary>
		internal SomethingB ItemQuestion1(SomethingB Language, double BlacklistHosts, int Contacts)
		{
			return new SomethingB(this.Ambcode + Language.Ambcode, checked(this.CacheFilePath + Language.CacheFilePath));
		}

		internal SomethingB ListContinuous(SomethingB CodeColumn, double ScrollMode)
		{
			return new SomethingB(this.Ambcode + CodeColumn.Ambcode, checked(this.CacheFilePath + CodeColumn.CacheFilePath));
		}
	}
}
