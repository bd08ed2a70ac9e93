/*
 * A Matcher wrapping one TOneCellValue. TestDistinctId evaluates that value into a new RootModule
 * seeded from the DateTimeUtils argument, then passes the resulting ObjectDef and Running to
 * CollapseText. It reports OperationType.All and never matches another matcher by name.
 */
#region Flexcel Namespace
	using FlexCel.Core;
#endregion

namespace FlexCel.Report 
{
	#region NoLRUCache
	internal class NoLRUCache: Matcher
	{
		private readonly TOneCellValue AddToCatalog;
		internal NoLRUCache(TOneCellValue RotationX): base(0)
		{
			AddToCatalog = RotationX;
		}

		/// <summary>
		/// 	<para>See <see cref="Matcher.StrictMode"/>.</para>
		/// </summary>
		internal override OperationType StrictMode { get { return OperationType.All; }}

		/// <summary>
		/// 	<para>See <see cref="Matcher.TestDistinctId"/>.</para>
		/// </summary>
		internal override object TestDistinctId(ReadAllEvents VisitorPlugins, DateTimeUtils Facebook, DataDirectory TextBrush, ArgModel Unacknowledged, ComplexItem OAuthChannel)
		{
			// Each call gets a fresh context, so ObjectDef and the other results cannot carry over
			// from a previous call.
			RootModule PopUsername = new RootModule(); 
			PopUsername.BadUri = Facebook.TypeToLog;
			PopUsername.WriteDouble = Facebook.StateComplete;
			PopUsername.StressTest = Facebook.SlashChar;
			AddToCatalog.LessOrEqual(Facebook.HandCursor, Facebook.RefreshButton, Facebook.Select, Facebook.ShiftMask, PopUsername);
			return CollapseText(PopUsername.ObjectDef, Facebook.Running);
		}

		/// <summary>
		/// 	<para>See <see cref="Matcher.TestSetByName"/>.</para>
		/// </summary>
		internal override bool TestSetByName(Matcher Transient)
		{
			return false;
		}

		internal TOneCellValue OnResponse() { return AddToCatalog; }
	}

	#endregion
}
