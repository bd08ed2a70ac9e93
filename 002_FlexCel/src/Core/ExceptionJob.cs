/*
 * Splits a format-like text into at most four sections at semicolons outside quotes and picks a
 * section for a number. The constructor parses once: FromBase64 walks the text, skipping quoted
 * runs and two-character escapes and noting where a bracketed comparison such as [>=10] sits in
 * each section; FromEightDigit then marks usable slots in _lockScope. IsSpecified tests the number
 * against those comparisons through RefersTo and falls back to positional rules in CheckForKey
 * when none matches.
 */
using FlexCel.Core;
using System;
using System.Runtime.CompilerServices;
using System.Globalization;
using System.Runtime.InteropServices;

#pragma warning disable 0169

namespace FlexCel.Core
{
	#region class ExceptionJob
	internal class ExceptionJob
	{
		/// <summary>
		/// A null text skips parsing and leaves _size at 0, so IsSpecified then returns an empty
		/// string.
		/// </summary>
		public ExceptionJob(string locale)
		{
			_machineId = locale;
			_colors = new MyColumnMapper[4];
			_lockScope = new bool[4];
			if (_machineId != null)
				FromBase64();
		}

		internal int _size;
		internal string _machineId;

		/// <summary>
		/// Each entry holds a section's text in Socket and, in GetterCache, the position just after
		/// its '[' when that bracket holds a parsable comparison, or 0 when none.
		/// </summary>
		internal MyColumnMapper[] _colors;
		internal bool[] _lockScope;

		public bool AddUrl()
		{
			if (_size >= 4 && _colors[3].Socket != "@") return true;
			if (_size == 1 && _colors[0].Socket != null &&_colors[0].Socket != "@" && BsonInt64.CheckResult(_colors[0].Socket, '@')) return true;

			return false;
		}

		private void FromBase64()
		{
			#region Build _colors
			bool insideQuotes = false;
			int i = 0;
			int s = 0;
			while (i < _machineId.Length)
			{
				if (_machineId[i] == '"') insideQuotes = !insideQuotes;

				if (insideQuotes) {i++; continue; }
				
				// '*', '_' and backslash each skip themselves and the next character, so an
				// escaped ';' does not split a section.
				if (_machineId[i] == '*')
				{
					i+=2; continue;
				}
				if (_machineId[i] == '_')
				{
					i+=2; continue;
				}
                if (_machineId[i] == Convert.ToChar("\u005c"))
				{
					i += 2; continue;
				}
				if (_machineId[i] == '[')
				{
					bool esIgual, pOK, esEval;
					// RefersTo is called here only to check that the comparison parses; its
					// outcome for 0 is not used. The bracket text stays part of the section text.
					if (RefersTo(i + 1, 0, out esIgual, out pOK, out esEval))
					{
						_colors[_size].GetterCache = i + 1;
					}
					while (i < _machineId.Length && _machineId[i] != ']') i++;
					i++; //skip ']'.
					continue;
				}

				if (_machineId[i] == ';')
				{							
					// An empty section leaves Socket null while _size still advances. Example:
					// "a;;b" gives three sections with the middle one null.
					if (i > s) _colors[_size].Socket = FromDoubleE(_machineId, s, i - s);
					_size = _size + 1;
				
					// A fourth semicolon ends parsing; any text after it is ignored.
					if (_size >= _colors.Length) 
					{
						FromEightDigit();
						return;
					}
					
					s = i + 1;
				}
				i++;
			}	

            // The text after the last semicolon always forms one more section, even when empty, so
            // "" yields one null section and "a;" yields two.
            if (i > s) _colors[_size].Socket = FromDoubleE(_machineId, s, i - s);
			_size = _size + 1;
			FromEightDigit();

			#endregion
		}
		private string FromDoubleE(string str, int start, int length)
		{
			if (start + length > str.Length) return str.Substring(start);
			else return str.Substring(start, length);
		}

