/*
 * Abstract container of TableItem children plus a saved attribute list taken from a source node.
 * TestRound captures and filters the attributes, and ConnectAsync writes them followed by the
 * children. ReadMethodBody produces a deep copy through the subclass factory AddEntryMethod.
 */
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal abstract class SC_ACTION_TYPE<T> where T: TableItem
	{
        #region Variables
        /// <summary>
        /// Null until TestRound runs, and while it is null ConnectAsync writes nothing at all.
        /// </summary>
        private TreeTraversal[] PROTOCOL;

		protected List<T> JoinOuter;
		#endregion

		#region Public Methods
		internal abstract long HeadRevision
		{
			get;
		}

		internal abstract SC_ACTION_TYPE<T> AddEntryMethod();

		protected SC_ACTION_TYPE()
		{
			JoinOuter = new List<T>();
		}
        protected void TestRound(MouseLLHook IsAddOn, bool ObjectIdValue)
		{
			List<TreeTraversal> NewList = new List<TreeTraversal>();

        	// The invalid flag goes first in the saved list only when requested. The source's own
        	// id, invalid, refreshOnLoad and upgradeOnRefresh attributes are dropped below, so
        	// none of them is carried over.
        	if (ObjectIdValue) NewList.Add(new TreeTraversal("", "invalid", "true", ""));

            TreeTraversal[] FirstState = IsAddOn.DelayedRaise();
			foreach (TreeTraversal At in FirstState)
			{
				if (At.PascalCase != "id" && At.PascalCase != "invalid" && At.PascalCase != "refreshOnLoad" && At.PascalCase != "upgradeOnRefresh") NewList.Add(At);
			}

            PROTOCOL = NewList.ToArray();
        }
        internal void ConnectAsync(JsonFormatter MaxTimeToLive, string IntoIdentifier, bool HoistedVariant)
        {
            if (PROTOCOL == null) return;

            MaxTimeToLive.StaleQueries(IntoIdentifier, true);

            foreach (TreeTraversal Att in PROTOCOL)
            {
                // Attributes in the XML namespace-declaration namespace are skipped. cacheId is
                // rewritten from HeadRevision instead of using its saved value.
                if (Att.Calltype != "http://www.w3.org/2000/xmlns/")
                {
                    if (Att.PascalCase == "cacheId") MaxTimeToLive.AreNotSame("cacheId", HeadRevision);
                    else MaxTimeToLive.EvalOrExpr(Att.MatchDocument, Att.Calltype, Att.PascalCase, Att.CachedReads);
                }
            }

			// refreshOnLoad and upgradeOnRefresh are written only here, because TestRound removed
			// any saved copies of them.
			if (HoistedVariant)
			{
				MaxTimeToLive.TestGetIndexes("refreshOnLoad", true);
				MaxTimeToLive.TestGetIndexes("upgradeOnRefresh", true);
			}


			foreach (T i in JoinOuter)
			{
				TableItem a = (TableItem)i;
				a.GetLinuxPath(MaxTimeToLive);
			}

            // Called last, after all attributes and children have been passed to the writer.
            MaxTimeToLive.ShowUsage();
        }

        #endregion
    

		#region Internal Methods
		internal void AddOrOverwrite(TXlsCellRange ModeKind, int SecondaryColor, int OAuthVersion, Employee DateEntered)
		{
			for (int i = 0; i < JoinOuter.Count; i++)
			{
			    T Entry = JoinOuter[i];
				if (Entry != null) Entry.GetLines(ModeKind, SecondaryColor, OAuthVersion, DateEntered);
			}
		}
		internal void PutExpires(TXlsCellRange ProgressSpeed, int PasswordHash, int CleanShutdown, Employee IsRecording)
		{
			for (int i = 0; i < JoinOuter.Count; i++)
			{
			    T Entry = JoinOuter[i];
				if (Entry != null) Entry.TryGetKeyInput(ProgressSpeed, PasswordHash, CleanShutdown, IsRecording);
			}
		}
		internal void GetDbProvider(int CacheKey, int TestStreamName, ExitProcessor OverflowAction)
		{
			for (int i = 0; i < JoinOuter.Count; i++)
			{
			    T Entry = JoinOuter[i];
				if (Entry != null) Entry.PathCombine(CacheKey, TestStreamName, OverflowAction);
			}
		}

		/// <summary>
		/// Children are deep copied with ObjectName.TryDequeue and null children are dropped, so
		/// indexes in the copy can shift. The attribute array is copied into a new array of the
		/// same length.
		/// </summary>
		internal virtual SC_ACTION_TYPE<T> ReadMethodBody(Employee QueueCount)
		{
			SC_ACTION_TYPE<T> Result = AddEntryMethod();
			for (int i = 0; i < JoinOuter.Count; i++)
			{
				T Entry = JoinOuter[i];
				if (Entry != null) Result.JoinOuter.Add((T)ObjectName.TryDequeue(Entry, QueueCount));
			}

        	if (PROTOCOL != null)
        	{
        		Result.PROTOCOL = new TreeTraversal[PROTOCOL.Length];
                for (int i = 0; i < PROTOCOL.Length; i++)
                {
                    Result.PROTOCOL[i] = PROTOCOL[i];
                }
        	}

        	return Result;
		}
		#endregion
	}
}
