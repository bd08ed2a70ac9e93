/*
 * Turns text into PDF content bytes: IsSafeFilePath escapes bytes for a literal string and
 * LoadClass escapes text for a name. ToPercent gives each character an AffectedEntity and cuts the
 * span into runs wherever the entity changes, a formatting character is dropped or a run grows too
 * long. WithName writes each run's glyph groups as plain or kerned show operations. It moves the
 * text position through DecimalFromUncommonOptional, using accumulators that ToPercent keeps
 * across runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using FlexCel.Core;
using FlexCel.Render;
using System.Drawing.Drawing2D;

namespace FlexCel.Pdf
{
	internal static class PropertyKey
	{
		public static byte[] VerifyNotRegex(byte[] Reference)
		{
			var s = Reference;
			return IsSafeFilePath(s, false, 0, s.Length);
		}
		/// <summary>
		/// PrimaryColor chooses whether string delimiters wrap the escaped bytes.
		/// </summary>
		public static byte[] GetItemById(byte[] DataDirectory, bool PrimaryColor)
		{
			var s = DataDirectory;
			return IsSafeFilePath(s, PrimaryColor, 0, s.Length);
		}

		/// <summary>
		/// Escapes AllDayLower bytes starting at CommandTexts. Line feed, form feed, carriage
		/// return and tab become the escape byte plus n, f, r or t. Delimiter or escape bytes get
		/// the escape byte in front, so the string ends where intended.
		/// </summary>
		public static byte[] IsSafeFilePath(byte[] SchedulerType, bool ItemType, int CommandTexts, int AllDayLower)
		{

			using (MemoryStream result = new MemoryStream((int)(SchedulerType.Length * 1.2)))
			{
				byte OpenString = (byte)CommandBinder.GetAccessToken(TPdfToken.OpenString)[0];
				byte CloseString = (byte)CommandBinder.GetAccessToken(TPdfToken.CloseString)[0];
				byte EscapeString = (byte)CommandBinder.GetAccessToken(TPdfToken.EscapeString)[0];

				if (ItemType)
				{
					result.WriteByte(OpenString);
				}

				for (int i = CommandTexts; i < CommandTexts + AllDayLower; i++)
				{
					byte c = SchedulerType[i];
					switch (c)
					{
						//escape to avoid CR to be converted into NL when reading.
						case 10: result.WriteByte(EscapeString); result.WriteByte((byte)'n'); break;
						case 12: result.WriteByte(EscapeString); result.WriteByte((byte)'f'); break;
						case 13: result.WriteByte(EscapeString); result.WriteByte((byte)'r'); break;
						case 9: result.WriteByte(EscapeString); result.WriteByte((byte)'t'); break;

						default:
							if (c == OpenString || c == CloseString || c == EscapeString)
							{
								result.WriteByte(EscapeString);
							}
							result.WriteByte(c);
							break;
					}
				}

				if (ItemType)
				{
					result.WriteByte(CloseString);
				}

				return result.ToArray();
			}
		}

		static void WithName(AbstractParser Path, TokenRegistry IdTokens, int Intro, int Order, AffectedEntity Stack, double Distance, bool Contents, ref double LayoutRequired, ref double Transform, ref double Quote, ref double Index, ref double Date, ref double Action, ref double Character)
		{
			// Nothing is written for a null source or an empty run.
			if (IdTokens.Hypothesis == null || Order <= 0) return;

			CSharp542 cmdArgs = Stack.TestTwoMinKeys(IdTokens, Intro, Order, Contents);

			if (cmdArgs.CustomPath.Count == 0) return;

			bool arrayWritten = false;

			for (int i = 0; i < cmdArgs.CustomPath.Count; i++)
			{
				LogDelegate cmdArg = cmdArgs.CustomPath[i];

				// A vertical change closes the pending show and moves the position; the
				// accumulators then restart from this group. A change means SignInPrompt plus the
				// accumulated Index differs from Character.
				if (Stack.LeftShift() || Riding(cmdArg.SignInPrompt, Index, Character))
				{
					if (i > 0)
					{
						KansaSte(Path, arrayWritten);
					}


					arrayWritten = false;

					DecimalFromUncommonOptional(Path, cmdArg.NoStartDate, cmdArg.SignInPrompt, Action, Character, Quote, Index, ref LayoutRequired, ref Transform, 0.001 * Distance, Stack);
					Quote = 0;
					Index = 0;
					Date = cmdArg.NoStartDate;
					Action = cmdArg.NoStartDate;
					Character = cmdArg.SignInPrompt;
				}
				else if (PostingOfMessageBlock(cmdArgs, i, Date))
				{
					// A horizontal gap opens a kerning array if none is open. A gap means this
					// NoStartDate plus the previous CalendarAPI is unequal to Date.
					if (!arrayWritten)
					{
						if (i > 0)
						{
							KansaSte(Path, arrayWritten);
						}

						arrayWritten = true;
						ChaserCaughtUp.CreateKeyInput(Path, CommandBinder.GetAccessToken(TPdfToken.OpenArray));
					}
				}
				else
				{
					// Without a gap, a group outside an array closes the previous plain show;
					// inside an array it joins it.
					if (i > 0 && !arrayWritten)
					{
						KansaSte(Path, arrayWritten);
					}
				}

				if (arrayWritten)
				{
					// Example: NoStartDate 30, previous CalendarAPI 20 and Date 0 give total 50,
					// so -50 is written and Date becomes 30.
					double total = cmdArg.NoStartDate;
					if (i > 0)
					{
						total += cmdArgs.CustomPath[i - 1].CalendarAPI;
					}
					ChaserCaughtUp.CreateKeyInput(Path, PInvoke.SplitValues(-(total - Date)));
					Date = cmdArg.NoStartDate;
				}

				ChaserCaughtUp.CreateKeyInput(Path, CommandBinder.GetAccessToken(TPdfToken.OpenString));
				Path.GetPredicate(cmdArg.BookRestaurant);
				ChaserCaughtUp.CreateKeyInput(Path, CommandBinder.GetAccessToken(TPdfToken.CloseString));

				Quote += cmdArg.EventTypes;
				Index += cmdArg.IsDefType;
			}

			KansaSte(Path, arrayWritten);

			LogDelegate lastArg = cmdArgs.CustomPath[cmdArgs.CustomPath.Count - 1];
			if (lastArg.TableCount > 0 || lastArg.CalendarAPI > 0)
			{
				DecimalFromUncommonOptional(Path, lastArg.NoStartDate, lastArg.SignInPrompt, Action, Character, Quote, Index, ref LayoutRequired, ref Transform, 0.001 * Distance, Stack);
			}
		}

		/// <summary>
		/// Closes the array with the kerned-write token when one is open, otherwise emits the plain
		/// text-write token.
		/// </summary>
		static void KansaSte(AbstractParser Path, bool arrayWritten)
		{
			if (arrayWritten)
			{
				ChaserCaughtUp.EmitDispose(Path, CommandBinder.GetAccessToken(TPdfToken.CloseArray) + CommandBinder.GetAccessToken(TPdfToken.CommandTextKerningWrite));
			}
			else
			{
				ChaserCaughtUp.EmitDispose(Path, CommandBinder.GetAccessToken(TPdfToken.CommandTextWrite));
			}
		}

		/// <summary>
		/// The comparison is exact, so any floating-point difference forces a move.
		/// </summary>
		static bool Riding(double timeToLive, double largestWrite, double constants)
		{
			return !(timeToLive + largestWrite - constants == 0);
		}

		static bool PostingOfMessageBlock(CSharp542 lineOp, int i, double typeNames)
		{
			double xDistance = lineOp.CustomPath[i].NoStartDate;
			if (i > 0)
			{
				xDistance += lineOp.CustomPath[i - 1].CalendarAPI;
			}

			return !(xDistance - typeNames == 0);
		}

		static void DecimalFromUncommonOptional(AbstractParser build, double nextX, double nextY, double type, double thisConnection, double estimatedLoop, double doubleValue, ref double tableCount, ref double calendarAPI, double scaleValue, AffectedEntity Stack)
		{
			// Example: nextX 500, estimatedLoop 100, type 0 and scaleValue 0.01 give xKern 6; the
			// ref totals advance by it after AreNotSame.
			double xKern = (nextX + estimatedLoop - type) * scaleValue;
			double yKern = (nextY + doubleValue - thisConnection) * scaleValue;

			Stack.AreNotSame(build, tableCount + xKern, calendarAPI + yKern, tableCount, calendarAPI);

			tableCount += xKern;
			calendarAPI += yKern;
		}

		#region ToPercentKerning
		/// <summary>
		/// Creates the PDF code to show a string.
		/// </summary>
		public static void ToPercent(AbstractParser Facebook, TokenRegistry AskForAttendee, int AddComments, int MethodGroup, double ThreadPoolType, AffectedEntity GlobalLock, ref ArrayBuilder IsNonUserCode, CircleBrush SubjectFormat, bool ViewEngines, ref double EventLogHTML, ref double GridFSSettings, bool SegmentsCount, TUIPen ConcreteType, TUIBrush SomeCoolValues, Action<TUIPen, TUIBrush, double> BoundType)
		{
			AffectedEntity actStack = null;

			int count1 = AddComments;

			// These accumulators outlive each run, so position tracking continues across WithName
			// calls.
			double IsHttp6 = 0;
			double RequestFound = 0;
			double Case = 0;
			double DataSaved = 0;
			double rxLo = 0;

			// One extra pass past the last character reads nothing and flushes the pending run.
			for (int p = 0; p <= MethodGroup; p++)
			{
				AffectedEntity ActStackP = null;

				bool replacement = false;
				if (p < MethodGroup)
				{
					// Skipped characters join no run; they flush the current one and the next run
					// starts after them.
					replacement = IsSkip(AskForAttendee.Hypothesis[p + AddComments]);
					if (!replacement)
					{
						// When ArrangeCore accepts the character, the current entity is kept;
						// otherwise GlobalLock.WriteFile picks one, and null falls back to
						// GlobalLock.
						if (EventSourced.ArrangeCore(AskForAttendee.Hypothesis, p + AddComments, count1))
						{
							ActStackP = actStack;
						}
						else
						{
							ActStackP = GlobalLock.WriteFile(EventSourced.Cached(AskForAttendee.Hypothesis, p + AddComments), 0);
						}

						if (ActStackP == null) ActStackP = GlobalLock;

					}
				}

				int count2 = AddComments + p - count1;

				// Example: with AddComments 0, characters 0–2 on entity A and 3 on B, at p 3
				// count2 is 3, so run 0–2 is written with A and a new run starts at 3.
				if (!ReferenceEquals(ActStackP, actStack) || replacement || EnableMenuItem(count2, AskForAttendee.Hypothesis, count1))
				{
					WithName(Facebook, AskForAttendee, count1, count2, actStack, ThreadPoolType, ViewEngines, ref EventLogHTML, ref GridFSSettings, ref IsHttp6, ref RequestFound, ref Case, ref DataSaved, ref rxLo);

					count1 = AddComments + p;
					if (replacement) count1++;

					if (ActStackP != null)
					{
						double yOffset;
						// ReadTypes selects the entity and yields the vertical offset passed to
						// BoundType.
						ActStackP.ReadTypes(Facebook, ThreadPoolType, ref IsNonUserCode, SegmentsCount, out yOffset);

						BoundType(ConcreteType, SomeCoolValues, yOffset);

						// The pair key reports each main/fallback pairing only once.
						if (FlexCelTrace.HasVariables && !ReferenceEquals(ActStackP, GlobalLock) && !SubjectFormat.ContainsKey(GlobalLock.FormKey + ";" + ActStackP.FormKey))
						{
							SubjectFormat.Add(GlobalLock.FormKey + ";" + ActStackP.FormKey, string.Empty);
							FlexCelTrace.TestNotEquals(new TPdfUsedFallbackFontError(FlxMessages.GetString(FlxErr.ErrUsedFallbackFont, GlobalLock.FormKey, ActStackP.FormKey), GlobalLock.FormKey, ActStackP.FormKey));
						}

						actStack = ActStackP;
					}
				}
			}
		}

		static bool IsSkip(char ch)
		{
			// Matches zero-width joiners, directional marks, bidirectional embedding and isolate
			// controls, the Arabic letter mark, and tab.
			return (ch >= '\u200c' && ch <= '\u200f') || (ch >= '\u202a' && ch <= '\u202e') || ch == '\u061c' || (ch >= '\u2066' && ch <= '\u2069') || ch == '\t';
		}

		static bool EnableMenuItem(int Priority, string format, int offset)
		{
			// Runs under 8000 characters never split. From 8000 they split at whitespace, above
			// 8900 also where GetLookupName fails, and above 9000 anywhere.
			if (Priority < 8000) return false;

			if (Char.IsWhiteSpace(format[offset + Priority])) return true;

			if (Priority > 8900)
			{
				if (!EventSourced.GetLookupName(format, offset + Priority))
				{
					return true;
				}
			}

			if (Priority > 9000) return true;

			return false;
		}

		#endregion

		/// <summary>
		/// Clears Text from invalid characters to send to PDF files.
		/// </summary>
		internal static string LoadClass(string MailSent)
		{
			if (string.IsNullOrEmpty(MailSent)) return "";
			StringBuilder sb = new StringBuilder(MailSent.Length);

			for (int i = 0; i < MailSent.Length; i++)
			{
				if (MailSent[i] >= '!' && MailSent[i] <= '~' && MailSent[i] != '/' && MailSent[i] != '(' && MailSent[i] != ')' && MailSent[i] != '<' && MailSent[i] != '>' && MailSent[i] != '[' && MailSent[i] != ']' && MailSent[i] != '{' && MailSent[i] != '}' && MailSent[i] != '/' && MailSent[i] != '%' && MailSent[i] != '#')
				{
					sb.Append(MailSent[i]);
				}
				else if (MailSent[i] <= 255)
				{
					// Other characters up to 255 become '#' plus two hex digits, so a space
					// becomes "#20"; higher ones are dropped.
					sb.Append("#" + ((int)MailSent[i]).ToString("X2"));
				}
			}

			return sb.ToString();
		}
	}
}
