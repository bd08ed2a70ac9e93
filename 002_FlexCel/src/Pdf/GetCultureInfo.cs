/*
 * Produces escaped PDF string bytes and name tokens, and writes text into a content stream.
 * NthFrom walks the characters and splits them into runs wherever the chosen fallback font
 * changes, selects each new font and passes each run to WriteTextRun. WriteTextRun asks the font
 * for positioned runs and emits them either as plain strings or inside a kerned array with
 * horizontal adjustments, moving the text position whenever the vertical position changes.
 * MoveText keeps the caller's posX and posY in step with every move it emits.
 */
using System;
using System.IO;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
	{
	internal static class GetCultureInfo
		{
		public static byte[] PublishToAll(byte[] aString)
			{
			return BuildCache(aString, false);
			}

		public static byte[] BuildCache(byte[] aString, bool aUnicode)
			{
			return ReadAttribute(aString, aUnicode, 0, aString.Length);
			}

		/// <summary>
		/// Escapes aSize bytes starting at aOffset for use inside a string literal. LF, FF, CR and
		/// TAB become the escape token followed by n, f, r or t, and bytes equal to the open, close
		/// or escape token get the escape token in front. The surrounding delimiters are added only
		/// when aUnicode is true.
		/// </summary>
		public static byte[] ReadAttribute(byte[] aString, bool aUnicode, int aOffset, int aSize)
			{
			// The 1.2 factor only presizes the buffer for extra escape bytes; the stream still
			// grows if more are needed.
			using (MemoryStream s = new MemoryStream((int)(aString.Length * 1.2)))
				{
				// Only the first character of each token is used, cast to a byte.
				byte openString = (byte)AfterPipeline.DeleteObject(TPdfToken.OpenString)[0];
				byte closeString = (byte)AfterPipeline.DeleteObject(TPdfToken.CloseString)[0];
				byte escapeString = (byte)AfterPipeline.DeleteObject(TPdfToken.EscapeString)[0];

				if (aUnicode)
					s.WriteByte(openString);

				for (int i = aOffset; i < aOffset + aSize; i++)
					{
					byte b = aString[i];
					switch (b)
						{
						case 10:
							s.WriteByte(escapeString);
							s.WriteByte((byte) 'n');
							break;
						case 12:
							s.WriteByte(escapeString);
							s.WriteByte((byte) 'f');
							break;
						case 13:
							s.WriteByte(escapeString);
							s.WriteByte((byte) 'r');
							break;
						case 9:
							s.WriteByte(escapeString);
							s.WriteByte((byte) 't');
							break;
						default:
							if (b == openString || b == closeString || b == escapeString) s.WriteByte(escapeString);
							s.WriteByte(b);
							break;
						}
					}
				if (aUnicode)
					s.WriteByte(closeString);
				return s.ToArray();
				}
			}



		/// <summary>
		/// Each run from UpdateOpacity carries its position (Writes as x, BaseClassMap as y), its
		/// bytes, and the width and height it advances. tj records whether a kerned array is open.
		/// Every branch below closes the pending text with the matching write command before
		/// starting something different.
		/// </summary>
		private static void WriteTextRun(ValueMapping ms,
			LogDelegate text, int startChar, int charCount, CodeWScope font, double fontSize, bool fallbackFonts, ref double posX, ref double posY)
			{
			if (text.SendingSpeed == null || charCount == 0) return;

			LineCurveTool runs = font.UpdateOpacity(text, startChar, charCount, fallbackFonts);
				
			if (runs.NewPos.Count == 0) return;

			double addedWidth = 0;
			double addedHeight = 0;
			double lastX = 0;
			double startX = 0;
			double startY = 0;

			bool tj = false;

			for (int i = 0; i< runs.NewPos.Count; i++)
				{
				DetachCommand run = runs.NewPos[i];
				
				// A run whose y differs from the line start plus the height added since then
				// begins a new line, e.g. startY 0, addedHeight 0, y 12. Pending text is closed, a
				// move from the line start is emitted and the accumulators are reset.
				if (LineChanged(run.BaseClassMap, addedHeight, startY))
					{
					if (i > 0)
						EndText(ms, tj);
		
					tj = false;

					MoveText(ms, run.Writes, run.BaseClassMap, startX, startY, addedWidth, addedHeight, ref posX, ref posY, 0.001 * fontSize);
					addedWidth = 0;
					addedHeight = 0;
					
					lastX = run.Writes;
					startX = run.Writes;
					startY = run.BaseClassMap;
					}
				else if (HasOffset(runs, i, lastX))
				{
					// A run that does not start where the previous one ended switches to a kerned
					// array, closing any plain text first. The array stays open for later runs
					// until a line change.
					if (!tj)
						{
						if (i > 0) EndText(ms, tj);	
						tj = true;
						DataElement.MergeStatus(ms, AfterPipeline.DeleteObject(TPdfToken.OpenArray));
						}
				}
				else if (i > 0 && !tj)
					{
					// In plain mode the previous run's string is finished with its own write
					// command before this one starts.
					EndText(ms, tj);	
					}

				if (tj)
					{
					// The adjustment is the gap between lastX and this run's x plus the previous
					// run's MyType, negated. For example, lastX 100, Writes 120 and previous
					// MyType 10 give -30.
					double currentX = run.Writes;
					if (i > 0)
						currentX += runs.NewPos[i-1].MyType;
					DataElement.MergeStatus(ms, MemberRefTable.ChildQuery(-(currentX - lastX)));
					lastX = run.Writes;
					}
				DataElement.MergeStatus(ms, AfterPipeline.DeleteObject(TPdfToken.OpenString));
				ms.GetArrayRank(run.General);
				DataElement.MergeStatus(ms, AfterPipeline.DeleteObject(TPdfToken.CloseString));
				addedWidth += run.ColumnTemplate;
				addedHeight += run.RequestUri;
				}
			
			EndText(ms, tj); //end text

			// A final move is emitted only when the last run has a positive Negative or MyType;
			// only then are posX and posY advanced by the width and height added since the last
			// line start.
			DetachCommand Last = runs.NewPos[runs.NewPos.Count - 1];
			if (Last.Negative > 0 || Last.MyType > 0)
				MoveText(ms, Last.Writes, Last.BaseClassMap, startX, startY, addedWidth, addedHeight, ref posX, ref posY, 0.001 * fontSize);
				
			}


		/// <summary>
		/// Closes a kerned array with the kerning write command, or finishes a plain string with
		/// the plain write command.
		/// </summary>
		static void EndText(ValueMapping CurrentVal, bool kerned)
		{
			if (kerned) DataElement.IsRunningOnMac(CurrentVal, AfterPipeline.DeleteObject(TPdfToken.CloseArray) + AfterPipeline.DeleteObject(TPdfToken.CommandTextKerningWrite));
			else DataElement.IsRunningOnMac(CurrentVal, AfterPipeline.DeleteObject(TPdfToken.CommandTextWrite));
		}

		private static bool LineChanged(double y, double addedHeight, double startY)
		{
			return (y + addedHeight - startY != 0);
		}

		/// <summary>
		/// Example: a run at x 50 following a run with MyType 0, with lastX 50, has no offset.
		/// </summary>
		static bool HasOffset(LineCurveTool runs, int aCurIndex, double lastX)
		{
			double x = runs.NewPos[aCurIndex].Writes;
			if (aCurIndex > 0)
				x += runs.NewPos[aCurIndex - 1].MyType;
			return x - lastX != 0;
		}

		private static void MoveText(ValueMapping CurrentVal, double x, double y, double startX,
			double startY, double addedWidth, double addedHeight, ref double posX, ref double posY, double scale)
			{
			// Offsets are measured from the line start plus the accumulated width and height, then
			// scaled by 0.001 * fontSize. For example, x 500, startX 0, no added width and size 10
			// give a move of 5.
			double moveX = (x + addedWidth - startX) * scale;
			double moveY = (y  + addedHeight -  startY) * scale;

			DataElement.IsRunningOnMac(CurrentVal, MemberRefTable.ChildQuery(moveX) + " " + MemberRefTable.ChildQuery(moveY) + " " +
				AfterPipeline.DeleteObject(TPdfToken.CommandTextMove));

			// The caller's position advances by exactly the amount written.
			posX += moveX;
			posY += moveY;
			}


		/// <summary>
		/// Loops one step past charCount so the last pending run is flushed: at i == charCount,
		/// currFont stays null and so differs from lastFont. A font is selected only when it
		/// changes, so the main font must already be active if the first characters use it. When
		/// the very first character needs a fallback, the flushed run has length 0 and WriteTextRun
		/// returns at once.
		/// </summary>
		public static void NthFrom(ValueMapping ms, LogDelegate text, int startChar, 
			int charCount, double fontSize, CodeWScope font, ref string lastFontName, 
			 MixinCall usedFallbacks, bool fallbackFonts, ref double posX, ref double posY)
		{
			CodeWScope lastFont = font;

			int runStart = startChar;
			for (int i = 0; i<= charCount; i++)
			{
				CodeWScope currFont = null;
				if (i < charCount)
				{
					// When SetCultureInfo returns true the character stays in the current run's
					// font. Otherwise BuildTextMap picks a font for it, and a null result falls
					// back to the main font.
					if (Magazine.SetCultureInfo(text.SendingSpeed, i + startChar, runStart))
						currFont = lastFont;
					else
						currFont = font.BuildTextMap(Magazine.MakePlural(text.SendingSpeed, i + startChar), 0);
				
					if (currFont == null) 
						currFont = font;
				}
			
				if (currFont != lastFont)
				{
					WriteTextRun(ms, text, runStart, startChar + i - runStart, lastFont, fontSize, fallbackFonts, ref posX, ref posY);

					runStart = startChar + i;
				
					if (currFont != null)
					{
						currFont.PreventInput1(ms, fontSize, ref lastFontName);

						// Each main/fallback pair is traced only once, keyed as "main;fallback" in
						// usedFallbacks, and only while tracing is on.
						if (FlexCelTrace.Condition && currFont != font && !usedFallbacks.ContainsKey(font.AddingSnapshot + ";" + currFont.AddingSnapshot))
						{
							 usedFallbacks.Add(font.AddingSnapshot + ";" + currFont.AddingSnapshot, String.Empty);

							FlexCelTrace.LineBreak(new TPdfUsedFallbackFontError(FlxMessages.GetString(FlxErr.ErrUsedFallbackFont, font.AddingSnapshot, currFont.AddingSnapshot), font.AddingSnapshot, currFont.AddingSnapshot));
						}

						lastFont = currFont;
					}
				}
			}
		}

		/// <summary>
		/// Encodes a name. Characters from '!' to '~' are copied unless they are delimiters, '%' or
		/// '#'. Other characters up to 255 become '#' plus two hex digits (a space becomes #20),
		/// and characters above 255 are dropped. Null or empty input gives an empty string.
		/// </summary>
		internal static string SerializeNode(string Block)
			{
			if (string.IsNullOrEmpty(Block)) return "";

			StringBuilder s = new StringBuilder(Block.Length);
			for (int i = 0; i < Block.Length; i++)
				{
				if (Block[i] >= '!' && Block[i] <= '~' &&
					Block[i] != '/' && Block[i] != '(' && Block[i] != ')' && Block[i] != '<' && Block[i] != '>' &&
					Block[i] != '[' && Block[i] != ']' && Block[i] != '{' && Block[i] != '}' && Block[i] != '/' && Block[i] != '%' && Block[i] != '#')
					s.Append(Block[i]);
				else
					if (Block[i] <= 255)
					s.Append("#" + ((int) Block[i]).ToString("X2"));
				}
			return s.ToString();
			}
		}
	}
