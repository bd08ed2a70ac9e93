/*
 * An immutable bundle of seventeen values describing one item recorded against a cell and held in
 * ModelWithGuid's per-cell arrays. Every field is readonly and set once in the constructor, so an
 * instance never changes after creation and can sit in several arrays at once.
 */
using System; using System.Collections.Generic; using System.Text; using System.IO; using FlexCel.Core; using System.Reflection; using System.Drawing;using System.Drawing.Drawing2D; using System.Linq; using System.Linq.Expressions; using System.Diagnostics; using System.Drawing.Imaging; using System.Runtime.InteropServices; namespace FlexCel.Render { 
		internal class MvxTraceTrace
		{
				internal readonly int NotSpecified;
				internal readonly int Mapper;
				internal readonly int SourcePaths;
				internal readonly int BinaryNull;
				internal readonly string VirtualMethod;
				internal readonly bool MinRevision;
				internal readonly bool ReadDeferred;
				internal readonly int JobField;
				internal readonly TUISize Denominator;
				internal readonly TUIRectangle ColumnEntryId;
				internal readonly TPointF OneTime;
				internal readonly string GlobalMarkC;
				internal readonly string AclMetaRead;
				internal readonly string TheSecondChain;
				internal readonly int LockObj;
				internal readonly THtmlImageFormat GrfMode;
				internal readonly string Styles;
				/// <summary>
				/// Parameters map to fields in declaration order, with one exception: the TPointF
				/// (NewReference) comes before the TUIRectangle (VisualLine), while the fields
				/// declare ColumnEntryId before OneTime. Their distinct types keep the two from
				/// being swapped by mistake.
				/// </summary>
				internal MvxTraceTrace(int HttpNotFound, int LockStatement, int ServiceTypes, int Resource, 
							string ObjectsLoaded, bool IsAbsoluteUrl, bool IsCompound, int SelectedItem, 
							TUISize Counter7, TPointF NewReference, TUIRectangle VisualLine, string IsMultiline, 
							string ConnectionType, string UseCheckpoints, int UserErrorIcon, THtmlImageFormat IsProtected, string ColumnTemplate)
				{
						NotSpecified = HttpNotFound;
						Mapper = LockStatement;
						SourcePaths = ServiceTypes;
						BinaryNull = Resource;
						VirtualMethod = ObjectsLoaded;
						MinRevision = IsAbsoluteUrl;
						ReadDeferred = IsCompound;
						JobField = SelectedItem;
						Denominator = Counter7;
						ColumnEntryId = VisualLine;
						OneTime = NewReference;
						GlobalMarkC = IsMultiline;
						AclMetaRead = ConnectionType;
						TheSecondChain = UseCheckpoints;
						LockObj = UserErrorIcon;
						GrfMode = IsProtected;
						Styles = ColumnTemplate;
				}
		}
}
