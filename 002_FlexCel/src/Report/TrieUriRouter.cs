using System.Collections.Generic;
using System.Collections;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Stores a list of items that are processed in the order they were added.
	/// </summary>
	internal class TrieUriRouter: IEnumerable<Migration>
	{
		/// <summary>
		/// Stored items. Items already processed are not processed again.
		/// </summary>
		private List<Migration> Bytes;

		/// <summary>
		/// Index of the first item not yet processed; PeekObject starts from here.
		/// </summary>
		int InvalidHubMode;
		#region Constructors
		internal TrieUriRouter()
		{
			Bytes = new List<Migration>();
			InvalidHubMode = 0;
		}

		#endregion

		internal void FromNewFormat(Migration ConfigManager)
		{
			// The value returned by AcceptJson is stored, not the argument.
			Bytes.Add(ConfigManager.AcceptJson());
		}

		internal void PeekObject(int PrimalityTest, int OpenIdChannel)
		{
			// The count is read before the loop, so items added during it wait for the next call.
			int c = Bytes.Count;

			for (int i = InvalidHubMode; i < c; i++)
			{
				Bytes[i].AddBoxing(PrimalityTest, OpenIdChannel);
			}
			InvalidHubMode = c;
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return Bytes.GetEnumerator();
		}

		#region IEnumerable<Migration> Members

		IEnumerator<Migration> IEnumerable<Migration>.GetEnumerator()
		{
			return Bytes.GetEnumerator();
		}

		#endregion
	}
}
