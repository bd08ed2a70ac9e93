/*
 * Reorders Khmer text syllable by syllable, writes link and comment annotations with their
 * appearance streams, keeps embedded-file attachments keyed by file name, and maps font names and
 * styles to font files found by scanning folders. Khmer text is split into syllables by a state
 * table, and each reordered syllable is appended to one shared output builder. Annotation object
 * ids are taken in GetAnnotsArray, and WriteAnnotations later writes the objects that use them.
 * The font cache fills its name map on a lookup miss and skips rescanning the same folder list for
 * a while.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	#region Khmer reordering
	internal class TKhmerReorder
	{
		/// <summary>
		/// The low 16 bits of a class value are the column index into StateTable; the bits above
		/// them are flags and position bits that the reordering code tests separately.
		/// </summary>
		private const Service2 ClassMask = (Service2)0x0000FFFF;
		private const Service2 ClassConsonant2 = (Service2)2;
		private const Service2 ClassConsonant3 = (Service2)3;
		private const Service2 ClassZeroWidthNonJoiner = (Service2)4;
		private const Service2 ClassZeroWidthJoiner = (Service2)11;

		private const Service2 Consonant = (Service2)0x01000000;
		private const Service2 SplitVowel = (Service2)0x02000000;
		private const Service2 DottedCircle = (Service2)0x04000000;
		private const Service2 Coeng = (Service2)0x08000000;
		private const Service2 Shifter = (Service2)0x10000000;
		private const Service2 AboveVowel = (Service2)0x20000000;

		/// <summary>
		/// At most one position bit is expected, because ReorderSyllable compares the masked value
		/// with each PosXxx constant by equality.
		/// </summary>
		private const Service2 PosMask = (Service2)0x000F0000;
		private const Service2 PosBefore = (Service2)0x00080000;
		private const Service2 PosBelow = (Service2)0x00040000;
		private const Service2 PosAbove = (Service2)0x00020000;
		private const Service2 PosAfter = (Service2)0x00010000;

		/// <summary>
		/// ZWJ and ZWNJ get their own classes, and characters outside U+1780..U+17DF all share
		/// Service2.UrlElement. Khmer characters are looked up in CharClasses at offset Ch -
		/// 0x1780, so the table covers exactly 96 code points.
		/// </summary>
		private static Service2 GetCharClass(char Ch)
		{
			if (Ch == '\u200D') return ClassZeroWidthJoiner;
			if (Ch == '\u200C') return ClassZeroWidthNonJoiner;
			if (Ch < '\u1780' || Ch > '\u17DF') return Service2.UrlElement;
			return CharClasses[Ch - 0x1780];
		}

		/// <summary>
		/// Runs the StateTable automaton from state 0 and returns the index just past the syllable.
		/// The character that drives the state negative is not consumed, so it starts the next
		/// syllable. Row 0 has no negative entry, so every syllable holds at least one character
		/// and ReorderSyllables always advances.
		/// </summary>
		private static int FindSyllable(string Text, int Start, int End, out bool StartsWithoutConsonant)
		{
			int State = 0;
			int Pos = Start;
			StartsWithoutConsonant = false;
			for (; Pos < End; Pos++)
			{
				Service2 CharClass = GetCharClass(Text[Pos]);
				if (Pos == Start)
				{
					StartsWithoutConsonant = CharClass != 0 && (CharClass & Consonant) == 0;
				}
				// The masked class must stay below 12, the width of every StateTable row.
				State = StateTable[State][(int)(CharClass & ClassMask)];
				if (State < 0) break;
			}
			return Pos;
		}

		/// <summary>
		/// Builds the syllable's output in a fixed buffer. Pre-base characters go first, then a
		/// recorded coeng/class-2 pair, then U+25CC when the first character carries the
		/// DottedCircle flag, and then the remaining characters in their original order. For
		/// example, a consonant followed by a coeng and a class-2 consonant produces U+17D2,
		/// U+179A, then the consonant, because the second loop skips both characters of the
		/// recorded pair.
		/// </summary>
		private static bool ReorderSyllable(ref TKhmerSyllable Syllable)
		{
			int Count = 0;
			int End = Syllable.Range.QueryObject + Syllable.Range.NotSet;
			ushort[] Chars = new ushort[16];
			byte[] Features = new byte[16];
			// Syllables longer than 13 characters are rejected, which leaves room in the 16-slot
			// buffers for the characters this method inserts.
			if (Syllable.Range.NotSet > 13)
				throw new Exception("Invalid length in Khmer text");

			int CoengRoPos = -1;
			// This scan stops at the first split-vowel or pre-base character. Only that character
			// causes an insertion in front, and a coeng pair that comes after it is never
			// recorded. If several coeng pairs come before it, the last one wins.
			for (int i = Syllable.Range.QueryObject; i < End; i++)
			{
				Service2 CharClass = GetCharClass(Syllable.Text[i]);
				if ((CharClass & SplitVowel) != 0)
				{
					Chars[Count] = 0x17C1;
					Features[Count] = 2;
					Count++;
					break;
				}
				if ((CharClass & PosBefore) != 0)
				{
					Chars[Count] = Syllable.Text[i];
					Features[Count] = 2;
					Count++;
					break;
				}
				if ((CharClass & Coeng) != 0 && i + 1 < End && (GetCharClass(Syllable.Text[i + 1]) & ClassMask) == ClassConsonant2)
				{
					CoengRoPos = i;
				}
			}

			if (CoengRoPos > -1)
			{
				Chars[Count] = 0x17D2;
				Features[Count] = 2;
				Count++;
				Chars[Count] = 0x179A;
				Features[Count] = 2;
				Count++;
			}

			if ((GetCharClass(Syllable.Text[Syllable.Range.QueryObject]) & DottedCircle) != 0)
			{
				Chars[Count] = 0x25CC;
				Count++;
			}

			// Pre-base characters are skipped here because the first loop already emitted them.
			for (int i = Syllable.Range.QueryObject; i < End; i++)
			{
				char Ch = Syllable.Text[i];
				Service2 CharClass = GetCharClass(Ch);
				if ((CharClass & PosBefore) != 0) continue;

				// Skips the coeng and the consonant after it, since both were emitted as U+17D2
				// U+179A at the front.
				if (i == CoengRoPos)
				{
					i++;
					continue;
				}

				Service2 CharPos = CharClass & PosMask;
				if (CharPos == PosAfter)
				{
					Chars[Count] = Ch;
					Features[Count] = 4;
					Count++;
				}
				else if (CharPos == PosAbove)
				{
					Chars[Count] = Ch;
					Features[Count] = 1;
					Count++;
				}
				else if (CharPos == PosBelow)
				{
					Chars[Count] = Ch;
					Features[Count] = 8;
					Count++;
				}
				else
				{
					// Characters with no position bit are handled by AddOtherChar. It may consume
					// the next character by advancing i.
					AddOtherChar(Syllable, ref Count, End, Chars, Features, 4, 8, ref i, Ch, CharClass);
				}
			}

			// Only Chars reaches the output, appended to the builder shared by every syllable of
			// the text.
			for (int i = 0; i < Count; i++)
			{
				Syllable.Output.Append((char)Chars[i]);
			}
			return true;
		}

		/// <summary>
		/// Appends Ch, and for a coeng that is not last it also appends the following character and
		/// advances Index past it. In every branch the output characters are the same; the branches
		/// differ only in the value stored in Features. The shifter tests look one or three
		/// characters ahead for an above-vowel, or for U+17B6 U+17C6 at those offsets.
		/// </summary>
		private static void AddOtherChar(TKhmerSyllable Syllable, ref int Count, int End, ushort[] Chars, byte[] Features, byte PostFormFeature, byte BelowFormFeature, ref int Index, char Ch, Service2 CharClass)
		{
			if ((CharClass & Coeng) != 0 && Index + 1 < End)
			{
				byte Feature = (GetCharClass(Syllable.Text[Index + 1]) & ClassMask) == ClassConsonant3 ? PostFormFeature : BelowFormFeature;
				Chars[Count] = Ch;
				Features[Count] = Feature;
				Count++;
				Index++;
				Chars[Count] = Syllable.Text[Index];
				Features[Count] = Feature;
				Count++;
				return;
			}

			if ((CharClass & Shifter) != 0 && Index + 1 < End)
			{
				if ((GetCharClass(Syllable.Text[Index + 1]) & AboveVowel) != 0)
				{
					Chars[Count] = Ch;
					Features[Count] = BelowFormFeature;
					Count++;
					return;
				}
				if (Index + 2 < End && Syllable.Text[Index + 1] == '\u17B6' && Syllable.Text[Index + 2] == '\u17C6')
				{
					Chars[Count] = Ch;
					Features[Count] = BelowFormFeature;
					Count++;
					return;
				}
				if (Index + 3 < End && (GetCharClass(Syllable.Text[Index + 3]) & AboveVowel) != 0)
				{
					Chars[Count] = Ch;
					Features[Count] = BelowFormFeature;
					Count++;
					return;
				}
				if (Index + 4 < End && Syllable.Text[Index + 3] == '\u17B6' && Syllable.Text[Index + 4] == '\u17C6')
				{
					Chars[Count] = Ch;
					Features[Count] = BelowFormFeature;
					Count++;
					return;
				}
			}

			Chars[Count] = Ch;
			Count++;
		}

		/// <summary>
		/// Syllable and Text are the same object, so the whole-text bounds are read into Start and
		/// End before the loop overwrites Range with each syllable's bounds in turn.
		/// </summary>
		private static bool ReorderSyllables(TKhmerSyllable Text)
		{
			TKhmerSyllable Syllable = Text;
			int Start = Text.Range.QueryObject;
			int End = Start + Text.Range.NotSet;
			bool StartsWithoutConsonant;
			int SyllableEnd;
			for (; Start < End; Start = SyllableEnd)
			{
				SyllableEnd = FindSyllable(Text.Text, Start, End, out StartsWithoutConsonant);
				Syllable.Range.QueryObject = Start;
				Syllable.Range.NotSet = SyllableEnd - Start;
				if (!ReorderSyllable(ref Syllable)) return false;
			}
			return true;
		}

		/// <summary>
		/// Sets both feature lists to null first, so a caller sees null whenever the original text
		/// is returned. On success it returns the reordered string and fresh arrays of 16
		/// substitution and 7 positioning features.
		/// </summary>
		internal static string Reorder(string Text, out NodeList[] PositioningFeatures, out NodeList[] SubstitutionFeatures)
		{
			PositioningFeatures = null;
			SubstitutionFeatures = null;
			// Range.NotSet holds the length of the span to process, here the whole text.
			TKhmerSyllable Syllable = new TKhmerSyllable();
			Syllable.Text = Text;
			Syllable.Output = new StringBuilder(Text.Length);
			Syllable.Range.NotSet = Text.Length;
			if (!ReorderSyllables(Syllable)) return Text;

			SubstitutionFeatures = GetSubstitutionFeatures();
			PositioningFeatures = GetPositioningFeatures();
			return Syllable.Output.ToString();
		}

		/// <summary>
		/// Each call returns a new array, so a caller may change it without affecting later calls.
		/// </summary>
		private static NodeList[] GetSubstitutionFeatures()
		{
			return new NodeList[]
			{
				NodeList.CacheOrder, NodeList.Chaser, NodeList.EnabledToRun, NodeList.Opacity,
				NodeList.PerfCounter, NodeList.OnesComplement, NodeList.AgeLabel, NodeList.RootFrame,
				NodeList.Yellow, NodeList.Editing, NodeList.HashHandle, NodeList.UnescapeIndex,
				NodeList.Field3, NodeList.Terminating, NodeList.BlendOp, NodeList.ColumnCalendar
			};
		}

		private static NodeList[] GetPositioningFeatures()
		{
			return new NodeList[]
			{
				NodeList.NodeTotalCount, NodeList.Isvolatile, NodeList.Reflection, NodeList.NewLineChars,
				NodeList.ParsedFiles, NodeList.Transaction, NodeList.TargetBinding
			};
		}

		/// <summary>
		/// Uses the same U+1780..U+17DF range that GetCharClass looks up in CharClasses.
		/// </summary>
		public static bool IsKhmer(char Ch)
		{
			return Ch >= '\u1780' && Ch <= '\u17DF';
		}

		private static readonly Service2[] CharClasses = new Service2[]
		{
			Service2.BadGateway, Service2.BadGateway, Service2.BadGateway, Service2.MonitorEnter,
			Service2.BadGateway, Service2.BadGateway, Service2.BadGateway, Service2.BadGateway,
			Service2.MonitorEnter, Service2.BadGateway, Service2.BadGateway, Service2.BadGateway,
			Service2.BadGateway, Service2.MonitorEnter, Service2.BadGateway, Service2.BadGateway,
			Service2.BadGateway, Service2.BadGateway, Service2.BadGateway, Service2.BadGateway,
			Service2.MonitorEnter, Service2.BadGateway, Service2.BadGateway, Service2.BadGateway,
			Service2.BadGateway, Service2.MonitorEnter, Service2.DumpRequest, Service2.BadGateway,
			Service2.BadGateway, Service2.BadGateway, Service2.MonitorEnter, Service2.MonitorEnter,
			Service2.BadGateway, Service2.MonitorEnter, Service2.BadGateway, Service2.BadGateway,
			Service2.BadGateway, Service2.BadGateway, Service2.BadGateway, Service2.BadGateway,
			Service2.BadGateway, Service2.BadGateway, Service2.BadGateway, Service2.BadGateway,
			Service2.BadGateway, Service2.BadGateway, Service2.BadGateway, Service2.BadGateway,
			Service2.BadGateway, Service2.BadGateway, Service2.BadGateway, Service2.BadGateway,
			Service2.SignedExpiry, Service2.SignedExpiry, Service2.SignedExpiry, Service2.PackageLength,
			Service2.PackageLength, Service2.PackageLength, Service2.PackageLength, Service2.FailFace,
			Service2.FailFace, Service2.FailFace, Service2.ValueOption, Service2.Converted,
			Service2.Converted, Service2.CaretRectangle, Service2.CaretRectangle, Service2.CaretRectangle,
			Service2.Converted, Service2.Converted, Service2.EmailLabel, Service2.IsVirtualCall,
			Service2.IsVirtualCall, Service2.Painting, Service2.Painting, Service2.EmailLabel,
			Service2.ActionType, Service2.EmailLabel, Service2.EmailLabel, Service2.EmailLabel,
			Service2.EmailLabel, Service2.EmailLabel, Service2.ProxyDefault, Service2.EmailLabel,
			Service2.UrlElement, Service2.UrlElement, Service2.UrlElement, Service2.UrlElement,
			Service2.UrlElement, Service2.UrlElement, Service2.UrlElement, Service2.UrlElement,
			Service2.UrlElement, Service2.EmailLabel, Service2.UrlElement, Service2.UrlElement
		};

		/// <summary>
		/// Each row is a state and each column a masked character class (0..11). A negative entry
		/// ends the syllable before the current character. Row 1 is entirely negative, so any
		/// transition into state 1 ends the syllable after that character.
		/// </summary>
		private static readonly sbyte[][] StateTable = new sbyte[][]
		{
			new sbyte[] { 1, 2, 2, 2, 1, 1, 1, 6, 1, 1, 1, 2 },
			new sbyte[] { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 },
			new sbyte[] { -1, -1, -1, -1, 3, 4, 5, 6, 16, 17, 1, -1 },
			new sbyte[] { -1, -1, -1, -1, -1, 4, -1, -1, 16, -1, -1, -1 },
			new sbyte[] { -1, -1, -1, -1, 15, -1, -1, 6, 16, 17, 1, 14 },
			new sbyte[] { -1, -1, -1, -1, -1, -1, -1, -1, 20, -1, 1, -1 },
			new sbyte[] { -1, 7, 8, 9, -1, -1, -1, -1, -1, -1, -1, -1 },
			new sbyte[] { -1, -1, -1, -1, 12, 13, -1, 10, 16, 17, 1, 14 },
			new sbyte[] { -1, -1, -1, -1, 12, 13, -1, 10, 16, 17, 1, 14 },
			new sbyte[] { -1, -1, -1, -1, 12, 13, -1, 10, 16, 17, 1, 14 },
			new sbyte[] { -1, 11, 11, 11, -1, -1, -1, -1, -1, -1, -1, -1 },
			new sbyte[] { -1, -1, -1, -1, 15, -1, -1, -1, 16, 17, 1, 14 },
			new sbyte[] { -1, -1, -1, -1, -1, 13, -1, -1, 16, -1, -1, -1 },
			new sbyte[] { -1, -1, -1, -1, 15, -1, -1, -1, 16, 17, 1, 14 },
			new sbyte[] { -1, -1, -1, -1, -1, -1, -1, -1, 16, -1, -1, -1 },
			new sbyte[] { -1, -1, -1, -1, -1, -1, -1, -1, 16, -1, -1, -1 },
			new sbyte[] { -1, -1, -1, -1, -1, -1, -1, -1, -1, 17, 1, 18 },
			new sbyte[] { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, 1, 18 },
			new sbyte[] { -1, -1, -1, -1, -1, -1, -1, 19, -1, -1, -1, -1 },
			new sbyte[] { -1, 1, -1, 1, -1, -1, -1, -1, -1, -1, -1, -1 },
			new sbyte[] { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, 1, -1 }
		};
	}

	/// <summary>
	/// Holds the source text, the span being processed (Range.QueryObject is the start,
	/// Range.NotSet the length) and the builder that collects the reordered output.
	/// </summary>
	internal class TKhmerSyllable
	{
		public string Text;
		internal ResponseIds Range;
		internal StringBuilder Output;
	}
	#endregion

	#region Annotations
	/// <summary>
	/// Subclasses write their own entries between BeginAnnotation and EndAnnotation. CreateId must
	/// run before WriteAnnotation, because BeginAnnotation opens the object under AnnotationId.
	/// </summary>
	internal abstract class TAnnotation : NamingStyle
	{
		internal int AnnotationId;
		internal int AppearanceId;
		internal double Left;
		internal double Top;
		internal double Width;
		internal double Height;

		internal abstract void WriteAnnotation(AbstractParser DataStream, LayerActions XRef, UInt32Enum Pages);

		protected TAnnotation(double aLeft, double aTop, double aWidth, double aHeight)
		{
			Left = aLeft;
			Top = aTop;
			Width = aWidth;
			Height = aHeight;
		}

		/// <summary>
		/// Gets a new object id from XRef and keeps it, so the value listed in the page's
		/// annotation array matches the object written later.
		/// </summary>
		internal virtual int CreateId(LayerActions XRef)
		{
			AnnotationId = XRef.JValueEquals();
			return AnnotationId;
		}

		/// <summary>
		/// Opens the annotation object and writes the common entries named by TPdfToken: Type,
		/// Rect, M with the current date, F and Border. It then writes the AP entry, which takes
		/// the appearance stream's id.
		/// </summary>
		protected void BeginAnnotation(AbstractParser DataStream, LayerActions XRef)
		{
			Refund.EndBreakLease(XRef, DataStream, AnnotationId);
			NamingStyle.GetPort(DataStream);
			NamingStyle.GetBlobStorage(DataStream, TPdfToken.TypeName, TPdfToken.AnnotName);
			NamingStyle.WriteName(DataStream, TPdfToken.RectName, PInvoke.ResolveIndexer(new TUIRectangle(Left, Top, Width, Height), true));
			DateTime Now = TPdfDate.Now();
			NamingStyle.WriteName(DataStream, TPdfToken.MName, TPdfDate.FormatDate(Now));
			NamingStyle.CreateTypeface(DataStream, TPdfToken.FName, 4);
			NamingStyle.GetBlobStorage(DataStream, TPdfToken.BorderName, TPdfToken.Border0);
			WriteAppearance(DataStream, XRef);
		}

		/// <summary>
		/// The appearance id is taken here, while the annotation is being written. EndAnnotation
		/// must therefore run on the same instance to write the stream object this id refers to.
		/// </summary>
		private void WriteAppearance(AbstractParser DataStream, LayerActions XRef)
		{
			AppearanceId = XRef.JValueEquals();
			ChaserCaughtUp.CreateKeyInput(DataStream, CommandBinder.GetAccessToken(TPdfToken.APName));
			NamingStyle.GetPort(DataStream);
			NamingStyle.WriteName(DataStream, TPdfToken.NName, Refund.Selector(AppearanceId));
			NamingStyle.AddParameter(DataStream);
		}

		/// <summary>
		/// Closes the annotation dictionary and object, then writes the appearance stream as a
		/// separate object.
		/// </summary>
		protected void EndAnnotation(AbstractParser DataStream, LayerActions XRef)
		{
			NamingStyle.AddParameter(DataStream);
			Refund.SpeedTest(DataStream);
			WriteAppearanceStream(DataStream, XRef);
		}

		/// <summary>
		/// The form's BBox starts at the origin with the annotation's width and height, unlike
		/// Rect, which uses the page position.
		/// </summary>
		private void WriteAppearanceStream(AbstractParser DataStream, LayerActions XRef)
		{
			Refund.EndBreakLease(XRef, DataStream, AppearanceId);
			NamingStyle.GetPort(DataStream);
			NamingStyle.CreateTypeface(DataStream, TPdfToken.LengthName, 0);
			NamingStyle.GetBlobStorage(DataStream, TPdfToken.TypeName, TPdfToken.XObjectName);
			NamingStyle.GetBlobStorage(DataStream, TPdfToken.SubtypeName, TPdfToken.FormName);
			NamingStyle.WriteName(DataStream, TPdfToken.BBoxName, PInvoke.TestEndOfFile(new TUIRectangle(0, 0, Width, Height), true));
			NamingStyle.AddParameter(DataStream);
			TwitterStream.ExportGraph(DataStream);
			TwitterStream.SetFullName(DataStream);
			Refund.SpeedTest(DataStream);
		}
	}

	internal class TLinkAnnotation : TAnnotation
	{
		private readonly int TargetPage;
		private readonly double TargetX;
		private readonly double TargetY;

		internal TLinkAnnotation(double aLeft, double aTop, double aWidth, double aHeight, int aTargetPage, double aTargetX, double aTargetY)
			: base(aLeft, aTop, aWidth, aHeight)
		{
			TargetPage = aTargetPage;
			TargetX = aTargetX;
			TargetY = aTargetY;
		}

		/// <summary>
		/// Subtype, Dest and Contents are written only when Pages.CheckCount(TargetPage) is false.
		/// Otherwise the annotation carries only the common entries.
		/// </summary>
		internal override void WriteAnnotation(AbstractParser DataStream, LayerActions XRef, UInt32Enum Pages)
		{
			BeginAnnotation(DataStream, XRef);
			if (!Pages.CheckCount(TargetPage))
			{
				NamingStyle.GetBlobStorage(DataStream, TPdfToken.SubtypeName, TPdfToken.LinkName);
				NamingStyle.WriteName(DataStream, TPdfToken.DestName, GetDestination(Pages));
				NamingStyle.GetProxy(DataStream, TPdfToken.ContentsName, "Page " + TargetPage.ToString(CultureInfo.InvariantCulture));
			}
			EndAnnotation(DataStream, XRef);
		}

		/// <summary>
		/// Builds an array holding the target page reference, the XYZ token, TargetX, TargetY and a
		/// literal null. For example, X 10 and Y 20 give the page reference followed by "10 20
		/// null" inside the array tokens.
		/// </summary>
		private string GetDestination(UInt32Enum Pages)
		{
			string PageRef = Refund.Selector(Pages.AddUIElement(TargetPage));
			return CommandBinder.GetAccessToken(TPdfToken.OpenArray) + PageRef + CommandBinder.GetAccessToken(TPdfToken.XYZName)
				+ " " + PInvoke.SplitValues(TargetX) + " " + PInvoke.SplitValues(TargetY) + " null"
				+ CommandBinder.GetAccessToken(TPdfToken.CloseArray);
		}
	}

	internal class TCommentAnnotation : TAnnotation
	{
		private readonly string Comment;
		private readonly TPdfCommentProperties Properties;

		internal TCommentAnnotation(double aLeft, double aTop, double aWidth, double aHeight, string aComment, TPdfCommentProperties aProperties)
			: base(aLeft, aTop, aWidth, aHeight)
		{
			Comment = aComment;
			Properties = aProperties;
		}

		internal override int CreateId(LayerActions XRef)
		{
			base.CreateId(XRef);
			return AnnotationId;
		}

		internal override void WriteAnnotation(AbstractParser DataStream, LayerActions XRef, UInt32Enum Pages)
		{
			BeginAnnotation(DataStream, XRef);
			// Subtype and Name take the enum member names of CommentType and Icon, each prefixed
			// with "/".
			NamingStyle.WriteName(DataStream, TPdfToken.SubtypeName, "/" + StatsStorage.SavePackages(typeof(TPdfCommentType), Properties.CommentType));
			NamingStyle.GetProxy(DataStream, TPdfToken.ContentsName, Comment);
			NamingStyle.WriteName(DataStream, TPdfToken.NameName, "/" + StatsStorage.SavePackages(typeof(TPdfCommentIcon), Properties.Icon));
			// The opacity entry is written only when DataStream.Surface is true.
			if (DataStream.Surface)
			{
				NamingStyle.WriteName(DataStream, TPdfToken.CAName, PInvoke.GetMethodInfo(Properties.Opacity));
			}
			EndAnnotation(DataStream, XRef);
		}
	}

	internal class TAnnotationList
	{
		private readonly List<TAnnotation> Annotations;

		internal TAnnotationList()
		{
			Annotations = new List<TAnnotation>();
		}

		private int Count
		{
			get
			{
				return Annotations.Count;
			}
		}

		/// <summary>
		/// Form fields on the page count as annotations, so a page with only fields still needs an
		/// annotation array.
		/// </summary>
		internal bool HasAnnotations(Lifted FormFields, int PageIndex, int SubIndex)
		{
			if (Count > 0) return true;
			return FormFields.IsValidName(PageIndex, SubIndex);
		}

		/// <summary>
		/// Assigns ids to every annotation as a side effect, so it must be called before
		/// WriteAnnotations. References are joined by spaces, and form field references come after
		/// them. When there are neither annotations nor field references, it returns an empty
		/// string instead of an empty array.
		/// </summary>
		internal string GetAnnotsArray(AbstractParser DataStream, LayerActions XRef, Lifted FormFields, int PageIndex, int SubIndex)
		{
			StringBuilder Result = new StringBuilder();
			int aCount = Count;
			for (int i = 0; i < aCount; i++)
			{
				int Id = Annotations[i].CreateId(XRef);
				if (i > 0) Result.Append(" ");
				Result.Append(Refund.Selector(Id));
			}

			string FieldRefs = FormFields.RouteInvoker(DataStream, XRef, PageIndex, SubIndex);
			if (FieldRefs.Length > 0)
			{
				Result.Append(" ");
				Result.Append(FieldRefs);
			}

			if (Result.Length == 0) return string.Empty;
			return CommandBinder.GetAccessToken(TPdfToken.OpenArray) + Result.ToString() + CommandBinder.GetAccessToken(TPdfToken.CloseArray);
		}

		internal void WriteAnnotations(AbstractParser DataStream, LayerActions XRef, UInt32Enum Pages)
		{
			for (int aCount = Count, i = 0; i < aCount; i++)
			{
				Annotations[i].WriteAnnotation(DataStream, XRef, Pages);
			}
		}

		internal void Add(TAnnotation Annotation)
		{
			Annotations.Add(Annotation);
		}
	}
	#endregion

	#region Attachments
	/// <summary>
	/// Immutable description of one attachment. The content comes from DataProvider rather than
	/// being stored here.
	/// </summary>
	internal struct TAttachmentData
	{
		public readonly TPdfAttachmentDataProviderDelegate DataProvider;
		public readonly string FileDescription;
		public readonly DateTime ModifiedDate;
		public readonly string MimeType;
		public readonly TPdfAttachmentKind Kind;

		public TAttachmentData(string aFileDescription, string aMimeType, DateTime aModifiedDate, TPdfAttachmentKind aKind, TPdfAttachmentDataProviderDelegate aDataProvider)
		{
			DataProvider = aDataProvider;
			FileDescription = aFileDescription;
			MimeType = aMimeType;
			ModifiedDate = aModifiedDate;
			Kind = aKind;
		}
	}

	internal class TAttachmentList
	{
		/// <summary>
		/// Keys are file names without a directory. Add strips the path, so adding the same name
		/// again replaces the earlier entry.
		/// </summary>
		private readonly Dictionary<string, TAttachmentData> Attachments = new Dictionary<string, TAttachmentData>();

		/// <summary>
		/// Each name is encoded as big-endian UTF-16 with a leading U+FEFF, and the array is sorted
		/// with RopeCacheEntry as the comparer.
		/// </summary>
		internal SimpleFunction[] GetSortedNames()
		{
			SimpleFunction[] Result = new SimpleFunction[Count];
			int i = 0;
			foreach (string Name in Attachments.Keys)
			{
				Result[i] = new SimpleFunction(Encoding.BigEndianUnicode.GetBytes("\uFEFF" + Name), Name);
				i++;
			}
			Array.Sort<SimpleFunction>(Result, new RopeCacheEntry());
			return Result;
		}

		public int Count
		{
			get
			{
				return Attachments.Count;
			}
		}

		/// <summary>
		/// A name that was never added throws, as Dictionary's indexer does.
		/// </summary>
		public TAttachmentData this[string FileName]
		{
			get
			{
				return Attachments[FileName];
			}
		}

		internal void Add(string FileName, string FileDescription, string MimeType, DateTime ModifiedDate, TPdfAttachmentKind Kind, TPdfAttachmentDataProviderDelegate DataProvider)
		{
			Attachments[Path.GetFileName(FileName)] = new TAttachmentData(FileDescription, MimeType, ModifiedDate, Kind, DataProvider);
		}

		internal void Clear()
		{
			Attachments.Clear();
		}
	}
	#endregion

	#region Font folders
	/// <summary>
	/// The hiding indexer returns null for a missing key instead of throwing. This holds only when
	/// called through a TStringDictionary reference; through a Dictionary reference the base
	/// indexer still throws.
	/// </summary>
	internal class TStringDictionary : Dictionary<string, string>
	{
		internal TStringDictionary(bool IgnoreCase)
			: base(IgnoreCase ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal)
		{
		}

		internal new string this[string Key]
		{
			get
			{
				string Result;
				if (TryGetValue(Key, out Result)) return Result;
				return null;
			}
			set
			{
				base[Key] = value;
			}
		}
	}

	internal class TFontFolderCache
	{
		/// <summary>
		/// Maps GetKey(name, style) to a font file path, ignoring case in the name.
		/// </summary>
		private readonly TStringDictionary FontFiles;
		/// <summary>
		/// Records file names (without directory, case-sensitive) already read, so a file is parsed
		/// at most once per cache. A second file with the same name in another folder is skipped.
		/// </summary>
		private readonly TStringDictionary ScannedFiles;

		/// <summary>
		/// Per instance, so the scan throttle matches this cache instance's own file lists.
		/// </summary>
		private DateTime LastScanTime = DateTime.MinValue;
		private string LastFolder = null;

		/// <summary>
		/// Fallback order for each requested style, tried only after an exact lookup has failed
		/// even after a scan.
		/// </summary>
		private static readonly TUIFontStyle[] RegularFallback = new TUIFontStyle[] { TUIFontStyle.Bold, TUIFontStyle.Italic, TUIFontStyle.Bold | TUIFontStyle.Italic };
		private static readonly TUIFontStyle[] BoldFallback = new TUIFontStyle[] { TUIFontStyle.Bold | TUIFontStyle.Italic, TUIFontStyle.Regular, TUIFontStyle.Italic };
		private static readonly TUIFontStyle[] ItalicFallback = new TUIFontStyle[] { TUIFontStyle.Bold | TUIFontStyle.Italic, TUIFontStyle.Regular, TUIFontStyle.Bold };
		private static readonly TUIFontStyle[] BoldItalicFallback = new TUIFontStyle[] { TUIFontStyle.Bold, TUIFontStyle.Italic, TUIFontStyle.Regular };

		internal TFontFolderCache()
		{
			FontFiles = new TStringDictionary(true);
			ScannedFiles = new TStringDictionary(false);
		}

		private static string GetKey(string FontName, TUIFontStyle Style)
		{
			string Result = FontName;
			if ((Style & TUIFontStyle.Bold) != 0) Result += "\u0001"; else Result += "\0";
			if ((Style & TUIFontStyle.Italic) != 0) Result += "\u0001"; else Result += "\0";
			return Result;
		}

		/// <summary>
		/// Looks up the exact style, scans the folders on a miss and looks again, then tries the
		/// fallback list. For example, a missing Bold tries Bold|Italic, then Regular, then Italic.
		/// It returns null when none is found.
		/// </summary>
		internal string GetFontFile(string FontFolder, string FontName, TUIFontStyle Style, TPdfFontFolderNotFoundAction FolderNotFoundAction)
		{
			string Result = FontFiles[GetKey(FontName, Style)];
			if (Result == null)
			{
				ScanFolders(FontFolder, FontName, FolderNotFoundAction);
				Result = FontFiles[GetKey(FontName, Style)];
			}

			if (Result == null)
			{
				TUIFontStyle[] Fallback;
				if ((Style & (TUIFontStyle.Bold | TUIFontStyle.Italic)) == (TUIFontStyle.Bold | TUIFontStyle.Italic)) Fallback = BoldItalicFallback;
				else if ((Style & TUIFontStyle.Italic) != 0) Fallback = ItalicFallback;
				else if ((Style & TUIFontStyle.Bold) != 0) Fallback = BoldFallback;
				else Fallback = RegularFallback;

				foreach (TUIFontStyle FallbackStyle in Fallback)
				{
					Result = FontFiles[GetKey(FontName, FallbackStyle)];
					if (Result != null) return Result;
				}
			}
			return Result;
		}

		private void ScanFolders(string FontFolder, string FontName, TPdfFontFolderNotFoundAction FolderNotFoundAction)
		{
			// Skips scanning when the same folder list (compared ignoring case) was scanned less
			// than 1500 seconds, or 25 minutes, ago.
			if (DateTime.Now - LastScanTime < TimeSpan.FromSeconds(1500) && string.Equals(FontFolder, LastFolder, StringComparison.OrdinalIgnoreCase)) return;

			ScanFolder(FontFolder, "*.?t?", FolderNotFoundAction);
			// The timestamp is set only after ScanFolder returns, so a scan that raises an error
			// is retried on the next miss.
			LastScanTime = DateTime.Now;
			LastFolder = FontFolder;
		}

		/// <summary>
		/// FontFolders is a ';'-separated list, and empty entries or a lone directory separator are
		/// ignored. Missing folders are skipped unless the action is Error. If no listed folder
		/// exists at all, an error is raised whatever the action.
		/// </summary>
		private void ScanFolder(string FontFolders, string FileMask, TPdfFontFolderNotFoundAction FolderNotFoundAction)
		{
			string[] Folders = FontFolders.Split(new char[] { ';' });
			bool FoundFolder = false;
			foreach (string Folder in Folders)
			{
				if (string.IsNullOrEmpty(Folder)) continue;
				if (Folder == Path.DirectorySeparatorChar.ToString()) continue;

				if (!Directory.Exists(Folder))
				{
					if (FolderNotFoundAction != TPdfFontFolderNotFoundAction.Error) continue;
					FlxMessages.ThrowException(FlxErr.ErrPDFFontFolderDoesntExist, new object[] { Folder });
				}

				FoundFolder = true;
				DirectoryInfo Dir = new DirectoryInfo(Folder);
				// The mask "*.?t?" is broader than the extension check below, which keeps only
				// .ttc, .otf and .ttf files.
				FileInfo[] Files = Dir.GetFiles(FileMask, SearchOption.AllDirectories);
				if (Files.Length == 0 && FolderNotFoundAction == TPdfFontFolderNotFoundAction.Error)
				{
					FlxMessages.ThrowException(FlxErr.ErrEmptyFolder, new object[] { Folder, FileMask });
				}

				// One reader instance is reused for every file in this folder.
				DateAuto FontReader = new DateAuto();
				foreach (FileInfo File in Files)
				{
					string Ext = File.Extension.ToLowerInvariant();
					if (Ext != ".ttc" && Ext != ".otf" && Ext != ".ttf") continue;
					if (ScannedFiles.ContainsKey(File.Name)) continue;

					// The name is recorded before reading, so a corrupt file is not retried on
					// later scans.
					ScannedFiles.Add(File.Name, null);
					try
					{
						ReadFontFile(File.FullName, FontReader);
					}
					catch (Exception ex)
					{
						if (FlexCelTrace.HasVariables)
						{
							FlexCelTrace.TestNotEquals(new TPdfCorruptFontInFontFolderError(ex.Message, File.FullName));
						}
					}
				}
			}

			if (!FoundFolder)
			{
				// Folders.Length counts empty entries too, so "a;" counts as two folders and takes
				// the second error.
				if (Folders.Length <= 1)
				{
					FlxMessages.ThrowException(FlxErr.ErrPDFFontFolderDoesntExist, new object[] { FontFolders });
				}
				FlxMessages.ThrowException(FlxErr.ErrNotASinglePDFFontFolderExists, new object[] { FontFolders });
			}
		}

		private void ReadFontFile(string FileName, DateAuto FontReader)
		{
			// FileShare.ReadWrite allows reading a font file that another process holds open for
			// writing.
			using (FileStream Fs = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				FontReader.Sentiment(Fs);
				AddFontNames(FileName, FontReader);
			}
		}

		/// <summary>
		/// Maps every name of every font that TextAnchorNode.TryGetValue yields from the reader to
		/// this file. A later file with the same name and style overwrites the earlier one.
		/// </summary>
		private void AddFontNames(string FileName, DateAuto FontReader)
		{
			foreach (BasicBehavior Font in TextAnchorNode.TryGetValue(FontReader))
			{
				foreach (string Name in Font.Documents)
				{
					FontFiles[GetKey(Name, BasicBehavior.SetIndexSize(Font.TypeIconCache))] = FileName;
				}
			}
		}
	}
	#endregion

	internal sealed class TNamedEntityDictionary : Dictionary<string, AffectedEntity>
	{
		/// <summary>
		/// Null until InitNameList is called, and each call replaces it with a new empty list.
		/// </summary>
		internal List<string> NameList;

		internal void InitNameList()
		{
			NameList = new List<string>();
		}
	}
}
