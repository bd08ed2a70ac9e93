namespace FlexCel.Core
{
	public partial class TObjectProperties
	{
		#region Embedded objects and controls
		/// <summary>
		/// The class name (progId) of an embedded OLE object, as an xlsx file gives it (oleObject progId).
		/// </summary>
		internal string TargetSize;

		/// <summary>
		/// The source a linked OLE object is linked to (oleObject link), or null for an embedded one.
		/// </summary>
		internal string MessageElement;

		/// <summary>
		/// When a linked OLE object is updated (oleObject oleUpdate: OLEUPDATE_ALWAYS or OLEUPDATE_ONCALL), or null.
		/// </summary>
		internal string SourceBundle;

		/// <summary>
		/// The OLE object or control is loaded when the file opens (autoLoad).
		/// </summary>
		internal bool DockBarTop;

		/// <summary>
		/// The OLE object is shown as an icon (dvAspect DVASPECT_ICON) instead of its content.
		/// </summary>
		internal bool AddRole;

		/// <summary>
		/// The OLE object is linked by DDE (objectPr dde).
		/// </summary>
		internal bool FirstString;

		/// <summary>
		/// The form control is drawn with 3-D shading (its noThreeD setting off).
		/// </summary>
		internal bool FIs3D = true;

		/// <summary>
		/// Set once the object's entry among the sheet's xlsx controls and OLE objects (found by its id) has been
		/// matched with it, so the object register (CV_fldattr) counts it as handled.
		/// </summary>
		internal bool SchedId;
		#endregion
	}
}
