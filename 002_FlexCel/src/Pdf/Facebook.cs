/*
 * Holds an ordered list of DisplayModel entries and passes each call on to every entry in
 * insertion order. AppendRules joins the non-negative SafeConvert results into a space-separated
 * string. That string is wrapped in PDF array tokens unless IdleWaitTime is set. TestEvalNoArgs
 * and IsComImport forward to VisitListInit and CreatePanels. UseLogger and IsComAttribute look for
 * the first LeafDimCon entry.
 */
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class Facebook
	{
		readonly List<DisplayModel> StreamVersion;
		internal Facebook()
		{
			StreamVersion = new List<DisplayModel>();
		}

		internal int Bookmarks
		{
			get {return StreamVersion.Count;}
		}
		
		internal string AppendRules(PortFinder CredentialData, SimpleMessage ThreadLocks, bool IdleWaitTime)
		{
			StringBuilder SerializedArray = new StringBuilder();

			int Len = Bookmarks;
			for (int i = 0; i < Len; i++)
			{
				int Next = StreamVersion[i].SafeConvert(CredentialData, ThreadLocks, IdleWaitTime);
				// Negative results are dropped. For example, entry results 3, -1, 7 keep only the
				// first and third, separated by one space.
				if (Next >= 0)
				{
					if (SerializedArray.Length > 0)
						SerializedArray.Append(' ');
					SerializedArray.Append(ZoomTool.TriggerFired(Next));
				}
			}

			// An empty list, or one where every entry returned a negative value, yields an empty
			// string rather than an empty array.
			if (SerializedArray.Length == 0)
				return string.Empty;
																
			if (IdleWaitTime)
				return SerializedArray.ToString();
			else
				return TPdfTokens.GetString(TPdfToken.OpenArray) + SerializedArray.ToString() + TPdfTokens.GetString(TPdfToken.CloseArray);
		}

		internal void TestEvalNoArgs(PortFinder Dimensions, SimpleMessage ProjectContent, TokenScope MemberFinder)
		{
			int Len = Bookmarks;
			for (int i = 0; i < Len; i++)
			{
				StreamVersion[i].VisitListInit(Dimensions, ProjectContent, MemberFinder);
			}
		}

		internal void IsComImport(PortFinder FlushTimeout)
		{
			int Len = Bookmarks;
			for (int i = 0; i < Len; i++)
			{
				StreamVersion[i].CreatePanels(FlushTimeout);
			}
		}


		internal void ExecuteHandler(DisplayModel IsEventBus)
		{
			StreamVersion.Add(IsEventBus);
		}

		internal bool UseLogger()
		{
			foreach (DisplayModel TheElement in StreamVersion)
			{
				if (TheElement is LeafDimCon)
					return true;
			}

			return false;
		}

		internal int IsComAttribute(PortFinder HasTypes, SimpleMessage InnerException)
		{
			foreach (DisplayModel TheElement in StreamVersion)
			{
				LeafDimCon Tv = TheElement as LeafDimCon;
				if (Tv != null)
					return Tv.LoadLayouts(HasTypes, InnerException);
			}
			// -1 is returned when no entry is a LeafDimCon.
			return -1;
		}

	}
}
