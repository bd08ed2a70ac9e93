using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A list of custom xml parts on a workbook
	/// </summary>
	internal class LabelStatement : IEnumerable<ArrayIndexCast>
	{
		readonly List<ArrayIndexCast> contentType;
		public LabelStatement()
		{
			contentType = new List<ArrayIndexCast>();
		}

		/// <summary>
		/// Clears the list.
		/// </summary>
		public void CreateIndex()
		{
			contentType.Clear();
		}

		/// <summary>
		/// Adds a new part to the list.
		/// </summary>
		/// <param name="cp">The custom part to add.</param>
		/// <returns>The CustomXmlPart added.</returns>
		public ArrayIndexCast ListIterations(ArrayIndexCast cp)
		{
			contentType.Add(cp);
			return cp;
		}

		/// <summary>
		/// Gets the number of custom parts in this list.
		/// </summary>
		public int HasResources
		{
			get { return contentType.Count; }
		}

		/// <summary>
		/// Gets the a custom part in this list.
		/// </summary>
		public ArrayIndexCast this[int i]
		{
			get { return contentType[i]; }
		}

		#region IEnumerable<CustomXmlPart> Members

		public IEnumerator<ArrayIndexCast> GetEnumerator()
		{
			return contentType.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return contentType.GetEnumerator();
		}

		#endregion

		internal void TestPrecision(int i)
		{
			contentType.RemoveAt(i);
		}

		/// <summary>
		/// Highest numeric suffix found among existing "item" and "itemProps" part names, so that
		/// new parts can be numbered after it; returns 0 when there are none.
		/// </summary>
		public int LetKeyword
		{
			get
			{
				int ret = 0;
				for (int i = 0; i < contentType.Count; i++)
				{
					if (contentType[i].FConstant != null)
					{
						// Only the file name is compared, so "customXml/item3.xml" counts as item
						// 3.
						string name = Path.GetFileNameWithoutExtension(contentType[i].FConstant);
						ret = GetNextIndex("item", ret, name);
					}
					for (int j = 0; j < contentType[i].Endfinally.Count; j++)
					{
						if (contentType[i].Endfinally[j].Refanytype != null)
						{
							string name = Path.GetFileNameWithoutExtension(contentType[i].Endfinally[j].Refanytype);
							ret = GetNextIndex("itemProps", ret, name);
						}
					}
				}
				return ret;
			}
		}

		/// <summary>
		/// Suffixes that are not numbers are ignored; the matching prefix ignores case.
		/// </summary>
		static int GetNextIndex(string nameStart, int currentHigher, string currentName) //Returns the higher index
		{
			int z;
			if (currentName.StartsWith(nameStart, StringComparison.OrdinalIgnoreCase) &&
				int.TryParse(currentName.Substring(nameStart.Length), NumberStyles.Integer, CultureInfo.InvariantCulture, out z))
			{
				if (z >currentHigher) return z;
			}
			return currentHigher;
		}
	}
}
