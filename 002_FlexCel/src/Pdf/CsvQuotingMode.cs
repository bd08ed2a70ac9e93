/*
 * Base for PDF function objects, holding the function type number, the optional Domain and Range
 * arrays, and the object number in CommentTags. AfterTestRun writes the whole object: it makes
 * sure a number is assigned, writes the type and whichever of Domain and Range are set, lets the
 * subclass add its entries through SetService, then calls GetLocalName before closing. Equality,
 * ordering and hashing all use the type, domain and range, and subclasses extend them.
 */
using System;

using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal abstract class CsvQuotingMode: IComparable
	{
        protected readonly int LocalIndex;
        /// <summary>
        /// Object number of this function; 0 means not yet assigned. GetCaller sets it only once,
        /// so references written before the object itself still agree with it.
        /// </summary>
        public int CommentTags;

		protected double[] SubmitButton, SingletonOnly;

        protected CsvQuotingMode(int functionType, double[] domain, double[] range)
        {
            LocalIndex = functionType;
			SubmitButton = domain;
			SingletonOnly = range;
		} 
		
        protected abstract void SetService(BaseSource dataStream, AnyActionMatch xref, bool option);
		
		public void AfterTestRun(BaseSource dataStream, AnyActionMatch xref, bool option)
        {
            GetCaller(xref);
			TagController.UploadTextFile(xref, dataStream, CommentTags);
			TypeDefTable.RunAsPrompt(dataStream);
			TypeDefTable.GetLeaseId(dataStream, TPdfToken.FunctionTypeName, LocalIndex);
            if (SubmitButton != null) TypeDefTable.StopService(dataStream, TPdfToken.DomainName, PairingHeap.ParseUndefined(SubmitButton, true));
			if (SingletonOnly != null) TypeDefTable.StopService(dataStream, TPdfToken.RangeName, PairingHeap.ParseUndefined(SingletonOnly, true));
			SetService(dataStream, xref, option);
			TypeDefTable.IsNegative(dataStream);
			GetLocalName(dataStream, xref, option);
			TagController.IsInvocable(dataStream);
		}


		protected virtual void GetLocalName(BaseSource dataStream, AnyActionMatch xref, bool option)
		{
		}

		internal void GetCaller(AnyActionMatch xref)
		{
			if (CommentTags == 0) CommentTags = xref.PeekUpperChar();
		}


		#region IComparable Members

		public virtual int CompareTo(object obj)
		{
            // A null or non-function obj returns 1, placing it before this one.
            if (!(obj is CsvQuotingMode b)) return 1;
            var res = LocalIndex.CompareTo(b.LocalIndex);
			if (res != 0) return res;
			res = FlxUtils.CompareArray(SubmitButton, b.SubmitButton);
			if (res != 0) return res;
			res = FlxUtils.CompareArray(SingletonOnly, b.SingletonOnly);
			if (res != 0) return res;

			return 0;
		}

		#endregion

		public override bool Equals(object obj)
		{
			return CompareTo(obj) == 0;
		}

		protected static int ToHashtable(double[] values)
		{
			if (values == null) return 0;
			// Seeds with the length, then folds in each value as Result*31 + hash, wrapping on
			// overflow; null gives 0. For [0.0, 1.0] the result is (2*31 + hash(0.0))*31 +
			// hash(1.0).
			int Result = values.Length;
			foreach (double d in values) Result = unchecked(Result * 31 + d.GetHashCode());
			return Result;
		}

		public override int GetHashCode()
		{
			return ReadDirection.SimplePInvoke(LocalIndex.GetHashCode(), ToHashtable(SubmitButton), ToHashtable(SingletonOnly));
		}
	}
}
