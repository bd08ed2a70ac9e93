/*
 * Defines drawing records that store fixed binary payloads. NewsSkillState holds four 64-bit
 * coordinates built from a point plus two extents, reads them as 32-bit integers and writes them
 * clamped to the int range; RouteFixture is its concrete form. MvxFullBinding links itself to
 * InlineField.CompileTasks and to its shape container while it exists, undoes both links in
 * Close2, and writes the bytes TestOneMinute produces in chunks that fit the writer's remaining
 * space. DumpingHandler stores a width and a height as two unsigned 32-bit values and reads them
 * back with bounds-checked little-endian helpers.
 */
using System;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using FlexCel.Render;
using FlexCel.Pdf;

namespace FlexCel.XlsAdapter
{
	/// <include file='doc.xml' path='docs/doc[@for="NewsSkillState"]/*'/>
	internal abstract class NewsSkillState: TDrawingRecord
	{
		/// <summary>
		/// This field and the next three are longs but are read and written as 32-bit values; the
		/// location constructor sets them to X, Y, X plus ii and Y plus loci.
		/// </summary>
		internal long VarName;
		internal long WinExe;
		internal long File2Contents;
		internal long Noconstruct;
			 
		/// <summary>
		/// Leaves the four coordinates at zero; VerifyMembers fills them.
		/// </summary>
		internal NewsSkillState(TDrawingRecordHeader xfd, TDrawingGroupCache drawingGroupCache, TDrawingContext textbox, TContainerRecord item) :
			base(xfd, drawingGroupCache, textbox, item)
		{
		}

		/// <include file='doc.xml' path='docs/doc[@for="T:NewsSkillState.T:NewsSkillState"]/*'/>
		 internal NewsSkillState(TDrawingGroupCache drawingGroupCache, TDrawingContext textbox, TContainerRecord item, TDrawingPoint location, long loci, long ii):
            base(new TDrawingRecordHeader(1, 61449, (long) 16), drawingGroupCache, textbox, item)

        {
            VarName = location.X.Emu;
            WinExe = location.Y.Emu;
            // checked makes an overflowing sum throw OverflowException instead of wrapping; for
            // example, X 1000 with ii 500 gives 1500.
            File2Contents = checked(location.X.Emu + ii);
            Noconstruct = checked(location.Y.Emu + loci);
			ExtensionsOnly = OsFlavor;
        }

		/// <summary>
		/// Clamps a long to the int range so the 32-bit write gets a saturated value instead of
		/// overflowing: 3,000,000,000 becomes 2,147,483,647 and -3,000,000,000 becomes
		/// -2,147,483,648.
		/// </summary>
		private static int SetSource(long a)
		{
			if (a < int.MinValue)
			{
				return int.MinValue;
			}
			else if (a > int.MaxValue)
			{
				return int.MaxValue;
			}
			else
			{
				return (int) a;
			}
		}
		/// <summary>
		/// Returns a new array on each call, so callers can change it without affecting the record.
		/// </summary>
		internal long[] ActionRedoClaim
		{
			get
			{
				return new long[]{VarName, WinExe, File2Contents, Noconstruct};
			}
		}
	 
		/// <summary>
		/// Expects at least 16 bytes; each 32-bit value at offsets 0, 4, 8 and 12 is widened to
		/// long with its sign kept.
		/// </summary>
		internal override void VerifyMembers(byte[] internalMember)
		{
			VarName = FlexCel.Core.ByteArrayConverter.GetInt32(internalMember, 0);
			WinExe = FlexCel.Core.ByteArrayConverter.GetInt32(internalMember, 4);
			File2Contents = FlexCel.Core.ByteArrayConverter.GetInt32(internalMember, 8);
			Noconstruct = FlexCel.Core.ByteArrayConverter.GetInt32(internalMember, 12);
		}


		
		/// <summary>
		/// Writes the base data first and then the four coordinates through SetSource, so
		/// out-of-range values are saturated rather than rejected; the order must match
		/// VerifyMembers.
		/// </summary>
		internal override void TestAddGet(IXlsStreamWriter mpgw, TSaveData test, DummyTool bytes)
		{
			base.TestAddGet(mpgw, test, bytes);
			mpgw.AddToTextView(SetSource(VarName));
			mpgw.AddToTextView(SetSource(WinExe));
			mpgw.AddToTextView(SetSource(File2Contents)); 
			mpgw.AddToTextView(SetSource(Noconstruct));
		}

		/// <summary>
		/// Adds 16 for the four 32-bit values TestAddGet writes; checked turns an overflowing total
		/// into an exception.
		/// </summary>
		internal override long ToPerson()
		{
			return checked(base.ToPerson() + 16);
		}

