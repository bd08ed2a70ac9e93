/*
 * Reorders Khmer text (U+1780–U+17DF) from logical order into display order, one syllable at a
 * time. AsJEnumerable wraps the input in a Resource. ReorderText then finds each syllable with
 * FindSyllableEnd, which classifies characters through CharClasses and steps StateTable until a
 * negative state appears. Each syllable window is stored in ThreadName for ReorderSyllable, which
 * moves pre-base vowels and a Coeng + Ro pair to the front, adds a dotted circle where needed, and
 * appends the result to SequentialId.
 */
using System;
using System.Text;


namespace FlexCel.Pdf
{
	#region ShapingInfo
	/// <summary>
	/// Shaping state for one call. HttpClient is the source text, ThreadName is the current window
	/// (Opened is its start, Coloring its length), and SequentialId collects the output syllable by
	/// syllable.
	/// </summary>
	internal class Resource
	{

		public Resource(string rawText, StringBuilder txShaped)
		{
			this.HttpClient = rawText;
			this.SequentialId = txShaped;
		}
		public string HttpClient;
		internal ListLayoutAuto ThreadName;
		internal StringBuilder SequentialId;
	}
	#endregion

	internal class TableCommand
	{
		/// <summary>
		/// _rsrc_local is the same object as _rsrc, so each pass overwrites ThreadName with the
		/// current syllable. That is why _limit is computed first; after the loop, ThreadName holds
		/// the last syllable.
		/// </summary>
		static private bool ReorderText(Resource _rsrc)
		{
			Resource _rsrc_local = _rsrc;
			int _offset_local = _rsrc.ThreadName.Opened;
			int _limit = _rsrc.ThreadName.Opened + _rsrc.ThreadName.Coloring;

			for (int _offset = _offset_local; _offset < _limit;)
			{
				bool _rightMost;
				int _nextOffset = FindSyllableEnd(_rsrc.HttpClient, _offset, _limit, out _rightMost);
				_rsrc_local.ThreadName.Opened = _offset;
				_rsrc_local.ThreadName.Coloring = _nextOffset - _offset;
				if (!ReorderSyllable(ref _rsrc_local))
					return false;
				_offset = _nextOffset;	
			}
			return true;
		}

