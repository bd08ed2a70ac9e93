/*
 * Abstract base owning a list of items and the extra attributes read from an element. LoadCardJson
 * captures the attributes, and AddConstraints writes them back followed by each item. The range,
 * rename and reference methods forward to every non-null item. GetTPForType clones the store
 * through the subclass's RShiftSByte. TheResource holds one attribute's four strings.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal abstract class SecretStore<T> where T : InstanceOption
	{
        private TheResource[] EventsCreate;
		protected List<T> DbLock;
		internal abstract long MyselfConst { get; }

		internal abstract SecretStore<T> RShiftSByte();
		protected SecretStore()
		{
			DbLock = new List<T>();
		}

        protected void LoadCardJson(OpenIdButton Relatives, bool FixedToken)
        {
            List<TheResource> namespaceAtts = new List<TheResource>();
            // When FixedToken is set, an invalid=true attribute is placed ahead of those read from
            // the element.
            if (FixedToken) namespaceAtts.Add(new TheResource(
                    string.Empty, 
                    "invalid",
                    "true",
                    string.Empty));

            foreach (var att in Relatives.AcceptSession())
            {
                // These four names are dropped here. refreshOnLoad and upgradeOnRefresh are
                // instead written by AddConstraints when Object1 is true.
                if ((att.NoTrafficDelay == "id") ||
                    (att.NoTrafficDelay == "invalid") ||
                    (att.NoTrafficDelay == "refreshOnLoad") ||
                    (att.NoTrafficDelay == "upgradeOnRefresh")) continue; //This ia attribute is a property, and we know what we are doing.
                namespaceAtts.Add(att);
            }

            EventsCreate = namespaceAtts.ToArray();
        }

        internal void AddConstraints(DummyTypes DispatchIntent, string HasEvents, bool Object1)
		{
			// With no captured attributes, neither the element nor any item is written.
			if (EventsCreate == null) return;

			DispatchIntent.TestProjection(HasEvents, true);
			foreach (var att in EventsCreate)
			{
                if ((att.GrayOut == "http://www.w3.org/2000/xmlns/")) continue; //she is writen in the initialization tag, and we know what we are doing.
                // The stored cacheId value is ignored, and the subclass's MyselfConst is written
                // in its place.
                if (att.NoTrafficDelay == "cacheId") //is converted to a pivotCacheId node and we know what we are doing.
				{
					DispatchIntent.OnShiftTab("cacheId", MyselfConst);
				}
				else
				{
					DispatchIntent.EvaluateAll(att.Aspect34, att.GrayOut, att.NoTrafficDelay, att.NumRounds);
				}
			}

            if (Object1)
            {
                DispatchIntent.GetSymbolName("refreshOnLoad", true);
                DispatchIntent.GetSymbolName("upgradeOnRefresh", true);
            }

			// Items are written after all attributes, before the closing ApplyTransform call.
			foreach (var val in DbLock)
			{
				val.VisitTypeIs(DispatchIntent);
			}
			DispatchIntent.ApplyTransform();
		}

		internal void FindOrderSeats(TXlsCellRange AsBsonValue, int SpaRoom11, int IsInDesignTool, MessageSender RequestDate)
        {
			for (int i = 0; i < DbLock.Count; i++)
			{
				T val = DbLock[i];
				if (val is null) continue;
				val.GetDTToken(AsBsonValue, SpaRoom11, IsInDesignTool, RequestDate);
			}
		}

		internal void CreateWrapper(TXlsCellRange SourceProjects, int CallLocation, int IndexCounters, MessageSender ThreadStack)
		{
			for (int i = 0; i < DbLock.Count; i++)
			{
				T val = DbLock[i];
				if (val is null) continue;
				val.Concatenate(SourceProjects, CallLocation, IndexCounters, ThreadStack);
			}
		}

		internal void RegisterLocal(string Jobname, string Recoverable)
		{
			for (int i = 0; i < DbLock.Count; i++)
			{
				T val = DbLock[i];
				if (val is null) continue;
				val.AddBinding(Jobname, Recoverable);
			}
		}

		internal void CloseTarget(int TranslationKey, int StringProperty, EventReference Rollovers)
		{
			for (int i = 0; i < DbLock.Count; i++)
			{
				T val = DbLock[i];
				if (val is null) continue;
				val.IsInPartial(TranslationKey, StringProperty, Rollovers);
			}
		}

		internal virtual SecretStore<T> GetTPForType(MessageSender ScheduledAt)
		{
			SecretStore<T> ret = RShiftSByte();
            for (int i = 0; i < DbLock.Count; i++)
            {
                T val = DbLock[i];
                if (val is null) continue;
                // Null items are skipped here, so the clone's list can be shorter than the
                // source's, unlike EventField, which keeps null slots.
                ret.DbLock.Add((T)RopeTextSource.GetSpaces(val, ScheduledAt));
            }

            if (EventsCreate != null)
            {
                // A new array keeps the clone from sharing the source's array. TheResource is a
                // struct, so each element is copied by value.
                ret.EventsCreate = new TheResource[EventsCreate.Length];
                for (int i = 0; i < EventsCreate.Length; i++)
                {
                    ret.EventsCreate[i] = EventsCreate[i];
                }
            }

			return ret;
		}

	}

    internal struct TheResource
    {
        public string GrayOut;
        public string NoTrafficDelay;
        public string NumRounds;
        public string Aspect34;

        public TheResource(string IsMasterResult, string LogUsername, string CompareToValue, string Verifier)
        {
            GrayOut = IsMasterResult;
            NoTrafficDelay = LogUsername;
            NumRounds = CompareToValue;
            Aspect34 = Verifier;
        }
    }
}
