/*
 * Collects one width per ushort code and formats the widths as an array string. Runs of codes with
 * equal widths become a start, end and width triple, and single widths are grouped in bracketed
 * lists. EventMessage (1000) is also returned by UpdateRelease, and runs that use it are left out.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using FlexCel.Render;
using System.Globalization;
using SkiaSharp;

namespace FlexCel.Pdf
{
	internal class TcpPackage
	{
		private const int EventMessage = 1000;
		private readonly Dictionary<ushort, double> TypeParameter;

		#region .Ctor
		public TcpPackage()
		{
			TypeParameter = new Dictionary<ushort, double>();
		}
		#endregion

		/// <summary>
		/// The first width added for a code wins, and later calls for the same code are ignored.
		/// </summary>
		public void  HasView(ushort Counter2, double DomainWildcard)
		{
			if (!TypeParameter.ContainsKey(Counter2))
			{
				TypeParameter[Counter2] = DomainWildcard;
			}
		}

		public int UpdateRelease()
		{
			return EventMessage;
		}

		public string EnqueueCall()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(TPdfTokens.GetString(TPdfToken.OpenArray));

			JEnumerable _uniKeys = new JEnumerable(TypeParameter.Keys);
			_uniKeys.Sort();

			if (_uniKeys.Count > 0)
			{
				// Convert.ToInt32 rounds to the nearest even integer, so 500.5 becomes 500.
				int lastW = System.Convert.ToInt32(TypeParameter[_uniKeys[0]], CultureInfo.InvariantCulture);
				int lastCharCode = 0;
				int lastContCode = System.Convert.ToInt32(_uniKeys[0]);
				bool groupOpened = false;
				bool charArrayOpened = false;

				// The extra pass at i == Count reuses the last key, which forces the final group
				// to be written.
				for (int i = 1; i <= _uniKeys.Count; i++)
				{
					ushort key = i == _uniKeys.Count ? _uniKeys[i - 1] : _uniKeys[i];

					int charW = System.Convert.ToInt32(TypeParameter[key]);

					if (charW != lastW || i == _uniKeys.Count)
					{
						// Example: codes 32, 33 and 34 with widths 500, 500 and 600. At i = 2 the
						// run covering indices 0 and 1 is written as 32 33 500. At the end, 34 is
						// written as a single width, giving 34 [600].
						if (lastCharCode + 1 < i)
						{
							if (charArrayOpened) sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray) + SuperClassA.CbBlock);
							charArrayOpened = false;

							if (lastW != EventMessage)
							{
								int decr = 1;
								if (i == _uniKeys.Count) decr = 0;
								sb.Append(DtoChildObject.DetachDragDrop(lastContCode) + " " + DtoChildObject.DetachDragDrop(Convert.ToInt32(key - decr) + " "));
								sb.Append(lastW + SuperClassA.CbBlock);
							}
						}
						else
						{
							if (!groupOpened)
							{
								if (charArrayOpened) sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray) + SuperClassA.CbBlock);
								charArrayOpened = false;

								sb.Append(Convert.ToInt32(lastContCode) + " " + TPdfTokens.GetString(TPdfToken.OpenArray));
								charArrayOpened = true;
							}
							else
							{
								sb.Append(" ");
							}

							sb.Append(lastW);
						}
						// The next single width is added to the open bracket only when its code
						// directly follows the previous one.
						groupOpened = lastContCode + 1 == key;
						lastContCode = key;
						lastCharCode = i;
						lastW = charW;
					}
				}
				if (charArrayOpened) sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray) + SuperClassA.CbBlock);
			}

			sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray));

			return sb.ToString();
		}
	}
}