		#region Rearord
		static private bool ReorderSyllable(ref Resource _rsrc)
		{
			// 13 is the longest syllable accepted. The buffer keeps three extra slots for
			// characters this method inserts.
			const int KhmerMaxSyllable = 13;
			const int KhmerTextBuffer = KhmerMaxSyllable + 3;
			int _outCount = 0;
			int _limit = _rsrc.ThreadName.Opened + _rsrc.ThreadName.Coloring;
			ushort[] m_pwBuf = new ushort[KhmerTextBuffer];
			byte[] m_pBeh = new byte[KhmerTextBuffer];
			if (_rsrc.ThreadName.Coloring > KhmerMaxSyllable)
				throw new Exception("Invalid length in Khmer text");

			/*Save offset of a Coeng + Ro pair to be moved to the front*/
			int _lastKHMERc = -1;


			// First pass: emits what must precede the base. It stops at the first split or
			// pre-base vowel. Before that point, each Coeng whose next character is class
			// Consonant2 overwrites _lastKHMERc, so only the last one is kept.
			for (int _currOffset = _rsrc.ThreadName.Opened; _currOffset < _limit; _currOffset++)
			{
				UriIdentifier _flags = GetCharClass(_rsrc.HttpClient[_currOffset]);

				if ((_flags & UriIdentifier.SplitVowel) != 0)
				{
					/* Split vowel: its first part goes before the base */
					m_pwBuf[_outCount] = '\u17C1';
					m_pBeh[_outCount] = 2;
					_outCount++;

					break;
				}
				else if ((_flags & UriIdentifier.PosBefore) != 0)
				{
					/* Pre-base vowel goes before the base */
					m_pwBuf[_outCount] = _rsrc.HttpClient[_currOffset];
					m_pBeh[_outCount] = 2;
					_outCount++;

					break;
				}

				else if ((_flags & UriIdentifier.Coeng) != 0)
				{
					if (_currOffset + 1 < _limit  &&
						(GetCharClass(_rsrc.HttpClient[_currOffset + 1]) & UriIdentifier.ClassMask) == UriIdentifier.Consonant2)
					{
						_lastKHMERc = _currOffset;		/* save off to be reordered later */
					}
				}
			}

			// The pair is emitted as fixed Coeng and Ro characters ahead of the base, and the
			// second pass then skips both source characters.
			if (_lastKHMERc > -1)
			{
				/* Coeng */
				m_pwBuf[_outCount] = '\u17D2';
				m_pBeh[_outCount] = 2;
				_outCount++;

				/* Ro */
				m_pwBuf[_outCount] = '\u179A';
				m_pBeh[_outCount] = 2;
				_outCount++;
			}

			/* A syllable that starts with a mark gets a dotted circle */
			if ((GetCharClass(_rsrc.HttpClient[_rsrc.ThreadName.Opened]) & UriIdentifier.DottedCircle) != 0)
			{
				ushort c = 0x25CC;	/* Dotted circle */
				m_pwBuf[_outCount] = c;
				_outCount++;
			}

			// Second pass: copies the syllable in source order, leaving out the pre-base vowels
			// already emitted. Above, after and below marks are copied directly. Everything else,
			// including the base, goes through AddCoengOrShifter.
			for (int _currOffset = _rsrc.ThreadName.Opened; _currOffset < _limit; _currOffset++)
			{
				char ch = _rsrc.HttpClient[_currOffset];
				UriIdentifier _flags = GetCharClass(ch);

				if ((_flags & UriIdentifier.PosBefore) != 0)
					continue;

				// This increment, plus the loop's own, skips both the Coeng and the Ro after it.
				if (_currOffset == _lastKHMERc)
				{
					_currOffset++;
					continue;
				}

				switch (_flags & UriIdentifier.PosMask)
				{
					case UriIdentifier.PosAfter:
						m_pwBuf[_outCount] = ch;
						m_pBeh[_outCount] = 4;
						_outCount ++;
						break;
					case UriIdentifier.PosAbove:
						m_pwBuf[_outCount] = ch;
						m_pBeh[_outCount] = 1;
						_outCount++;
						break;
					case UriIdentifier.PosBelow:
						m_pwBuf[_outCount] = ch;
						m_pBeh[_outCount] = 8;
						_outCount++;
						break;
					default:

						AddCoengOrShifter(_rsrc, ref _outCount, _limit, m_pwBuf, m_pBeh, 4, 8, ref _currOffset, ch, _flags);
						break;
				}
			}
			for (int i = 0; i < _outCount; i++)
				_rsrc.SequentialId.Append((char) m_pwBuf[i]);

			return true;
		}

