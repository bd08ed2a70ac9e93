/*
 * Writes PDF function objects and routes font-related event callbacks. NameValue pairs a
 * per-instance Command1 with a static one shared by every instance, and asks the instance handler
 * before the shared one. MiniObject writes a function in a fixed sequence: assign its number,
 * start it, write FunctionType, Domain and Range, let the subclass add its own keys, call
 * PathIsAbsolute.AsInt32Test, let the subclass add trailing content, then call
 * ViewRenderer.DoCompare. RunOption uses FunctionType 0 and carries sample bytes; MetaReader uses
 * FunctionType 3 and refers to its child functions by their assigned numbers. Equality and hashing
 * compare the type, the arrays and the children by value.
 */
using System;
using System.Drawing.Imaging;
using System.Globalization;
using FlexCel.Core;
using System.Text;
using System.Resources;

namespace FlexCel.Pdf
{
	internal class NameValue
	{
		#region Events
		/// <summary>
		/// Static, so a handler set here applies to every NameValue; each instance's CharBuffer is
		/// consulted before it.
		/// </summary>
		static internal Command1 ArrayAccess = new Command1();
		/// <summary>
		/// Passed as the sender argument to every handler this class invokes.
		/// </summary>
		internal object GroupNames;
		internal Command1 CharBuffer;
		public NameValue(object Basename)
		{
			GroupNames = Basename;
			CharBuffer = new Command1();
		}

		#endregion

		#region Internal methods
		internal bool CreateMarker()
		{
			return
				ArrayAccess.EndEventNumber != null
				|| CharBuffer.EndEventNumber != null;
		}

		/// <summary>
		/// If the instance handler sets Applied, the shared handler is skipped; otherwise both run,
		/// instance first.
		/// </summary>
		internal void RepairDatabase(GetFontDataEventArgs HmacProvider)
		{
			if (CharBuffer.EndEventNumber != null)
			{
				CharBuffer.EndEventNumber(GroupNames, HmacProvider);
				if (HmacProvider.Applied) return;
			}

			if (ArrayAccess.EndEventNumber != null)
			{
				ArrayAccess.EndEventNumber(GroupNames, HmacProvider);
				return;
			}
		}
		internal bool Split2()
		{
			return
				ArrayAccess.UseMetadata != null
				|| CharBuffer.UseMetadata != null;
		}

		/// <summary>
		/// Same order as RepairDatabase: the shared handler runs only when the instance handler is
		/// absent or leaves Applied false.
		/// </summary>
		internal void BaseTestMethod(GetFontFolderEventArgs IsImported)
		{
			if (CharBuffer.UseMetadata != null)
			{
				CharBuffer.UseMetadata(GroupNames, IsImported);
				if (IsImported.Applied) return;
			}

			if (ArrayAccess.UseMetadata != null)
			{
				ArrayAccess.UseMetadata(GroupNames, IsImported);
				return;
			}
		}


		internal bool GetLastLine4()
		{
			return
			ArrayAccess.Reader4 != null
			|| CharBuffer.Reader4 != null;
		}

		/// <summary>
		/// Unlike the other dispatchers, Applied is not checked: a present instance handler always
		/// excludes the shared one.
		/// </summary>
		internal void GetHRESULT(FontEmbedEventArgs OutputType)
		{
			if (CharBuffer.Reader4 != null)
			{
				CharBuffer.Reader4(GroupNames, OutputType);
				return;
			}

			if (ArrayAccess.Reader4 != null)
			{
				ArrayAccess.Reader4(GroupNames, OutputType);
			}
		}
		#endregion
	}

	#region Patterns
	abstract class MiniObject: IComparable
	{
		/// <summary>
		/// Written as the FunctionType value and compared first in CompareTo.
		/// </summary>
		protected readonly int CommitCountCmd;
		protected double[] AliasFormat;
		protected double[] InsertedText;

		protected MiniObject(int InputType, double [] SendFailureIn, double []LocalName)
		{
			CommitCountCmd = InputType;
			AliasFormat = SendFailureIn;
			InsertedText = LocalName;
		}

		abstract protected void GetRank(Factory OAuthConsumers, NewLineType CorType, bool NameKey);


		/// <summary>
		/// Call order matters: WriteBuffer must run before the number is passed on, and GetRank's
		/// keys must be written before AsInt32Test, while RightShift's content comes after it.
		/// </summary>
		public void Delete6(Factory Altitude, NewLineType Splorg, bool AnimalProperty)
		{
			WriteBuffer(Splorg);

			ViewRenderer.GetValueAsLong(Splorg, Altitude, TestFileInput);
			PathIsAbsolute.AddProfile(Altitude);
			PathIsAbsolute.TestQueryNin(Altitude, TPdfToken.FunctionTypeName, CommitCountCmd);
			// Domain and Range are optional; a null array omits the key.
			if (AliasFormat != null) PathIsAbsolute.HomeIs(Altitude, TPdfToken.DomainName, HostSettings.GetAllTypeMaps(AliasFormat, true));
			if (InsertedText != null) PathIsAbsolute.HomeIs(Altitude, TPdfToken.RangeName, HostSettings.GetAllTypeMaps(InsertedText, true));

			GetRank(Altitude, Splorg, AnimalProperty);

			PathIsAbsolute.AsInt32Test(Altitude);

			RightShift(Altitude, Splorg, AnimalProperty);

			ViewRenderer.DoCompare(Altitude);
		}

