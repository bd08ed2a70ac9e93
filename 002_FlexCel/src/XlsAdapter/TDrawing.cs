/*
 * Reads and changes the pictures and shapes held in RefType's drawing. A shape is found either by
 * its position in RefType.CharsUsed or by resolving objectPath through
 * TDrawingObjectPath.FindMembers. Header and footer images are found by name instead: the name is
 * built from the kind and section, for example "CFFIRST", and matched case-insensitively while
 * scanning shapes from the last to the first. Several entry points raise ErrLoadingEscher when
 * RefType.Payment is null and then pass the work to the resolved shape. Other methods reorder
 * entries of RefType.CompileTasks through AddBody, or report whether any entry, including shapes
 * nested in groups, passes UnsafeError.
 */
using System;

namespace FlexCel.XlsAdapter
{
    internal partial class TDrawing
    {
        /// <summary>
        /// Stores new picture data on one shape. When byPath is set and the path resolves to
        /// nothing, the method returns silently instead of throwing as GetQueryObject does.
        /// </summary>
        internal void TestVersion123(int objectIndex, byte[] data, FlexCel.Core.TXlsImgType imageType, bool byPath, string objectPath, FlexCel.Core.TSVGBlip svgData)
        {
            TShapeOptionsRecord shape = null;
            if (byPath)
            {
                TContainerRecord node = TDrawingObjectPath.FindMembers(RefType, objectIndex, objectPath);
                if (node == null)
                {
                    return;
                }

                // The container may hold no TShapeOptionsRecord; the null that results is absorbed
                // by SetMethodProps.
                shape = node.GetListRoot<TShapeOptionsRecord>();
            }
            else
            {
                shape = RefType.CharsUsed.ChunkedSend(objectIndex);
            }

            SetMethodProps(shape, data, imageType, svgData);
        }

        /// <summary>
        /// Does nothing for a null shape. Otherwise the SVG data is set first, so it is replaced
        /// even when the raster bytes are empty.
        /// </summary>
        internal void SetMethodProps(TShapeOptionsRecord shape, byte[] data, FlexCel.Core.TXlsImgType imageType, FlexCel.Core.TSVGBlip svgData)
        {
            if (shape == null)
            {
                return;
            }

            shape.FiltersGoHere.ChunkUpper = svgData.Clone();
            // An empty array is not stored. SetPrelight writes ValueFactory as a Bmp image
            // instead.
            if (data.Length == 0)
            {
                SetPrelight(shape);
                return;
            }

            shape.ClickHandler(data, imageType);
        }

        /// <summary>
        /// Sets the image for one header or footer slot, updating the last shape whose name matches
        /// or adding a new one through FindFile.
        /// </summary>
        internal void MethodAttr(FlexCel.Core.THeaderAndFooterKind kind, FlexCel.Core.THeaderAndFooterPos section, byte[] data, FlexCel.Core.TXlsImgType imageType, FlexCel.Core.THeaderOrFooterImageProperties imageProperties)
        {
            string volt = CheckTimeout(kind, section);
            // With no shape list at all, a new shape named volt is added, and its orientation is
            // read from data by GetJPEGOrientation.
            if (RefType.CharsUsed == null)
            {
                FindFile(null, data, imageType, imageProperties, true, volt, null, 0, null, false, FlexCel.Core.ImageUtils.GetJPEGOrientation(data), FlexCel.Core.TSVGBlip.Empty);
                return;
            }

            // Scans from the last index down, so if two shapes share the name, the later one is
            // updated.
            for (int num = RefType.CharsUsed.if1d49c6ce70a4c008e64bd92063b0aa1 - 1; num >= 0; num--)
            {
                TShapeOptionsRecord gotoOrigin = RefType.CharsUsed.ChunkedSend(num);
                if (string.Equals(gotoOrigin.r652fea2b3be94807ae4baba3a5836421, volt, StringComparison.OrdinalIgnoreCase))
                {
                    if (data.Length == 0)
                    {
                        // Empty data goes through GetDomainBase by index, which ends in
                        // SetPrelight.
                        GetDomainBase(num, false, null);
                    }
                    else
                    {
                        gotoOrigin.ClickHandler(data, imageType);
                    }

                    // The anchor from imageProperties is applied whether the picture was replaced
                    // or reset.
                    gotoOrigin.SimpleEdit1(imageProperties.Anchor);
                    return;
                }
            }

            // Reached only when no existing shape carries the name, so a new one is added.
            FindFile(null, data, imageType, imageProperties, true, volt, null, 0, null, false, FlexCel.Core.ImageUtils.GetJPEGOrientation(data), FlexCel.Core.TSVGBlip.Empty);
        }

