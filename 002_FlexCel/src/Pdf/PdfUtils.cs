/*
 * Support code for writing PDF content: measuring glyph runs, splitting them at pair adjustments,
 * escaping strings and names, switching fonts inside a text run, and writing object headers,
 * references and dates. ExecutorBase packs two glyph ids into one uint key with BeginAsync.
 * GetAccessToken and Test2x2x0 use that key to look up pair values in a ToUnixTime map, scaled by
 * 1000 over a divisor. DockObject escapes literal strings and names and emits text runs, changing
 * font whenever a character needs a different one. PngSerializer and SeatAssignment format the
 * object, reference and date tokens.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using FlexCel.Core;

using FlexCel.Pdf;

namespace FlexCel.Pdf
{
	#region ExecutorBase
	internal static class ExecutorBase
	{
		/// <summary>
		/// Packs a pair into one key: the first value shifted left 16 bits plus the second. For
		/// example, (3, 7) gives 3*65536+7 = 196615.
		/// </summary>
		public static uint BeginAsync( long IsPrivate, long DependencyType)
		{
			return (uint)((IsPrivate << 16) + DependencyType);
		}

		/// <summary>
		/// Clamps the index into the array, so an index past the end reads the last entry and a
		/// negative index reads the first. For example, index 9 with 5 entries reads entry 4. An
		/// empty array returns 0.
		/// </summary>
		public static double CreateRequest(int CurrentManager, int[] MethodInfos)
		{
			if (CurrentManager >= MethodInfos.Length) CurrentManager = MethodInfos.Length - 1;
			if (CurrentManager < 0) CurrentManager = 0;
			if (CurrentManager >= MethodInfos.Length) return 0;

			return MethodInfos[CurrentManager];
		}

		/// <summary>
		/// Sums the entries of AtLineStart for each id, scaled by 1000/Sources. For each id after
		/// the first, it adds the map value for the pair (previous id, id), if the map has one.
		/// Where MojeIme[i] is true, both the width and the pair value for that id are left out,
		/// but the id still becomes the previous id for the next pair.
		/// </summary>
		public static double GetAccessToken(int[] IsEventBus, int[] AtLineStart, ToUnixTime PossiblyEmpty, double Sources, bool[] MojeIme)
		{
			double result = 0;
			if (IsEventBus.Length <= 0) return result;
			int lastNest = IsEventBus[0];

			// The first id has no previous id, so it adds only its own width.
			if (!MojeIme[0]) result += CreateRequest(lastNest, AtLineStart) * 1000 / Sources;

			for (int i = 1; i < IsEventBus.Length; i++)
			{
				int glyphId = IsEventBus[i];

				double xClone = 0;
				uint index = BeginAsync(lastNest, glyphId);
				if (PossiblyEmpty != null && PossiblyEmpty.ContainsKey(index))
					xClone = PossiblyEmpty[index] * 1000 / Sources;

				if (!MojeIme[i]) result += (CreateRequest(glyphId, AtLineStart) * 1000 / Sources) + xClone;

				lastNest = glyphId;
			}
			return result;
		}

		/// <summary>
		/// Splits the text into runs wherever the map holds a value for the pair (previous id, id).
		/// Each run carries the value that comes before it, rounded after scaling by
		/// 1000/VirtualMember, and the first run carries 0. SelectLambda must have at least as many
		/// characters as there are ids. For example, ids [a,b,c] with (a,b) mapped to 50 and
		/// VirtualMember 1000 give (0, first char) and (50, last two chars).
		/// </summary>
		public static Unsafe[] Test2x2x0(string SelectLambda, int[] ArrayOfArrays, ToUnixTime PropertyChain, double VirtualMember)
		{
			if (ArrayOfArrays.Length <= 0) return new Unsafe[0];
			List<Unsafe> WrapMethodName = new List<Unsafe>();
			int InGlobalContext = 0;

			int Attributes = 1;
			int GetReturnTypeFromChain = 0;
			for (; Attributes < ArrayOfArrays.Length; Attributes++)
			{
				uint CurrentTestPropertyInfo = BeginAsync(ArrayOfArrays[Attributes - 1], ArrayOfArrays[Attributes]);
				if (PropertyChain != null && PropertyChain.ContainsKey(CurrentTestPropertyInfo))
				{
						// Closes the run before position Attributes, then starts a new run at that
						// position with the pair value.
						WrapMethodName.Add(new Unsafe(GetReturnTypeFromChain, SelectLambda.Substring(InGlobalContext, Attributes - InGlobalContext)));
						GetReturnTypeFromChain = (int)Math.Round(PropertyChain[CurrentTestPropertyInfo] * 1000 / VirtualMember);
						InGlobalContext = Attributes;
				}
			}
			// Adds the last run, which holds the text after the final split.
			if (InGlobalContext < ArrayOfArrays.Length)
				WrapMethodName.Add(new Unsafe(GetReturnTypeFromChain, SelectLambda.Substring(InGlobalContext, ArrayOfArrays.Length - InGlobalContext)));

			return WrapMethodName.ToArray();
		}
	}

	#endregion
}

namespace FlexCel.Pdf
{
	#region DockObject
	internal static class DockObject
	{
		/// <summary>
		/// Returns the bytes escaped with PDF escape characters, without enclosing parentheses.
		/// </summary>
		/// <param name="Member">Bytes to escape.</param>
		/// <returns></returns>
		public static byte[] TestCAsA(byte[] Member)
		{
			return IsAutoInc(Member, false);
		}

		/// <summary>
		/// Returns the bytes escaped with PDF escape characters.
		/// </summary>
		/// <param name="Backend">Bytes to escape.</param>
		/// <param name="CanUndo">When true, the result is enclosed in string delimiters.</param>
		/// <returns></returns>
		public static byte[] IsAutoInc(byte[] Backend, bool CanUndo)
		{
			// Sized at 1.2 times the input to leave room for escape bytes. A null input throws
			// here.
			using (MemoryStream NewStream = new MemoryStream((int)(Backend.Length * 1.2)))
			{
				// Only the first character of each token is used as the delimiter and escape byte.
				byte StringOpen = (byte)ManualQueue.MapField(TPdfToken.OpenString)[0];
				byte StringClose = (byte)ManualQueue.MapField(TPdfToken.CloseString)[0];
				byte stringEscape = (byte)ManualQueue.MapField(TPdfToken.EscapeString)[0];

				if (CanUndo) NewStream.WriteByte(StringOpen);
				for (int i = 0; i < Backend.Length; i++)
				{
					byte b = Backend[i];
					switch (b)
					{
						case (byte)'\n':
							NewStream.WriteByte(stringEscape);
							NewStream.WriteByte((byte)'n');
							break;

						case (byte)'\f':
							NewStream.WriteByte(stringEscape);
							NewStream.WriteByte((byte)'f');
							break;

						case (byte)'\r':
							NewStream.WriteByte(stringEscape);
							NewStream.WriteByte((byte)'r');
							break;

						case (byte)'\t':
							NewStream.WriteByte(stringEscape);
							NewStream.WriteByte((byte)'t');
							break;

						default:
							// Delimiter and escape bytes are themselves escaped, so the string
							// cannot close early.
							if (b == StringOpen || b == StringClose || b == stringEscape)
								NewStream.WriteByte(stringEscape);							
							NewStream.WriteByte(b);
							break;
					}
				}

				if (CanUndo) NewStream.WriteByte(StringClose);

				return NewStream.ToArray();
			}
		}

        /// <summary>
        /// Writes nothing for null or empty text. Otherwise it writes the delimited text, encoded
        /// through the given font, followed by the AssemblyList operator.
        /// </summary>
        private static void UnscheduleJob(NullResolver DefaultLabel, string DefaultCreator, ExpandoAddress WhiteSpaceText, string AssemblyList)
		{
			if (DefaultCreator == null || DefaultCreator.Length == 0) return;
			TextAnchor.VisitDeepAlias(DefaultLabel, ManualQueue.MapField(TPdfToken.OpenString));

			TextAnchor.AcceptElements(DefaultLabel, DefaultCreator, WhiteSpaceText);
			TextAnchor.VisitDeepAlias(DefaultLabel, ManualQueue.MapField(TPdfToken.CloseString));
			TextAnchor.Annotation(DefaultLabel, AssemblyList);
		}

		/// <summary>
		/// Picks a font for each character of OnlyInB, using the main font IncludeNdc unless
		/// GetLogger returns another for that character's code point. Each run with the same font
		/// is flushed through UnscheduleJob. Each switch is wrapped in Regular and RegisterText
		/// around the font selection. When tracing is on, a main;fallback pair is reported at most
		/// once, using MainRuleSet to remember reported pairs.
		/// </summary>
		public static void SaveToMemento(NullResolver AttemptedValue, string OnlyInB, double FloatGlobalId, ExpandoAddress IncludeNdc, ref string HasResources, string ExtraElements, string RegisterText, string Regular, BecomeClone MainRuleSet)
		{
			ExpandoAddress WriteHidden = IncludeNdc;
			int OffsetOfObj = 0;

			// The loop goes one step past the end, where NewFont stays null, so the last pending
			// run is always flushed.
			for (int i = OnlyInB.Length, p = 0; p <= i; p++)
			{
				ExpandoAddress NewFont = null;
				if (p < i)
				{
					// When this check is true, the character stays with the current font and is
					// not split from its run.
					if (BsonUndefined.GetNextSmaller(OnlyInB, p))
					{
						NewFont = WriteHidden;

					}
					else
					{
                        NewFont = IncludeNdc.GetLogger(BsonUndefined.ProcessRequest(OnlyInB, p), 0);
					}	
					if (NewFont == null) NewFont = IncludeNdc;
				}

				// At p = 0 with the main font the substring is empty and UnscheduleJob writes
				// nothing.
				if (NewFont != WriteHidden)
				{
                    UnscheduleJob(AttemptedValue, OnlyInB.Substring(OffsetOfObj, p - OffsetOfObj), WriteHidden, ExtraElements);
					OffsetOfObj = p;

					if (NewFont != null)
					{
						TextAnchor.VisitDeepAlias(AttemptedValue, Regular);
						NewFont.ResolveFile(AttemptedValue, FloatGlobalId, ref HasResources);

						if (FlexCelTrace.CollectionType && NewFont != IncludeNdc)
							if (!MainRuleSet.ContainsKey(IncludeNdc.AboutMe + ";" + NewFont.AboutMe))
							{
								MainRuleSet.Add(IncludeNdc.AboutMe + ";" + NewFont.AboutMe, string.Empty);
								FlexCelTrace.GetUnvisited(new TPdfUsedFallbackFontError(FlxMessages.GetString(FlxErr.ErrUsedFallbackFont, IncludeNdc.AboutMe, NewFont.AboutMe), IncludeNdc.AboutMe, NewFont.AboutMe));
							}
						TextAnchor.VisitDeepAlias(AttemptedValue, RegisterText);
						WriteHidden = NewFont;
					}
				}
			}

		}

		/// <summary>
		/// Escapes a PDF name. Printable ASCII outside the delimiters and % and # is kept. Other
		/// characters up to 255 become # plus two hex digits, so a space becomes #20. Characters
		/// above 255 are dropped.
		/// </summary>
		internal static string IsProcedure(string Flatten)
		{
			if (string.IsNullOrEmpty(Flatten)) return string.Empty;
			StringBuilder NewString = new StringBuilder(Flatten.Length);
			for (int i = 0; i < Flatten.Length; i++)
			{
				if (Flatten[i] >= '!' && Flatten[i] <= '~' && Flatten[i] != '/' && Flatten[i] != '(' && Flatten[i] != ')' && Flatten[i] != '<' && Flatten[i] != '>' && Flatten[i] != '[' && Flatten[i] != ']' && Flatten[i] != '{' && Flatten[i] != '}' && Flatten[i] != '/' && Flatten[i] != '%' && Flatten[i] != '#')
					NewString.Append(Flatten[i]);
				else if (Flatten[i] <= 255)
					NewString.Append("#" + ((int)Flatten[i]).ToString("X2"));	
			}
			return NewString.ToString();
		}		
	}

		#endregion

	#region PngSerializer
	internal static class PngSerializer
	{
		/// <summary>
		/// When Messages is set, the object is handed to SenderFactory through RunInference and
		/// TypedCreate. Otherwise the object number is recorded and the object header is written.
		/// WithSchedule must close the object in the same mode.
		/// </summary>
		public static void OpenWriteAsync(V1Loader SenderFactory, NullResolver OptionalList, int ParamTypes)
		{
			if (OptionalList.Messages)
			{
				OptionalList.RunInference(SenderFactory, ParamTypes);
				SenderFactory.TypedCreate(ParamTypes, OptionalList.TakePicture(SenderFactory), OptionalList.CurrentTool);
			}
			else
			{
				SenderFactory.VisitField(ParamTypes, OptionalList);

				TextAnchor.Annotation(OptionalList, string.Format(System.Globalization.CultureInfo.InvariantCulture, ManualQueue.MapField(TPdfToken.Obj), ParamTypes));
			}
		}


		/// <summary>
		/// Writes the end-of-object token only in the mode where OpenWriteAsync wrote a header.
		/// </summary>
		public static void WithSchedule(NullResolver DefaultLayout)
		{
			if (!DefaultLayout.Messages) TextAnchor.Annotation(DefaultLayout, ManualQueue.MapField(TPdfToken.EndObj));
		}

		/// <summary>
		/// Writes a reference to object SimpleValue. GetString returns the same text instead of
		/// writing it.
		/// </summary>
		public static void CreateQuery(NullResolver CaretBlinkTime, int SimpleValue)
		{
			TextAnchor.Annotation(CaretBlinkTime, string.Format(System.Globalization.CultureInfo.InvariantCulture, ManualQueue.MapField(TPdfToken.CallObj), SimpleValue));
		}

		public static string GetString(int NaughtyStuff)
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, ManualQueue.MapField(TPdfToken.CallObj), NaughtyStuff);
		}
	}
		
	#endregion
}

namespace FlexCel.Pdf
{
	#region SeatAssignment
	internal static class SeatAssignment
	{
		internal static string WarningEnable(DateTime ChildrenTokens)
		{
			// Builds a PDF date string in the form (D:yyyyMMddHHmmss+hh'mm'). zz gives the signed
			// hour offset, and the minutes of the local UTC offset are appended as two digits. For
			// example, an offset of +05:30 ends in +05'30'. The \' pairs make the apostrophes
			// literal in the format string.
			return ChildrenTokens.ToString("(D:yyyyMMddHHmmsszz\\'" + Math.Abs(TimeZoneInfo.Local.GetUtcOffset(ChildrenTokens).Minutes).ToString("00", System.Globalization.CultureInfo.InvariantCulture) + "\\')", System.Globalization.CultureInfo.InvariantCulture);
		}

		internal static DateTime TestMaxValue()
		{
			return DateTime.Now;
		}
	}
	#endregion

	/// <summary>
	/// One run produced by Test2x2x0: the rounded pair value in MessageLength, which comes before
	/// the text in Sections.
	/// </summary>
	internal struct Unsafe
	{
		internal int MessageLength;
		internal string Sections;

		internal Unsafe(int BuiltInClient, string ActiveText)
		{
			Sections = ActiveText;
			MessageLength = BuiltInClient;
		}
	}
}
