/*
 * Abstract base class: a static helper copies byte arrays, its virtual hooks do nothing unless a
 * subclass overrides them, and its abstract members must be supplied by every subclass.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region Interface NestedSource
	internal abstract class NestedSource
	{
		/// <summary>
		/// Returns a new array with the same bytes, or null for null input, so later writes to one
		/// array leave the other unchanged.
		/// </summary>
		internal static byte[] VerifyAccess(byte[] CommandSuffix)
		{
			if (CommandSuffix == null) return null;
			byte[] t = new byte[CommandSuffix.Length];
			Array.Copy(CommandSuffix, 0, t, 0, CommandSuffix.Length);
			return t;
		}

		/// <summary>
		/// These defaults do nothing; subclasses override only the hooks they need.
		/// </summary>
		internal virtual void MatchStloc(int Version2, int MsGraphToken, FakePolicy3 Orderer)
		{
		}
		internal virtual void Minimum(TXlsCellRange FirstRun, int CustomerName, int AddressFamily, FakePolicy3 Param2)
		{
		}
		internal virtual void CreateMetaInfo(TXlsCellRange SelectedItem, int LockOwners, int UnknownSender, FakePolicy3 IsInDesignTool)
		{
		}
		internal virtual void OnStart(string Checkout, string DateFormat)
		{
		}
		internal virtual void AsSingleLine(FakePolicy3 Rights){}
		internal virtual void TestZero(DynamicSchema FieldsToSend){}

		internal abstract void InitializeNew(JReMatcher MaxRedirects, CompletionData TrueBool, int XrdsUrl);
		internal abstract int BuildMessage();
		internal abstract NestedSource ErrorFormat();
		public abstract UserValidator LockStatistics {get;}

		internal abstract bool EvalNested();

	}
	#endregion
}
