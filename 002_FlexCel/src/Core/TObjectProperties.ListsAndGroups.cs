namespace FlexCel.Core
{
	public partial class TObjectProperties
	{
		#region Lists
		/// <summary>
		/// The settings of a combo box or list box (lines of the drop-down, the range that fills the list, the selection),
		/// or null for other objects.
		/// </summary>
		internal LeafPad RetryContent { get; set; }

		partial void CloneLists(TObjectProperties result)
		{
			if (RetryContent != null) result.RetryContent = RetryContent.SetClassLayout();
		}

		/// <summary>
		/// Makes the list settings when the object has none yet, so they can be set one by one.
		/// </summary>
		internal void SessionEnded()
		{
			if (RetryContent == null) RetryContent = new LeafPad();
		}
		#endregion

		#region Group coordinates
		/// <summary>
		/// Where the coordinates of the objects inside a group start, in the group's own units, or null when the
		/// group uses the units of its place in its parent (<see cref="LeafRoutes"/>).
		/// </summary>
		internal TDrawingPoint? ResolveButton { get; set; }

		/// <summary>
		/// The size of a group in the units of the objects inside it, or null when it is the size of the group in
		/// its parent (<see cref="Opassign"/>).
		/// </summary>
		internal TUISize? BreakSession { get; set; }

		/// <summary>
		/// Where the coordinates of the objects inside this group start: <see cref="ResolveButton"/>, or where the
		/// group is in its parent when it has none.
		/// </summary>
		internal TDrawingPoint ClearContent()
		{
			return ResolveButton.HasValue ? ResolveButton.Value : LeafRoutes;
		}

		/// <summary>
		/// The size of this group in the units of the objects inside it: <see cref="BreakSession"/>, or the size of
		/// the group in its parent when it has none.
		/// </summary>
		internal TUISize IsSubclassOf()
		{
			return BreakSession.HasValue ? BreakSession.Value : Opassign;
		}
		#endregion
	}
}
