using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	/// <summary>
	/// Collection of data connection parameters. 
	/// When connection a data source like a database or a web service, it is common to have a "Connection Wizard" to prompt the user for some required parameters to form the connection.
	/// <para>Each TDataConnectionParameters instance stores all the parameters needed to connect to a given source.</para>
	/// </summary>
	public class TDataConnectionParameters
	{
		private readonly List<TDataConnectionParameter> FParameters = new List<TDataConnectionParameter>();

		#region List of data Connection Parameters.
		/// <summary>
		/// The number of connection parameters.
		/// </summary>
		public int Count
		{
			get
			{
				return FParameters.Count;
			}
		}

		/// <summary>
		/// Adds a TDataConnectionParameter.
		/// </summary>
		public void Add(TDataConnectionParameter aParameter)
		{
            FParameters.Add(aParameter);
		}

		/// <summary>
		/// Removes a TDataConnectionParameter.
		/// </summary>
		public void RemoveAt(int index)
		{
            FParameters.RemoveAt(index);
		}

		/// <summary>
		/// Clears all values.
		/// </summary>
		public void Clear()
		{
            FParameters.Clear();
		}

		/// <summary>
		/// Returns a TDataConnectionParameter with the given index.
		/// </summary>
		public TDataConnectionParameter this[int index]
		{
			get
			{
                return FParameters[index];
			}
			set
			{
                FParameters[index] = value;
			}
		}
		#endregion

		/// <summary>
		/// Compares two TDataConnectionParameters for equality.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			TDataConnectionParameters p = obj as TDataConnectionParameters;
			if (p == null) return false;
			// A different count settles inequality at once and keeps the loop below from indexing
			// past the end of the shorter list.
			if (FParameters.Count != p.FParameters.Count) return false;

			for (int i = 0; i < Count; i++)
			{
				// Compares each pair in position order, so two lists holding the same parameters
				// in a different order are not equal. object.Equals also treats two null entries
				// as equal and a null against a non-null as different.
				if (!object.Equals(FParameters[i], p.FParameters[i])) return false;
			}
			return true;
		}

		/// <summary>
		/// Do not use in user code.
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			// Seeding with the count keeps lists of different lengths apart even when all their
			// entries are null.
			int result = Count;

			for (int i = 0; i < Count; i++)
			{
				// Null entries are skipped, so a null in a given position adds nothing to the hash
				// beyond the starting count.
				if (FParameters[i] != null)
                    result = HashCombiner.ConvertToULong(result, FParameters[i].GetHashCode(), i);
			}
			return result;
		}
	}
}
