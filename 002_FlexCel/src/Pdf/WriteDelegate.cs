/*
 * Reorders Khmer text into output order, one cluster at a time. HasReaders sets the span length to
 * the whole string, and CreateBundles cuts that span into clusters with the table-driven
 * recognizer in ReadInternal. WriteObjectID then rewrites each cluster into the shared
 * StringBuilder, handing the remaining consonants to AttachDragDrop. Character classes come from
 * TestOrNoArgs, which looks up ParamCount for 0x1780..0x17DF. HasReaders also returns two fixed
 * NodeReplaced lists from CheckRead and InformToken.
 */
using System;
using System.Text;
using FlexCel.Core;
namespace FlexCel.Pdf
{
	internal class WriteDelegate
	{
		/// <summary>
		/// Class of each character from 0x1780 to 0x17DF, indexed by code minus 0x1780; for
		/// example, 0x1783 reads the fourth entry, ImplFlags.
		/// </summary>
		private static readonly CV_special2[] ParamCount=new CV_special2[]{
CV_special2.WordCollection,CV_special2.WordCollection,CV_special2.WordCollection,CV_special2.ImplFlags,
CV_special2.WordCollection,CV_special2.WordCollection,CV_special2.WordCollection,CV_special2.WordCollection,
CV_special2.ImplFlags,CV_special2.WordCollection,CV_special2.WordCollection,CV_special2.WordCollection,
CV_special2.WordCollection,CV_special2.ImplFlags,CV_special2.WordCollection,CV_special2.WordCollection,
CV_special2.WordCollection,CV_special2.WordCollection,CV_special2.WordCollection,CV_special2.WordCollection,
CV_special2.ImplFlags,CV_special2.WordCollection,CV_special2.WordCollection,CV_special2.WordCollection,
CV_special2.WordCollection,CV_special2.ImplFlags,CV_special2.Window,CV_special2.WordCollection,
CV_special2.WordCollection,CV_special2.WordCollection,CV_special2.ImplFlags,CV_special2.ImplFlags,
CV_special2.WordCollection,CV_special2.ImplFlags,CV_special2.WordCollection,CV_special2.WordCollection,
CV_special2.WordCollection,CV_special2.WordCollection,CV_special2.WordCollection,CV_special2.WordCollection,
CV_special2.WordCollection,CV_special2.WordCollection,CV_special2.WordCollection,CV_special2.WordCollection,
CV_special2.WordCollection,CV_special2.WordCollection,CV_special2.WordCollection,CV_special2.WordCollection,CV_special2.WordCollection,CV_special2.WordCollection,
CV_special2.WordCollection,CV_special2.WordCollection,CV_special2.MaxSize,CV_special2.MaxSize,CV_special2.MaxSize,
CV_special2.SchedThread,CV_special2.SchedThread,CV_special2.SchedThread,CV_special2.SchedThread,
CV_special2.SourceCount,CV_special2.SourceCount,CV_special2.SourceCount,CV_special2.Vshape,
CV_special2.InvalidClient,CV_special2.InvalidClient,CV_special2.HashSize,CV_special2.HashSize,
CV_special2.HashSize,CV_special2.InvalidClient,CV_special2.InvalidClient,CV_special2.ConcatString,
CV_special2.WriteAs,CV_special2.WriteAs,CV_special2.ThePolicy,CV_special2.ThePolicy,
CV_special2.ConcatString,CV_special2.SyncRoot,CV_special2.ConcatString,CV_special2.ConcatString,
CV_special2.ConcatString,CV_special2.ConcatString,CV_special2.ConcatString,CV_special2.UnknownOption,
CV_special2.ConcatString,CV_special2.MapCount,CV_special2.MapCount,CV_special2.MapCount,
CV_special2.MapCount,CV_special2.MapCount,CV_special2.MapCount,CV_special2.MapCount,
CV_special2.MapCount,CV_special2.MapCount,CV_special2.ConcatString,CV_special2.MapCount,CV_special2.MapCount};

