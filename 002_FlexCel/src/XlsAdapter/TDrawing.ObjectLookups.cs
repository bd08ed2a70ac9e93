/*
 * Looks up the objects of a sheet's Escher drawing and reads or writes their anchors, names, text
 * and other properties. Index lookups translate between the two record lists that RefType exposes,
 * CompileTasks and CharsUsed, by comparing the records their entries lead to. Object paths such as
 * "\2\0" are built by PutCodePage from child positions and resolved back through
 * TDrawingObjectPath.FindMembers. GetRealName walks a container's children recursively to fill a
 * TShapeProperties, and WithHeaders combines a shape's anchor with the child anchors of the groups
 * that enclose it. Many entry points throw ErrLoadingEscher when RefType.Payment is null.
 */
using FlexCel.Core;
using System;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using FlexCel.XlsAdapter;

namespace FlexCel.XlsAdapter
{
	internal partial class TDrawing
	{
		/// <summary>
		/// Maps a CompileTasks index to the CharsUsed position whose entry's SanityTest result
		/// compares equal with == to that of the CompileTasks entry. It is a linear scan that
		/// returns the first match, or -1 when no entry matches.
		/// </summary>
		internal int ASeqIEnumWorks(int index)
		{
			TDrawingRecord i = RefType.CompileTasks.AddAttachment(index).SanityTest();
			for (int j = 0; j < RefType.CharsUsed.if1d49c6ce70a4c008e64bd92063b0aa1; j++)
			{
				if (RefType.CharsUsed.ChunkedSend(j).SanityTest() == i)
				{
					return j;
				}
			}
			return -1;
		}

		/// <summary>
		/// Does the reverse of ASeqIEnumWorks: it takes a CharsUsed index and scans CompileTasks
		/// positions from 0 up to the bound held in z1a3203751b0e4209ab5c2426a3502de9. It returns
		/// -1 when nothing matches.
		/// </summary>
		internal int OldIndex(int index)
		{
			TDrawingRecord i = RefType.CharsUsed.ChunkedSend(index).SanityTest();
            for (int j = z1a3203751b0e4209ab5c2426a3502de9, pos = 0; pos < j; pos++)
            {
                if (RefType.CompileTasks.AddAttachment(pos).SanityTest() == i)
				{
					return pos;
				}
			}
			return -1;
		}

		/// <summary>
		/// Returns the backslash path, built by PutCodePage, of the container that the CharsUsed
		/// entry at index leads to.
		/// </summary>
		internal string DoSomeBigTests(int index)
		{
			TContainerRecord m = RefType.CharsUsed.ChunkedSend(index).d563a5293f58145e9bd3f9a41d0d93c5b;
			return PutCodePage(m);
		}

		/// <summary>
		/// Resolves the object path to its container, then returns the first CharsUsed position
		/// whose entry leads to that container. It returns -1 both when the path does not resolve
		/// and when no entry points at the container.
		/// </summary>
		internal int MetadataHeaps(int objectIndex, string objectPath)
		{
            TContainerRecord i = TDrawingObjectPath.FindMembers(RefType, objectIndex, objectPath);
			if (i == null) return -1;

			TDrawingRecord j = i;
			for (int pos = 0; pos < RefType.CharsUsed.if1d49c6ce70a4c008e64bd92063b0aa1; pos++)
			{
				if (RefType.CharsUsed.ChunkedSend(pos).d563a5293f58145e9bd3f9a41d0d93c5b == j)
				{
					return pos;
				}
			}
			return -1;
		}

		/// <summary>
		/// Returns an empty string rather than null when the container has no shape options record.
		/// </summary>
		internal string ReadMethod(int index)
		{
            TShapeOptionsRecord k = Switches(index);
			if (k == null)
			{
				return string.Empty;
			}
			return k.r652fea2b3be94807ae4baba3a5836421;
		}

		/// <summary>
		/// Returns -1 when the object has no shape options record.
		/// </summary>
		internal long GDCTest1(int index)
		{
            TShapeOptionsRecord k = Switches(index);
			if (k == null)
			{
				return -1L;
			}
			return k.GetMaxOf();
		}