		#region Properties
		//This start at 1, so 0 means not written yet
		public int TestFileInput;
		#endregion

		#region IComparable Members

		public virtual int CompareTo(object LoadedJobs)
		{
			MiniObject L = LoadedJobs as MiniObject;
			// Anything that is not a MiniObject, including null, sorts after this one.
			if (L == null) return 1;
			int r;

			r = CommitCountCmd.CompareTo(L.CommitCountCmd); if (r != 0) return r;
			r = SubBarr.CheckDateTime(AliasFormat, L.AliasFormat); if (r != 0) return r;
			r = SubBarr.CheckDateTime(InsertedText, L.InsertedText); if (r != 0) return r;

			return 0;
		}

		public override bool Equals(object SuperProp)
		{
			return this.CompareTo(SuperProp) == 0;
		}

		/// <summary>
		/// Null hashes to 0; otherwise starts from the length and folds each element, e.g. [2.0]
		/// gives 1*31 + (2.0).GetHashCode(), wrapping on overflow.
		/// </summary>
		protected static int WithName(double[] OriginalString)
		{
			if (OriginalString == null) return 0;
			int Result = OriginalString.Length;
			foreach (double d in OriginalString) Result = unchecked(Result * 31 + d.GetHashCode());
			return Result;
		}

		public override int GetHashCode()
		{
			return UInt16Enum.DrawRectangle(new int[] {CommitCountCmd.GetHashCode(), WithName(AliasFormat),
				WithName(InsertedText)});
		}

		#endregion

		/// <summary>
		/// Assigns a number only once; later calls keep the first value, so references written
		/// earlier stay valid.
		/// </summary>
		internal void WriteBuffer(NewLineType Sections)
		{
			if (TestFileInput == 0) TestFileInput = Sections.AvailableSeats();
		}

		/// <summary>
		/// Default writes nothing after the dictionary; RunOption overrides it to write its bytes.
		/// </summary>
		virtual protected void RightShift(Factory BeginCount, NewLineType StartKey, bool EnumBraceStyle)
		{

		}

	}

	class RunOption: MiniObject
	{
		/// <summary>
		/// Raw sample bytes; AuthRequest is the result of Factory.ToGdkPoint on them.
		/// </summary>
		readonly byte [] Saturation;
		readonly byte [] AuthRequest;
		readonly int IdLength;

		readonly int[] ExpandedSQL;

		internal RunOption(double [] HasEndTag, double [] FinallyToken, byte [] Install,
			int CommentUri, int[] MaxAge):
			base(0, HasEndTag, FinallyToken)
		{
			Saturation = Install;
			AuthRequest = Factory.ToGdkPoint(Install);
			IdLength = CommentUri;
			ExpandedSQL = MaxAge;
		}


		#region IComparable Members

		public override int CompareTo(object MaxBatchSize)
		{
			int r;

			r = base.CompareTo(MaxBatchSize);
			if (r != 0) return r;

			RunOption L = MaxBatchSize as RunOption;
			r = SubBarr.WithILRanges(Saturation, L.Saturation);
			if (r != 0) return r;
			r = SubBarr.TestRequired(ExpandedSQL, L.ExpandedSQL);
			if (r != 0) return r;
			r = IdLength.CompareTo(L.IdLength); if (r != 0) return r;

			return r;
		}

		/// <summary>
		/// Hashes only the byte count, which stays consistent with CompareTo because equal byte
		/// arrays have equal lengths.
		/// </summary>
		public override int GetHashCode()
		{
			return UInt16Enum.DrawRectangle(new int[] {CommitCountCmd.GetHashCode(), MiniObject.WithName(AliasFormat),
			MiniObject.WithName(InsertedText), Saturation.Length, IdLength.GetHashCode()});
		}
	

		#endregion


		private byte [] GetForeground(bool TestCollection)
		{
			if (UpdateContents(TestCollection)) return AuthRequest;
			return Saturation;
		}

		/// <summary>
		/// The alternate bytes are used only when allowed and at least 31 bytes shorter: raw 100 vs
		/// 60 gives 100 &gt; 90, true; raw 80 vs 60 gives false.
		/// </summary>
		private bool UpdateContents(bool IsConnecting)
		{
			return (IsConnecting && Saturation.Length > AuthRequest.Length + 30);
		}

