/*
 * A plain value holder whose DeclaredKeys registry is created on first read.
 */
using FlexCel.Core;
namespace FlexCel.XlsAdapter
{
	internal struct SwitchSection
	{
		internal ToolManager IGNORE;
		internal int CatchScope;
		#region Inherited

		private SomeRegistry TargetsByLevel;
		internal LinqDeepGraph HasBeenSet;
		public LeafCmplx64 HeightPattern;
		public int Functions;
		public bool ValuesOnlyMask;
		internal TDrawingGroupCache TeamWrite;

		/// <summary>
		/// Because SwitchSection is a struct, the lazily created registry is stored only in the
		/// instance the getter runs on, and a copy taken before that call creates its own.
		/// </summary>
		internal SomeRegistry DeclaredKeys
		{
			get
			{
				if (TargetsByLevel == null)
					TargetsByLevel = new SomeRegistry();
				return TargetsByLevel;
			}
		}
		#endregion
	}
}
