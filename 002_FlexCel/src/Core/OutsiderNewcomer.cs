/*
 * Small value holders: two flag structs, each with a static method that returns a preset
 * combination, and a list of integers.
 */
namespace FlexCel.Core
{
	#region using
    using System.Collections.Generic;
	#endregion

	#region RegexCache
	internal struct RegexCache
	{
		public bool PTable;
		public bool FileBasename;
		public bool Sessions;

		/// <summary>
		/// A plain new RegexCache() leaves all three flags false; this one turns on PTable and
		/// FileBasename.
		/// </summary>
		internal static RegexCache EmitEmbedded()
		{
			return new RegexCache()
			{
				PTable = true,
				FileBasename = true,
                Sessions = false,
			};
		}
	}

	internal class RevisionInfo: List<int>
	{
		internal RevisionInfo()
		{
		}

		/// <summary>
		/// XOffset goes to List&lt;int&gt; as the starting capacity, so the list still starts
		/// empty.
		/// </summary>
		internal RevisionInfo(int XOffset): base(XOffset)
		{
		}
	}
	#endregion

	#region WindowActions
	internal struct WindowActions
	{
		internal bool Update;
		internal bool PtMaxSize;
		internal bool Registrations;
		internal bool Endfilter;
		internal int AnchorTree;
		internal int HandlePackage;

		internal static WindowActions IntToHex()
		{
			return new WindowActions()
			{
				Update = true,
				PtMaxSize = false,
				Registrations = false,
				Endfilter = true,
                AnchorTree = 0,
                HandlePackage = 0,
			};
		}
	}
	#endregion
}
