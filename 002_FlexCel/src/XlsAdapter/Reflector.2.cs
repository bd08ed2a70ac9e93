/*
 * Keeps a list of nodes and forwards each operation to every non-null node, in list order.
 * OnCollapsing, VerifyFormat, DoReads and CreateShape each loop over the list and call the
 * matching node method, which passes the call on to that node's own children. TryGetFilePath fills
 * another collection with copies made by each node's EnterIdle.
 */
using FlexCel.Core;
using System.Collections.Generic;
						
namespace FlexCel.XlsAdapter
{
	internal class Reflector<K, T> where K : NoOpLogger where T: SavedTreeNode<K>
	{
		readonly List<T> endpoints;

		internal Reflector()
		{
			endpoints = new List<T>();
		}

		/// <summary>
		/// Returns the live list, not a copy, so a caller that adds or removes items changes this
		/// collection directly.
		/// </summary>
		internal List<T> VarianceToken
		{
			get{return endpoints;}
		}

        internal void OnCollapsing(TXlsCellRange fileFormat, int row, int col, SampleDialog passwordOptions)
        {
			for (int i = 0; i < VarianceToken.Count; i++)
			{
                T item = VarianceToken[i];
                if (item != null)
                {
                    item.BuildTag(fileFormat, row, col, passwordOptions);
                }
			}
		}

        internal void VerifyFormat(TXlsCellRange fileFormat, int row, int col, SampleDialog passwordOptions)
        {
			for (int i = 0; i < VarianceToken.Count; i++)
			{
                T item = VarianceToken[i];
				if (item != null)
				{
                    item.UsingNamespace(fileFormat,  row, col, passwordOptions);
				}
			}
		}

        internal void DoReads(string address, string cellEditor)
        {
			for (int i = 0; i < VarianceToken.Count; i++)
			{
                T item = VarianceToken[i];
				if (item != null)
				{
                    item.SimpleEdit1(address, cellEditor);
				}
			}
		}

		/// <summary>
		/// Appends deep copies to the destination without clearing it first, so calling this twice
		/// duplicates the entries. A null item is copied as null.
		/// </summary>
		internal virtual void TryGetFilePath(Reflector<K, T> destSetForRow, SampleDialog passwordOptions)
		{
			for (int i = 0; i < endpoints.Count; i++)
			{
				// A non-null item is copied through EnterIdle and cast back to T; the cast throws
				// InvalidCastException if an override returns a node of a different type.
				destSetForRow.endpoints.Add(endpoints[i] == null ? default(T) : (T)endpoints[i].EnterIdle(passwordOptions));
			}
		}

        internal void CreateShape(int address, int address2, CecilMdbAddin shape)
        {
			for (int i = 0; i < VarianceToken.Count; i++)
			{
                T item = VarianceToken[i];
				if (item != null)
				{
                    item.AnchorPoint2(address, address2, shape);
				}
			}
		}
	}
}
