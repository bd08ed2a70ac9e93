/*
 * A string dictionary whose indexer returns null for a missing key instead of throwing; the
 * constructor flag picks case-insensitive ordinal keys.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal class OAuthType: Dictionary<string, string>
	{
		internal OAuthType(bool TryEnd):
			base(TryEnd? StringComparer.OrdinalIgnoreCase: StringComparer.Ordinal)
		{

		}

		internal new string this[string BaseTimeUtc]
		{
			get 
			{ 
				string value = null;
				if(TryGetValue(BaseTimeUtc, out value)) return value;
				return null;
			}
			set
			{
				base[BaseTimeUtc] = value;
			}
		}
	}
}
