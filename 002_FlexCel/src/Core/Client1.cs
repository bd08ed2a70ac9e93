/*
 * Value key made of six ints, a double and three TEvalState flags. Equality and hashing cover
 * exactly these, so it can key the dictionaries in FilterAdded. Unescape is computed from further
 * state fields but is kept out of equality; FilterAdded skips both lookup and store when it is
 * set.
 */
namespace FlexCel.Core
{
	internal struct Client1
	{
		private readonly int Padlock;
		private readonly int Phrase;
		private readonly int Undostack;
		private readonly int IfRequired;
		private readonly int External;
		private readonly int MethodCount;
		private readonly int ScriptHost;
		private readonly double Configurator;
		internal readonly bool Unescape;

		/// <summary>
		/// Same as the full constructor with 0 for the double.
		/// </summary>
		public Client1(int FormId, int EndCount, int People, int OtherId, int MockDatabase, int Octoface, TEvalState IsShutdown)
			: this(FormId, EndCount, People, OtherId, MockDatabase, Octoface, 0, IsShutdown)
		{
		}

		public Client1(int PostRequest, int TotalIndexSize, int IsForwarder, int BusinessPhones, int JobTitle, int NavigateBack, double IsLastPage, TEvalState Section)
		{
			Padlock = PostRequest;
			Phrase = TotalIndexSize;
			Undostack = IsForwarder;
			IfRequired = BusinessPhones;
			External = JobTitle;
			MethodCount = NavigateBack;

			// Flags are packed as bits: CurrentMembers 1, Markers 2, TotalCount 4. For example,
			// Markers and TotalCount alone give 6.
			if (Section.CurrentMembers) ScriptHost = 1; else ScriptHost = 0;
			if (Section.Markers) ScriptHost |= 2;
			if  (Section.TotalCount) ScriptHost |= 4;

			Unescape = false;
			// True when any of these state fields is non-zero or set. It is neither compared by ==
			// nor hashed, so keys that differ only here count as equal.
			if (Section.KnownInfo != 0 || Section.Events != 0 || Section.WrappedCommand != 0 || Section.Initiated || Section.Coral.PostIncrement != 0 || Section.Coral.MdFamANDAssem != 0 || Section.SharedCache.PostIncrement != 0 || Section.SharedCache.MdFamANDAssem != 0) Unescape = true;

			Configurator = IsLastPage; 
		}
		public static bool operator ==(Client1 Desription, Client1 CtorInfo)
		{
			// The double is compared with ==, so a NaN Configurator never equals itself.
			return Desription.Padlock == CtorInfo.Padlock
					&& Desription.Phrase == CtorInfo.Phrase
					&& Desription.Undostack == CtorInfo.Undostack
					&& Desription.IfRequired == CtorInfo.IfRequired
					&& Desription.External == CtorInfo.External
					&& Desription.MethodCount == CtorInfo.MethodCount
					&& Desription.Configurator == CtorInfo.Configurator
					&& Desription.ScriptHost == CtorInfo.ScriptHost;
		}

		public static bool operator !=(Client1 Desription, Client1 CtorInfo)
		{
			return !(Desription == CtorInfo);
		}

		public override int GetHashCode()
		{
			return HashCombiner.CanDrag(Padlock, Phrase, Undostack, IfRequired, External, MethodCount, Configurator.GetHashCode(), ScriptHost);
		}

		public override bool Equals(object HourlyWage)
		{
			// Null or any other type gives false.
			if (!(HourlyWage is Client1)) return false;
			return (Client1)HourlyWage == this;
		}


	}
}