		/// <summary>
		/// Transition table for ReadInternal: the row is the current state, the column is the low
		/// 16 bits of the character's class, and -1 ends the cluster. Row 0 has no -1, so the first
		/// character is always taken and every cluster holds at least one character.
		/// </summary>
		private static readonly sbyte[][] BracketRegex=new sbyte[][]{
new sbyte[]{1,  2,  2,  2,  1,  1,  1,  6/*txarhn*/,  1,  1,  1,  2},
new sbyte[]{-1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1},
new sbyte[]{-1, -1, -1, -1, 3,  4,  5,  6 /*txarhn*/, 16, 17, 1,  -1},
new sbyte[]{-1, -1, -1, -1, -1, 4,  -1, -1, 16, -1, -1, -1},
new sbyte[]{-1, -1, -1, -1, 15, -1, -1, 6 /*txarhn*/, 16, 17, 1,  14},
new sbyte[]{-1, -1, -1, -1, -1, -1, -1, -1, 20/*nf*/, -1, 1,  -1},
new sbyte[]{-1, 7,  8,  9,  -1, -1, -1, -1, -1, -1, -1, -1},
new sbyte[]{-1, -1, -1, -1, 12, 13, -1, 10/*ihj*/, 16, 17, 1,  14},
new sbyte[]{-1, -1, -1, -1, 12, 13, -1, 10/*ihj*/, 16, 17, 1,  14},
new sbyte[]{-1, -1, -1, -1, 12, 13, -1, 10/*ihj*/, 16, 17, 1,  14},
new sbyte[]{-1, 11, 11, 11, -1, -1, -1, -1, -1, -1, -1, -1},
new sbyte[]{-1, -1, -1, -1, 15, -1, -1, -1, 16, 17, 1,  14},
new sbyte[]{-1, -1, -1, -1, -1, 13, -1, -1, 16, -1, -1, -1},
new sbyte[]{-1, -1, -1, -1, 15, -1, -1, -1, 16, 17, 1,  14},
new sbyte[]{-1, -1, -1, -1, -1, -1, -1, -1, 16, -1, -1, -1},
new sbyte[]{-1, -1, -1, -1, -1, -1, -1, -1, 16, -1, -1, -1},
new sbyte[]{-1, -1, -1, -1, -1, -1, -1, -1, -1, 17, 1,  18},
new sbyte[]{-1, -1, -1, -1, -1, -1, -1, -1, -1, -1, 1,  18},
new sbyte[]{-1, -1, -1, -1, -1, -1, -1, 19/*ij*/, -1, -1, -1, -1},
new sbyte[]{-1, 1,  -1, 1,  -1, -1, -1, -1, -1, -1, -1, -1},
new sbyte[]{-1, -1, -1, -1, -1, -1, -1, -1, -1, -1, 1,  -1}
		};

		/// <summary>
		/// Returns the index just past the cluster that starts at ResultString, going no further
		/// than BodyRegion. Example: a character whose class maps to column 0 moves state 0 to 1;
		/// row 1 is all -1, so the next character ends the cluster and the result is
		/// ResultString+1.
		/// </summary>
		private static int ReadInternal(string Whatever, int ResultString, int BodyRegion, out bool SecondOne)
		{
			int WhateverPos=ResultString;
			int State=0;
			int i;
			SecondOne=false;
			for (i=ResultString;i<BodyRegion;i++)
			{
				CV_special2 c2=TestOrNoArgs(Whatever[WhateverPos]);
				// SecondOne is set from the first character only: a nonzero class without the Yes
				// flag.
				if (i==ResultString) SecondOne=(c2>0 && (c2 & CV_special2.Yes)==0); 

				State=BracketRegex[State][(long)c2&0xFFFF /*Don't match feature code or any flag*/];
				if (State<0) 
					break;
				WhateverPos++;
			}
			return i;
		}

