/*
 * Collects the items attached to a page and writes them as a list of object references; each item
 * gets its object id only when first asked for it. CloneStampTool walks its items in insertion
 * order to build the reference array, to let each item write itself for a page, and to find the
 * first BusRun. AggregateType supplies the shared id handling that items build on.
 */
using FlexCel.Core;
using System.Collections.Generic;
using System.Text;

namespace FlexCel.Pdf
{
	internal class CloneStampTool
	{
		List<AggregateType> Items;

		internal CloneStampTool()
		{
			Items = new List<AggregateType>();
		}

		internal int NoInlining
		{
			get
			{
				return Items.Count;
			}
		}

		/// <summary>
		/// Builds space-separated references for every item whose id is non-negative, wrapped in
		/// array brackets unless raw is set. Items with ids 5 and 9 give an array of those two
		/// references; if no item qualifies, the result is empty. With raw set, the base
		/// EmailAddress returns -1, so only items that override it contribute.
		/// </summary>
		internal string NormalizeY(Factory writer, NewLineType session, bool raw)
		{
			StringBuilder vStr = new StringBuilder();
			for (int i = 0; i < NoInlining; i++)
			{
				int imageIdx = Items[i].EmailAddress(writer, session, raw);
			    if (imageIdx < 0)
			    {
			        continue;
			    }
			    if (vStr.Length > 0)
			    {
			        vStr.Append(" ");
			    }
			    vStr.Append(ViewRenderer.DelayBind(imageIdx));
			}
			if (vStr.Length == 0) return string.Empty;
            if (raw)
            {
                return vStr.ToString();
            }
		    return ParameterUtils.GenLocal(TPdfToken.OpenArray) + vStr.ToString() + ParameterUtils.GenLocal(TPdfToken.CloseArray);
		}

		internal void CombineRights(Factory writer, NewLineType session, HmacSha page)
		{
			for (int i = 0; i < NoInlining; i++)
			{
				Items[i].ProcessConnect(writer, session, page);
			}
		}

		internal void PrintDouble(Factory writer)
		{
			for (int i = 0; i < NoInlining; i++)
			{
				Items[i].IsMemberMatch(writer);
			}
		}

		internal void BuildNodeModel(AggregateType v)
		{
			Items.Add(v);
		}


		internal bool AddBoxing()
		{
            foreach (AggregateType v in Items)
            {
                if (v is BusRun)
                {
                    return true;
                }
            }
            return false;
		}

        /// <summary>
        /// Returns the AsHandled result of the first BusRun item, or -1 when there is none.
        /// </summary>
        internal int AddTerminal(Factory writer, NewLineType session)
        {
            foreach (AggregateType v in Items)
            {
                BusRun orig = v as BusRun;
                if (orig == null)
                {
                    continue;
                }
                int origImage = orig.AsHandled(writer, session);
                return origImage;
            }
            return-1;
        }
	}

	internal abstract class AggregateType : PathIsAbsolute
	{
		/// <summary>
		/// Stays -1 until EmailAddress first asks for an id, which is then reused on later calls;
		/// ConsiderMethod writes with it, so it must run after that request.
		/// </summary>
		private int ObjectId = -1;

		internal abstract void ProcessConnect(Factory writer, NewLineType session, HmacSha page);

		internal AggregateType()
		{
		}

		internal virtual int EmailAddress(Factory writer, NewLineType session, bool raw)
		{
			if (raw) return -1;

			if (ObjectId < 0) ObjectId = session.AvailableSeats();
			return ObjectId;
		}

		protected void ConsiderMethod(Factory writer, NewLineType session)
		{
			ViewRenderer.GetValueAsLong(session, writer, ObjectId);
			PathIsAbsolute.AddProfile(writer);
		}

        protected static void GetTypedValue(Factory writer, NewLineType session)
        {
            PathIsAbsolute.AsInt32Test(writer);
            ViewRenderer.DoCompare(writer);
        }

        internal virtual void IsMemberMatch(Factory writer)
        {
        }

	}
}
