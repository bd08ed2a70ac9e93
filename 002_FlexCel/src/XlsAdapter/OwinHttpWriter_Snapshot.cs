/*
 * Removes flagged entries of RealObject after expanding every reference to them. An entry is
 * flagged when its ButtonToolTip is longer than one character and starts with char 1. GetUserTest
 * first visits every entry that has a TenantTypeName list. Through NormalIf2, each QSimAssert item
 * in that list that points at a flagged entry is replaced by copies of that entry's own items.
 * Only after that does GetUserTest delete the flagged entries, going from last to first so indices
 * still to be visited stay valid.
 */
#region usings
using System.Collections.Generic;
using FlexCel.Core;

#endregion

namespace FlexCel.XlsAdapter
{
    partial class OwinHttpWriter
	{
        public void GetUserTest(FactoryHelper helper)
        {
            for (int i = RealObject.Numerator - 1; i >= 0; i--)
            {
                if (RealObject[i].TenantTypeName != null)
                {
                    NormalIf2(RealObject[i]);
                }
            }

            for (int i = RealObject.Numerator - 1; i >= 0; i--)
            {
                if (InferType(RealObject[i].ButtonToolTip)) RealObject.SubtractTest(i, helper);
            }
        }

        private void NormalIf2(FakeFileSystem ws)
        {
            List<FlexCel.Core.HistoryPad> newItems = null;

            for (int i = 0; i < ws.TenantTypeName.LastFinished; i++)
            {
                FlexCel.Core.QSimAssert item = ws.TenantTypeName.FakeUsers(i) as FlexCel.Core.QSimAssert;
                // Codec is 1-based: values 1..Numerator select RealObject[Codec - 1], and anything
                // else is treated as a plain item.
                if (item != null && item.Codec > 0 && item.Codec <= RealObject.Numerator)
                {
                    if (InferType(RealObject[item.Codec - 1].ButtonToolTip))
                    {
                        // The new list is built only when the first replacement is needed, and it
                        // starts with copies of the items before i to keep their order. If nothing
                        // matches, TenantTypeName is left untouched.
                        if (newItems == null)
                        {
                            newItems = new List<FlexCel.Core.HistoryPad>();
                            for (int pos = 0; pos < i; pos++)
                                newItems.Add(ws.TenantTypeName.FakeUsers(pos).AddParameter());
                        }

                        for (int j=0; j < RealObject[item.Codec - 1].TenantTypeName.LastFinished; j++)
                        {
                            newItems.Add(RealObject[item.Codec - 1].TenantTypeName.FakeUsers(j).AddParameter());
                        }
                    }
                    else if (newItems != null)
                    {
                        newItems.Add(item.AddParameter());
                    }
                }
                else if (newItems != null)
                {
                    newItems.Add(ws.TenantTypeName.FakeUsers(i).AddParameter());
                }
            }
            if (newItems != null)
            {
                ws.TenantTypeName = new FlexCel.Core.CodeMappings(newItems.ToArray());
            }
        }

        private bool InferType(string name)
        {
            return name != null && name.Length > 1 && name[0] == (char)01;
        }
	}
}