		/// <summary>
		/// Returns the reordered text with both lists set, or the input unchanged with both lists
		/// null when CreateBundles returns false.
		/// </summary>
		internal static string HasReaders(string Indexed, out NodeReplaced[] BehaviorTypes, out NodeReplaced[] ToStringHelper)
		{
			BehaviorTypes=null;
			ToStringHelper=null;
			BookmarkBase Info=new BookmarkBase();
			Info.UsingClauses=Indexed;
			Info.EmailPrompt=new StringBuilder(Indexed.Length);
			Info.HscalespinRed.RawImports=Indexed.Length;

			if (!CreateBundles(Info)) return Indexed;

			ToStringHelper=CheckRead();
			BehaviorTypes=InformToken();

			return Info.EmailPrompt.ToString();
		}
		private static bool CreateBundles(BookmarkBase ClassName)
		{
			BookmarkBase lpInfo=ClassName;

			bool SecondOne;
			int i=ClassName.HscalespinRed.Defined;
			// The end is fixed before the loop, because each step overwrites Defined and
			// RawImports with the current cluster's span.
			int MaxToProcess=i+ClassName.HscalespinRed.RawImports;
			while (i<MaxToProcess)
			{
				int NextToProcess=ReadInternal(ClassName.UsingClauses, i, MaxToProcess, out SecondOne);
                lpInfo.HscalespinRed.Defined = i;
                lpInfo.HscalespinRed.RawImports = NextToProcess-i;
				if (!WriteObjectID(ref lpInfo)) return false;

				// Advances by at least one each time, because ReadInternal always accepts the
				// first character.
				i=NextToProcess;
			}
			return true;
		}

