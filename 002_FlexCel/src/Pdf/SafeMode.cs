/*
 * Records, for one page, the value stored for each content id, and later writes that table as an
 * array. AddContentTag writes each tag's entries through the base RequiresHttps and stores
 * VisibilityMask at index UseExplict. GetCaretLine writes the collected list once all tags have
 * been added.
 */
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Tags the marked content of a page.
	/// </summary>
	internal class SafeMode: NullLog, IPdfPageTagger
	{
		readonly int GradientOutput;
		readonly List<int> Successors;

		/// <summary>
		/// Creates a new instance of this class.
		/// </summary>
		/// <param name="Customer">Id of the page.</param>
		public SafeMode(AddNoiseEffect AddingSnapshot, StringPair IsArray, SocketProxy UserQuestion, int Customer):base(AddingSnapshot, IsArray, UserQuestion) 
		{ 
			GradientOutput = Customer;
			Successors = new List<int>();
		}

		#region IPdfPageTagger Members
		/// <summary>
		/// Adds a tag for marked content of the page.
		/// </summary>
		public void AddContentTag(int VisibilityMask, int AddDevices, int UseExplict, string Location, string Pixels)
		{
			// The delegate adds a KName entry holding UseExplict and a PgName entry built from
			// GradientOutput.
			RequiresHttps(VisibilityMask, AddDevices, Location, Pixels, delegate 
			{
				ForceParse.IsMetastream(VSTSResourceId, TPdfToken.KName, UseExplict);
				ForceParse.IsNumericType(VSTSResourceId, TPdfToken.PgName, MvxTraceLevel.FromMember(GradientOutput));
			});
			// Pads the list with -1 so that UseExplict is a valid index. With an empty list and
			// UseExplict 2, three -1 entries are added and the last is then set to VisibilityMask;
			// a repeated UseExplict overwrites the earlier value.
			for (int i = Successors.Count; i <= UseExplict; i++) Successors.Add(-1);
			Successors[UseExplict] = VisibilityMask;
		}
		#endregion

		#region Internal Methods
		

		internal int GetCaretLine()
		{
			// Returns -1 and writes nothing when no tag was added; otherwise it returns the number
			// taken from PingTimes.ConvertTime for the written object.
			if (Successors.Count <= 0) return -1;
			int Railway = PingTimes.ConvertTime();
			MvxTraceLevel.FindAnyProject(PingTimes, VSTSResourceId, Railway);
			DatabaseSchema.IsJsonType(VSTSResourceId, SizeOf.CreateMiniNode(TPdfToken.OpenArray));
			foreach(int a in Successors)
			{
				// Gaps left by the padding are written as the null token.
				if (a < 0) DatabaseSchema.TestRgba(VSTSResourceId, SizeOf.CreateMiniNode(TPdfToken.NullText));
				else MvxTraceLevel.GetMember(VSTSResourceId, a);
			}
			DatabaseSchema.TestRgba(VSTSResourceId, SizeOf.CreateMiniNode(TPdfToken.CloseArray));
			MvxTraceLevel.TestDivideInt(VSTSResourceId);
			return Railway;
		}

		#endregion
	}
	
}
