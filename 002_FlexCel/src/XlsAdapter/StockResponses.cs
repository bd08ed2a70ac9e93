/*
 * Pairs a readonly NormalRequest with an optional MemberMap (AllEscaped). Each operation passes
 * its call on to AllEscaped and does nothing when AllEscaped is null. CallFunction makes a copy
 * that gets the same HelpMessage value passed to its constructor and a CheckStreamEnd copy of the
 * map.
 */
using FlexCel.Core;

#nullable disable
namespace FlexCel.XlsAdapter
{
	internal class StockResponses
	{
        internal readonly NormalRequest HelpMessage;

        /// <summary>
        /// May stay null. Every method below checks it before use, so a missing map leaves all of
        /// them with no effect.
        /// </summary>
        internal MemberMap AllEscaped;

        public StockResponses(NormalRequest DefaultAccents)
		{
			this.HelpMessage = DefaultAccents;
		}

        internal StockResponses CallFunction()
		{
			// HelpMessage is readonly, so it can only be set through the constructor, and the copy
			// is built with the current value.
			StockResponses pivotCaches = new StockResponses(this.HelpMessage);
			if (this.AllEscaped != null)
			{
				pivotCaches.AllEscaped = this.AllEscaped.CheckStreamEnd();
			}

			return pivotCaches;
		}

        internal void ConvertNum(TXlsCellRange ClientSample, int Altitude, int Surrounding, MvxImageCache PersistCommit)
		{
			if (this.AllEscaped != null)
			{
				this.AllEscaped.DivisionByZero(ClientSample, Altitude, Surrounding, PersistCommit);
			}
		}

        internal void SerializeCore(TXlsCellRange WriterList, int LockStatistics, int ForumId, MvxImageCache RotateZoom)
		{
			if (this.AllEscaped != null)
			{
				this.AllEscaped.EnumMembers(WriterList, LockStatistics, ForumId, RotateZoom);
			}
		}

        internal void ResolveIn(string NumberToReturn, string RawBytes)
		{
			if (this.AllEscaped != null)
			{
				this.AllEscaped.GetMethodsImpl(NumberToReturn, RawBytes);
			}
		}

        internal void SetElement(MvxImageCache Translation)
		{
			if (this.AllEscaped != null)
			{
				this.AllEscaped.NotOutputJson3(Translation);
			}
		}

		internal void ReadEvents()
		{
			if (this.AllEscaped != null)
			{
				this.AllEscaped.FreeLibrary();
			}
		}

        internal void TypesEqual(int LastSendTime, int DefaultTimeout, MvxImageCache ParentProperty)
		{
			if (this.AllEscaped != null)
			{
				this.AllEscaped.Reset1(LastSendTime, DefaultTimeout, ParentProperty);
			}
		}

		/// <summary>
		/// False when there is no map. Otherwise the result of RunTests is returned.
		/// </summary>
		internal bool ToServiceXml()
		{
			if (this.AllEscaped != null && this.AllEscaped.RunTests())
			{
				return true;
			}

			return false;
		}
	}
}