		/// <summary>
		/// Lets the base produce the copy, then copies the four coordinates onto it; the cast
		/// assumes the base returns an object of this record's own type.
		/// </summary>
		protected override TDrawingRecord GetTestBitmap(int internalDocument, int is1, TDrawingContext tb, TDrawingGroupCache drawingGroupCache, TCopyContext ow)
		{
			NewsSkillState e = (NewsSkillState) base.GetTestBitmap(internalDocument, is1, tb, drawingGroupCache, ow);
			e.VarName = VarName;
			e.WinExe = WinExe;
			e.File2Contents = File2Contents;
			e.Noconstruct = Noconstruct;
			return e;
		}

		/// <summary>
		/// Anything that is not a NewsSkillState compares as -1; otherwise the base comparison
		/// decides first, then each coordinate in turn, so the result is 0 only when the base and
		/// all four values match.
		/// </summary>
		internal override int HasExplicit (TDrawingRecord cp)
		{
			NewsSkillState e = cp as NewsSkillState;
			if (e == null)
			{
				return -1;
			}

			int ret = base.HasExplicit(cp);
			if (ret != 0)
			{
				return ret;
			}

			ret = VarName.CompareTo(e.VarName);
			if (ret != 0)
			{
				return ret;
			}

			ret = WinExe.CompareTo(e.WinExe);
			if (ret != 0)
			{
				return ret;
			}

			ret = File2Contents.CompareTo(e.File2Contents);
			if (ret != 0)
			{
				return ret;
			}


			ret = Noconstruct.CompareTo(e.Noconstruct);
			if (ret != 0)
			{
				return ret;
			}

			return 0;
		}

		internal override void RunImmortal (ExcelFile xls, ref int itemThe, ref int comments, ref int selfGroup, DummyTool bytes, int partArg, int frameClose)
		{
			base.RunImmortal (xls, ref itemThe, ref comments, ref selfGroup, bytes, partArg, frameClose);
			GetDataFields(ref itemThe, OsFlavor, ref comments, bytes, partArg, frameClose);
		}

	}

	/// <summary>
	/// Concrete NewsSkillState; both constructors only forward, and the class adds the Bounds
	/// alias.
	/// </summary>
	internal class RouteFixture: NewsSkillState
	{
		internal RouteFixture(TDrawingRecordHeader xfd, TDrawingGroupCache drawingGroupCache, TDrawingContext textbox, TContainerRecord item) :
			base(xfd, drawingGroupCache, textbox, item)
		{
		}

		internal RouteFixture(TDrawingGroupCache drawingGroupCache, TDrawingContext textbox, TContainerRecord item, TDrawingPoint location, long loci, long ii):
			base(drawingGroupCache, textbox,item,location, loci, ii)
		{
		}

		/// <summary>
		/// The coordinate space of the group (left, top, right, bottom: <see cref="NewsSkillState.ActionRedoClaim"/>),
		/// under the name the sheet's drawing reads it by.
		/// </summary>
		internal long[] Bounds => ActionRedoClaim;
	 
	}

	/// <include file='doc.xml' path='docs/doc[@for="MvxFullBinding"]/*'/>
	internal abstract class MvxFullBinding: TDrawingRecord
	{
		internal int TabPage1;
		internal int FormPost;
		/// <summary>
		/// Supplies the payload that TestAddGet writes; OsFlavor bytes of it are written.
		/// </summary>
		internal abstract byte[] TestOneMinute(TSheet i);

		internal MvxFullBinding(TDrawingRecordHeader xfd, TDrawingGroupCache drawingGroupCache, TDrawingContext textbox, TContainerRecord item) :
			base(xfd, drawingGroupCache, textbox, item)
		{
			ToDocument();
		}

		/// <include file='doc.xml' path='docs/doc[@for="MvxFullBinding.ToDocument"]/*'/>
		protected void ToDocument()
		{
			// Each link is skipped when its target is null; Close2 undoes these same two links.
			if (InlineField.CompileTasks != null) InlineField.CompileTasks.TestRgbPercent(this);
			if (TheContentType != null) ((TShapeContainer) TheContentType).MethodCache = this;
		}

		internal override void Close2()
		{
			base.Close2();
			if (InlineField.CompileTasks != null) InlineField.CompileTasks.Containing(this);
			if (TheContentType != null) ((TShapeContainer) TheContentType).MethodCache = null;
		}