		/// <summary>
		/// A Coeng that has a following character is emitted together with it. _currOffset then
		/// advances so the outer loop skips that character, and both get beU if it is Consonant3,
		/// otherwise beShift. A Shifter gets beShift when an above vowel or AA + NIKAHIT sits at
		/// +1/+2 or at +3/+4. Otherwise the character is copied with no code set. Character order
		/// is the same in every branch.
		/// </summary>
		private static void AddCoengOrShifter(Resource _rsrc, ref int outCount, int _limit, ushort[] m_pwBuf, byte[] m_pBeh, byte beU, byte beShift, ref int _currOffset, char ch, UriIdentifier flags)
		{
			if ((flags & UriIdentifier.Coeng) != 0 && _currOffset + 1 < _limit)
			{
				byte be = (GetCharClass(_rsrc.HttpClient[_currOffset + 1]) & UriIdentifier.ClassMask) == UriIdentifier.Consonant3 ? beU : beShift;
				m_pwBuf[outCount] = ch;
				m_pBeh[outCount] = be;
				outCount++;
				_currOffset++;			//the next offset is included in this one.
				m_pwBuf[outCount] = _rsrc.HttpClient[_currOffset];
				m_pBeh[outCount] = be;
				outCount++;
			}
			else if ((flags & UriIdentifier.Shifter) != 0 && _currOffset + 1 < _limit)
			{
				UriIdentifier nextFlags = GetCharClass(_rsrc.HttpClient[_currOffset + 1]);
				if ((nextFlags & UriIdentifier.AboveVowel) != 0)
				{
					m_pwBuf[outCount] = ch;
					m_pBeh[outCount] = beShift;
					outCount ++;
				}
				else if (_currOffset + 2 < _limit && _rsrc.HttpClient[_currOffset + 1] == '\u17B6' && _rsrc.HttpClient[_currOffset + 2] == '\u17C6')
				{
					/* Shifter followed by AA + NIKAHIT */
					m_pwBuf[outCount] = ch;
					m_pBeh[outCount] = beShift;
					outCount ++;
				}
				else if (_currOffset + 3 < _limit && (GetCharClass(_rsrc.HttpClient[_currOffset + 3]) & UriIdentifier.AboveVowel) != 0)
				{
					m_pwBuf[outCount] = ch;
					m_pBeh[outCount] = beShift;
					outCount ++;
				}
				else if (_currOffset + 4 < _limit && _rsrc.HttpClient[_currOffset + 3] == '\u17B6' && _rsrc.HttpClient[_currOffset + 4] == '\u17C6')
				{
					/* Shifter, one char, then AA + NIKAHIT */
					m_pwBuf[outCount] = ch;
					m_pBeh[outCount] = beShift;
					outCount ++;
				}
				else
				{
					m_pwBuf[outCount] = ch;
					outCount ++;
				}
			}
			else
			{
				m_pwBuf[outCount] = ch;
				outCount ++;			
			}
		}

		#endregion

		#region ChangeShaper
		/// <summary>
		/// Sets the window length to the whole string, leaving Opened unset. If reordering reports
		/// failure, the input is returned and both arrays stay null. An empty string gives an empty
		/// result with both arrays filled. A syllable longer than 13 characters throws.
		/// </summary>
		internal static string AsJEnumerable(string orderedString, out NameStyle[] checkedTags, out NameStyle[] reorderedTags)
		{
			checkedTags = null;
			reorderedTags = null;

			Resource _rsrc = new Resource(orderedString, new StringBuilder(orderedString.Length));
			_rsrc.ThreadName.Coloring = orderedString.Length;
			if (!ReorderText(_rsrc))
				return orderedString;

			reorderedTags = GetReorderedTags();
			checkedTags = GetCheckedTags();

			return _rsrc.SequentialId.ToString();
		}

		/// <summary>
		/// A new array on each call, so callers may change it. These sixteen tags go to
		/// reorderedTags, and the seven below go to checkedTags.
		/// </summary>
		private static NameStyle[] GetReorderedTags()
		{
			return new NameStyle[]{NameStyle.MachineName, NameStyle.Int32Null, NameStyle.MapCount, NameStyle.Offline, 
						 NameStyle.LastValueSent, NameStyle.DefaultEndTime, NameStyle.Unwrap, NameStyle.SubMissing, 
						 NameStyle.Callbacks, NameStyle.Consumers, NameStyle.FAccurate, NameStyle.ExecuteFunc, 
						 NameStyle.Common, NameStyle.TransPixel200, NameStyle.PathButton, NameStyle.TagSets};
		}

		private static NameStyle[] GetCheckedTags()
		{
			return new NameStyle[] {NameStyle.Ldtoken, NameStyle.AwaitingEtx, NameStyle.SharedDict, NameStyle.ViewPath, NameStyle.NoSpecInt, NameStyle.RootDirectory, NameStyle.SocketError};	
		}

		/// <summary>
		/// True for U+1780–U+17DF, the range CharClasses covers. Unlike GetCharClass, it returns
		/// false for ZWJ and ZWNJ.
		/// </summary>
		public static bool GetConventions(char ch)
		{
			return ch >= '\u1780' && ch <= '\u17df';
		}

		/// <summary>
		/// Returns the index of the first character that makes the state negative, or limit if none
		/// does. That character starts the next syllable. Row 0 has no negative entry, so when
		/// start &lt; limit the result is at least start + 1, and ReorderText always advances.
		/// </summary>
		private static int FindSyllableEnd(string text, int start, int limit, out bool RightMost)
		{
			int state = 0;
			UriIdentifier flags;
			int i = start;

			RightMost = false;
			for (; i < limit; ++i)
			{
				flags = GetCharClass(text[i]);
				if (i == start)
					RightMost = flags != 0 && (flags & UriIdentifier.ConsonantFlag) == 0;

				state = StateTable[state][(int)(flags & UriIdentifier.ClassMask)];

				if (state < 0)
					break;
			}
			return i;
		}


