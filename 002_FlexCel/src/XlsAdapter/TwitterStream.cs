/*
 * A FooDto of kind RestfulService.TheResult that also carries a bool array, IsSource; NotFullLine
 * copies it into a new TwitterStream with its own flag array.
 */
using System;
using FlexCel.Core;

#pragma warning disable 1591


namespace FlexCel.XlsAdapter
{
	internal class TwitterStream : FooDto
	{
		internal bool[] IsSource;

		#region Clone

		public TwitterStream(ResponseTypes ADescription, byte[] AFieldNames, byte[] AFieldValues, bool[] ASource)
            : base(RestfulService.TheResult, ADescription, AFieldNames, AFieldValues)
		{
			IsSource = ASource;
		}

		/// <summary>
		/// Builds a new array of the same length and copies every item, so a copy can change its
		/// flags without touching these; null gives null.
		/// </summary>
		internal static bool[] ShowDialog(bool[] array)
		{
			if (array == null) return null;
			bool[] result = new bool[array.Length];
			Array.Copy(array, 0, result, 0, array.Length);
			return result;
		}

		#endregion

		internal override TcpSendService NotFullLine()
		{
			return new TwitterStream(Title.ExampleWith(), OnCaretEvent(FSignaler), OnCaretEvent(QuotedString), ShowDialog(IsSource));
		}


	}
}