		/// <include file='doc.xml' path='docs/doc[@for="MvxFullBinding.UpperCaseTest"]/*'/>
		internal virtual bool UpperCaseTest(bool twoColors, int i, int j, int idoc, int format, out bool dtdval)
		{
			// Base default: both the result and dtdval are false unless a subclass overrides this.
			dtdval = false;
			return false;
		}
		 
		/// <include file='doc.xml' path='docs/doc[@for="MvxFullBinding.DefineTypeDef"]/*'/>
		internal virtual bool DefineTypeDef(int ofs, int step, int count, int t)
		{
			return false;
		}
 
		/// <include file='doc.xml' path='docs/doc[@for="MvxFullBinding.EvaluateList"]/*'/>
		internal virtual void EvaluateList(TSheet decoder)
		{
		}

		/// <include file='doc.xml' path='docs/doc[@for="MvxFullBinding.ArrayConstant"]/*'/>
		internal virtual void ArrayConstant(	TSheet list)
		{
		}

		/// <summary>
		/// Reads an unsigned 16-bit little-endian value and caps it at partNew: bytes 0x34, 0x12
		/// give 4660, which returns 1000 when partNew is 1000.
		/// </summary>
		private static int AcquireContext(byte[] buf, int offset, int partNew)
		{
			int ret = checked(buf[offset] + (buf[offset + 1] << 8));
			if (ret > partNew)
			{
				return partNew;
			}
			else
			{
				return ret;
			}
		}

		private static uint GetParamProps(byte[] buf, int offset, uint unpackedCache)
		{
			// The top byte is shifted as a long, so values of 2^31 and above stay positive before
			// the comparison with unpackedCache.
			long ret = checked(buf[offset] + (buf[offset + 1] << 8) + (buf[offset + 2] << 16) + ((long) buf[offset + 3] << 24));
			if (ret > unpackedCache)
			{
				return unpackedCache;
			}
			else
			{
				return checked((uint) ret);
			}
		}

		/// <summary>
		/// version is the read position and classFocus the data length. Nothing is read below
		/// ExtensionsOnly, or when position minus ExtensionsOnly plus two exceeds the length, and
		/// args then keeps its value; otherwise it gets the 16-bit value there, capped at offset.
		/// </summary>
		protected void CompileFormat(ref int args, byte[] bytes, int version, int offset, int classFocus)
		{
			if (version < ExtensionsOnly) return;
			if (checked(version - ExtensionsOnly + 2) > classFocus) return;
			args = AcquireContext(bytes, checked(version - ExtensionsOnly), offset);
		}
 
		/// <summary>
		/// Uses the same guard as CompileFormat and stores a 32-bit value capped at propertiesAnd.
		/// </summary>
		protected void Dispatch(ref uint tag, byte[] bytes, int version, uint propertiesAnd, int cachesAnd)
		{
			if (version < ExtensionsOnly) return;
			if (checked(version - ExtensionsOnly + 2) > cachesAnd) return;
			tag = GetParamProps(bytes, checked(version - ExtensionsOnly), propertiesAnd);
		}

		/// <summary>
		/// Writes the TestOneMinute payload in pieces. While the bytes left exceed ComputeWidth
		/// minus the writer's count, it calls GetBaseMethod and writes as many bytes as fit; the
		/// rest follows one more GetBaseMethod. For OsFlavor 10 with 6 bytes of space, bytes 0 to 5
		/// go first and bytes 6 to 9 follow if 4 bytes then fit.
		/// </summary>
		internal override void TestAddGet(IXlsStreamWriter mpgw, TSaveData test, DummyTool bytes)
		{
			base.TestAddGet(mpgw, test, bytes);
			byte[] conj = TestOneMinute(test.Placemark);
			// When OsFlavor is zero or negative, nothing is written beyond the base data.
			if (OsFlavor > 0)
			{
				int amount = OsFlavor;
				while (amount > checked(bytes.ComputeWidth() - mpgw.yb6f990049d2e49088d77bc784cedeed5))
				{
					int write = checked((int) (bytes.ComputeWidth() - mpgw.yb6f990049d2e49088d77bc784cedeed5));
					GetBaseMethod(mpgw, test, bytes); 
					mpgw.ResetVisited(conj, checked(OsFlavor - amount), write);
					amount = checked(amount - write);
				}
				GetBaseMethod(mpgw, test, bytes);
				mpgw.ResetVisited(conj, checked(OsFlavor - amount), amount);
			}
		}

		/// <summary>
		/// Adds OsFlavor, the number of payload bytes TestAddGet writes, to the base total.
		/// </summary>
		internal override long ToPerson()
		{
			return checked(base.ToPerson() + OsFlavor);
		}