		/// <summary>
		/// ZWNJ and ZWJ get their own classes, and other characters outside the block get
		/// TableCount. Characters inside the block are looked up by offset; for example, U+1783
		/// reads CharClasses[3].
		/// </summary>
		private static UriIdentifier GetCharClass(char ch)
		{
			if (ch == '\u200c') return UriIdentifier.ZeroWidthNonJoiner;    /*ZERO WIDTH NON-JOINER */
			if (ch == '\u200d') return UriIdentifier.ZeroWidthJoiner;   /*ZERO WIDTH JOINER */
			if (ch < '\u1780' || ch > '\u17df') return UriIdentifier.TableCount;
			return CharClasses[ch - '\u1780'];
		}

		/// <summary>
		/// 96 entries, one per code point from U+1780 to U+17DF in order. Changing the length or
		/// order shifts every lookup.
		/// </summary>
		private static readonly UriIdentifier[] CharClasses = 
			{
				UriIdentifier.Redirect, UriIdentifier.Redirect, UriIdentifier.Redirect, UriIdentifier.PrevPos,    /* 0x1780-0x1783 */
				UriIdentifier.Redirect, UriIdentifier.Redirect, UriIdentifier.Redirect, UriIdentifier.Redirect,    /* 0x1784-0x1787 */
				UriIdentifier.PrevPos, UriIdentifier.Redirect, UriIdentifier.Redirect, UriIdentifier.Redirect,    /* 0x1788-0x178b */
				UriIdentifier.Redirect, UriIdentifier.PrevPos, UriIdentifier.Redirect, UriIdentifier.Redirect,    /* 0x178c-0x178f */
				UriIdentifier.Redirect, UriIdentifier.Redirect, UriIdentifier.Redirect, UriIdentifier.Redirect,    /* 0x1790-0x1793 */
				UriIdentifier.PrevPos, UriIdentifier.Redirect, UriIdentifier.Redirect, UriIdentifier.Redirect,    /* 0x1794-0x1797 */
				UriIdentifier.Redirect, UriIdentifier.PrevPos, UriIdentifier.OffsetComparer, UriIdentifier.Redirect,    /* 0x1798-0x179b */
				UriIdentifier.Redirect, UriIdentifier.Redirect, UriIdentifier.PrevPos, UriIdentifier.PrevPos,    /* 0x179c-0x179f */
				UriIdentifier.Redirect, UriIdentifier.PrevPos, UriIdentifier.Redirect, UriIdentifier.Redirect,    /* 0x17a0-0x17a3 */
				UriIdentifier.Redirect, UriIdentifier.Redirect, UriIdentifier.Redirect, UriIdentifier.Redirect,    /* 0x17a4-0x17a7 */
				UriIdentifier.Redirect, UriIdentifier.Redirect, UriIdentifier.Redirect, UriIdentifier.Redirect,    /* 0x17a8-0x17ab */
				UriIdentifier.Redirect, UriIdentifier.Redirect, UriIdentifier.Redirect, UriIdentifier.Redirect,    /* 0x17ac-0x17af */
				UriIdentifier.Redirect, UriIdentifier.Redirect, UriIdentifier.Redirect, UriIdentifier.Redirect,    /* 0x17b0-0x17b3 */
				UriIdentifier.ParseTotal, UriIdentifier.ParseTotal, UriIdentifier.ParseTotal, UriIdentifier.SnException,    /* 0x17b4-0x17b7 */
				UriIdentifier.SnException, UriIdentifier.SnException, UriIdentifier.SnException, UriIdentifier.Target,    /* 0x17b8-0x17bb */
				UriIdentifier.Target, UriIdentifier.Target, UriIdentifier.ApiKey, UriIdentifier.LeftNullLifted,    /* 0x17bc-0x17bf */
				UriIdentifier.LeftNullLifted, UriIdentifier.Indented, UriIdentifier.Indented, UriIdentifier.Indented,    /* 0x17c0-0x17c3 */
				UriIdentifier.LeftNullLifted, UriIdentifier.LeftNullLifted, UriIdentifier.DeleteTask, UriIdentifier.InstanceEvents,    /* 0x17c4-0x17c7 */
				UriIdentifier.InstanceEvents, UriIdentifier.Manager, UriIdentifier.Manager, UriIdentifier.DeleteTask,    /* 0x17c8-0x17cb */
				UriIdentifier.LeaveTry, UriIdentifier.DeleteTask, UriIdentifier.DeleteTask, UriIdentifier.DeleteTask,    /* 0x17cc-0x17cf */
				UriIdentifier.DeleteTask, UriIdentifier.DeleteTask, UriIdentifier.TooBusy, UriIdentifier.DeleteTask,    /* 0x17d0-0x17d3 */
				UriIdentifier.TableCount, UriIdentifier.TableCount, UriIdentifier.TableCount, UriIdentifier.TableCount,    /* 0x17d4-0x17d7 */
				UriIdentifier.TableCount, UriIdentifier.TableCount, UriIdentifier.TableCount, UriIdentifier.TableCount,    /* 0x17d8-0x17db */
				UriIdentifier.TableCount, UriIdentifier.DeleteTask, UriIdentifier.TableCount, UriIdentifier.TableCount     /* 0x17dc-0x17df */
			};