		/// <summary>
		/// Accepts the first three sections in order; the first that passes CheckResult with '@'
		/// moves to slot 3, the slots from it up to 2 are cleared and unlocked, and _size becomes
		/// 4.
		/// </summary>
		private void FromEightDigit()
		{
			for (int i = 0; i < _size; i++)
			{
                if (i >= 3) return;
				if (_colors[i].Socket != null && BsonInt64.CheckResult(_colors[i].Socket, '@'))
				{	
					_colors[3] = _colors[i];
					_lockScope[3] = true;
					
					for (int j = i; j < 3; j++) 
					{
						_lockScope[j] = false;
						_colors[j] = new MyColumnMapper();
					}
					
					_size = 4;
					return;
				}
				else _lockScope[i] = true;
			}
		}

		/// <summary>
		/// evalError stays true unless the chosen index lies past the parsed sections, which also
		/// gives an empty string; a parsed section with no text gives an empty string as well.
		/// </summary>
		public string IsSpecified(double logPSH, out bool evalError, out bool isDupe, out bool inDupString)
		{
			evalError = true;
			int id = GetReferencedDominoIndex(logPSH, out isDupe);
			// An index past the four _lockScope slots counts as unlocked.
			// GetReferencedDominoIndex can return _size + 1, which is 5 when _size is 4.
			inDupString = id >= _lockScope.Length || !_lockScope[id];
			if (id >= _size)
			{
				evalError = false;
				return string.Empty;
			}

			if (_colors[id].Socket == null) return string.Empty;

			return _colors[id].Socket;
		}

		/// <summary>
		/// The first section, in order, whose comparison holds wins at once. Otherwise CheckForKey
		/// picks a slot, and if that slot has a comparison, which has just failed, _size + 1 is
		/// returned so no section is used.
		/// </summary>
		private int GetReferencedDominoIndex(double value, out bool dateFormatError)
		{
			BasisSet[] responseMap = new BasisSet[4];
			for (int i = 0; i < _size; i++)
			{
				bool esIgual, pOK, esEval;
				if (_colors[i].GetterCache > 0 && RefersTo(_colors[i].GetterCache, value, out esIgual, out pOK, out esEval))
				{
					responseMap[i] = new BasisSet(pOK, esEval, !esIgual);
					if(esIgual)
					{
						dateFormatError = CheckForCSharp(responseMap, _size, i, value);
						return i;
					}
				}
			}

			int errorIndex;
			dateFormatError = CheckForKey(responseMap, _lockScope, _size, out errorIndex, value);
			if (_colors[errorIndex].GetterCache > 0) return _size + 1;
			
			return errorIndex;
		}

		private static bool CheckForKey(BasisSet[] membersErrorReference, bool[] match, int lastDomino, out int value, double curDomino)
		{		
			// Slot 0 without a comparison takes positive values, and zero or negative ones too
			// when there are too few sections for them to go elsewhere. Example: with two
			// sections, 0 stays in slot 0 and -3 moves to slot 1.
			if (membersErrorReference[0] == null)
			{
				if (curDomino > 0 || lastDomino <= 1 || (curDomino == 0 && lastDomino <= 2)) 
				{
					value = 0;
					return false;
				}
			}
			if (membersErrorReference[1] == null)
			{
				if (curDomino < 0 || lastDomino <= 2 ) 
				{
					if (match[1])
					{
						value = 1;
						return  lastDomino != 2 || membersErrorReference[0] == null || membersErrorReference[0].AssemblyInfo;
					}
				}
			}

			// Remaining values go to slot 2, or slot 3 when slot 2 has a comparison; a slot
			// FromEightDigit did not accept falls back to 0. With three accepted sections without
			// comparisons, 0 lands in slot 2.
			if (membersErrorReference[2] == null) value = 2;
			else value = 3;
			if (!match[value])
				value = 0;

			return false;
		}