		/// <summary>
		/// Rewrites the cluster in the current span: first the characters moved to the front, then
		/// the rest in order, all appended to EmailPrompt at the end.
		/// </summary>
		private static bool WriteObjectID(ref BookmarkBase TokenNotFound)
		{
			
			int TargetPos=0;
			int MaxI=TokenNotFound.HscalespinRed.Defined+TokenNotFound.HscalespinRed.RawImports;

			ushort[] ta=new ushort[16]; 
			byte[] Info=new byte[16]; //* 3 Shouldn't be so many there are only 12 codes.

			// Clusters longer than 13 characters throw before anything is written into the 16-slot
			// buffers.
			if (TokenNotFound.HscalespinRed.RawImports>13) throw new Exception("Invalid length in Khmer text");
			int Index=-1;

			// Finds what goes in front. The first Vin character puts 0x17C1 first, and the first
			// Aux character is itself moved first; either one ends the scan. A Reserved character
			// followed by one whose Constructor bits equal Riva is remembered in Index, but only
			// if it is seen before that point.
			for (int i=TokenNotFound.HscalespinRed.Defined; i<MaxI; i++)
			{
				CV_special2 ch=TestOrNoArgs(TokenNotFound.UsingClauses[i]);
				if ((ch & CV_special2.Vin)!=0)
				{
					//Must be before and consonant.
					ta[TargetPos]=0x17C1; Info[TargetPos]=(byte)TLocBase.Limits;	TargetPos++;
					break; 
				}
				if ((ch & CV_special2.Aux)!=0) 
				{
					ta[TargetPos]=TokenNotFound.UsingClauses[i]; Info[TargetPos]=(byte)TLocBase.Limits;	TargetPos++;
					break; 
				}

				if ((ch & CV_special2.Reserved)!=0 && i+1<MaxI && (TestOrNoArgs(TokenNotFound.UsingClauses[i+1]) & (CV_special2.Constructor))==CV_special2.Riva)
				{
					Index=i;
				}
			}

			// The pair at Index is emitted here as 0x17D2 0x179A, ahead of the rest, and is
			// skipped in the copy loop below.
			if (Index>-1) 
			{
				ta[TargetPos]=0x17D2; Info[TargetPos]=(byte)TLocBase.Limits;	TargetPos++;
				ta[TargetPos]=0x179A; Info[TargetPos]=(byte)TLocBase.Limits;	TargetPos++;
			}
			// A cluster whose first character has the Sh flag gets 0x25CC placed before its
			// remaining characters.
			if ((TestOrNoArgs(TokenNotFound.UsingClauses[TokenNotFound.HscalespinRed.Defined]) & (CV_special2.Sh))!=0) 
			{
				ushort SpaceStr=(ushort)0x25CC;
				ta[TargetPos]=SpaceStr; TargetPos++; //better char position.
			}
			for (int i=TokenNotFound.HscalespinRed.Defined; i<MaxI; i++)
			{
				char Input=TokenNotFound.UsingClauses[i];
				CV_special2 ch=TestOrNoArgs(Input);

				if ((ch & CV_special2.Aux)!=0) continue; //we don't want aux symbols in the result.

				// i++ together with continue skips both characters of the pair at Index.
				if (i==Index) { i++; continue; } //don't add coeng ro.

				// Three classes are copied as they are, each with its own tag in Info; every other
				// character goes to AttachDragDrop.
				CV_special2 chType=ch & CV_special2.ch_flags;
				if (chType==CV_special2.V_canput)
				{
					ta[TargetPos]=Input;  Info[TargetPos]=(byte)TLocBase.Pad;	TargetPos++;
					continue;
				}
					
				if (chType==CV_special2.DefaultTo)
				{
					ta[TargetPos]=Input;  Info[TargetPos]=(byte)TLocBase.Sp; TargetPos++;
					continue;
				}

				if (chType==CV_special2.PreSuFlags)
				{
					ta[TargetPos]=Input; Info[TargetPos]=(byte)Button.X; TargetPos++;
					continue;
				}



				//Now onlye consonants remain.
				AttachDragDrop(TokenNotFound, ref TargetPos, MaxI, ta, Info, (byte)Button.X, (byte)Button.Y, ref i, Input, ch);

			}

			for (int i=0; i<TargetPos; i++) TokenNotFound.EmailPrompt.Append((char)ta[i]);

			return true;
		}

