/*
 * Collects runs of ids for each row of a table and then emits struct tags for the rows and their
 * table groups through an IPdfTagger. SwitchOut is called to record runs before IsEmpty. IsEmpty
 * first tags each row with id IsConfirmed + row, passing Filename + row / OAuthPanel and the row's
 * expanded ids. It then tags each of the NotAllowed groups with id Filename + group, passing
 * Reputation and the ids of the rows in that group.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	#region Private Classes
	internal class FakeProjection
	{
		public readonly int Filename;
		public readonly int NotAllowed;
		public readonly int IsConfirmed;

		/// <summary>
		/// Holds one list of recorded runs per row, indexed from zero, and stays null for rows that
		/// never received a run.
		/// </summary>
		private readonly List<EditActions>[] TAKING;

		public readonly int OAuthPanel;
			
		public FakeProjection(int CallZone, int Conferences, int Maximum, int StartTags, bool IdMemberMap)
		{
			Filename = CallZone;
			NotAllowed = Conferences;
			IsConfirmed = Maximum;
			TAKING = new List<EditActions>[StartTags];
			OAuthPanel = IsEnumerable(IdMemberMap);
		}

		internal void IsEmpty(int Reputation, IPdfTagger IsReusable)
		{
			//prepare struct
			int AnswerData = ReadObject();
			for (int i = 0; i < AnswerData; i++)
				IsReusable.AddStructTag(IsConfirmed + i, Filename + i / OAuthPanel, AddWidget(i), "TR");

			//tag Cells
			for (int i = 0; i < NotAllowed; i++)
				IsReusable.AddStructTag(Filename + i, Reputation, CheckNaming(AnswerData, i), "Table");
		}

		private int ReadObject()
		{
			return TAKING.Length;
		}

		/// <summary>
		/// A row with no recorded runs yields nothing. Otherwise each run expands to EventStream
		/// consecutive ids starting at TypeResolver.
		/// </summary>
		private IEnumerable<int> AddWidget(int Strict)
		{
			List<EditActions> ToQuery = TAKING[Strict];
			if (ToQuery == null) yield break;

			foreach (EditActions a in ToQuery)
				for (int i = 0; i < a.EventStream; i++)
					yield return a.TypeResolver + i;
		}

		private IEnumerable<int> CheckNaming(int UploadScript, int StateMachine)
		{
			// Groups cover OAuthPanel rows each, and the last group is cut at the row count. For
			// example, with 8000 rows per group and 20000 rows, group 2 covers rows 16000 to
			// 19999.
			int IndexTitle = (StateMachine + 1) * OAuthPanel;
			if (IndexTitle > UploadScript) IndexTitle = UploadScript;

			for (int i = StateMachine * OAuthPanel; i < IndexTitle; i++)
				yield return IsConfirmed + i;
		}

		/// <summary>
		/// SkipDbVerify is a one-based row number, and its list is created on first use.
		/// </summary>
		internal void SwitchOut(int SourceFiles, int SkipDbVerify, int SourceProjects)
		{
			if (TAKING[SkipDbVerify - 1] == null)
				TAKING[SkipDbVerify - 1] = new List<EditActions>();

			TAKING[SkipDbVerify - 1].Add(new EditActions(SourceFiles, SourceProjects));
		}


		/// <summary>
		/// True gives groups of 8000 rows. False gives int.MaxValue, which puts every row in group
		/// 0.
		/// </summary>
		internal static int IsEnumerable(bool Int64N)
		{
			if (Int64N) return 500 * 16;
			return int.MaxValue;
		}

	}
	#endregion
}
