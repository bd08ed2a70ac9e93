/*
 * Describes a sampled (type 0) PDF function whose samples are one byte array. It writes that array
 * either as-is or as the alternate array that Widget1.ArrayConstant makes from it. FormCulture
 * writes the dictionary entries and ReDraw writes the sample bytes. Both must get the same flag so
 * that the Length entry matches the bytes actually written.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// This class implements a function of type 0 (sampled)
	/// </summary>
	class DtoObject : MvxCoordinates
	{
		readonly byte[] ServiceAndApi;
		readonly byte[] TotalSnapshots;
		readonly int RequestHandler;
		readonly int[] ContentMd5;

		internal DtoObject(double[] ValidationData, double[] Confirm, byte[] SignReturnTo, int HandlerDef, int[] BytesCopied) : base(0, ValidationData, Confirm)
		{
			ServiceAndApi = SignReturnTo;
			// Kept alongside the raw samples. CompareTo ignores it because it is derived from
			// them.
			TotalSnapshots = Widget1.ArrayConstant(SignReturnTo);
			RequestHandler = HandlerDef;
			ContentMd5 = BytesCopied;
		}

		#region IComparable Members
		public override int CompareTo(object obj)
		{
			int res = base.CompareTo(obj);
			if (res != 0) return res;

			DtoObject o = obj as DtoObject;

			res = FlxUtils.CompareArray(ServiceAndApi, o.ServiceAndApi);
			if (res != 0) return res;

			res = FlxUtils.CompareArray(ContentMd5, o.ContentMd5);
			if (res != 0) return res;

			res = RequestHandler.CompareTo(o.RequestHandler);
			return res;
		}

		public override int GetHashCode()
		{
			return Genders.TestQuantize(CartIdReprompt.GetHashCode(),
				MvxCoordinates.Route6(AllowPre),
				MvxCoordinates.Route6(InlineArg),
				ServiceAndApi.Length, RequestHandler.GetHashCode());
		}
		#endregion

		/// <summary>
		/// Returns the bytes to write: the alternate array when EmitInstance allows it, otherwise
		/// the raw samples.
		/// </summary>
		byte[] ReadDigit(bool CONFUSED)
		{
			if (EmitInstance(CONFUSED)) return TotalSnapshots;
			return ServiceAndApi;
		}

		/// <summary>
		/// The alternate form is used only when the flag allows it and it saves more than 30 bytes.
		/// For 100 raw bytes, an alternate of 60 qualifies (100 &gt; 90) but one of 75 does not.
		/// </summary>
		bool EmitInstance(bool RemoteTrim)
		{
			return RemoteTrim && ServiceAndApi.Length > TotalSnapshots.Length + 30;
		}

		protected override void FormCulture(Widget1 ChildNodes, DifferentItem2 Clients, bool CurrentContext)
		{
			ChildNodes.EditSeat(TPdfToken.LengthName, ReadDigit(CurrentContext).Length.ToString(CultureInfo.InvariantCulture));

			// RedPng is called only for the alternate bytes, which keeps the dictionary in step
			// with what ReDraw writes.
			if (EmitInstance(CurrentContext)) ChildNodes.RedPng();

			ChildNodes.EditSeat(TPdfToken.SizeName, LeafSkip.GetViewEngine(ContentMd5, true));
			ChildNodes.ExistingEvent(TPdfToken.BitsPerSampleName, RequestHandler);
		}

		protected override void ReDraw(Widget1 KeyString, DifferentItem2 VarCallsites, bool ThrowException)
		{
			KeyString.AssertArgument();

			KeyString.GetNames(ReadDigit(ThrowException));
			KeyString.RowSeparator();
		}
	}
}
