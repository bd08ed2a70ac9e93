/*
 * Adds drawing objects (groups, form controls, pictures, charts and other shapes) to a sheet's
 * drawing tree and works out anchors for existing objects. LoadNameStream is the entry point. It
 * recurses into groups through HybridGcd, which builds the group container. Objects found in an
 * IndexInfo go to HexToBinary, which switches on the control type. Chart templates, objects with
 * AllVersions and all other shapes each go to their own creator. OpenWrite merges the anchors of
 * several objects into one bounding anchor, and RequestRead copies selected records of
 * RefType.CompileTasks into a target group before passing the originals to Payment's GetParent.
 */
#nullable disable
using System;
using System.Linq;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal partial class TDrawing
	{
		/// <summary>
		/// Builds a group record under parent and returns it. The RouteFixture takes the height and
		/// width of properties.IsSubclassOf(), cast to long. The rotation given to WrapResult comes
		/// from ArrayUShort. LoadNameStream calls this with position -1.
		/// </summary>
		internal PreludeScript HybridGcd( ExcelFile workbook, TSheet objectList, int sheetIndex, TObjectProperties properties, TContainerRecord parent, bool copyData, int position ) 
		{
			PreludeScript group = PostProcess( parent );
			TShapeContainer container = ReadInternal( group );
			RouteFixture fixture = new RouteFixture( DataReader.ff234a0a8960844ab85c4c3665d10e35a, RefType, container, properties.ClearContent(),  ( long )properties.IsSubclassOf().Height,  ( long )properties.IsSubclassOf().Width );
			container.CommandCaches.UnDeleteFolder( fixture );
			TShapeOptionsRecord origin = TShapeOptionsRecord.LinkClicked( DataReader.ff234a0a8960844ab85c4c3665d10e35a, RefType, container );
			TClientAnchor anchor = properties.Anchor;
			TObjRecordData reader = TObjRecordData.NavigatorDone( ref RefType.ImportLess, properties, true );
			WrapResult( parent, group, container, properties.LpszClass.ShapeType, anchor, null, objectList, origin, reader, properties.LeafRoutes, properties.Opassign, true, ArrayUShort(properties), false );

			if (properties != null) 
			{
				Throws(properties.LpszClass, origin, container);
				ConstructedBy(workbook, sheetIndex, properties, reader, copyData);
				reader.ExecutionDelay = properties.Invariant;
			}
			
			origin.r652fea2b3be94807ae4baba3a5836421 = properties.ShapeName;

			// With no parent, the group goes under the container returned by
			// StackBefore.ReadRandomJson(); only the local variable is reassigned, so the caller's
			// argument is unchanged.
			if (parent == null) 
			{
				parent = StackBefore.ReadRandomJson();
			}

			// A negative position hands the group to UnDeleteFolder; zero or more hands the index
			// and the group to Exactly.
			if (position < 0) 
			{
				parent.CommandCaches.UnDeleteFolder( group );
			}
			else 
			{
				parent.CommandCaches.Exactly( position, group );
			}
			
			return group;
		}
		
		/// <summary>
		/// Reads the Rotation option through As1616 with 0.0 as its default, and returns 0.0 when
		/// LpszClass is null.
		/// </summary>
		private double ArrayUShort( TObjectProperties properties ) 
		{
			if ( null != properties.LpszClass ) 
			{
				return properties.LpszClass.ShapeOptions.As1616( TShapeOption.Rotation, 0.0 );
			}
			return 0.0;
		}

		internal static int SetIDList( string id ) 
		{
			int result;
			if ( null != id && id.StartsWith( "\u0000s" ) && int.TryParse( id.Substring( 2 ), out result ) ) 
			{
				return result; 
			}
			return -1;
		}
			
		/// <summary>
		/// Every branch returns null except the final SetColorBgra call. A group with a null or
		/// empty Received list creates nothing. Otherwise the group is created first and each child
		/// is loaded with that group as its parent.
		/// </summary>
		internal TClientData LoadNameStream( FlexCel.Core.ExcelFile workbook, TSheet objectList, int sheetIndex, TObjectProperties properties, TContainerRecord parent, bool copyData, FlexCel.Core.IndexInfo index ) 
		{
			if ( properties.LpszClass.ObjectType == TObjectType.Group ) 
			{
				if ( properties.Received == null || properties.Received.Count == 0 ) return null;
				PreludeScript group = HybridGcd( workbook, objectList, sheetIndex, properties, parent, copyData, -1);
				for (int i = 0; i < properties.Received.Count; i++) 
				{
					LoadNameStream( workbook, objectList, sheetIndex, properties.Received[ i ], group, copyData, index );
				}
				return null;
			}
			
			if ( null != index ) 
			{
				// Taken when JsClustered is non-empty, or when StaticFields is zero or more and is
				// a key of index.Observer. Once taken, the method returns null here, so these
				// objects never reach the chart or default paths below.
				if ( !string.IsNullOrEmpty( properties.JsClustered ) || ( properties.StaticFields >= 0 && index.Observer.ContainsKey( properties.StaticFields ) ) )
				{
					int objectId = properties.StaticFields;

					// A non-empty JsClustered replaces StaticFields as the id; a malformed value
					// gives -1, which then only matches entries stored under -1.
					if ( !string.IsNullOrEmpty( properties.JsClustered ) ) 
					{
						objectId = SetIDList( properties.JsClustered );
					}

					TObjectProperties target;
					HttpCompleted extra = null;
					bool found = false;
					// When ReportErrors holds the id, its entry becomes the target after
					// SortProperties and IsRunningOnMac; otherwise the incoming properties are the
					// target.
					if ( index.ReportErrors.MoveSelection( objectId, out target ) ) 
					{
						index.ReportErrors.SortProperties( objectId );
						IsRunningOnMac( properties, target );
						found = true;
					} 
					else 
					{
						target = properties;
					}
					
					BsonChunk chunk;
					if ( index.Observer.TryGetValue( objectId, out chunk ) ) 
					{
						chunk.ExpectWeak( target );
						// For pictures, Mscorlib takes OpenSetType and DefaultResult takes its
						// negation, so the two flags always differ.
						if ( target.LpszClass.ObjectType == TObjectType.Picture ) 
						{
							target.LpszClass.Mscorlib = chunk.OpenSetType;
							target.LpszClass.DefaultResult = !chunk.OpenSetType;
						}
						extra = chunk.AnsiClass;
						found = true;
					}

					if ( found ) 
					{
						HexToBinary( workbook, parent, sheetIndex, objectList, target, extra );
					}
					return null;
				}
			}

			// Signers is cast straight to TXlsxChartSpace, so any other type throws
			// InvalidCastException. When its DefTag is null, a new TChartSheet with a fresh Guid
			// is built from the sheet's OpenId11.
			if (properties.Signers != null && properties.Signers.ResultAt == FlexCel.Core.CopyStatus.TemplateMatch) 
			{
				TChartSheet finder = (( TXlsxChartSpace )properties.Signers).DefTag;
				if (finder == null) 
				{
					finder = new TChartSheet( objectList.OpenId11, false, new TChartRecords( objectList.OpenId11, ( TXlsxChartSpace )properties.Signers, null ), System.Guid.NewGuid() );
				}
			
				ArrayListTest( workbook, objectList, sheetIndex, properties, parent, copyData, finder );
				return null;
			}

			if (properties.AllVersions != null) 
			{
				// Objects with AllVersions go to Indenting with a null last argument.
				Indenting( workbook, objectList, sheetIndex, properties, parent, copyData, null );
				return null;
			}
			
			return SetColorBgra( workbook, objectList, sheetIndex, properties, parent, copyData );
		}
			
		/// <summary>
		/// Each control case calls its own creator with the converted anchor and receives the new
		/// TClientData, which the follow-up calls then use. Every control gets GetAttributes last.
		/// Cleanup is skipped for GroupBox, Button, Label and EditBox. Only ComboBox and ListBox
		/// get GetFileSet, run between Cleanup and GetAttributes. Any object type not listed does
		/// nothing.
		/// </summary>
		internal void HexToBinary( ExcelFile workbook, TContainerRecord parent, int sheetIndex, TSheet objectList, TObjectProperties properties, HttpCompleted extra ) 
		{
			TObjectType objectType = properties.LpszClass.ObjectType;
			switch (objectType) 
			{
				case TObjectType.DialogBox :
				{
					TClientData created;
					AddMimeType( ConvertOrCast( properties.Anchor ), properties.CreateIndex( workbook ), workbook, objectList, properties, null, parent, out created );

					Cleanup( workbook, sheetIndex, properties, created );
					GetAttributes( workbook, sheetIndex, properties, created );
					break;
				}
				case TObjectType.CheckBox :
				{
					TClientData created;
					ParseArgs( ConvertOrCast( properties.Anchor ), properties.CreateIndex( workbook ), properties.FCheckboxState, workbook, objectList, properties, null, parent, out created );
					
					Cleanup( workbook, sheetIndex, properties, created );
					GetAttributes( workbook, sheetIndex, properties, created );
					break;
				}
				case TObjectType.OptionButton :
				{
					TClientData created;
					GetComplete( ConvertOrCast( properties.Anchor ), properties.CreateIndex( workbook ), properties.FCheckboxState, workbook, objectList, properties, null, parent, out created );

					Cleanup( workbook, sheetIndex, properties, created );
					GetAttributes( workbook, sheetIndex, properties, created );
					break;
				}
				case TObjectType.GroupBox :
				{
					TClientData created;
					GenNonProto( ConvertOrCast( properties.Anchor ), properties.CreateIndex( workbook ), workbook, objectList, properties, null, parent, out created );
				
					GetAttributes( workbook, sheetIndex, properties, created );
					break;
				}
				case TObjectType.Button :
				{
					TClientData created;
					DeleteTemplate( ConvertOrCast( properties.Anchor ), workbook, objectList, properties, parent, out created );

					GetAttributes( workbook, sheetIndex, properties, created );
					break;
				}
				case TObjectType.ComboBox :
				{
					TClientData created;
					// ComboBox and ListBox pass 0 where the other controls pass
					// properties.CreateIndex(workbook).
					ParsePath( ConvertOrCast( properties.Anchor ), 0, workbook, objectList, properties, null, parent, out created );

					Cleanup( workbook, sheetIndex, properties, created );
					GetFileSet( workbook, sheetIndex, properties, created );
					GetAttributes( workbook, sheetIndex, properties, created );
					break;
				}
				case TObjectType.ListBox :
				{
					TClientData created;
					RegisterCache( ConvertOrCast( properties.Anchor ), 0, workbook, objectList, properties, null, properties.RetryContent.b493932bc42f8420b995e94fed225291b, parent, out created );

					Cleanup( workbook, sheetIndex, properties, created );
					GetFileSet( workbook, sheetIndex, properties, created );
					GetAttributes( workbook, sheetIndex, properties, created );
					break;
				}
				case TObjectType.Label :
				{
					TClientData created;
					GenConstant( ConvertOrCast( properties.Anchor ), properties.CreateIndex( workbook ), workbook, objectList, properties, null, parent, out created );

					// Label and EditBox replace Cleanup with RenderInner, which receives the
					// FLinkedFmla formula.
					RenderInner(workbook, sheetIndex, properties.FLinkedFmla, created );
					GetAttributes( workbook, sheetIndex, properties, created );
					break;
				}
				case TObjectType.EditBox :
				{
					TClientData created;
					EvaluateRules( ConvertOrCast( properties.Anchor ), properties.CreateIndex( workbook ), workbook, objectList, properties, null, parent, out created );
					
					RenderInner(workbook, sheetIndex, properties.FLinkedFmla, created );
					GetAttributes( workbook, sheetIndex, properties, created );
					break;
				}
				case TObjectType.Spinner :
				{
					TClientData created;
					GetCreator( ConvertOrCast( properties.Anchor ), workbook, objectList, properties, null, parent, out created );

					Cleanup( workbook, sheetIndex, properties, created );
					GetAttributes( workbook, sheetIndex, properties, created );
					break;
				}
				case TObjectType.ScrollBar :
				{
					TClientData created;
					TestPullAll( ConvertOrCast( properties.Anchor ), workbook, objectList, properties, null, parent, out created );

					Cleanup( workbook, sheetIndex, properties, created );
					GetAttributes( workbook, sheetIndex, properties, created );
					break;
				}
				case TObjectType.Picture :
				{
					// The ActiveX check runs before the OLE check, so a picture flagged as both
					// goes only to GetAbstract. Both paths need AllVersions. Both receive extra,
					// the linked range from FLinkedFmla, and a source range named by RetryContent,
					// which is null when RetryContent is null.
					if ( null != properties.LpszClass && properties.LpszClass.IsActiveX && null != properties.AllVersions) 
					{
						string sourceName = properties.RetryContent == null ? null : properties.RetryContent.ic0e0cf40b81a458aba5a50e08d52bebd;
						
						ResponseTypes linkedRange = InsertRange( workbook, sheetIndex, properties, properties.FLinkedFmla );
						ResponseTypes sourceRange = InsertRange( workbook, sheetIndex, properties, sourceName );
						
						GetAbstract( ConvertOrCast( properties.Anchor ), workbook, objectList, properties, extra, linkedRange, sourceRange, parent );
						break;
					}

					if ( null != properties.LpszClass && properties.LpszClass.IsOleObject && null != properties.AllVersions)
					{
						string sourceName = properties.RetryContent == null ? null : properties.RetryContent.ic0e0cf40b81a458aba5a50e08d52bebd;

						ResponseTypes linkedRange = InsertRange( workbook, sheetIndex, properties, properties.FLinkedFmla );
						ResponseTypes sourceRange = InsertRange ( workbook, sheetIndex, properties, sourceName );
						
						GetCode( ConvertOrCast( properties.Anchor ), workbook, objectList, properties, extra, linkedRange, sourceRange, parent );
						break;
					}

					// Camera pictures need a non-empty FLinkedFmla and AllVersions. A picture that
					// matches none of the three checks creates nothing.
					if (properties.IsCameraObject && !string.IsNullOrEmpty(properties.FLinkedFmla) && null != properties.AllVersions )
					{
						ResponseTypes linkedRange = InsertRange( workbook, sheetIndex, properties, properties.FLinkedFmla );
						
						if ( null != properties.Anchor ) 
						{
							// Unlike the other cases, the converted anchor is stored back into
							// properties.Anchor, changing the caller's object, because
							// VariadicArgs2 takes no anchor argument.
							properties.Anchor = ConvertOrCast( properties.Anchor );
						}
						VariadicArgs2( workbook, objectList, sheetIndex, properties, linkedRange, parent );
					}
					break;
				}
			}
		}
		
		/// <summary>
		/// Object indexes are 1-based. A value of 0 or less, or above the record count, raises
		/// ErrInvalidValue with the range 1 to count. Records that are not ProxyBehavior are
		/// skipped. If none qualify, the all-zero anchor of the given type is returned.
		/// </summary>
		public TClientAnchor OpenWrite( int[] objectIndexes, TFlxAnchorType anchorType ) 
		{
			TClientAnchor anchor = new TClientAnchor( anchorType, 0, 0, 0, 0, 0, 0, 0, 0 );

			bool first = true;
			foreach ( int objectIndex in objectIndexes )
			{
				if ( objectIndex <= 0 || objectIndex > RefType.CompileTasks.ya0c1b7a44c604f8cba45d13a10f6b763 )
				{
					FlxMessages.ThrowException( FlxErr.ErrInvalidValue, "objectIndex", objectIndex, 1, RefType.CompileTasks.ya0c1b7a44c604f8cba45d13a10f6b763 );
				}
				ProxyBehavior shape = RefType.CompileTasks.AddAttachment( objectIndex - 1 ) as ProxyBehavior;
				if ( null != shape )
				{
					// The first shape sets all four corners. After that, the top-left corner moves
					// only to an earlier row or column and the bottom-right corner only to a later
					// one. Example: rows 3/dy 100 and 3/dy 50 give Row1 3 and Dy1 50.
					if ( first || CustomMarshal2( shape.TabPage1, anchor.Row1, shape.PowerSaver, anchor.Dy1 ) )
					{
						anchor.Row1 = shape.TabPage1;
						anchor.Dy1 = shape.PowerSaver;
					}
					if ( first || CustomMarshal2( shape.FormPost, anchor.Col1, shape.TemplateFunc, anchor.Dx1 ) )
					{
						anchor.Col1 = shape.FormPost;
						anchor.Dx1 = shape.TemplateFunc;
					}
					if ( first || TakeStart( shape.BottomHeight, anchor.Row2, shape.Point, anchor.Dy2 ) )
					{
						anchor.Row2 = shape.BottomHeight;
						anchor.Dy2 = shape.Point;
					}
					if ( first || TakeStart( shape.Completion, anchor.Col2, shape.IsScavenged, anchor.Dx2 ) )
					{
						anchor.Col2 = shape.Completion;
						anchor.Dx2 = shape.IsScavenged;
					}
					first = false;
				}
			}
			return anchor;
		}
		/// <summary>
		/// Compares (position, offset) pairs, position first; an equal pair is not less. Example:
		/// (2,10) against (2,20) is true, and (3,0) against (2,99) is false.
		/// </summary>
		private bool CustomMarshal2( int position, int currentPosition, int offset, int currentOffset )
		{
			if ( position < currentPosition ) return true;
			if ( position == currentPosition && offset < currentOffset ) return true;
			return false;
		}
		/// <summary>
		/// The mirror of CustomMarshal2: true only when (position, offset) is strictly greater,
		/// position first.
		/// </summary>
		private bool TakeStart( int position, int currentPosition, int offset, int currentOffset )
		{
			if ( position > currentPosition ) return true;
			if ( position == currentPosition && offset > currentOffset ) return true;
			return false;
		}

		/// <summary>
		/// Uses 0-based indexes, unlike OpenWrite. The copy context uses the same sheet as both
		/// source and destination.
		/// </summary>
		internal void RequestRead( ExcelFile workbook, TSheet objectList, int sheetIndex, PreludeScript target, HashSet<int> indexes ) 
		{
			if (RefType.Payment == null) 
			{
				XlsMessages.ThrowException( XlsErr.ErrLoadingEscher );
			}
			
			TCopyContext workflow = new TCopyContext( sheetIndex, sheetIndex, sheetIndex, objectList.OpenId11, objectList.OpenId11, objectList, objectList, false );
			List<TDrawingRecord> list = new List<TDrawingRecord>();
			
			// The loop runs from the last record to the first, and every copy is given to Exactly
			// with index 1. If Exactly inserts at that index, indexes {0,2} end up with copy 0
			// before copy 2, just after the target's first entry.
			for (int i = RefType.CompileTasks.ya0c1b7a44c604f8cba45d13a10f6b763 - 1; i >= 0; i--) 
			{
				if ( indexes.Contains( i ) ) 
				{
					TDrawingRecord source = RefType.CompileTasks.AddAttachment( i ).SanityTest();
					TDrawingRecord copy = TDrawingRecord.CallInGuard( source, 0, 0, RefType, fe71b7fd28cca494c8dbbce05f57cabbc, workflow );

					TShapeContainer container = copy as TShapeContainer;
					if (container != null) 
					{
						ProxyBehavior shape = container.GetListRoot<ProxyBehavior>();
						if (shape != null) 
						{
							// For a shape container with a ProxyBehavior root, a TableConstants
							// record is built from the shape's computed bounds, converted to EMU.
							// It is placed at the position TryDeleteTopic returns for the shape,
							// and the shape is then passed to GetParent.
							TUIRectangle bounds = ForMethod( workbook, shape );
							TableConstants table = TableConstants.InitObj1( DataReader.ff234a0a8960844ab85c4c3665d10e35a, RefType, container, new TDrawingPoint(TDrawingCoordinate.TestQRTZNET152(bounds.X), TDrawingCoordinate.TestQRTZNET152(bounds.Y)), TDrawingCoordinate.TestQRTZNET152(bounds.Height).Emu, TDrawingCoordinate.TestQRTZNET152(bounds.Width).Emu, 0.0 );
							int position = container.CommandCaches.TryDeleteTopic( shape );
							container.CommandCaches.Exactly( position, table );
							container.CommandCaches.GetParent( shape );
						}
						// Sets bit 2 of the flags without clearing the others.
						container.ActionIds.k88ba954cfa8446509ea07703419336a0 |= 2;
					}
					target.CommandCaches.Exactly(1, copy);
					list.Add( source );
				}
			}
			// The originals are passed to Payment's GetParent only after the copy loop and the
			// FirstQpcValue and IsHole calls have run.
			if (RefType.FirstQpcValue != null) RefType.FirstQpcValue.LineLeft( 0, 0, workflow );
			RefType.IsHole.OpenBlock();
			if (RefType.FirstQpcValue != null) RefType.FirstQpcValue.DoActivated();
			foreach (TDrawingRecord item in list)
			{
				RefType.Payment.CommandCaches.GetParent(item);
			}
		}
			
		private TUIRectangle ForMethod( FlexCel.Core.ExcelFile workbook, ProxyBehavior shape ) 
		{
			double top;
			double left;
			double height;
			double width;
			// CalcImageCoords fills its outputs as top, left, height, width, and TUIRectangle
			// takes left, top, width, height, so the values are reordered here.
			shape.WriteBlob().Inc().CalcImageCoords( out top, out left, out height, out width, workbook );
			return new TUIRectangle( left, top, width, height );
		}
		
		/// <summary>
		/// Passes null through and otherwise returns the result of the anchor's Dec().
		/// </summary>
		private TClientAnchor ConvertOrCast( TClientAnchor anchor ) 
		{
			if ( anchor == null ) return null;
			return anchor.Dec();
		}

	}
}