        /// <summary>
        /// Returns the cell range the shape's CheckFrozen computes for workbook, or null when the
        /// index or path finds no shape.
        /// </summary>
        internal FlexCel.Core.TCellAddressRange MergeGenerated(int objectIndex, string objectPath, bool byPath, FlexCel.Core.ExcelFile workbook)
        {
            if (RefType.Payment == null)
            {
                XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);
            }

            TShapeOptionsRecord gotoOrigin;
            if (byPath)
            {
                gotoOrigin = PerformLeft(objectIndex, objectPath);
            }
            else
            {
                gotoOrigin = RefType.CharsUsed.ChunkedSend(objectIndex);
            }

            if (gotoOrigin == null)
            {
                return null;
            }

            return gotoOrigin.CheckFrozen(workbook);
        }

        /// <summary>
        /// True only when the shape holds SVG PictureData. False when the shape is missing, even if
        /// it has raster data.
        /// </summary>
        internal bool FixRootDest(int objectIndex, string objectPath, bool byPath)
        {
            if (RefType.Payment == null)
            {
                XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);
            }

            TShapeOptionsRecord gotoOrigin;
            if (byPath)
            {
                gotoOrigin = PerformLeft(objectIndex, objectPath);
            }
            else
            {
                gotoOrigin = RefType.CharsUsed.ChunkedSend(objectIndex);
            }

            if (gotoOrigin == null)
            {
                return false;
            }