		/// <summary>
		/// Writes one consonant at ResultUrl. Every path writes the character itself and differs
		/// only in the tag stored in FromPosition, except the Suboscript path. That path also
		/// copies the next character and advances FieldHandle so the caller's loop skips it,
		/// tagging both with DefaultAccents when the next character's Constructor bits equal Ha and
		/// with AccessorAdd otherwise.
		/// </summary>
		private static void AttachDragDrop(BookmarkBase RankCode, ref int ResultUrl, int PropertyFunc, ushort[] IsoDateLocal, byte[] FromPosition, byte DefaultAccents, byte AccessorAdd, ref int FieldHandle, char IsLocalHoliday, CV_special2 Lightness)
		{
			if ((Lightness & CV_special2.Suboscript)!=0 && FieldHandle+1<PropertyFunc)
			{
				byte NewType = (TestOrNoArgs(RankCode.UsingClauses[FieldHandle+1]) & (CV_special2.Constructor))==CV_special2.Ha ? DefaultAccents : AccessorAdd; //COENG+SA...must be different to position offset correctly.

				IsoDateLocal[ResultUrl]=IsLocalHoliday; FromPosition[ResultUrl]=NewType; ResultUrl++;
				FieldHandle++;
				IsoDateLocal[ResultUrl]=RankCode.UsingClauses[FieldHandle]; FromPosition[ResultUrl]=NewType; ResultUrl++;
				return;
			}
			// Class characters get AccessorAdd when a Vo-flagged character sits one or three
			// places ahead, or when 0x17B6 0x17C6 starts one or three places ahead; otherwise the
			// final line writes the character without setting a tag.
			if ((Lightness & CV_special2.Class)!=0 && FieldHandle+1<PropertyFunc)
			{
				if ((TestOrNoArgs(RankCode.UsingClauses[FieldHandle+1]) & CV_special2.Vo)!=0)
				{
					IsoDateLocal[ResultUrl]=IsLocalHoliday; FromPosition[ResultUrl]=AccessorAdd; ResultUrl++;
					return;
				}

				if (FieldHandle+2<PropertyFunc && RankCode.UsingClauses[FieldHandle+1]==0x17B6 && RankCode.UsingClauses[FieldHandle+2]==0x17C6)
				{
					IsoDateLocal[ResultUrl]=IsLocalHoliday; FromPosition[ResultUrl]=AccessorAdd; ResultUrl++;
					return;
				}

				if (FieldHandle+3<PropertyFunc && (TestOrNoArgs(RankCode.UsingClauses[FieldHandle+3]) & CV_special2.Vo)!=0)
				{
					IsoDateLocal[ResultUrl]=IsLocalHoliday; FromPosition[ResultUrl]=AccessorAdd; ResultUrl++;
					return;
				}

				if (FieldHandle+4<PropertyFunc && RankCode.UsingClauses[FieldHandle+3]==0x17B6 && RankCode.UsingClauses[FieldHandle+4]==0x17C6)
				{
					IsoDateLocal[ResultUrl]=IsLocalHoliday; FromPosition[ResultUrl]=AccessorAdd; ResultUrl++;
					return;
				}

			}
			IsoDateLocal[ResultUrl]=IsLocalHoliday; ResultUrl++;
		}

		/// <summary>
		/// 0x200D and 0x200C, the zero-width joiner and non-joiner, get their own classes. Anything
		/// else outside 0x1780..0x17DF gets MapCount, so ParamCount is never indexed out of range.
		/// </summary>
		private static CV_special2 TestOrNoArgs(char MyCollection) //constant
		{
            if (MyCollection == 0x200D) return CV_special2.Ordinal;
            if (MyCollection == 0x200C) return CV_special2.Culture;
            if (MyCollection<0x1780 || MyCollection >0x17DF) return CV_special2.MapCount;
			return ParamCount[MyCollection-0x1780];
		}


		/// <summary>
		/// Builds a new array on every call, so callers may change it without affecting later
		/// results; InformToken does the same.
		/// </summary>
		private static NodeReplaced[] CheckRead()
		{
			return new NodeReplaced[]{NodeReplaced.LazyStorage,
									NodeReplaced.DotSym,
									NodeReplaced.LeafFlag,
									NodeReplaced.TfPos,
									NodeReplaced.NoLocation,
									NodeReplaced.ProcessName,
									NodeReplaced.Folders,
									NodeReplaced.Labels,
									NodeReplaced.AlreadExists,
									NodeReplaced.InitialStart,
									NodeReplaced.VariableA,
									NodeReplaced.FrameIndex,
									NodeReplaced.FreePageMap,
									NodeReplaced.Kernel32,
									NodeReplaced.RoundingMode,
									NodeReplaced.MainGrid};
		}

		private static NodeReplaced[] InformToken()
		{
			return new NodeReplaced[] {NodeReplaced.Updateable,
										  NodeReplaced.NewBsonDouble,
										  NodeReplaced.DivAssign,
										  NodeReplaced.BinaryNull,
										  NodeReplaced.FakeDnsDefault,
										  NodeReplaced.Declarators,
										  NodeReplaced.NullableRole};
		}

		/// <summary>
		/// Covers the same range as the ParamCount lookup; the two joiner characters that
		/// TestOrNoArgs classifies return false.
		/// </summary>
		public static bool GetEncoder(char FixedInstances)
		{
			if (FixedInstances>=0x1780 && FixedInstances <=0x17DF) return true;
			return false;
		}
	}
}
