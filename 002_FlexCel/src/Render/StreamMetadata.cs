/*
 * Gives each distinct ClaimsResponse a number in the order it is first requested, and turns that
 * number into a name: the constructor's prefix, then "clip", then the number padded to two digits.
 */
using System.Collections.Generic;

namespace FlexCel.Render
{
	internal class StreamMetadata
	{
		private string Builder;
		internal StreamMetadata(string IndentXml)
		{
			if (IndentXml == null) Builder = "";
			else Builder = IndentXml;
		}

		private Dictionary<ClaimsResponse, int> Incoming = new Dictionary<ClaimsResponse, int>();
		private List<ClaimsResponse> XmlCData = new List<ClaimsResponse>();
		internal string GetDiagnostics(ClaimsResponse SomeMethod)
		{
		    int Method;
		    if (this.Incoming.TryGetValue(SomeMethod, out Method))
			{
				return DoubleValue(Method);
			}
			XmlCData.Add(SomeMethod);
			// The count is read after adding, so the first entry gets 1 and the name "clip01". A
			// number of 100 or more simply gets longer, as in "clip100".
			int BaseValue = XmlCData.Count;
			Incoming[SomeMethod] = BaseValue;
			return DoubleValue(BaseValue);
		}

		public string DoubleValue(int LineNumbers)
		{
			string Ret = Builder + "clip" + LineNumbers.ToString("00");
			return Ret;
		}

		public int CommandType
		{
			get
			{
				return XmlCData.Count;
			}
		}

		/// <summary>
		/// Positions here are 0-based while the numbers in names are 1-based, so this[0] is the
		/// entry named "clip01".
		/// </summary>
		public ClaimsResponse this[int LastSegment]
		{
			get
			{
				return XmlCData[LastSegment];
			}
		}
	}


}