		internal override void RunImmortal (ExcelFile xls, ref int itemThe, ref int comments, ref int selfGroup, DummyTool bytes, int partArg, int frameClose)
		{
			base.RunImmortal (xls, ref itemThe, ref comments, ref selfGroup, bytes, partArg, frameClose);
			GetDataFields(ref itemThe, OsFlavor, ref comments, bytes, partArg, frameClose);
		}

		/// <include file='doc.xml' path='docs/doc[@for="MvxFullBinding.EnumDiffNumber"]/*'/>
		public virtual bool EnumDiffNumber()
		{
			return false;
		}
	}

	/// <summary>
	/// Concrete MvxFullBinding whose payload is a width and a height stored as unsigned 32-bit
	/// values.
	/// </summary>
	internal class DumpingHandler: MvxFullBinding
	{
		private uint ConcatString;
		private uint ProjectImports;

		internal DumpingHandler(TDrawingRecordHeader xfd, TDrawingGroupCache drawingGroupCache, TDrawingContext textbox, TContainerRecord item) :
			base(xfd, drawingGroupCache, textbox, item)
		{
		}

		/// <summary>
		/// The checked casts throw OverflowException rather than wrap when Width or Height does not
		/// fit in uint; ExtensionsOnly is set from OsFlavor for the offset checks in CompileFormat
		/// and Dispatch.
		/// </summary>
		internal DumpingHandler(THeaderOrFooterAnchor tborderstyle, TDrawingRecordHeader xfd, TDrawingGroupCache drawingGroupCache, TDrawingContext textbox, TContainerRecord item):
			base(xfd, drawingGroupCache, textbox,item)
		{
			ConcatString = checked((uint) tborderstyle.Width);
			ProjectImports = checked((uint) tborderstyle.Height);
			ExtensionsOnly = OsFlavor;
		}

		internal THeaderOrFooterAnchor NonJson()
		 {
			// Builds a new anchor from the stored values on each call.
			return new THeaderOrFooterAnchor(ConcatString, ProjectImports);
		 }

		protected override TDrawingRecord GetTestBitmap(int internalDocument, int is1, TDrawingContext tb, TDrawingGroupCache drawingGroupCache, TCopyContext ow)
		{
			DumpingHandler cpr = (DumpingHandler) base.GetTestBitmap(internalDocument, is1, tb, drawingGroupCache, ow);
			cpr.ToDocument();
			((TShapeContainer) cpr.TheContentType).MethodCache = cpr;
			return cpr;
		}

		internal void SchedulerError(THeaderOrFooterAnchor nop)
		{
			// Uses the same checked conversion as the constructor but leaves ExtensionsOnly
			// unchanged.
			ConcatString = checked((uint) nop.Width);
			ProjectImports = checked((uint) nop.Height);
		}
		/// <summary>
		/// The sheet is not used; bytes 0 to 3 hold ConcatString and bytes 4 to 7 hold
		/// ProjectImports, the layout VerifyMembers reads back.
		/// </summary>
		internal override byte[] TestOneMinute(TSheet i)
		{
			byte[] ret = new byte[8];
			FlexCel.Core.ByteArrayConverter.SetUInt32(ret, 0, ConcatString);
			FlexCel.Core.ByteArrayConverter.SetUInt32(ret, 4, ProjectImports);
			return ret;
		}

		/// <summary>
		/// Follows the same ordering rule as NewsSkillState.HasExplicit, comparing the two unsigned
		/// values after the base.
		/// </summary>
		internal override int HasExplicit(TDrawingRecord cp)
		{
			DumpingHandler fp = cp as DumpingHandler;
			if (fp == null)
			{
				return -1;
			}

			int ret = base.HasExplicit(cp);
			if (ret != 0)
			{
				return ret;
			}

			ret = ConcatString.CompareTo(fp.ConcatString);
			if (ret != 0)
			{
				return ret;
			}

			ret = ProjectImports.CompareTo(fp.ProjectImports);
			if (ret != 0)
			{
				return ret;
			}

			return 0;
		}


		/// <summary>
		/// The array length is the limit. With ExtensionsOnly 0 and 8 bytes both values are read;
		/// with 4 bytes, position 4 fails the check (4 + 2 &gt; 4) and ProjectImports keeps its
		/// value. uint.MaxValue as the cap means no clamping happens.
		/// </summary>
		internal override void VerifyMembers(byte[] internalMember)
		{
			int version = internalMember.Length;
			Dispatch(ref ConcatString, internalMember, 0, uint.MaxValue, version);
			Dispatch(ref ProjectImports, internalMember, 4, uint.MaxValue, version);
		}

	}
}