		protected override void GetRank(Factory LastMember, NewLineType IsNumeric, bool JoinVariable)
		{
			// Length must match the bytes RightShift writes, so both go through GetForeground with
			// the same flag.
			PathIsAbsolute.HomeIs(LastMember, TPdfToken.LengthName, GetForeground(JoinVariable).Length.ToString(System.Globalization.CultureInfo.InvariantCulture));
			// TFChunkReader.EndRead writes an extra entry only when the alternate bytes are
			// chosen.
			if (UpdateContents(JoinVariable)) TFChunkReader.EndRead(LastMember);
			PathIsAbsolute.HomeIs(LastMember, TPdfToken.SizeName, HostSettings.ClearBindings(ExpandedSQL, true));
			// BitsPerSample is the value the function was built with.
			PathIsAbsolute.TestQueryNin(LastMember, TPdfToken.BitsPerSampleName, IdLength);
		}

		/// <summary>
		/// Writes the same byte array whose length GetRank already wrote, between the AddTypeMember
		/// and DwordDiv calls.
		/// </summary>
		protected override void RightShift(Factory TheImage, NewLineType UseInlinePath, bool CacheDirectory)
		{
			TFChunkReader.AddTypeMember(TheImage);
			TheImage.ToHumanCase(GetForeground(CacheDirectory));
			TFChunkReader.DwordDiv(TheImage);
		}
	}

	class MetaReader: MiniObject
	{
		readonly MiniObject[] C0Table;
		readonly double [] NewOffset;
		readonly double [] ResizePos;

		internal MetaReader(double [] ArrowVisible, double [] SourceTypeID, MiniObject [] CurrentSchemas, double [] IsToken, double [] WrappedObject) :
			   base(3, ArrowVisible, SourceTypeID)
		{
			  C0Table = CurrentSchemas;
		   NewOffset = IsToken;
		   ResizePos = WrappedObject;
		}

		#region IComparable Members

		public override int CompareTo(object LeftMargins)
		{
			int r;
			r = base.CompareTo(LeftMargins);
			if (r != 0) return r;

			MetaReader L = LeftMargins as MetaReader;
			// Children are compared by count first, then pairwise in order, so reordered children
			// make functions unequal.
			r = C0Table.Length.CompareTo(L.C0Table.Length);
			if (r != 0) return r;

			for (int i = 0; i < C0Table.Length; i++)
			{
				r = C0Table[i].CompareTo(L.C0Table[i]);
				if (r != 0) return r;
			}
			r = SubBarr.CheckDateTime(NewOffset, L.NewOffset);
			if (r != 0) return r;
			r = SubBarr.CheckDateTime(ResizePos, L.ResizePos);
			if (r != 0) return r;

			return r;
		}

		public override int GetHashCode()
		{
			return UInt16Enum.DrawRectangle(new int[] {CommitCountCmd, MiniObject.WithName(AliasFormat),
				MiniObject.WithName(InsertedText), C0Table.Length,
				MiniObject.WithName(NewOffset), MiniObject.WithName(ResizePos)});
		}
		#endregion

		/// <summary>
		/// Functions holds references to the children rather than their content; Bounds and Encode
		/// come from NewOffset and ResizePos.
		/// </summary>
		protected override void GetRank(Factory TokenEndpoint, NewLineType IsDesktopWin32, bool BoolProperty)
		{
			PathIsAbsolute.HomeIs(TokenEndpoint, TPdfToken.FunctionsName, ParameterUtils.GenLocal(TPdfToken.OpenArray) + FormatType(TokenEndpoint, IsDesktopWin32) + ParameterUtils.GenLocal(TPdfToken.CloseArray));
			PathIsAbsolute.HomeIs(TokenEndpoint, TPdfToken.BoundsName, HostSettings.GetAllTypeMaps(NewOffset, true));
			PathIsAbsolute.HomeIs(TokenEndpoint, TPdfToken.EncodeName, HostSettings.GetAllTypeMaps(ResizePos, true));
		}

		/// <summary>
		/// Calls WriteBuffer on each child so it has a number to reference here; a child's own
		/// later Delete6 keeps that number. The capacity allows about ten characters per reference.
		/// </summary>
		private string FormatType(Factory MetaData, NewLineType MachineName)
		{

			StringBuilder E = new StringBuilder(C0Table.Length * 10);
			foreach (MiniObject M in C0Table)
			{
				M.WriteBuffer(MachineName);
				E.Append(ViewRenderer.DelayBind(M.TestFileInput));
				E.Append(" ");
			}
			return E.ToString();
		}
	}

	/// <summary>
	/// Only forwards its two arguments to the UIConstants constructor.
	/// </summary>
	abstract class SepCodSym: UIConstants
	{
		protected SepCodSym(int AStringArray, TPdfToken HttpConflict):
			base(AStringArray, HttpConflict)
		{
		}
	}

	#endregion
}