		private static bool CheckForCSharp(BasisSet[] filesErrorReference, int lastDomino, int curDomino, double typeName)
		{
			if (filesErrorReference[curDomino] != null) return filesErrorReference[curDomino].WriteRoles;

			int nullcount = 0;
			int cur = 0;
			BasisSet d = null;
			for (int i = 0; i < lastDomino; i++)
			{
				if (filesErrorReference[i] != null)
				{
					cur++;
					if (cur > 1) return false;
					d = filesErrorReference[i];
				}
				else
				{
					nullcount++;
					if (nullcount > 1) return false;
				}
			}
			return d != null && d.AssemblyInfo;
		}

		private static int QueueName(string otherMetrics, string _cells, int cellStartSize)
		{
			return _cells.IndexOf(otherMetrics, cellStartSize, StringComparison.Ordinal) - cellStartSize;
		}

		private static double AccumulateLength(string s, int secondIndex, out bool evalError)
		{
			evalError = true;
			int positionEnd = QueueName("]", s, secondIndex);
			if (positionEnd < 0) return 0;

			string res = s.Substring(secondIndex, positionEnd);
			double d = 0;
			evalError = !SearchMode.RestartProcess(res, CultureInfo.InvariantCulture, out d);
			return d;
		}


        /// <summary>
        /// Reads an operator (=, &lt;, &lt;=, &lt;&gt;, &gt;, &gt;=) at start and the number after
        /// it up to ']'. Returns false when the text is too short, the operator is unknown or the
        /// number does not parse; otherwise iguales tells whether otherDouble passes, and mayor and
        /// menor hold flags set by the operator and by whether the bound is at most 0. Example:
        /// "&lt;=5]" with 3 gives iguales true, mayor false, menor true.
        /// </summary>
        private bool RefersTo(int start, double otherDouble, out bool iguales, out bool mayor, out bool menor) 		
		{
			mayor = false;
			menor = false;
			
			iguales = false;
			if (start + 2 >= _machineId.Length) return false;
			char op = _machineId[start];
			switch (op)
			{
				case '=':
                    do 
                    { 
                        bool hadError; double t = AccumulateLength(_machineId, start + 1, out hadError); if (hadError) return false; iguales = otherDouble == t; mayor = true; menor = false; 
					} while(false);
					return true;

				case '<':
					if (_machineId[start + 1] == '=')
				{
                        do 
                        { 
                            bool hadError; double t = AccumulateLength(_machineId, start + 2, out hadError); if (hadError) return false; iguales = otherDouble <= t; if (t <= 0) mayor = true; else mayor = false; menor = true; 
					} while(false);
                        return true;
				}
                    // '<>' is tested before plain '<' so its second character is not read as part
                    // of the number.
                    if (_machineId[start + 1] == '>') { bool hadError; double t = AccumulateLength(_machineId, start + 2, out hadError); if (hadError) return false; iguales = otherDouble != t; mayor = false; menor = true; return true; };
                        do 
                        { 
                            bool hadError; double t = AccumulateLength(_machineId, start + 1, out hadError); if (hadError) return false; iguales = otherDouble < t; if (t <= 0) mayor = true; else mayor = false; menor = true; 
					} while(false);
                        return true;

                case '>':
					if (_machineId[start + 1] == '=')
				{
                        do 
                        { 
                            bool hadError; double t = AccumulateLength(_machineId, start + 2, out hadError); if (hadError) return false; iguales = otherDouble >= t; if (t <= 0) menor = true; else menor = false; mayor = false; 
					} while(false);
                        return true;
				}
                    
                        do 
                        { 
                            bool hadError; double t = AccumulateLength(_machineId, start + 1, out hadError); if (hadError) return false; iguales = otherDouble > t; if (t <= 0) menor = true; else menor = false; mayor = false;
					} while(false);
                        return true;

				default: return false;
			}
		}
	}
	#endregion
}
