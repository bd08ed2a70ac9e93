/*
 * Writes PDF objects for pages, annotations, the form dictionary and function objects.
 * ShimExpression writes one page object with its parent, contents, media box and, when present,
 * annotations. Outline is a base for annotations; it reserves an object number and writes the
 * shared rectangle and time entries. Notification builds the form dictionary around an optional
 * signature and decides which page that signature belongs to. HolderClass and Win32Point are
 * sampled and stitching functions that compare and hash by content and write their own dictionary
 * entries. Each object is written between the same opening calls (TestEditGreen, SetCountZero,
 * RShiftSByte) and closing calls (ReadAsBytes, ReadAll).
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using System.Globalization;
using System.Drawing;

namespace FlexCel.Pdf
{
	internal static class ShimExpression
	{
		internal static void FindMethodInfo(Kernel32 DataStream, int ParentId, FakeModel Page, Notification AcroForm, CSharpLanguage XRef, int PageIndex, int PageCount)
		{
			// The page's object number comes from Page.RotateCW and is registered with XRef before
			// any entry is written.
			XRef.TestEditGreen(Page.RotateCW, DataStream);
            XorBlendOp.SetCountZero(DataStream, Page.RotateCW);
            Driver.RShiftSByte(DataStream);
            Driver.EnableTimer(DataStream, TPdfToken.TypeName, SimpleTrigger.WriteAsync(TPdfToken.PageName));

            Driver.EnableTimer(DataStream, TPdfToken.ParentName, XorBlendOp.TrySetValue2(ParentId));
            Driver.EnableTimer(DataStream, TPdfToken.ContentsName, XorBlendOp.TrySetValue2(Page.AtomServiceDoc.Ordinal));
            // Width and height are scaled by 72/100, so a width of 850 becomes 612 in the box "0 0
            // 612 ...".
            Driver.EnableTimer(DataStream, TPdfToken.MediaBoxName, SimpleTrigger.WriteAsync(TPdfToken.OpenArray) + "0 0 " +
                Authorize2.ImageSections((double)(Page.AtomServiceDoc.StopTime.Width) * 72.0 / 100.0) + " " +
                Authorize2.ImageSections((double)(Page.AtomServiceDoc.StopTime.Height) * 72.0 / 100.0) + SimpleTrigger.WriteAsync(TPdfToken.CloseArray));

            // The Annots entry is written only when ClauseRole reports annotations for this page,
            // given the form and the page position.
            if (Page.ClauseRole.TestColor(AcroForm, PageIndex, PageCount))
            {
                Driver.EnableTimer(DataStream, TPdfToken.AnnotsName, Page.ClauseRole.AddChange(DataStream, XRef, AcroForm, PageIndex, PageCount));
            }

            Driver.ReadAsBytes(DataStream);
            XorBlendOp.ReadAll(DataStream);
		}
	}

	/// <summary>
	/// Subclasses call ClearMessages first to reserve the object number. VariableName then uses
	/// that number to open the object, and AsUnmapKeys closes it after any entries written in
	/// between.
	/// </summary>
	abstract class Outline : Driver
	{
		internal int RemoveAccessor;
		internal double Process;
		internal double TopLevel;
		internal double Bundle;
		internal double SourceType;

		internal abstract void SetSource(Kernel32 DataStream, CSharpLanguage XRef, SetRunAs Context);
		protected Outline(double Left, double Top, double Width, double Height)
		{
			Process = Left;
			TopLevel = Top;
			Bundle = Width;
			SourceType = Height;
		}

		internal virtual int ClearMessages(Kernel32 DataStream, CSharpLanguage XRef)
		{
			// The reserved number is kept in RemoveAccessor, which VariableName needs, so
			// ClearMessages must be called first.
			RemoveAccessor = XRef.SplitLines(DataStream);
			return RemoveAccessor;
		}

		protected void VariableName(Kernel32 DataStream, CSharpLanguage XRef)
		{
            XRef.TestEditGreen(RemoveAccessor, DataStream);
            XorBlendOp.SetCountZero(DataStream, RemoveAccessor);
            Driver.RShiftSByte(DataStream);
            Driver.EnableTimer(DataStream, TPdfToken.TypeName, SimpleTrigger.WriteAsync(TPdfToken.AnnotName));
            Driver.EnableTimer(DataStream, TPdfToken.RectName, Authorize2.AssertInBounds(new TUIRectangle(Process, TopLevel, Bundle, SourceType), true));
            // The local time of the call is written as the M entry, so each write gives a fresh
            // value.
            DateTime Now = DateTime.Now;
            Driver.EnableTimer(DataStream, TPdfToken.MName, Shopper.GetFieldNames(Now));
		}

        protected static void AsUnmapKeys(Kernel32 DataStream, CSharpLanguage XRef)
        {
            Driver.ReadAsBytes(DataStream);
            XorBlendOp.ReadAll(DataStream);
        }
	}

	class SubItemDto : Dictionary<String, String>
	{
	}

	sealed class FakeRegistry : Dictionary<String, RefTypeExpr>
	{
		internal List<string> XmlFileName;

		/// <summary>
		/// XmlFileName stays null until TestBinary creates it.
		/// </summary>
		internal void TestBinary()
		{
			XmlFileName = new List<string>();
		}
	}

	/// <summary>
	/// Form dictionary whose Fields collection gets a signature field at construction when a
	/// signature is given.
	/// </summary>
	class Notification : Driver
	{
		int ObjectId;
        int SigFlags;
		PdbSlot Fields;
		TPdfSignature Signature;

		public Notification(TPdfSignature ASignature)
		{
			// -1 marks that no object number has been reserved yet.
			ObjectId = -1;
			SigFlags = 0;
			Fields = new PdbSlot();

			Signature = ASignature;
			if (Signature != null)
			{
				Fields.WhenStarted(new FakeWriterNode(Signature));
                SigFlags = 3;
			}
		}

		internal int NestedLambda2(Kernel32 DataStream, CSharpLanguage XRef)
		{
            // With no fields, it returns -1 and reserves nothing. Otherwise the number is reserved
            // once and reused on later calls.
            if (Fields.ByteCount <= 0) return -1;
			if (ObjectId < 0)
			{
				ObjectId = XRef.SplitLines(DataStream);
			}
			return ObjectId;
		}

		internal void AssertDynamic(Kernel32 DataStream, CSharpLanguage XRef, FakeModel PageInfo)
		{
			// Nothing is written without fields, which matches the -1 returned by NestedLambda2.
			if (Fields.ByteCount <= 0) return;

			XRef.TestEditGreen(NestedLambda2(DataStream, XRef), DataStream);
            XorBlendOp.SetCountZero(DataStream, ObjectId);
            Driver.RShiftSByte(DataStream);

            Driver.EnableTimer(DataStream, TPdfToken.FieldsName, Fields.ArrayOfString(DataStream, XRef, false));
            Driver.ScanProperties(DataStream, TPdfToken.SigFlagsName, SigFlags);

			Driver.ReadAsBytes(DataStream);
            XorBlendOp.ReadAll(DataStream);

			// The field objects are written through Fields only after this object has been closed.
			Fields.GetReason(DataStream, XRef, PageInfo);
		}

        /// <summary>
        /// Chooses the 0-based page for the signature. A visible signature's 1-based Page is
        /// shifted down by one, and out-of-range results fall back to the last page. A non-visible
        /// or null signature keeps index 0. With PageCount 5, Page 7 gives 6 and falls back to 4;
        /// Page 0 gives -1 and also falls back to 4.
        /// </summary>
        internal static int DeleteLayout(TPdfSignature PdfSignature, int PageCount)
		{
			int PageIndex = 0;
            TPdfVisibleSignature VisibleSignature = PdfSignature as TPdfVisibleSignature;
            if (VisibleSignature != null)
                PageIndex = VisibleSignature.Page - 1;

			if (PageIndex < 0 || PageIndex >= PageCount) PageIndex = PageCount - 1;

            return PageIndex;
		}

		internal String LeftJoin(Kernel32 DataStream, CSharpLanguage XRef, int PageIndex, int PageCount)
		{
            // Returns an empty string on any page other than the signature's page.
            if (DeleteLayout(Signature, PageCount) != PageIndex)
				return string.Empty;

			return Fields.ArrayOfString(DataStream, XRef, true);
		}

		internal bool DrawShadow(int PageIndex, int PageCount)
		{
			int SignaturePage = DeleteLayout(Signature, PageCount);

			// Pages other than the signature's page report false without asking Fields.
			if (SignaturePage != PageIndex)
				return false;

			return Fields.FromDirectory();
		}

		internal int PullWrapped(Kernel32 DataStream, CSharpLanguage XRef)
		{
			return Fields.FetchHostKey( DataStream, XRef);
		}

        internal void IsContributing(Kernel32 DataStream)
        {
            Fields.TestCleanup(DataStream);
        }
    }

	/// <summary>
	/// Writes a token followed by a value, then reserves an object number into PopupDefault and
	/// passes it on.
	/// </summary>
	abstract class LeafLong
	{
		protected int FoldingManager;
        protected int PopupDefault;

		private TPdfToken TokenKind;
		protected LeafLong(int Value, TPdfToken Token)
		{
			FoldingManager = Value;
			TokenKind = Token;
		}

        public void NotNull(Kernel32 DataStream, CSharpLanguage XRef)
		{
            // The value is formatted with the invariant culture so its digits don't depend on
            // locale, and a space follows it.
            CharacterInput.AddUrl(DataStream, SimpleTrigger.WriteAsync(TokenKind) + FoldingManager.ToString(CultureInfo.InvariantCulture) + " ");
            PopupDefault = XRef.SplitLines(DataStream);
            XorBlendOp.GetVariables(DataStream, PopupDefault);
		}
	}

	class HolderClass : OffOnConverter
	{
		private byte[] Data;
		private byte[] CompressedData;
		private int Options;
		private int[] Size;

		internal HolderClass(double[] Domain, double[] Range, byte[] AData, int AOptions, int[] ASize)
			: base(0, Domain, Range)
		{
			Data = AData;
			// The data is compressed once, up front; both forms are kept so either can be written
			// later.
			CompressedData = Kernel32.Normal(AData);
			Options = AOptions;
			Size = ASize;
		}

		public override int CompareTo(object obj)
		{
			int Result = base.CompareTo(obj);
			if (Result != 0) return Result;

			HolderClass other = obj as HolderClass;

			// Compares the sample bytes, then the size array, then the options, returning the
			// first non-zero result.
			Result = ExportedType.BindProperties(Data, other.Data);
			if (Result != 0) return Result;

			Result = ExportedType.CopyMetaData(Size, other.Size);
			if (Result != 0) return Result;

			Result = Options.CompareTo(other.Options);
			if (Result != 0) return Result;

			return Result;
		}

		public override int GetHashCode()
		{
			// Only the data length is hashed, not its bytes, so objects that compare equal still
			// hash equal.
			return AXUtilities.AddCandidate(
				AsyncOneWay.GetHashCode(), Sorted(JobRunTime), Sorted(LocalType), Data.Length, Options.GetHashCode());
		}

		private byte[] ShowNode(bool Compress)
		{
			if (NestedArray(Compress))
				return CompressedData;
			else
				return Data;
		}

		private bool NestedArray(bool Compress)
		{
			// Compression is used only when it saves more than 30 bytes. 200 raw bytes with 160
			// compressed qualifies, since 200 > 190; 200 with 175 does not, since 200 is not >
			// 205.
			return (Compress && Data.Length > CompressedData.Length + 30);
		}

		protected override void GetSecondaries(Kernel32 DataStream, CSharpLanguage XRef, bool Compress)
		{
			// Length comes from the same ShowNode choice that GetCurrentKey writes, so the two
			// agree as long as both receive the same Compress.
			Driver.EnableTimer(DataStream, TPdfToken.LengthName, ShowNode(Compress).Length.ToString(CultureInfo.InvariantCulture));
			if (NestedArray(Compress))
			{
				// This call is made only for the compressed form.
				RefreshToken.IsRequest(DataStream);
			}

			Driver.EnableTimer(DataStream, TPdfToken.SizeName, Authorize2.ReadCustomMod(Size, true));
			// BitsPerSample is the value the function was built with.
			Driver.ScanProperties(DataStream, TPdfToken.BitsPerSampleName, Options);
		}

		protected override void GetCurrentKey(Kernel32 DataStream, CSharpLanguage XRef, bool Compress)
		{
			RefreshToken.TriggerResumed(DataStream);
			DataStream.OnProjections(ShowNode(Compress));
			RefreshToken.OnUpdate(DataStream);
		}
	}

	class Win32Point : OffOnConverter
	{
		private OffOnConverter[] Functions;
		private double[] Bounds;
		private double[] Encode;
		internal Win32Point(double[] Domain, double[] Range, OffOnConverter[] AFunctions, double[] ABounds, double[] AEncode) : base(3, Domain, Range)
		{
			Functions = AFunctions;
			Bounds = ABounds;
			Encode = AEncode;
		}

		public override int CompareTo(object obj)
		{
			int Result = base.CompareTo(obj);
			if (Result != 0) return Result;

			Win32Point l = obj as Win32Point;

			// Comparing the counts first keeps the loop below from indexing past the shorter
			// array.
			Result = Functions.Length.CompareTo(l.Functions.Length);
			if (Result != 0) return Result;

			for (int i = 0; i < Functions.Length; i++)
			{
				Result = Functions[i].CompareTo(l.Functions[i]);
				if (Result != 0) return Result;
			}

			Result = ExportedType.WriteTableHeap(Bounds, l.Bounds);
			if (Result != 0) return Result;

			Result = ExportedType.WriteTableHeap(Encode, l.Encode);
			if (Result != 0) return Result;

			return Result;
		}

		public override int GetHashCode()
		{

			return AXUtilities.AddCandidate(AsyncOneWay,Sorted(JobRunTime),Sorted(LocalType),
				Functions.Length,
				Sorted(Bounds),
				Sorted(Encode));
		}

		protected override void GetSecondaries(Kernel32 DataStream, CSharpLanguage XRef, bool Compress)
		{
			// Each sub-function's Generics result is turned into reference text in the same way as
			// ParentId above, and the results are joined into the array.
			Driver.EnableTimer(DataStream, TPdfToken.FunctionsName, SimpleTrigger.WriteAsync(TPdfToken.OpenArray) + StartSSH(DataStream, XRef) + SimpleTrigger.WriteAsync(TPdfToken.CloseArray));
			Driver.EnableTimer(DataStream, TPdfToken.BoundsName, Authorize2.OrdinalTest(Bounds, true));
			Driver.EnableTimer(DataStream, TPdfToken.EncodeName, Authorize2.OrdinalTest(Encode, true));
		}

		private string StartSSH(Kernel32 DataStream, CSharpLanguage XRef)
		{
			// The capacity assumes about 10 characters per function; the builder grows if more are
			// needed.
			StringBuilder Result = new StringBuilder(Functions.Length * 10);
			foreach (OffOnConverter c in Functions)
			{
				Result.Append(XorBlendOp.TrySetValue2(c.Generics(DataStream, XRef)));
				Result.Append(" ");
			}

			return Result.ToString();
		}
	}

}