		/// <summary>
		/// Returns the first TShapeOptionsRecord below the container at this CompileTasks index, or
		/// null when GetListRoot finds none; ReadMethod and GDCTest1 rely on that null.
		/// </summary>
		internal TShapeOptionsRecord Switches(int index)
		{
			if (RefType.Payment == null)
			{
				XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);
			}
            return RefType.CompileTasks.AddAttachment(index).d563a5293f58145e9bd3f9a41d0d93c5b.GetListRoot<TShapeOptionsRecord>();
		}

		internal TContainerRecord GetTypeIcon(int index)
		{
			if (RefType.Payment == null)
			{
				XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);
			}
            return RefType.CompileTasks.AddAttachment(index).d563a5293f58145e9bd3f9a41d0d93c5b;
		}

		internal TClientData TagSelector(int index)
		{
			if (RefType.Payment == null)
			{
				XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);
			}
            return RefType.CompileTasks.AddAttachment(index).d563a5293f58145e9bd3f9a41d0d93c5b.GetListRoot<TClientData>();
		}

		/// <summary>
		/// The blocks of 1024 shape ids that the drawing's shapes take (shape id / 1024), in ascending order: the
		/// VML drawing of the sheet lists them in its id map (o:idmap data).
		/// </summary>
		internal int[] WhenStarted()
		{
			// Blocks are removed only when they repeat the last block added. The result is
			// therefore free of repeats only when ShapeIds yields its ids in ascending order.
			// Example: ids 1025, 1030 and 2050 give blocks 1, 1 and 2, which become [1, 2].
			List<int> blocks = new List<int>();
			// A sheet with no drawing, or with no FixedText, yields an empty array.
			if (RefType == null || RefType.FixedText == null) return blocks.ToArray();
			foreach (long id in RefType.FixedText.ShapeIds())
			{
				int block = (int)(id / 1024);
				if (blocks.Count == 0 || blocks[blocks.Count - 1] != block) blocks.Add(block);
			}
			return blocks.ToArray();
		}

		/// <summary>
		/// The object with the given object number (its ftCmo id, as a comment's NOTE record links its
		/// shape by it), or null when the drawing has no such object.
		/// </summary>
		internal TClientData ToHashSet(int objectId)
		{
			// Gives null when there is no drawing or when RandomLock is missing, so callers need
			// no extra checks.
			if (RefType == null || RefType.RandomLock == null) return null;
			return RefType.RandomLock.NoGrouping(objectId);
		}

        /// <summary>
        /// Returns the anchor in the drawing's own 0-based form, relative to the enclosing group.
        /// It returns an empty TClientAnchor when the object has no shape options record; the
        /// coords array is discarded.
        /// </summary>
        internal TClientAnchor WriteValue(int objectIndex, string objectPath)
		{
            TShapeOptionsRecord x = PerformLeft(objectIndex, objectPath);
            long[] coords = null;
            if (x == null) return new TClientAnchor();
            return x.VerifyMatchIs(ref coords);
		}

        /// <summary>
        /// Throws ErrObjectNotFound when the path does not resolve. For a group (PreludeScript)
        /// that has children, it uses the first child, which holds the group's frame, and returns
        /// that child's shape options record, which can be null.
        /// </summary>
        private TShapeOptionsRecord PerformLeft(int objectIndex, string objectPath)
        {
            if (RefType.Payment == null) XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);

            TContainerRecord p = TDrawingObjectPath.FindMembers(RefType, objectIndex, objectPath);
            if (p == null)
            {
                XlsMessages.ThrowException(XlsErr.ErrObjectNotFound, objectPath);
            }

            if (p is PreludeScript && p.CommandCaches.p9851b6453f5d40edb1c6e2a6d281ce89 > 0) p = p.CommandCaches[0] as TContainerRecord;

            return p.GetListRoot<TShapeOptionsRecord>();
        }

        /// <summary>
        /// Works out where a possibly nested shape sits on the sheet. The list holds the shape and
        /// then the frame record of each enclosing group, going outward, so the last entry is
        /// anchored to cells. Its size in pixels is then narrowed inward by each child anchor's
        /// fractions. Example: with width and height both 100 and a child anchor of Dx1 0.25, Dx2
        /// 0.75, Dy1 0 and Dy2 0.5, dx becomes 25, dy stays 0, and height and width both become 50.
        /// </summary>
        internal static TClientAnchor WithHeaders(TShapeOptionsRecord shape, IRowColSize rowColSize)
        {
            if (shape == null) return new TClientAnchor();

            List<TShapeOptionsRecord> list = new List<TShapeOptionsRecord>();
            list.Add(shape);
            
            // Starts at the parent of the shape's container; for each enclosing PreludeScript it
            // adds the TexCoords of that group's first TShapeContainer.
            for (PreludeScript j = (shape.d563a5293f58145e9bd3f9a41d0d93c5b as TShapeContainer).d563a5293f58145e9bd3f9a41d0d93c5b as PreludeScript; j != null; j = j.d563a5293f58145e9bd3f9a41d0d93c5b as PreludeScript)
            {
                TShapeContainer v = j.GetListRoot<TShapeContainer>();
                if (v.TexCoords != null) list.Add(v.TexCoords);
            }


            long[] x = null;
            TClientAnchor pt = list[list.Count - 1].VerifyMatchIs(ref x);
            // A shape outside any group is returned as read, still 0-based.
            if (list.Count <= 1) return pt;
            pt = pt.Inc(); // the drawing keeps anchors 0-based; the row and column sizes are read 1-based

            double width = 0;
            double height = 0;
            double dx = 0;
            double dy = 0;
            // Fills width and height with the outermost anchor's size in pixels, measured with the
            // given row and column sizes.
            pt.CalcImageCoords(ref width, ref height, rowColSize);

            // Goes from the group just inside the outermost one down to the shape itself, so each
            // fraction applies to the size its parent has already narrowed.
            for (int i = list.Count - 2; i >= 0; i--)
            {
                TClientAnchor j = list[i].VerifyMatchIs(ref x);
                if (j.ChildAnchor != null)
                {
                    dx += height * j.ChildAnchor.Dx1;
                    dy += width * j.ChildAnchor.Dy1;
                    height *= (j.ChildAnchor.Dx2 - j.ChildAnchor.Dx1);
                    width *= (j.ChildAnchor.Dy2 - j.ChildAnchor.Dy1);
                }

            }

            // The result keeps the outermost anchor's first row and column. It adds the
            // accumulated offsets, truncated to int, to that anchor's pixel offsets, and Dec
            // returns it to the drawing's 0-based form.
            return new TClientAnchor(
                pt.AnchorType,
                pt.Row1, pt.Dy1Pix(rowColSize) + (int)dy,
                pt.Col1, pt.Dx1Pix(rowColSize) + (int)dx,
                (int)width, (int)height, rowColSize).Dec();

        }

		/// <summary>
		/// Does nothing when the object has no shape options record.
		/// </summary>
		internal void ReadScope(int objectIndex, string objectPath, TClientAnchor anchor, TSheet records)
		{
            TShapeOptionsRecord x = PerformLeft(objectIndex, objectPath);
            if (x != null) x.AppDomainTypes(anchor, records);
		}

        /// <summary>
        /// Fills a TShapeProperties from the container's children, taken in list order. Nested
        /// containers recurse with the path extended by "\i", and coords pass from one child to the
        /// next through the out parameter. The order matters: an object record that hides the shape
        /// affects Visible only for shape records that come after it, and text parsing uses
        /// whatever ObjectType has been read by then.
        /// </summary>
        private TShapeProperties GetRealName(ExcelFile workbook, TContainerRecord container, string objectPath, bool fullInfo, long[] coords, out long[] resultCoords, Router2 router)
        {
            string hint = null;
            resultCoords = coords;

            TShapeProperties res = new TShapeProperties();
            res.ObjectPathAbsolute = objectPath;

            bool commentBelongsToArrow = false;

            if (container != null)
            {
                for (int i = 0; i < container.CommandCaches.p9851b6453f5d40edb1c6e2a6d281ce89; i++)
                {
                    TShapeOptionsRecord j = container.CommandCaches[i] as TShapeOptionsRecord;
                    if (j != null)
                    {
                        res.Anchor = j.VerifyMatchIs(ref coords).Inc(); // the drawing keeps anchors 0-based, a TShapeProperties 1-based
                        res.NestedAnchor = WithHeaders(j, workbook).Inc(); // on the sheet, through the groups that hold it
                        res.CurrentLayout = j.WasDoubleClick;
                        resultCoords = coords;
                        res.ShapeName = j.r652fea2b3be94807ae4baba3a5836421;
                        // commentBelongsToArrow is set further down by an object record, so it
                        // only hides shape records that follow that record.
                        res.Visible = j.g3eebbfa95bc740619ea8ee0e720b6119 && !commentBelongsToArrow;
                        if (fullInfo)
                        {
                            // Only the first source of geometry data is kept. A later
                            // TExtraShapeOptionsRecord child does not replace data already taken from a
                            // shape record, and the reverse holds as well.
                            if (res.Geometry == null) res.Geometry = j.EscapedQuote();

                            // Serializes the geometry as a "shapeGeom" element with the "a" prefix
                            // into an in-memory UTF-8 stream, without a byte order mark, and
                            // stores the XML text in ShapeGeometry.
                            using (MemoryStream s = new MemoryStream())
                            {
                                using (TOpenXmlWriter w = new TOpenXmlWriter(null, true, false, TXlsxNamespaces.ThenOutputIs(workbook.StrictOpenXml)))
                                {
                                    w.CompileModule(s, new UTF8Encoding(false));
                                    w.AsDirectInsert("shapeGeom", "a", w.QueryClause.PingByte);
                                    TDrawingMLWriter o = new TDrawingMLWriter(w, workbook, ((XlsFile)workbook).f0f2b3cb5d56b49dfab76e9dcddbd9da3);
                                    o.WordBoundary1(res.Geometry);
                                    w.GetLocals();
                                    w.CheckModifiers();
                                    // The checked cast throws OverflowException if the stream ever
                                    // grows past int range.
                                    res.ShapeGeometry = w.a61dc9b3fd8284a6388045e758c819638.GetString(s.ToArray(), 0, checked((int)s.Length));
                                }
                            }
                        }

                        if (j.Antialias != null) res.TextHorizontalOverflow = j.Antialias.Value;
                        if (j.ModeImpl != null) res.TextVerticalOverflow = j.ModeImpl.Value;

                        res.ShapeFill = j.TestUnset(workbook);
                        res.ShapeLine = j.TriggersFired(workbook);
                        // A clone is stored rather than the record's own effect style object.
                        res.InsertQuery = j.GetPopDelta() == null ? null : (TEffectStyle)j.GetPopDelta().Clone();
                        res.ShapeThemeFont = j.AddEntries(workbook);
                        res.AddMethod = j.BarDock(workbook);
                        res.Text = j.TestValidate(workbook).Text;

                        #region MsOffice
                        if (fullInfo)
                        {
                            res.ShapeOptions = j.TestQuartz640();
                            // Connector endpoints are only read when full information is
                            // requested; each end is set only when the record has it.
                            AlphaFixture connectors = j.ShareLink();
                            if (connectors != null)
                            {
                                if (connectors.k7c2dd414ee0e44a088895cb8a5108e68 != null)
                                    res.StartShapeConnection = new TShapeConnector((int)connectors.k7c2dd414ee0e44a088895cb8a5108e68.r3430c23f75754f02838a576e3661927a, (int)connectors.lc564a654911f4fdebe7bcb0098bdea87);

                                if (connectors.m5b3a3476ce004299a092297f7cfa6f33 != null)
                                    res.EndShapeConnection = new TShapeConnector((int)connectors.m5b3a3476ce004299a092297f7cfa6f33.r3430c23f75754f02838a576e3661927a, (int)connectors.x83696807d2ef420e9a8e6466e0f5a495);
                            }
                        }
                        #endregion

                        SeatAssignment r = j.TestValidate(workbook).BodyProperties;
                        // RotateTextWithShape is the inverse of MatchRegex; an extra options
                        // record later in the list can overwrite it.
                        if (r != null) res.RotateTextWithShape = !r.MatchRegex;
                    }
                    else
                    {
                        TExtraShapeOptionsRecord s = container.CommandCaches[i] as TExtraShapeOptionsRecord;
                        if (s != null)
                        {
                            // The hint is kept until the end, where it is attached to the shape's
                            // hyperlink. Geometry from here is used only when none has been taken
                            // yet, and it is normalized through QueueTask.
                            res.RotateTextWithShape = s.GetBoolean(workbook);
                            hint = s.LoadDialogRoot(workbook);
                            if (res.Geometry == null) res.Geometry = QueueTask(s.AddMemberMaps(workbook));

                        }

						EventLogTarget v = container.CommandCaches[i] as EventLogTarget;
                        if (v != null)
                        {
                            res.ShapeId = v.r3430c23f75754f02838a576e3661927a;
                            res.ShapeType = v.kda3978fc51894d1a881ac14918298d08;
                            // The bits 0x40, 0x80 and 0x100 of the shape record flags give
                            // horizontal flip, vertical flip and connector.
                            res.FlipH = (v.k88ba954cfa8446509ea07703419336a0 & 0x40) != 0;
                            res.FlipV = (v.k88ba954cfa8446509ea07703419336a0 & 0x80) != 0;
                            res.IsConnector = (v.k88ba954cfa8446509ea07703419336a0 & 0x100) != 0;
                        }
                        else
                        {
                            TClientData w = container.CommandCaches[i] as TClientData;
                            if (w != null)
                            {
                                // A value of zero or less leaves HaveLocation at its default.
                                if (w.v3f9c5ce8b1b7499f94631281ece2a8b8 > 0) res.HaveLocation = w.v3f9c5ce8b1b7499f94631281ece2a8b8;

                                TTextObjectData x = w.Thisadjust as TTextObjectData;
                                if (x != null)
                                {
                                    // Text from the text object replaces text taken from a shape
                                    // record only when there is none yet, or when the object's
                                    // b24e827857cc841c9b07a5f820537807e flag is set; the run count
                                    // is discarded.
                                    if (res.Text == null || x.b24e827857cc841c9b07a5f820537807e)
                                    {
                                        TDrawingRichString tx = res.Text;
                                        int runCount = 0;
                                        MvxStoreSetup.BindCommand(workbook, x, res.ObjectType, x.b24e827857cc841c9b07a5f820537807e, x.StylesheetData(), ref tx, ref runCount);
                                        res.Text = tx;
                                    }

                                    res.TextRotation = x.OrigPos;
                                    res.TextFlags = x.Event7prepare;
                                }

                                TObjRecordData objData = w.Thisadjust as TObjRecordData;
                                if (objData != null)
                                {
                                    res.ObjectType = objData.of6dbfdf7e5f641c98426b87a702f2939;
                                    // A shape marked this way is hidden, and so is any shape
                                    // record that follows it in the same container.
                                    if (objData.CreateSnapshot()) 
                                    {
                                        commentBelongsToArrow = true;
                                        res.Visible = false;
                                    }

                                    // Print is only ever cleared here, never set to true.
                                    if (!objData.fa325322f668e4ac591a4dd1d4abcf377) res.Print = false;

                                    res.IsLocked = objData.z6b16e86f88a3438da5456ee7936af629;

                                    res.Mscorlib = objData.j8f71c50890ac4838894aca119946d170;
                                    res.DefaultResult = objData.x7b70e25e7c0c47e7bc4113c2cbcc5a7e;
                                    // Comments always get ActiveEvals, whatever the record's own
                                    // flag says.
                                    res.ActiveEvals = objData.uec3aaed9527247c1b804040c766cad02 || res.ObjectType == TObjectType.Comment;
                                }
                            }
                            else
                            {
                                TContainerRecord child = container.CommandCaches[i] as TContainerRecord;
                                if (child != null)
                                {
                                    long[] childCoords;
                                    // Each child's path appends its position in this container,
                                    // matching the form PutCodePage builds.
                                    res.AddChild(GetRealName(workbook, child, objectPath + "\\" + i.ToString(CultureInfo.InvariantCulture), fullInfo, coords, out childCoords, router));
                                    coords = childCoords;
                                }
                            }
                        }
                    }
                }

            }

            // A group's own properties carry no anchor: its frame, the first child, holds it.
            if (res.NestedAnchor == null && container is PreludeScript && res.ChildrenCount > 0) res.NestedAnchor = res.Children(1).NestedAnchor;

            #region MsOffice
            // Only full reads fill ShapeOptions, so the hint is applied only then; the pihlShape
            // hyperlink gets the hint and is written back through Disconnect.
            if (!string.IsNullOrEmpty((hint)) && fullInfo)
            {
                TDrawingHyperlink uu = res.ShapeOptions.AsHyperLink(workbook, TShapeOption.pihlShape, null);
                if (uu != null)
                {
                    uu.Hint = hint;
                    res.ShapeOptions.Disconnect(uu); 
                }
            }
            #endregion
            return res;
        }

        /// <summary>
        /// Returns null for a null node or an empty f732faf3762d94ee1a45813933b77f590 key. An
        /// unknown key returns node.Enumerate(), while a key found in Panorama.MonoPowered returns
        /// the known entry's ShowStats result for the node's AnalyzedEvent.
        /// </summary>
        public static FlexCel.Core.TShapeGeometry QueueTask(FlexCel.Core.TShapeGeometry node)
        {
            if (node == null || string.IsNullOrEmpty(node.f732faf3762d94ee1a45813933b77f590)) return null;

            FlexCel.Core.TShapeGeometry known;
            if (!Panorama.MonoPowered.TryGetValue(node.f732faf3762d94ee1a45813933b77f590, out known))
                return node.Enumerate();
            return known.ShowStats(node.AnalyzedEvent);
        }

        /// <summary>
        /// When a container is passed, index and path are ignored for the lookup. In both cases the
        /// path stored in the result is rebuilt from the container by PutCodePage, not taken from
        /// objectPath.
        /// </summary>
        internal TShapeProperties ParseBlockItem(ExcelFile workbook, TContainerRecord container, int objectIndex, string objectPath, bool fullInfo, Router2 router)
		{
			if (RefType.Payment == null)
			{
                XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);
			}

            TContainerRecord p = container == null ? TDrawingObjectPath.FindMembers(RefType, objectIndex, objectPath) : container;
			if (p == null)
			{
				XlsMessages.ThrowException(XlsErr.ErrObjectNotFound, objectPath);
			}
            long[] coords;
            return GetRealName(workbook, p, PutCodePage(p), fullInfo, null, out coords, router);
		}

        /// <summary>
        /// Builds the path by prepending "\position" for each level while going up through parents.
        /// It stops at the level whose parent has no parent, so a top-level object's own index is
        /// not part of the path. Example: for child B at position 2 of top-level container A, the
        /// result is "\2"; for A itself it is "".
        /// </summary>
        private string PutCodePage(TContainerRecord container)
        {
            TContainerRecord ptr = container;

            //Path
            StringBuilder path = new StringBuilder();
            while (ptr.d563a5293f58145e9bd3f9a41d0d93c5b != null)
            {
                if (ptr.d563a5293f58145e9bd3f9a41d0d93c5b.d563a5293f58145e9bd3f9a41d0d93c5b == null) break;
                int pos = InternalLog(ptr);
                ptr = ptr.d563a5293f58145e9bd3f9a41d0d93c5b;
                path.Insert(0, @"\" + pos.ToString(CultureInfo.InvariantCulture));
            }

            return path.ToString();
        }

        /// <summary>
        /// Finds the container's position among its parent's children using ==. When the container
        /// is missing it throws ErrInternal; the -1 is never reached.
        /// </summary>
        private int InternalLog(TContainerRecord container)
        {
            for (int i = 0; i < container.d563a5293f58145e9bd3f9a41d0d93c5b.CommandCaches.p9851b6453f5d40edb1c6e2a6d281ce89; i++)
                if (container.d563a5293f58145e9bd3f9a41d0d93c5b.CommandCaches[i] == container) return i;

            FlxMessages.ThrowException(FlxErr.ErrInternal);
            return -1;
        }

        /// <summary>
        /// Looks the shape up by its shape id and returns null for an unknown id. The record's
        /// SanityTest result is used as the container to read.
        /// </summary>
        internal TShapeProperties HttpGetAsync(ExcelFile workbook, long shapeId, bool fullInfo, Router2 router)
		{
			if (RefType.Payment == null)
			{
                XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);
			}

            TShapeOptionsRecord shape = RefType.FixedText.BitwiseAndNot(shapeId);
			if (shape == null)
			{
				return null;
			}

            TContainerRecord p = shape.SanityTest() as TContainerRecord;
            long[] coords;
            return GetRealName(workbook, p, PutCodePage(p), fullInfo, null, out coords, router);
		}
        
        /// <summary>
        /// Renaming does nothing when the object has no shape options record.
        /// </summary>
        internal void TestNotEmpty(int objectIndex, string objectPath, string newName)
        {
            TShapeOptionsRecord xx = PerformLeft(objectIndex, objectPath);
            if (xx == null) return;
            xx.r652fea2b3be94807ae4baba3a5836421 = newName;
        }

		/// <summary>
		/// Replaces a shape's text. textMode 0 takes drawingText as plain text, 1 takes richText,
		/// and any other value converts drawingText with the shape's theme font. When the new text
		/// carries no formatting, it borrows the first run of the existing text or of the text box
		/// model. For modes below 2 with existing text, drawingText becomes that text with the new
		/// value swapped in. The text is then stored through CsvLayoutTest.
		/// </summary>
		internal void FactoryMethod(ExcelFile workbook, TShapeOptionsRecord existingShape, int objectIndex, string objectPath, TRichString richText, TDrawingRichString drawingText, IFlexCelFontList fontList, TObjectTextProperties textProperties, int textMode)
        {
            TShapeOptionsRecord shape = existingShape == null ? PerformLeft(objectIndex, objectPath) : existingShape;
            if (shape == null) return;
            TShapeFont r = null;
            if (shape != null) r = shape.AddEntries(workbook);

            TContainerRecord parent = shape.d563a5293f58145e9bd3f9a41d0d93c5b;
            TRichString s = textMode == 0 ? (drawingText == null ? null : drawingText.ToString()) : (textMode == 1 ? richText : (drawingText == null ? null : drawingText.ToRichString(workbook, r)));
            
            if (shape != null)
            {
                TDrawingRichString q = null;
                if (textMode < 2) q = shape.TestValidate(workbook).Text;

                // Mode 0 always borrows a run; mode 1 borrows one only when richText has no runs
                // of its own.
                if (s != null && (textMode < 1 || s.RTFRunCount == 0))
                {
                    bool c = false;
                    if (q != null && q.ParagraphCount > 0)
                    {
                        TRTFRun ss = q.FirstRun(workbook, r, null);
                        // Only a run starting at character 0 is used, so that it formats the start
                        // of the new text.
                        if (ss.FirstChar == 0)
                        {
                            s = new TRichString(s.Value, new TRTFRun[] { ss }, workbook);
                            c = true;
                        }
                    }

                    if (!c)
                    {
                        // When the drawing text gives no usable run, the first run of the parent's
                        // text box text object is tried instead, again only if it starts at
                        // character 0.
                        TClientTextBox matcher = parent.GetListRoot<TClientTextBox>();
                        if (matcher != null)
                        {
                            TTextObjectData textModel = matcher.Thisadjust as TTextObjectData;
                            if (textModel != null)
                            {
                                TRichString modelText = textModel.TestUnmap(workbook);
                                if (modelText.RTFRunCount > 0 && modelText.RTFRun(0).FirstChar == 0) s = new TRichString(s.Value, new TRTFRun[] { modelText.RTFRun(0) }, workbook);
                            }
                        }
                    }
                }

                if (textMode < 2 && q != null)
                    drawingText = q.ReplaceText(s, workbook);

            }

            // The run count is taken before GetPrecision, which receives s by reference and may
            // replace it.
            int runCount = s == null ? 0 : s.RTFRunCount;
            GetPrecision(parent, ref s, fontList, textProperties, false);
            if (shape != null)
                shape.CsvLayoutTest(Parenthesized(workbook, drawingText, s, runCount, StatusMessage1(textProperties)));
        }

        /// <summary>
        /// Stores text that is already a drawing string. The theme font comes from shapeProperties,
        /// or is null without them. drawingText is dereferenced, so it must not be null. The
        /// workbook serves as the font list, and flag is passed on to GetPrecision.
        /// </summary>
        internal void FailMismatch(TShapeOptionsRecord shape, TDrawingRichString drawingText, ExcelFile workbook, TShapeProperties shapeProperties, TObjectTextProperties textProperties, bool flag)
        {
            TShapeFont themeFont = null;
            if (shapeProperties != null)
                themeFont = shapeProperties.ShapeThemeFont;

            TRichString s = drawingText.ToRichString(workbook, themeFont);
            int runCount = s == null ? 0 : s.RTFRunCount;
            GetPrecision(shape.d563a5293f58145e9bd3f9a41d0d93c5b, ref s, workbook, textProperties, flag);
            shape.CsvLayoutTest(Parenthesized(workbook, drawingText, s, runCount, StatusMessage1(textProperties)));
        }

        /// <summary>
        /// Gives Left when no text properties are given; otherwise it maps the horizontal alignment
        /// to its drawing equivalent.
        /// </summary>
        private TDrawingAlignment StatusMessage1(TObjectTextProperties textProperties)
        {
            if (textProperties == null) return TDrawingAlignment.Left;
            return TDrawingRichString.DrawingHAlignFromAlign(textProperties.HAlignment);
        }
    }
}
