/*
 * Keeps an ordered list of RedFunction items and passes calls to each in insertion order.
 * ComputeAlpha collects their ids into one reference string, GetText and VisitNew run each item's
 * ThenBy and TwoWay, and the last two methods look for a BlueFunction in the list.
 */
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Pdf
{
    #region FontFormat
    internal class RequestOnly
    {
        #region Variables
        List<RedFunction> QueryResult = new List<RedFunction>();
        #endregion

        #region Properties or Methods instances
        internal int FireTimeUtc
        {
            get { return QueryResult.Count; }
        } 

        /// <summary>
        /// Skips items that return a negative id. It returns an empty string when none remain, the
        /// space-separated references alone when CurrentField is true, and otherwise those
        /// references between the OpenArray and CloseArray tokens.
        /// </summary>
        internal string ComputeAlpha(SimpleSource BindByName, LineCurveTool TheGuid1, bool CurrentField)
        {
            StringBuilder sb = new StringBuilder();
            int c = FireTimeUtc;
            for (int i = 0; i < c; i++)
            {
                int id = QueryResult[i].ToBgraColor(BindByName, TheGuid1, CurrentField);
                if (id >= 0)
                {
                    if (sb.Length > 0) sb.Append(" ");
                    sb.Append(SnToolTask.ChangeLinePart(id));
                }
            }
            if (sb.Length == 0) return "";

            if (CurrentField)
                return sb.ToString();

            return ThingService.ScrollToLine(TPdfToken.OpenArray) + sb.ToString() + ThingService.ScrollToLine(TPdfToken.CloseArray);
        }

        internal void GetText(SimpleSource BindByName, LineCurveTool TheGuid1, CacheMiss CurrentField)
        {
            int c = FireTimeUtc;
            for (int i = 0; i < c; i++)
                QueryResult[i].ThenBy(BindByName, TheGuid1, CurrentField);
        }

        internal void VisitNew(SimpleSource HttpBadRequest)
        {
            int c = FireTimeUtc;
            for (int i = 0; i < c; i++)
                QueryResult[i].TwoWay(HttpBadRequest);
        }

        internal void ApplyToAll(RedFunction ProxyFormat)
        {
            QueryResult.Add(ProxyFormat);
        }

        internal bool GetMaximaPair()
        {
            foreach (var line in QueryResult)
            {
                if (line is BlueFunction) return true;
            }

            return false;
        }

        /// <summary>
        /// Only the first BlueFunction in the list is asked; a result of -1 means the list has
        /// none.
        /// </summary>
        internal int InContext(SimpleSource RightMost, LineCurveTool IsSslRequired)
        {
            foreach (var line in QueryResult)
            {
                BlueFunction vt = line as BlueFunction;
                if (vt != null)
                    return vt.ImportRegex(RightMost, IsSslRequired);
            }
            
            return -1;
        }

        #endregion

        #region Constructors
        internal RequestOnly()
        {
        }
        #endregion
    }

    #endregion
}
