/*
 * Stream object that keeps raw bytes, a converted copy from ConvertInvoke, a bits-per-sample value
 * and a size array, and sorts and hashes by these. When asked, it writes the converted bytes only
 * if they save more than 30 bytes. AddMessageImpl and PutPage must receive the same flag so that
 * the written Length matches the bytes.
 */
using System;
using System.Text;
using System.Drawing.Drawing2D;



using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class TakeClause: MisfireHandler
	{
        private byte[] Continuation;
        private byte[] NumSizes;
		private int Delete3;
        private int[] MembersByToken;

        #region Privates
        internal TakeClause(double[] EncodeMessage, double[] StartTimeOfDay, byte[] CommandTrace, int ParentAssembly, int[] Surface)
			: base(0, EncodeMessage, StartTimeOfDay)
		{
            this.Continuation = CommandTrace;
            this.NumSizes = CommandBinder.ConvertInvoke(CommandTrace);

			this.Delete3 = ParentAssembly;
			this.MembersByToken = Surface;
		}

		/// <summary>
		/// Orders by the base comparison, then the raw bytes, the sizes and the bits value,
		/// stopping at the first difference.
		/// </summary>
		public override int CompareTo(object Regular)
		{
			int res = base.CompareTo(Regular); if (res != 0) return res;
			TakeClause c = Regular as TakeClause;
            res = PrepareFlags.Substitute(Continuation, c.Continuation); if (res != 0) return res;
            res = PrepareFlags.PeekByte(MembersByToken, c.MembersByToken); if (res != 0) return res;
			res = Delete3.CompareTo(c.Delete3); if (res != 0) return res;

			return res;
		}

		public override int GetHashCode()
		{
			return IdMap3.SendNull(new int[] {ArrayElements.GetHashCode(), HttpUrl4(JsonData2), HttpUrl4(FieldMarshal), 
            Continuation.Length,  Delete3.GetHashCode()});
		}
		private byte[] SearchMulti(bool HasExited)
		{
			if (GetMode(HasExited)) return NumSizes;
			return Continuation;
		}

		/// <summary>
		/// With 100 raw bytes, a converted copy of 69 bytes is used (100 &gt; 99) but one of 70
		/// bytes is not.
		/// </summary>
		private bool GetMode(bool RemoteEndPoint)
		{
            return RemoteEndPoint && Continuation.Length > NumSizes.Length + 30;
		}

		#endregion

        protected override void AddMessageImpl(CommandBinder TheTextBox, MyFlagsEnum HasWidget, bool OutputStream)
		{
			InvalidLogger.UnmapProperty(TheTextBox, TPdfToken.LengthName, SearchMulti(OutputStream).Length.ToString(CultureInfo.InvariantCulture));

			// Runs only when the converted bytes are the ones being written.
			if (GetMode(OutputStream)) NancyViewFile.GetString(TheTextBox);
			InvalidLogger.UnmapProperty(TheTextBox, TPdfToken.SizeName, ManProcSym.CoalesceTest(MembersByToken, true));

			InvalidLogger.ForwardRequest(TheTextBox, TPdfToken.BitsPerSampleName, Delete3);
		}

        protected override void PutPage(CommandBinder CurrentIndex, MyFlagsEnum Annotations, bool KeyNonceStore)
		{
			NancyViewFile.IsBaseProperty(CurrentIndex);
			CurrentIndex.NotFullLine(SearchMulti(KeyNonceStore));
			NancyViewFile.MatchMembers(CurrentIndex);
		}

	}
}