		/// <summary>
		/// Rows are states and columns are classes after masking with ClassMask, so every row needs
		/// 12 entries and classes must stay below 12. A negative entry ends the syllable.
		/// </summary>
		private static readonly sbyte[][] StateTable = 
             {
                 new sbyte[]{ 1, 2, 2, 2, 1, 1, 1, 6, 1, 1, 1, 2, },
                 new sbyte[]{-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1, },
                 new sbyte[]{-1,-1,-1,-1, 3, 4, 5, 6,16,17, 1,-1, },
                 new sbyte[]{-1,-1,-1,-1,-1, 4,-1,-1,16,-1,-1,-1, },
                 new sbyte[]{-1,-1,-1,-1,15,-1,-1, 6,16,17, 1,14, },
                 new sbyte[]{-1,-1,-1,-1,-1,-1,-1,-1,20,-1, 1,-1, },
                 new sbyte[]{-1, 7, 8, 9,-1,-1,-1,-1,-1,-1,-1,-1, },
                 new sbyte[]{-1,-1,-1,-1,12,13,-1,10,16,17, 1,14, },
                 new sbyte[]{-1,-1,-1,-1,12,13,-1,10,16,17, 1,14, },
                 new sbyte[]{-1,-1,-1,-1,12,13,-1,10,16,17, 1,14, },
                 new sbyte[]{-1,11,11,11,-1,-1,-1,-1,-1,-1,-1,-1, },
                 new sbyte[]{-1,-1,-1,-1,15,-1,-1,-1,16,17, 1,14, },
                 new sbyte[]{-1,-1,-1,-1,-1,13,-1,-1,16,-1,-1,-1, },
                 new sbyte[]{-1,-1,-1,-1,15,-1,-1,-1,16,17, 1,14, },
                 new sbyte[]{-1,-1,-1,-1,-1,-1,-1,-1,16,-1,-1,-1, },
                 new sbyte[]{-1,-1,-1,-1,-1,-1,-1,-1,16,-1,-1,-1, },
                 new sbyte[]{-1,-1,-1,-1,-1,-1,-1,-1,-1,17, 1,18, },
                 new sbyte[]{-1,-1,-1,-1,-1,-1,-1,-1,-1,-1, 1,18, },
                 new sbyte[]{-1,-1,-1,-1,-1,-1,-1,19,-1,-1,-1,-1, },
                 new sbyte[]{-1, 1,-1, 1,-1,-1,-1,-1,-1,-1,-1,-1, },
                 new sbyte[]{-1,-1,-1,-1,-1,-1,-1,-1,-1,-1, 1,-1, }
             };
		#endregion
	}
}