            return gotoOrigin.FiltersGoHere.ChunkUpper.PictureData != null;
        }

        /// <summary>
        /// Writes one image of a shape to output and may change imageType. When fromAll is set, the
        /// index is read through RemoveApiKey instead of ChunkedSend.
        /// </summary>
        internal void EnterMode(int objectIndex, string objectPath, System.IO.Stream output, ref FlexCel.Core.TXlsImgType imageType, bool byPath, FlexCel.Core.TShapeOption option, bool fromAll, bool returnSvg)
        {
            if (!fromAll)
            {
                _ = RefType.CharsUsed.if1d49c6ce70a4c008e64bd92063b0aa1;
            }
            else
            {
                _ = RefType.CharsUsed.f4087f53fc05f4121bb8c7d10c2a2b40d;
            }

            if (RefType.Payment == null)
            {
                XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);
            }

            TShapeOptionsRecord gotoOrigin;
            if (byPath)
            {
                gotoOrigin = PerformLeft(objectIndex, objectPath);
            }
            else if (fromAll)
            {
                gotoOrigin = RefType.CharsUsed.RemoveApiKey(objectIndex);
            }
            else
            {
                gotoOrigin = RefType.CharsUsed.ChunkedSend(objectIndex);
            }

            if (gotoOrigin == null)
            {
                return;
            }

            // SVG bytes are returned only when the caller asks for them, the option is pib and SVG
            // data exists. imageType then becomes Svg; with a null output only the type is
            // reported.
            if (returnSvg && option == FlexCel.Core.TShapeOption.pib && gotoOrigin.FiltersGoHere.ChunkUpper?.PictureData != null)
            {
                imageType = FlexCel.Core.TXlsImgType.Svg;
                output?.Write(gotoOrigin.FiltersGoHere.ChunkUpper.PictureData, 0, gotoOrigin.FiltersGoHere.ChunkUpper.PictureData.Length);
                return;
            }

            // All other cases let the shape write the requested option and set imageType itself.
            gotoOrigin.EnumAppDomains(output, ref imageType, option);
        }

        /// <summary>
        /// Maps a section to its two-letter code, for example HeaderRight gives "RH". An unlisted
        /// value yields string.Empty.
        /// </summary>
        private static string TestDistinctX(FlexCel.Core.THeaderAndFooterPos section)
        {
            return section switch
            {
                FlexCel.Core.THeaderAndFooterPos.HeaderLeft => "LH", 
                FlexCel.Core.THeaderAndFooterPos.HeaderCenter => "CH", 
                FlexCel.Core.THeaderAndFooterPos.HeaderRight => "RH", 
                FlexCel.Core.THeaderAndFooterPos.FooterLeft => "LF", 
                FlexCel.Core.THeaderAndFooterPos.FooterCenter => "CF", 
                FlexCel.Core.THeaderAndFooterPos.FooterRight => "RF", 
                _ => string.Empty, 
            };
        }

        /// <summary>
        /// Builds the shape name for a header or footer slot. For example, FooterCenter with
        /// FirstPage gives "CFFIRST", EvenPages gives "CFEVEN", and Default or any other kind gives
        /// plain "CF".
        /// </summary>
        private static string CheckTimeout(FlexCel.Core.THeaderAndFooterKind kind, FlexCel.Core.THeaderAndFooterPos section)
        {
            return kind switch
            {
                FlexCel.Core.THeaderAndFooterKind.Default => TestDistinctX(section), 
                FlexCel.Core.THeaderAndFooterKind.FirstPage => TestDistinctX(section) + "FIRST", 
                FlexCel.Core.THeaderAndFooterKind.EvenPages => TestDistinctX(section) + "EVEN", 
                _ => TestDistinctX(section), 
            };
        }

        /// <summary>
        /// Writes the pib image of the last shape whose name matches. If nothing matches, or there
        /// is no drawing, output and imageType are left untouched.
        /// </summary>
        internal void WriteMinKey(FlexCel.Core.THeaderAndFooterKind kind, FlexCel.Core.THeaderAndFooterPos section, System.IO.Stream output, ref FlexCel.Core.TXlsImgType imageType)
        {
            string txt = CheckTimeout(kind, section);
            if (RefType == null || RefType.CharsUsed == null)
            {
                return;
            }

            for (int num = RefType.CharsUsed.if1d49c6ce70a4c008e64bd92063b0aa1 - 1; num >= 0; num--)
            {
                TShapeOptionsRecord gotoOrigin = RefType.CharsUsed.ChunkedSend(num);
                if (string.Equals(gotoOrigin.r652fea2b3be94807ae4baba3a5836421, txt, StringComparison.OrdinalIgnoreCase))
                {
                    gotoOrigin.EnumAppDomains(output, ref imageType, FlexCel.Core.TShapeOption.pib);
                    break;
                }
            }
        }

        /// <summary>
        /// Collects the properties of one shape into a TImageProperties, taking some values from
        /// the shape and others from the object data returned by ToRegex. The anchor comes from
        /// VerifyMatchIs, which receives valut by reference.
        /// </summary>
        internal FlexCel.Core.TImageProperties FromXmlString(FlexCel.Core.ExcelFile workbook, int objectIndex, bool byPath, string objectPath)
        {
            TShapeOptionsRecord queryObject = GetQueryObject(objectIndex, objectPath, byPath);
            long[] valut = null;
            TObjRecordData mockDataReader2 = queryObject.ToRegex();
            return new FlexCel.Core.TImageProperties(queryObject.VerifyMatchIs(ref valut), queryObject.s8eb91b240b594de79cabad80ad4b770b, queryObject.r652fea2b3be94807ae4baba3a5836421, queryObject.mc183d7f5c59f4a6f814a01526a882abd, queryObject.m9648686f562f4c5fbd0714839d00749c, queryObject.c8311f4f4c579416292a183f8b46e0e8d, queryObject.x65e3b932a0124625914a6301aa53633b, queryObject.x96c32a3be3e245b68d2ecb5b002006d8, mockDataReader2.z6b16e86f88a3438da5456ee7936af629, mockDataReader2.fa325322f668e4ac591a4dd1d4abcf377, mockDataReader2.t821c361a0de24f0a807769b3a0289730, mockDataReader2.ud93f0be750194dcea826289061144a9a, mockDataReader2.p28e02a9b3ee1459ca6316273e0054afc, mockDataReader2.p5f3d42d47b5a45938070e8ad4870606f, mockDataReader2.l60d0d001a00c457580b9e7787b0284ee, mockDataReader2.qbbf44abc3e1c48608fc9eac8d17687b3, queryObject.BreakLeaseImpl(workbook), queryObject.v976d863f77ec4000ade56656b3a69408, null, queryObject.q8d43551dc244495eac7fa7651238b805, queryObject.x732ad0b19d6f426bab4a93c12125d3b2, queryObject.ad3a90ccc44e94aac87357061c0ad5ae1, queryObject.ba3fd28e99a2b4a8896ac61d23453e294, true, mockDataReader2.ha74ae766e2bf4917b369fa644a939ce5);
        }

        /// <summary>
        /// Returns the properties of the last header or footer shape whose name matches, or null
        /// when there is none.
        /// </summary>
        internal FlexCel.Core.THeaderOrFooterImageProperties AddOverrides(FlexCel.Core.THeaderAndFooterKind kind, FlexCel.Core.THeaderAndFooterPos section)
        {
            string volt = CheckTimeout(kind, section);
            if (RefType == null || RefType.CharsUsed == null)
            {
                return null;
            }

            for (int num = RefType.CharsUsed.if1d49c6ce70a4c008e64bd92063b0aa1 - 1; num >= 0; num--)
            {
                TShapeOptionsRecord gotoOrigin = RefType.CharsUsed.ChunkedSend(num);
                if (string.Equals(gotoOrigin.r652fea2b3be94807ae4baba3a5836421, volt, StringComparison.OrdinalIgnoreCase))
                {
                    return PostJson(gotoOrigin);
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null when there is no drawing or shape list; otherwise returns whatever
        /// ChunkedSend gives for index.
        /// </summary>
        internal TShapeOptionsRecord WithGeolocator(int index)
        {
            if (RefType == null || RefType.CharsUsed == null)
            {
                return null;
            }

            return RefType.CharsUsed.ChunkedSend(index);
        }

        /// <summary>
        /// Only the anchor, from CheckComImport, and the listed shape fields vary. The boolean
        /// flags passed are fixed constants for every shape.
        /// </summary>
        private static FlexCel.Core.THeaderOrFooterImageProperties PostJson(TShapeOptionsRecord shape)
        {
            return new FlexCel.Core.THeaderOrFooterImageProperties(shape.CheckComImport(), shape.s8eb91b240b594de79cabad80ad4b770b, shape.mc183d7f5c59f4a6f814a01526a882abd, shape.m9648686f562f4c5fbd0714839d00749c, shape.c8311f4f4c579416292a183f8b46e0e8d, shape.x65e3b932a0124625914a6301aa53633b, shape.x96c32a3be3e245b68d2ecb5b002006d8, true, true, false, false, false, false, false, true, null, shape.q8d43551dc244495eac7fa7651238b805, shape.x732ad0b19d6f426bab4a93c12125d3b2, shape.ad3a90ccc44e94aac87357061c0ad5ae1, shape.ba3fd28e99a2b4a8896ac61d23453e294, true);
        }

        /// <summary>
        /// Applies the new anchor using list, then the shape name, then the alt text stored as the
        /// wzDescription option. A missing shape is reported by GetQueryObject.
        /// </summary>
        internal void CombinedAsset(int objectIndex, FlexCel.Core.TImageProperties imageProperties, TSheet list, string objectPath, bool byPath)
        {
            TShapeOptionsRecord queryObject = GetQueryObject(objectIndex, objectPath, byPath);
            queryObject.AppDomainTypes(imageProperties.Anchor, list);
            queryObject.r652fea2b3be94807ae4baba3a5836421 = imageProperties.ShapeName;
            queryObject.GetDecimal(FlexCel.Core.TShapeOption.wzDescription, imageProperties.AltText);
        }

        /// <summary>
        /// Resolves to a drawing record rather than the shape options. By path it is the found
        /// container itself; by index it is the shape's d563a5293f58145e9bd3f9a41d0d93c5b.
        /// BasicQuerying compares this record against CompileTasks entries.
        /// </summary>
        private TDrawingRecord GetValueType(int objectIndex, string objectPath, bool byPath)
        {
            if (byPath)
            {
                TContainerRecord implicitCast = TDrawingObjectPath.FindMembers(RefType, objectIndex, objectPath);
                if (implicitCast == null)
                {
                    // Path lookups report ErrObjectNotFound with the path, while index lookups
                    // below report ErrInternal.
                    XlsMessages.ThrowException(XlsErr.ErrObjectNotFound, objectPath);
                }

                return implicitCast;
            }

            if (RefType.CharsUsed == null)
            {
                XlsMessages.ThrowException(XlsErr.ErrInternal);
            }

            TShapeOptionsRecord gotoOrigin = RefType.CharsUsed.ChunkedSend(objectIndex);
            if (gotoOrigin == null)
            {
                XlsMessages.ThrowException(XlsErr.ErrInternal);
            }

            return gotoOrigin.d563a5293f58145e9bd3f9a41d0d93c5b;
        }

        /// <summary>
        /// The throwing form of the lookup used in TestVersion123 and MergeGenerated. Any failure
        /// is passed to XlsMessages.ThrowException instead of returning a null shape.
        /// </summary>
        private TShapeOptionsRecord GetQueryObject(int objectIndex, string objectPath, bool byPath)
        {
            if (byPath)
            {
                TContainerRecord implicitCast = TDrawingObjectPath.FindMembers(RefType, objectIndex, objectPath);
                if (implicitCast == null)
                {
                    XlsMessages.ThrowException(XlsErr.ErrObjectNotFound, objectPath);
                }

                TShapeOptionsRecord gotoOrigin = implicitCast.GetListRoot<TShapeOptionsRecord>();
                // A container found by path can still lack a shape-options record, and this is
                // reported the same way as a missing path.
                if (gotoOrigin == null)
                {
                    XlsMessages.ThrowException(XlsErr.ErrObjectNotFound, objectPath);
                }

                return gotoOrigin;
            }

            if (RefType.CharsUsed == null)
            {
                XlsMessages.ThrowException(XlsErr.ErrInternal);
            }

            TShapeOptionsRecord gotoOrigin2 = RefType.CharsUsed.ChunkedSend(objectIndex);
            if (gotoOrigin2 == null)
            {
                XlsMessages.ThrowException(XlsErr.ErrInternal);
            }

            return gotoOrigin2;
        }

        internal string InSearch3(int objectIndex, bool byPath, string objectPath)
        {
            return GetQueryObject(objectIndex, objectPath, byPath).r652fea2b3be94807ae4baba3a5836421;
        }

        /// <summary>
        /// Has no null checks, so it relies on CharsUsed existing and on objectIndex finding a
        /// shape.
        /// </summary>
        internal int TestMix(int objectIndex)
        {
            return RefType.CharsUsed.ChunkedSend(objectIndex).z04ab342df23c4c57a964da4ee9ad94ec;
        }

        /// <summary>
        /// Does nothing when there are no shapes. Otherwise it hands the shape's SanityTest record
        /// to Payment.CommandCaches.GetParent.
        /// </summary>
        internal void AddPropertyKey(int objectIndex, bool byPath, string objectPath)
        {
            if (RefType.CharsUsed == null)
            {
                return;
            }

            if (RefType.Payment == null)
            {
                XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);
            }

            TDrawingRecord c2b = GetQueryObject(objectIndex, objectPath, byPath).SanityTest();
            RefType.Payment.CommandCaches.GetParent(c2b);
        }

        /// <summary>
        /// Returns the position in CompileTasks whose SanityTest record equals the target, or -1.
        /// With useParent, the target is first replaced by its own SanityTest record, which moves
        /// the comparison one level up.
        /// </summary>
        internal int BasicQuerying(int objectIndex, bool byPath, string objectPath, bool useParent)
        {
            TDrawingRecord valueType = GetValueType(objectIndex, objectPath, byPath);
            if (useParent)
            {
                valueType = valueType.SanityTest();
            }

            for (int i = 0; i < RefType.CompileTasks.ya0c1b7a44c604f8cba45d13a10f6b763; i++)
            {
                if (RefType.CompileTasks[i].SanityTest() == valueType)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Hands the SanityTest record of each RandomLock entry whose object data has the
        /// uec3aaed9527247c1b804040c766cad02 flag to Payment.CommandCaches.GetParent, visiting
        /// entries from the last to the first.
        /// </summary>
        internal void ToLines()
        {
            if (RefType.RandomLock == null)
            {
                return;
            }

            if (RefType.Payment == null)
            {
                XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);
            }

            for (int num = RefType.RandomLock.c9cf721bf90764ca0ad4a00e9190720f3 - 1; num >= 0; num--)
            {
                TClientData udtSym = RefType.RandomLock[num];
                // The property pattern matches only entries whose Thisadjust is a TObjRecordData
                // with that flag anything but false.
                if (udtSym.Thisadjust != null && udtSym.Thisadjust is TObjRecordData { uec3aaed9527247c1b804040c766cad02: not false })
                {
                    RefType.Payment.CommandCaches.GetParent(udtSym.SanityTest());
                }
            }
        }

        /// <summary>
        /// Applies AddPropertyKey by index to the last shape whose name matches the header or
        /// footer slot. The break means at most one shape is handed on.
        /// </summary>
        internal void TraceDataTests(FlexCel.Core.THeaderAndFooterKind kind, FlexCel.Core.THeaderAndFooterPos section)
        {
            if (RefType.CharsUsed == null)
            {
                return;
            }

            if (RefType.Payment == null)
            {
                XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);
            }

            string volt = CheckTimeout(kind, section);
            for (int num = RefType.CharsUsed.if1d49c6ce70a4c008e64bd92063b0aa1 - 1; num >= 0; num--)
            {
                if (string.Equals(RefType.CharsUsed.ChunkedSend(num).r652fea2b3be94807ae4baba3a5836421, volt, StringComparison.OrdinalIgnoreCase))
                {
                    AddPropertyKey(num, false, null);
                    break;
                }
            }
        }

        /// <summary>
        /// Resets one shape's picture to the ValueFactory bitmap, after GetQueryObject has reported
        /// any missing shape.
        /// </summary>
        internal void GetDomainBase(int objectIndex, bool byPath, string objectPath)
        {
            TShapeOptionsRecord queryObject = GetQueryObject(objectIndex, objectPath, byPath);
            SetPrelight(queryObject);
        }

        /// <summary>
        /// Static, so a caller holding only a shape can reset it, as SetMethodProps does for empty
        /// data.
        /// </summary>
        internal static void SetPrelight(TShapeOptionsRecord shape)
        {
            shape.ClickHandler(ValueFactory, FlexCel.Core.TXlsImgType.Bmp);
        }

        /// <summary>
        /// Calls AddBody on each adjacent pair from the object's CompileTasks position down to 0.
        /// For example, position 3 gives the calls (3,2), (2,1), (1,0). A position of 0 or less
        /// makes no calls.
        /// </summary>
        internal void VkKeyScanEx(int objectIndex)
        {
            for (int num = RefType.CompileTasks.CreateTable(objectIndex); num > 0; num--)
            {
                AddBody(num, num - 1);
            }
        }

        /// <summary>
        /// Calls AddBody on each adjacent pair from the object's position toward the last entry.
        /// For example, with 5 entries and position 2, it calls (2,3) and then (3,4).
        /// </summary>
        internal void UnsafePeek(int objectIndex)
        {
            for (int num = RefType.CompileTasks.CreateTable(objectIndex); num < RefType.CompileTasks.ya0c1b7a44c604f8cba45d13a10f6b763 - 1; num++)
            {
                AddBody(num, num + 1);
            }
        }

        /// <summary>
        /// Out-of-range positions are ignored silently, so callers may pass neighbours beyond
        /// either end.
        /// </summary>
        private void AddBody(int first, int second)
        {
            if (first < 0 || second < 0)
            {
                return;
            }

            if (first >= RefType.CompileTasks.ya0c1b7a44c604f8cba45d13a10f6b763 || second >= RefType.CompileTasks.ya0c1b7a44c604f8cba45d13a10f6b763)
            {
                return;
            }

            TDrawingRecord colorPoint = RefType.CompileTasks[first].SanityTest();
            TDrawingRecord colorPoint2 = RefType.CompileTasks[second].SanityTest();
            // Both entries must resolve to a SanityTest record. Only then are CompileTasks and
            // Payment.CommandCaches given the same pair, the latter as the two records'
            // TryDeleteTopic results.
            if (colorPoint != null && colorPoint2 != null)
            {
                RefType.CompileTasks.LoadSettings(second, first);
                RefType.Payment.CommandCaches.GetBaseMembers(RefType.Payment.CommandCaches.TryDeleteTopic(colorPoint), RefType.Payment.CommandCaches.TryDeleteTopic(colorPoint2));
            }
        }

        /// <summary>
        /// Pairs the object's position with that of objectIndex - 1. AddBody drops the call if
        /// either result is out of range.
        /// </summary>
        internal void SimpleParseAt(int objectIndex)
        {
            int first = RefType.CompileTasks.CreateTable(objectIndex);
            int second = RefType.CompileTasks.CreateTable(objectIndex - 1);
            AddBody(first, second);
        }

        /// <summary>
        /// Pairs the object's position with that of objectIndex + 1. As with SimpleParseAt, AddBody
        /// drops the call when either result is out of range.
        /// </summary>
        internal void PageLeft(int objectIndex)
        {
            int first = RefType.CompileTasks.CreateTable(objectIndex);
            int second = RefType.CompileTasks.CreateTable(objectIndex + 1);
            AddBody(first, second);
        }

        /// <summary>
        /// Gives 0 when there is no drawing or no CompileTasks; otherwise gives the value from
        /// RawEquals.
        /// </summary>
        internal int z1a3203751b0e4209ab5c2426a3502de9
        {
            get
            {
                if (RefType == null || RefType.CompileTasks == null)
                {
                    return 0;
                }

                return RefType.CompileTasks.RawEquals();
            }
        }

        /// <summary>
        /// True as soon as one entry below RawEquals passes CreateAllman, and false when there is
        /// no drawing.
        /// </summary>
        internal bool c65b93a7b2377435da98802b085d2699e
        {
            get
            {
                if (RefType == null || RefType.CompileTasks == null)
                {
                    return false;
                }

                for (int i = 0; i < RefType.CompileTasks.RawEquals(); i++)
                {
                    if (CreateAllman(i))
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Tests the container of the entry at index, reaching into groups through OnInlineByte.
        /// </summary>
        internal bool CreateAllman(int index)
        {
            TContainerRecord node = RefType.CompileTasks.AddAttachment(index).d563a5293f58145e9bd3f9a41d0d93c5b;
            return OnInlineByte(node);
        }

        /// <summary>
        /// Checks a container for a control. A null node, or a node without TClientData object
        /// data, counts as false.
        /// </summary>
        private bool OnInlineByte(TContainerRecord node)
        {
            if (node == null)
            {
                return false;
            }

            TClientData listRoot = node.GetListRoot<TClientData>();
            if (listRoot != null && listRoot.Thisadjust is TObjRecordData reader)
            {
                FlexCel.Core.TObjectType objectType = reader.of6dbfdf7e5f641c98426b87a702f2939;
                if (UnsafeError(reader))
                {
                    return true;
                }

                // A group that is not itself a control is searched recursively, and the first
                // child that passes ends the search.
                if (objectType == FlexCel.Core.TObjectType.Group)
                {
                    TContainerRecord implicitCast = node.d563a5293f58145e9bd3f9a41d0d93c5b;
                    // Children are taken from index 1 on, so the child at index 0 is never tested.
                    for (int i = 1; i < implicitCast.CommandCaches.p9851b6453f5d40edb1c6e2a6d281ce89; i++)
                    {
                        TContainerRecord implicitCast2 = implicitCast.CommandCaches[i] as TContainerRecord;
                        // A PreludeScript child is unwrapped one level to its first child before
                        // the test.
                        if (implicitCast2 is PreludeScript)
                        {
                            implicitCast2 = implicitCast2.CommandCaches[0] as TContainerRecord;
                        }

                        if (OnInlineByte(implicitCast2))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// True for the listed control types. A ComboBox counts only when ApplyFunction allows it,
        /// and a Picture only when one of its three flags is set.
        /// </summary>
        public bool UnsafeError(TObjRecordData reader)
        {
            FlexCel.Core.TObjectType objectType = reader.of6dbfdf7e5f641c98426b87a702f2939;
            return objectType == FlexCel.Core.TObjectType.CheckBox || objectType == FlexCel.Core.TObjectType.Button || objectType == FlexCel.Core.TObjectType.DialogBox || objectType == FlexCel.Core.TObjectType.EditBox || objectType == FlexCel.Core.TObjectType.OptionButton || objectType == FlexCel.Core.TObjectType.GroupBox || ApplyFunction(reader, objectType) || objectType == FlexCel.Core.TObjectType.ListBox || objectType == FlexCel.Core.TObjectType.Label || objectType == FlexCel.Core.TObjectType.Spinner || objectType == FlexCel.Core.TObjectType.ScrollBar || (objectType == FlexCel.Core.TObjectType.Picture && (reader.c97799bc5ebe0439fb0944c1600442139 || reader.ha74ae766e2bf4917b369fa644a939ce5 || reader.x7b70e25e7c0c47e7bc4113c2cbcc5a7e));
        }

        /// <summary>
        /// A ComboBox whose d5d79c7af514f44deb9a9951daadeb120 flag is set is excluded; every other
        /// type gives false here.
        /// </summary>
        private bool ApplyFunction(TObjRecordData reader, FlexCel.Core.TObjectType objectType)
        {
            if (reader.d5d79c7af514f44deb9a9951daadeb120)
            {
                return false;
            }

            return objectType == FlexCel.Core.TObjectType.ComboBox;
        }
    }
}
