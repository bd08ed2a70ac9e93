using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// This class just holds the shape options of a shape. It makes no other operation on the shape.
    /// </summary>
	internal class TShapeOptionsRecord: TDrawingDataRecord
	{
        #region Private variables
        /// <summary>
        /// Ids of options whose values reference an item of NullRoleId.FIsAliased.Items, in the
        /// order they were found or added; each is added together with a picture value in Files.
        /// Close2, GetTestBitmap, FindName and the picture lookups (UpdateSearch, GetDirectories)
        /// walk this list rather than Files.
        /// </summary>
        private List<TShapeOption> AutoPk;
        /// <summary>
        /// Every option of the record keyed by id. A value is a plain 32-bit integer, a complex
        /// byte payload (optionally flagged IsBlipId), a reference to a stored picture, or the
        /// empty-picture marker. The sorted key set is the order RemoveMapFor writes.
        /// </summary>
        private Dictionary<TShapeOption, DockToolButton> Files;
        /// <summary>
        /// Fill set by SerializeSize or GetLoggerTest, or loaded by TestUnset from the extra
        /// record. While it is non-null, RemoveFolder returns a clone of it instead of decoding
        /// options. SignOutAsync clears it whenever fillColor is written.
        /// </summary>
        private TShapeFill SerializedTask;
        /// <summary>
        /// Line cache. ToStatement returns a clone of it before looking at any line option, and
        /// TriggersFired fills it lazily from the extra record.
        /// </summary>
        private TShapeLine Three;
        /// <summary>
        /// Preset or custom geometry. Being non-null is what EndsWith checks, and that switches on
        /// the arrow adjust rewrite in RemoveMapFor.
        /// </summary>
        private FlexCel.Core.TShapeGeometry Where;
        /// <summary>
        /// Font cache, set by GetLoggerTest or ToOrdinal and otherwise loaded once by AddEntries
        /// from the extra record.
        /// </summary>
        private TShapeFont KeptRecords;
        /// <summary>
        /// Shape type last passed to GetLoggerTest. AsUInt32Test falls back to it for a preset
        /// geometry when the container's ShapeType has no entry.
        /// </summary>
        private TShapeType CommitCountEnv;
        private TShapeEffects WordList;
        /// <summary>
        /// Effect style. When it carries an outer shadow, RunOpenQasm, TryCombine and
        /// GetClassLayout read the shadow from it rather than from the shadow options.
        /// </summary>
        private TEffectStyle LastCleaning;

        /// <summary>
        /// Hyperlink object given to DispatchAction for pihlShape. GetFileStream returns it as is,
        /// and only decodes the stored bytes while it is null.
        /// </summary>
        private TDrawingHyperlink UsernameKey;
        /// <summary>
        /// Second hyperlink, stored by UpdateOne and returned by DeleteIfExists; no option in Files
        /// is written for it here.
        /// </summary>
        private TDrawingHyperlink ImageSep;
        /// <summary>
        /// One alpha byte per gradient stop, built by OnWarning with 255 meaning opaque.
        /// AddDeclarator uses it only when its length equals the stop count, and TestQuartz640
        /// hands it to the option list.
        /// </summary>
        private byte[] TopicClient;
        /// <summary>
        /// String cached by BreakLeaseImpl or set directly by LowestSetBit; once non-null, the
        /// extra record is not asked again.
        /// </summary>
        private string ValueComparer;

        /// <summary>
        /// Value wrapped as Always(true, HiddenForm) for each picture option when TestQuartz640
        /// builds the option list.
        /// </summary>
        internal long HiddenForm;
        /// <summary>
        /// Text body. FindProperty, CsvLayoutTest and WriteCharBytes write into it, TestValidate
        /// may replace it from the extra record, and GetTestBitmap copies it with PeekMessage.
        /// </summary>
        private TShapeTextBody LayoutCache;
        /// <summary>
        /// Set once TestValidate has loaded LayoutCache from the extra record, so later calls
        /// return the cached body even if the load gave null.
        /// </summary>
        private bool PersonName;

        /// <summary>
        /// Default for PreferRelativeSize and LockAspectRatio when their 'set' bit is clear: true
        /// reads as true, while false and null both read as false. The picture factories set it to
        /// true, and so does CastAndInvoke on any picture-flagged entry.
        /// </summary>
        private bool? InCredOnly;
        /// <summary>
        /// ShapeId override, filled only by the int constructor; when it has a value, ShapeId
        /// returns it without looking at any container.
        /// </summary>
        private int? FileIsDirty;

        /// <summary>
        /// Transform, extension and SVG data set by UpdateRotation, BoolFromYaml, GetQuery and
        /// OnProcessExit; SetDayExcluded reads its transforms. GetTestBitmap copies it with
        /// Colorize.
        /// </summary>
        internal WeirdType FiltersGoHere;
        /// <summary>
        /// Holder of the same kind for the picture fill: Supports, NullNotInEnum and AsRedirect
        /// write it, and GetLineNumber and QueueSASTest read it.
        /// </summary>
        internal WeirdType HttpImageShown;
        public TChildAnchor WasDoubleClick;
        public TTextHorzOverflow? Antialias;
        public TTextVertOverflow? ModeImpl;
        /// <summary>
        /// Set by GetLoggerTest to true exactly when no text body properties were supplied.
        /// </summary>
        public bool FrameFunc;

        #endregion

        #region Private functions

        internal TShapeOptionsRecord(TDrawingRecordHeader hash, TDrawingGroupCache owner, TDrawingContext editableText, TContainerRecord parentObject) : base(hash, owner, editableText, parentObject)
        {
            HandleRequest();
            // HandleRequest has just set the flag to false; null replaces it, and DeleteWikiPage
            // treats null like false. Only a picture factory or a picture entry in CastAndInvoke
            // turns the defaults to true.
            InCredOnly = null;
        }

        /// <summary>
        /// Resets the record to an empty option set. It re-registers with the container through
        /// ValidatePath, creates new AutoPk and Files, drops the fill, line and geometry caches,
        /// and sets the stored shape type to NotPrimitive. GetPrefixes and GetTestBitmap call it so
        /// parsed or cloned options never land in collections shared with another record. Font,
        /// effects, effect style and text body are not touched here.
        /// </summary>
        private void HandleRequest()
        {
            ValidatePath(TheContentType);

            AutoPk = new List<TShapeOption>(1);
            Files = new Dictionary<TShapeOption, DockToolButton>();
            InCredOnly = false;
            SerializedTask = null;
            Three = null;
            Where = null;
            CommitCountEnv = TShapeType.NotPrimitive;
        }

        /// <summary>
        /// Every parent assignment goes through ValidatePath, so changing the parent also updates
        /// the container's TexCoords link.
        /// </summary>
        internal override TContainerRecord LookupColors
        {
            get { return base.LookupColors; }
            set
            {
                ValidatePath(value);
            }
        }

        /// <summary>
        /// Stores parentObj as the base parent. Then, if TheContentType is a TShapeContainer, it
        /// points that container's TexCoords at this record; Close2 sets it back to null.
        /// HandleRequest passes TheContentType itself, which refreshes the link without changing
        /// the parent.
        /// </summary>
        private void ValidatePath(TContainerRecord parentObj)
        {
            base.LookupColors = parentObj;
            TShapeContainer quartzTable;
            if (FlxUtils.IsType<TShapeContainer>(TheContentType, out quartzTable))
            {
                quartzTable.TexCoords = this;
            }
        }

        /// <summary>
        /// Builds a record without header, owner, context or parent that exists to answer ShapeId
        /// with opt. HandleRequest does not run, so Files and AutoPk are not created by this
        /// constructor.
        /// </summary>
        internal TShapeOptionsRecord(int opt)
            : base(null, null, null, null)
        {
            FileIsDirty = opt;
        }

        /// <summary>
        /// Shared tail of the factories. It empties t, hands it the raw option bytes as Subscribed,
        /// and parses them with CastAndInvoke, which clears Subscribed when done. It then copies
        /// OsFlavor into ExtensionsOnly and returns the same instance it received.
        /// </summary>
        private static TShapeOptionsRecord GetPrefixes(TShapeOptionsRecord t, byte[] init)
        {
            t.HandleRequest();

            t.Subscribed = init;

            t.CastAndInvoke(null);
            t.ExtensionsOnly = t.OsFlavor;
            return t;
        }

        /// <summary>
        /// Builds a picture shape record from image bytes. The image is put in the picture store
        /// first, so its index can be written into the byte table before parsing. The picture
        /// properties from TBaseImageProperties are then applied through the typed setters, which
        /// also keep the size counters right.
        /// </summary>
        internal static TShapeOptionsRecord PushPosition(byte[] picw, TXlsImgType imgType, TBaseImageProperties properties, string myTextChkComment, TDrawingGroupCache owner, TDrawingContext editableText, TContainerRecord parentObject)
        {
            // The third header argument, 18, is the length of the three-entry byte table below;
            // each factory pairs its table with a header of matching length.
            var ret = new TShapeOptionsRecord(new TDrawingRecordHeader(0x33, 0xF00B, 18), owner, editableText, parentObject);
            byte[] rawShapeOptions = new byte[] {
                                                0x04,0x41,0,0, 0,0, 0xbf,0x01, 0,0, 0x01,0, 
                                                0xbf,0x03, 0,0, 0x08,0,
                                            };
            // Writes the picture store index plus one into bytes 2 to 5, the value of the first
            // 6-byte entry. CastAndInvoke subtracts one when it reads a picture reference, so
            // store index 0 is written as 1 and a stored 0 would mean no picture. The checked
            // block throws OverflowException for an index of int.MaxValue.
            FlexCel.Core.ByteArrayConverter.SetUInt32(rawShapeOptions, 2, checked(ret.SetLoadedEvent(picw, imgType) + 1));

            // GetPrefixes returns the same object it was given; the assignment only keeps the flow
            // uniform with the other factories.
            ret = GetPrefixes(ret, rawShapeOptions);

            // Must come after GetPrefixes, because HandleRequest inside it resets the flag. True
            // makes PreferRelativeSize and LockAspectRatio read as true unless their flag is
            // explicitly stored.
            ret.InCredOnly = true;
            ret.PictureName = properties.FileName;
            ret.ShapeName = myTextChkComment;
            ret.TransparentColor = properties.TransparentColor;
            ret.Brightness = properties.Brightness;
            ret.Contrast = properties.Contrast;
            ret.Gamma = properties.Gamma;

            // Only values that differ from what the record already reports are written. With
            // InCredOnly true, both ratio flags read true, so only false needs an entry. BiLevel
            // and Grayscale read false when absent, so only true is stored.
            if (properties.PreferRelativeSize == false) ret.PreferRelativeSize = properties.PreferRelativeSize;
            if (properties.LockAspectRatio == false) ret.LockAspectRatio = properties.LockAspectRatio;
            if (properties.BiLevel) ret.BiLevel = properties.BiLevel;
            if (properties.Grayscale) ret.Grayscale = properties.Grayscale;

            // The CropArea setter drops any side that is zero, so an uncropped picture adds no
            // crop entries.
            ret.CropArea = properties.CropArea;
            
            // The setters grew OsFlavor and ExtensionsOnly by the same amounts; this leaves them
            // equal, as GetPrefixes does.
            ret.ExtensionsOnly = ret.OsFlavor;
            
            return ret;
        }

        /// <summary>
        /// Builds a record from a fixed 54-byte table of nine 6-byte entries. Nothing is stored in
        /// the picture store, so the options come only from the table.
        /// </summary>
        internal static TShapeOptionsRecord EatKeyword(TDrawingGroupCache owner, TDrawingContext editableText, TContainerRecord parentObject, int writeIndex)
        {
            var ret = new TShapeOptionsRecord(new TDrawingRecordHeader(0x93, 0xF00B, 54), owner, editableText, parentObject);

            byte[] rawShapeOptions = new byte[] {
                0x80, 0x00, 0, 0, 0, 0,
                                            
                0xbf, 0x00, 0x08, 0, 0x08, 0,
                0x58, 0x01, 0, 0, 0, 0,
                0x81, 0x01, 0x50, 0, 0, 0x08,
                0x83, 0x01, 0x50, 0, 0, 0x08,
                0xbf, 0x01, 0x10, 0, 0x11, 0,
                0x01, 0x02, 0, 0, 0, 0,

                0x3f, 0x02, 0x03, 00, 0x03, 0,
                0xbf, 0x03, 0x02, 0, 0x0A, 0,
            };
            // GetPrefixes parses the table into Files; from here on the record can be edited
            // through the setters like any loaded one.
            return GetPrefixes(ret, rawShapeOptions);
        }

        /// <summary>
        /// Builds a record with an empty option table and a header length of 0. It is the starting
        /// point for records whose options are all added later by setters.
        /// </summary>
        internal static TShapeOptionsRecord IsBaseEvent(TDrawingGroupCache owner, TDrawingContext editableText, TContainerRecord parentObject)
        {
            return GetPrefixes(new TShapeOptionsRecord(new TDrawingRecordHeader(3, 0xF00B, 0), owner, editableText, parentObject), new byte[0]);
        }

        /// <summary>
        /// Two-entry fixed table (12 bytes, matching the header length). No picture is added to the
        /// store first.
        /// </summary>
        internal static TShapeOptionsRecord SetMember(TDrawingGroupCache owner, TDrawingContext editableText, TContainerRecord parentObject)
        {
            var ret = new TShapeOptionsRecord(new TDrawingRecordHeader(0x23, 0xF00B, 12), owner, editableText, parentObject);
            byte[] rawShapeOptions = new byte[] {
                0xbf, 0x00, 0x08, 0, 0x08, 0,
                0xbf, 0x01, 0x10, 0, 0x11, 0,
            };
            return GetPrefixes(ret, rawShapeOptions);
        }

        /// <summary>
        /// Three-entry fixed table, 18 bytes like the header length. The blank lines inside the
        /// table have no effect on its contents.
        /// </summary>
        internal static TShapeOptionsRecord LinkClicked(TDrawingGroupCache owner, TDrawingContext editableText, TContainerRecord parentObject)
        {
            var ret =  new TShapeOptionsRecord(new TDrawingRecordHeader(0x33, 0xF00B, 18), owner, editableText, parentObject);
            byte[] rawShapeOptions = new byte[] {
                0x04, 0x00, 0, 0, 0, 0,
                
                0x7f, 0x00, 0x04, 0x00, 0x04, 0x00,
                                                                                          
                0xBF, 0x03, 0, 0, 0, 0,
            };
            return GetPrefixes(ret, rawShapeOptions);
        }

        /// <summary>
        /// Three fixed entries (18 bytes). Like the other plain factories, it takes no image, so
        /// AutoPk is filled only if CastAndInvoke finds picture entries in the table.
        /// </summary>
        internal static TShapeOptionsRecord SetSpherical(TDrawingGroupCache owner, TDrawingContext editableText, TContainerRecord parentObject)
        {
            var ret = new TShapeOptionsRecord(new TDrawingRecordHeader(0x33, 0xF00B, 18), owner, editableText, parentObject);
            byte[] rawShapeOptions = new byte[] {
                0xbf, 0x00, 0x08, 0, 0x08, 0,
                0x81, 0x01, 0x09, 0, 0x00, 0x08,
                0xc0, 0x01, 0x40, 0, 0x00, 0x08
            };
            return GetPrefixes(ret, rawShapeOptions);
        }

        /// <summary>
        /// Four fixed entries, 24 bytes to match the header length.
        /// </summary>
        internal static TShapeOptionsRecord IsOSSuspended(TDrawingGroupCache owner, TDrawingContext editableText, TContainerRecord parentObject)
        {
            var ret = new TShapeOptionsRecord(new TDrawingRecordHeader(0x43, 0xF00B, 24), owner, editableText, parentObject);
            byte[] rawShapeOptions = new byte[] {
                0x7f, 0x00, 0x04, 0x01, 0x04, 0x01,
                0xbf, 0x00, 0x08, 0x00, 0x08, 0x00,
                0xff, 0x01, 0x00, 0x00, 0x08, 0x00,
                0xBF, 0x03, 0x00, 0x00, 0x02, 0x00,
            };
            return GetPrefixes(ret, rawShapeOptions);
        }

        /// <summary>
        /// Ten fixed entries, 0x3c (60) bytes to match the header. Complete2 uses a table of the
        /// same size that differs in its later entries.
        /// </summary>
        internal static TShapeOptionsRecord GetIdMember(TDrawingGroupCache owner, TDrawingContext editableText, TContainerRecord parentObject)
        {
            var ret = new TShapeOptionsRecord(new TDrawingRecordHeader(0xa3, 0xF00B, 0x3c), owner, editableText, parentObject);
            byte[] rawShapeOptions = new byte[] {
                0x7f, 0x00, 0x00, 0x01, 0x00, 0x01,
                0x80, 0x00, 0, 0, 0, 0,
                0x85, 0x00, 0x01, 0, 0x00, 0,
                0x8B, 0x00, 0x02, 0, 0x00, 0,

                0xbf, 0x00, 0x08, 0x00, 0x1a, 0x00,

                0x7f, 0x01, 0x29, 0, 0x29, 0,
                0x81, 0x01, 0x41, 0, 0x00, 0x08,
                0xbf, 0x01, 0x00, 0, 0x10, 0,
                0xc0, 0x01, 0x40, 0, 0x00, 0x08,
                0xff, 0x01, 0x00, 0, 0x08, 0,
            };
            return GetPrefixes(ret, rawShapeOptions);
        }

        /// <summary>
        /// Ten-entry, 60-byte table. Its first five entries equal those of GetIdMember,
        /// ParseReference, GetWriteLock, SetupAsset and ParseServers.
        /// </summary>
        internal static TShapeOptionsRecord Complete2(TDrawingGroupCache owner, TDrawingContext editableText, TContainerRecord parentObject)
        {
            var ret = new TShapeOptionsRecord(new TDrawingRecordHeader(0xa3, 0xF00B, 0x3c), owner, editableText, parentObject);
            byte[] rawShapeOptions = new byte[] {
                0x7f, 0x00, 0x00, 0x01, 0x00, 0x01,
                0x80, 0x00, 0, 0, 0, 0,
                0x85, 0x00, 0x01, 0, 0x00, 0,
                0x8B, 0x00, 0x02, 0, 0x00, 0,

                0xbf, 0x00, 0x08, 0x00, 0x1a, 0x00,

                0x81, 0x01, 0x43, 0, 0x00, 0x08,
                0x83, 0x01, 0x43, 0, 0x00, 0x08,
                0xbf, 0x01, 0x11, 0, 0x11, 0,
                0xc0, 0x01, 0x40, 0, 0x00, 0x08,
                0xBF, 0x03, 0x08, 0, 0x08, 0,
            };
            return GetPrefixes(ret, rawShapeOptions);
        }

        /// <summary>
        /// Eight entries, 0x30 (48) bytes. The closing brace of the array sits on the last data
        /// line, which does not change the contents.
        /// </summary>
        internal static TShapeOptionsRecord ParseReference(TDrawingGroupCache owner, TDrawingContext editableText, TContainerRecord parentObject)
        {
            var ret = new TShapeOptionsRecord(new TDrawingRecordHeader(0x83, 0xF00B, 0x30), owner, editableText, parentObject);
            byte[] rawShapeOptions = new byte[] {
                0x7f, 0x00, 0x00, 0x01, 0x00, 0x01,
                0x80, 0x00, 0, 0, 0, 0,
                0x85, 0x00, 0x01, 0, 0x00, 0,
                0x8B, 0x00, 0x02, 0, 0x00, 0,

                0xbf, 0x00, 0x08, 0x00, 0x1a, 0x00,

                0xbf, 0x01, 0x00, 0, 0x10, 0,
                0xc0, 0x01, 0x40, 0, 0x00, 0x08, 
                0xff, 0x01, 0x08, 0, 0x08, 0,            };
            return GetPrefixes(ret, rawShapeOptions);
        }

        /// <summary>
        /// Five fixed entries, 30 bytes matching the header.
        /// </summary>
        internal static TShapeOptionsRecord ScriptNames(TDrawingGroupCache owner, TDrawingContext editableText, TContainerRecord parentObject)
        {
            var ret = new TShapeOptionsRecord(new TDrawingRecordHeader(0x53, 0xF00B, 30), owner, editableText, parentObject);
            byte[] rawShapeOptions = new byte[] {
                0x7f, 0x00, 0x00, 0x01, 0x00, 0x01,
                0x85, 0x00, 0x01, 0, 0x00, 0,
                0xbf, 0x00, 0x08, 0x00, 0x08, 0x00,
                                                                                          
                0xc0, 0x01, 0x40, 0, 0x00, 0x08,
                0xff, 0x01, 0, 00, 0x08, 0,
            };
            return GetPrefixes(ret, rawShapeOptions);
        }

        /// <summary>
        /// Eleven fixed entries, 66 bytes matching the header; it is the largest table among these
        /// factories.
        /// </summary>
        internal static TShapeOptionsRecord GetWriteLock(TDrawingGroupCache owner, TDrawingContext editableText, TContainerRecord parentObject)
        {
            var ret = new TShapeOptionsRecord(new TDrawingRecordHeader(0xb3, 0xF00B, 66), owner, editableText, parentObject);
            byte[] rawShapeOptions = new byte[] {
                0x7f, 0x00, 0x00, 0x01, 0x00, 0x01,
                0x80, 0x00, 0, 0, 0, 0,
                0x85, 0x00, 0x01, 0, 0x00, 0,
                0x8B, 0x00, 0x02, 0, 0x00, 0,

                0xbf, 0x00, 0x08, 0x00, 0x1a, 0x00,

                0x81, 0x01, 0x41, 0x00, 0x00, 0x08,
                0x83, 0x01, 0x41, 0x00, 0x00, 0x08,
                                                                                          
                0xbf, 0x01, 0x10, 0x00, 0x10, 0x00,
                0xc0, 0x01, 0x40, 0x00, 0x00, 0x08,
                0xff, 0x01, 0x08, 00, 0x08, 0,
                0x3f, 0x02, 0x0, 00, 0x02, 0,
            };
            return GetPrefixes(ret, rawShapeOptions);
        }

        /// <summary>
        /// Four fixed entries (24 bytes) parsed straight into Files through GetPrefixes.
        /// </summary>
        internal static TShapeOptionsRecord AddUser(TDrawingGroupCache owner, TDrawingContext editableText, TContainerRecord parentObject)
        {
            var ret = new TShapeOptionsRecord(new TDrawingRecordHeader(0x43, 0xF00B, 24), owner, editableText, parentObject);
            byte[] rawShapeOptions = new byte[] {
                0x7f, 0x00, 0x00, 0x01, 0x00, 0x01,
                0xbf, 0x00, 0x08, 0x00, 0x08, 0x00,
                0xc0, 0x01, 0x40, 0, 0x00, 0x08,
                0xff, 0x01, 0, 00, 0x08, 0,
            };
            return GetPrefixes(ret, rawShapeOptions);
        }

        /// <summary>
        /// Nine entries, 54 bytes to match the header; the blank line before the last entry does
        /// not change the contents.
        /// </summary>
        internal static TShapeOptionsRecord SetupAsset(TDrawingGroupCache owner, TDrawingContext editableText, TContainerRecord parentObject)
        {
            var ret = new TShapeOptionsRecord(new TDrawingRecordHeader(0x93, 0xF00B, 54), owner, editableText, parentObject);
            byte[] rawShapeOptions = new byte[] {
                0x7f, 0x00, 0x00, 0x01, 0x00, 0x01,
                0x80, 0x00, 0, 0, 0, 0,
                0x85, 0x00, 0x01, 0, 0x00, 0,
                0x8B, 0x00, 0x02, 0, 0x00, 0,

                0xbf, 0x00, 0x08, 0x00, 0x1a, 0x00,

                0x81, 0x01, 0x41, 0x00, 0x00, 0x08,
                0xbf, 0x01, 0x00, 0, 0x10, 0,
                0xc0, 0x01, 0x40, 0, 0x00, 0x08,

                0xff, 0x01, 0, 00, 0x08, 0,
            };
            return GetPrefixes(ret, rawShapeOptions);
        }

        /// <summary>
        /// Six fixed entries, 36 bytes, with the same first five entries as the larger tables
        /// above.
        /// </summary>
        internal static TShapeOptionsRecord ParseServers(TDrawingGroupCache owner, TDrawingContext editableText, TContainerRecord parentObject)
        {
            var ret = new TShapeOptionsRecord(new TDrawingRecordHeader(0x63, 0xF00B, 36), owner, editableText, parentObject);
            byte[] rawShapeOptions = new byte[] {
                0x7f, 0x00, 0x00, 0x01, 0x00, 0x01,
                0x80, 0x00, 0, 0, 0, 0,
                0x85, 0x00, 0x01, 0, 0x00, 0,
                0x8B, 0x00, 0x02, 0, 0x00, 0,

                0xbf, 0x00, 0x08, 0x00, 0x1a, 0x00,

                0xc0, 0x01, 0x40, 0, 0x00, 0x08,
            };
            return GetPrefixes(ret, rawShapeOptions);
        }

        /// <summary>
        /// Three fixed entries, 18 bytes matching the header length.
        /// </summary>
        internal static TShapeOptionsRecord SetService(TDrawingGroupCache owner, TDrawingContext editableText, TContainerRecord parentObject)
        {
            var ret = new TShapeOptionsRecord(new TDrawingRecordHeader(0x33, 0xF00B, 18), owner, editableText, parentObject);
            byte[] rawShapeOptions = new byte[] {
                0x7f, 0x00, 0x04, 0x01, 0x04, 0x01,
                0xbf, 0x00, 0x08, 0x00, 0x08, 0x00,
                0xc0, 0x01, 0x40, 0, 0x00, 0x08,

            };
            return GetPrefixes(ret, rawShapeOptions);
        }

        /// <summary>
        /// Five fixed entries (30 bytes) parsed through GetPrefixes like the other plain factories.
        /// </summary>
        internal static TShapeOptionsRecord EvenMinuteDate(TDrawingGroupCache owner, TDrawingContext editableText, TContainerRecord parentObject)
        {
            var ret = new TShapeOptionsRecord(new TDrawingRecordHeader(0x53, 0xF00B, 30), owner, editableText, parentObject);
            byte[] rawShapeOptions = new byte[] {
                0x7f, 0x00, 0x04, 0x01, 0x04, 0x01,
                0xbf, 0x00, 0x08, 0x00, 0x08, 0x00,

                0x81, 0x01, 0x4E, 0, 0x00, 0x08,
                0xbf, 0x01, 0x10, 0, 0x10, 0,
                0xBF, 0x03, 0x00, 0x00, 0x02, 0,
            };
            return GetPrefixes(ret, rawShapeOptions);
        }

        /// <summary>
        /// Same flow as PushPosition with a six-entry table (36 bytes). Here the picture index plus
        /// one goes into bytes 8 to 11, the value of the second entry, before the table is parsed.
        /// </summary>
        internal static TShapeOptionsRecord ReadNull(byte[] picw, TXlsImgType imgType, TBaseImageProperties properties, string myTextChkComment, TDrawingGroupCache owner, TDrawingContext editableText, TContainerRecord parentObject)
        {
            var ret = new TShapeOptionsRecord(new TDrawingRecordHeader(0x63, 0xF00B, 36), owner, editableText, parentObject);
            byte[] rawShapeOptions = new byte[] {
                0xbf, 0x00, 0x08, 0x00, 0x08, 0x00,
                0x04, 0x41, 0, 0, 0, 0,
                0x0b, 0x01, 0x01, 0, 0, 0,

                0x81, 0x01, 0x09, 0, 0x00, 0x08,
                0x83, 0x01, 0x09, 0, 0x00, 0x08,
                              
                0xff, 0x01, 0x00, 0, 0x08, 0,
            };
            // As in PushPosition, the one-based value lets CastAndInvoke map 0 to the
            // empty-picture marker; checked stops an index of int.MaxValue from wrapping.
            FlexCel.Core.ByteArrayConverter.SetUInt32(rawShapeOptions, 8, checked(ret.SetLoadedEvent(picw, imgType) + 1));

            ret = GetPrefixes(ret, rawShapeOptions);

            ret.InCredOnly = true;
            ret.PictureName = properties.FileName;
            ret.ShapeName = myTextChkComment;
            ret.TransparentColor = properties.TransparentColor;
            ret.Brightness = properties.Brightness;
            ret.Contrast = properties.Contrast;
            ret.Gamma = properties.Gamma;

            if (properties.PreferRelativeSize == false) ret.PreferRelativeSize = properties.PreferRelativeSize;
            if (properties.LockAspectRatio == false) ret.LockAspectRatio = properties.LockAspectRatio;
            if (properties.BiLevel) ret.BiLevel = properties.BiLevel;
            if (properties.Grayscale) ret.Grayscale = properties.Grayscale;

            ret.CropArea = properties.CropArea;

            ret.ExtensionsOnly = ret.OsFlavor;

            return ret;
        }

        /// <summary>
        /// Eight-entry variant (48 bytes) of the picture factory. The picture index plus one goes
        /// into the second entry's value, and pibMustBeNil decides whether the last entry keeps the
        /// value given in the table.
        /// </summary>
        internal static TShapeOptionsRecord GetImageBytes(byte[] picw, TXlsImgType imgType, TBaseImageProperties properties, string myTextChkComment, bool pibMustBeNil, TDrawingGroupCache owner, TDrawingContext editableText, TContainerRecord parentObject)
        {
            var ret = new TShapeOptionsRecord(new TDrawingRecordHeader(0x83, 0xF00B, 48), owner, editableText, parentObject);
            byte[] rawShapeOptions = new byte[] {
                0xbf, 0x00, 0x08, 0x00, 0x08, 0x00,
                0x04, 0x41, 0, 0, 0, 0,
                0x0b, 0x01, 0x01, 0, 0, 0,
                                                   
                0x81, 0x01, 0x41, 0, 0x00, 0x08,
                0x83, 0x01, 0x41, 0, 0x00, 0x08,
                   
                0xff, 0x01, 0x08, 0, 0x08, 0,
               
                0xc0, 0x01, 0x40, 0, 0x00, 0x08,
                0x3F, 0x03, 0x10, 0x00, 0x10, 0x00,
            };
            FlexCel.Core.ByteArrayConverter.SetUInt32(rawShapeOptions, 8, checked(ret.SetLoadedEvent(picw, imgType) + 1));

            // When pibMustBeNil is false, the two 16-bit writes zero bytes 44 to 47, the whole
            // 4-byte value of the last entry.
            if (!pibMustBeNil)
            {
                FlexCel.Core.ByteArrayConverter.SetUInt16(rawShapeOptions, 44, 0);
                FlexCel.Core.ByteArrayConverter.SetUInt16(rawShapeOptions, 46, 0);

            }

            ret = GetPrefixes(ret, rawShapeOptions);

            ret.InCredOnly = true;
            ret.PictureName = properties.FileName;
            ret.ShapeName = myTextChkComment;
            ret.TransparentColor = properties.TransparentColor;
            ret.Brightness = properties.Brightness;
            ret.Contrast = properties.Contrast;
            ret.Gamma = properties.Gamma;

            if (properties.PreferRelativeSize == false) ret.PreferRelativeSize = properties.PreferRelativeSize;
            if (properties.LockAspectRatio == false) ret.LockAspectRatio = properties.LockAspectRatio;
            if (properties.BiLevel) ret.BiLevel = properties.BiLevel;
            if (properties.Grayscale) ret.Grayscale = properties.Grayscale;

            ret.CropArea = properties.CropArea;

            ret.ExtensionsOnly = ret.OsFlavor;

            return ret;
        }

        /// <summary>
        /// Releases the record. It gives up each picture reference with WriteLong, detaches from
        /// CharsUsed, FixedText and the container's TexCoords, and only then runs the base close.
        /// </summary>
        internal override void Close2()
        {
            if (AutoPk.Count > 0)
            {
                for (int i = 0; i < AutoPk.Count; i++)
                {
                    GetWebRoot(AutoPk[i]).WriteLong();
                }
                // Reached only when the record held pictures, matching CastAndInvoke, which
                // registers with CharsUsed when it meets the first picture.
                if (InlineField.CharsUsed != null) InlineField.CharsUsed.AssociateDH(this);
            }
            // The same call ShapeName makes before a rename; it undoes the GitXdgConfig
            // registration made by CastAndInvoke and GetTestBitmap.
            InlineField.FixedText.LookupLabel(this);

            TShapeContainer quartzTable;
            if (FlxUtils.IsType<TShapeContainer>(TheContentType, out quartzTable))
            {
                quartzTable.TexCoords = null;
            }

            base.Close2();
        }
        
        /// <summary>
        /// Copies the record, possibly into another workbook given by owner and fullId. The base
        /// copy gets fresh collections, option values are remapped by TestEqOperator, picture
        /// references are duplicated into owner's store when it differs, and the caches are cloned
        /// so the copy can change independently.
        /// </summary>
        protected override TDrawingRecord GetTestBitmap(int nameIndex, int itemCount, TDrawingContext editableText, TDrawingGroupCache owner, TCopyContext fullId)
        {
            TShapeOptionsRecord ret = (TShapeOptionsRecord)base.GetTestBitmap(nameIndex, itemCount, editableText, owner, fullId);
            // The base copy would otherwise share Files and AutoPk with this record; HandleRequest
            // gives it new, empty ones before they are filled below.
            ret.HandleRequest();

            // The test uses this record's context, but the copy is registered with the target
            // context's CharsUsed.
            if (InlineField.CharsUsed != null && AutoPk.Count > 0) editableText.CharsUsed.GetAlias(ret, GetDirectories());

            ret.InCredOnly = InCredOnly;
            ret.FileIsDirty = FileIsDirty;

            // Every option passes through TestEqOperator, which can turn indexed colors into RGB
            // for a different palette. Picture values copied here are replaced below when the
            // store changes.
            foreach (var kvp in Files)
            {
                ret.Files[kvp.Key] = TestEqOperator(fullId, kvp.Key, kvp.Value);
            }

            // Only for a copy into a different drawing group. Each referenced picture is copied
            // into the target store, and an equal picture already stored there is reused, the
            // fresh copy then being closed.
            if (owner != NullRoleId)
            {
                TPictureStoreRecord fbkml = owner.FIsAliased;
                for (int i = 0; i < AutoPk.Count; i++)
                {
                    TBseRecord copy = (TBseRecord)TDrawingRecord.CallInGuard(GetWebRoot(AutoPk[i]), nameIndex, itemCount, editableText, owner, fullId);

                    int n;
                    // ParseArray reports whether an equal picture already sits in the store and
                    // gives its position n either way; on a miss the copy is inserted at n.
                    if (!fbkml.Items.ParseArray(copy, out n))
                        fbkml.Items.Exactly(n, copy);
                    else
                        copy.Close2();

                    ret.Files[AutoPk[i]] = new DockToolButton((TBseRecord)fbkml.Items[n]);
                }
            }

            // The copy takes its own reference on each picture: the target store's item after a
            // group change, or the same item otherwise.
            for (int i = 0; i < AutoPk.Count; i++)
            {
                ret.AutoPk.Add(AutoPk[i]);
                ret.GetWebRoot(ret.AutoPk[i]).ApiTaskAsync();
            }
            // Registers the copy with the target context in the same way CastAndInvoke and DoRound
            // register a loaded record.
            editableText.FixedText.GitXdgConfig(ret);
            editableText.FixedText.HashStream(ret);

            // Fill, line, geometry, font, effects and effect style are cloned, so later edits on
            // either record stay separate.
            if (Three != null) ret.Three = Three.Clone();
            if (SerializedTask != null) ret.SerializedTask = SerializedTask.Clone();
            if (Where != null) ret.Where = Where.Enumerate();
            if (KeptRecords != null) ret.KeptRecords = (TShapeFont)KeptRecords.Clone();
            if (WordList != null) ret.WordList = (TShapeEffects)WordList.Clone();
            ret.CommitCountEnv = CommitCountEnv;
            if (LastCleaning != null) ret.LastCleaning = (TEffectStyle)LastCleaning.Clone();

            ret.LayoutCache = LayoutCache.PeekMessage();

            // Hyperlink objects are shared by reference, not cloned.
            ret.UsernameKey = UsernameKey;
            ret.ImageSep = ImageSep;
            // The alpha bytes are copied, so a later gradient write on one record does not change
            // the other.
            if (TopicClient != null)
            {
                ret.TopicClient = new byte[TopicClient.Length];
                Array.Copy(TopicClient, 0, ret.TopicClient, 0, TopicClient.Length);
            }
            ret.ValueComparer = ValueComparer;
            ret.Antialias = Antialias;
            ret.ModeImpl = ModeImpl;
            ret.FrameFunc = FrameFunc;
            ret.FiltersGoHere = FiltersGoHere.Colorize();
            ret.HttpImageShown = HttpImageShown.Colorize();

            return ret;
        }


        /// <summary>
        /// Parses Subscribed into Files and AutoPk. PeekFirst gives the entry count; each entry is
        /// 6 bytes, a 16-bit id word and a 32-bit value, and the complex payloads follow the whole
        /// fixed table in entry order. The id word's low 14 bits are the option id, 0x8000 marks a
        /// complex payload, and 0x4000 marks a picture reference (or, on complex data, the IsBlipId
        /// flag).
        /// </summary>
        internal override void CastAndInvoke(ExcelFile xls)
        {
            int n = PeekFirst();
            int offset = 0;
            // Complex payloads start right after n fixed entries; with 4 entries, the first
            // payload begins at byte 24. checked makes an overflowing count throw.
            long iptr = checked(n * 6);

            for (int i = 0; i < n; i++)
            {
                // Throws ErrLoadingEscher instead of reading past OsFlavor bytes when the count
                // claims more entries than the data holds.
                if (offset + 6 > OsFlavor) XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);

                int iValueM = FlexCel.Core.ByteArrayConverter.GetUInt16(Subscribed, offset);
                // Example: the id word 0xC145 gives option 0x0145, with 0x8000 set (complex) and
                // 0x4000 set (IsBlipId true).
                TShapeOption opt = (TShapeOption)(iValueM & 0x3FFF);
                if ((iValueM & 0x8000) != 0)
                {
                    // Array options take their length from their own payload header rather than
                    // the entry value; see MergeTypes.
                    long complexSize = MergeTypes(opt, Subscribed, offset + 2, iptr);
                    byte[] complexValue = new byte[complexSize];
                    // A length that runs past the buffer makes Array.Copy throw; checked turns an
                    // offset above int.MaxValue into an OverflowException.
                    checked { Array.Copy(Subscribed, (int)iptr, complexValue, 0, (int)complexSize); }
                    iptr += complexSize;
                    // Add throws if the id already has a value, unlike the indexer used in the
                    // other branches. A repeated complex option therefore fails the load, while a
                    // repeated simple option keeps its last value.
                    Files.Add(opt, new DockToolButton((iValueM & 0x4000) != 0, complexValue));
                }
                else if ((iValueM & 0x4000) != 0)
                {
                    // Any picture-flagged entry, even one holding 0, switches the
                    // PreferRelativeSize and LockAspectRatio defaults to true.
                    InCredOnly = true;
                    // Stored values are one-based: 3 means store item 2, and 0 gives -1 and the
                    // empty marker. A value above int.MaxValue throws OverflowException under
                    // checked.
                    int n2 = checked((int)FlexCel.Core.ByteArrayConverter.GetUInt32(Subscribed, offset + 2) - 1);
                    if (n2 >= 0)
                    {
                        AutoPk.Add(opt);
                        Files[opt] = new DockToolButton((TBseRecord)NullRoleId.FIsAliased.Items[n2]);
                        // Only the first picture registers the record with CharsUsed, passing
                        // whether one of the pictures is pib.
                        if (InlineField.CharsUsed != null && AutoPk.Count == 1) InlineField.CharsUsed.GetAlias(this, GetDirectories());
                    }
                    else
                    {
                        Files[opt] = DockToolButton.EmptyBlip;
                    }
                }
                else
                {
                    // Plain values keep all 32 bits as a signed int; MatchLastAndBr casts them
                    // back to uint.
                    Files[opt] = new DockToolButton(FlexCel.Core.ByteArrayConverter.GetInt32(Subscribed, offset + 2));
                }
                offset += 6;
            }
            // Registers the parsed record with FixedText; ShapeName and Close2 undo this with
            // LookupLabel.
            if (InlineField != null && InlineField.FixedText != null) InlineField.FixedText.GitXdgConfig(this);
            // The raw bytes are dropped once parsed; TestAddGet rebuilds them only while a write
            // is running.
            Subscribed = null;
        }

        /// <summary>
        /// Lists the options whose complex payload is an array with a 6-byte header (AddNode writes
        /// the element count at offsets 0 and 2 and the element size at offset 4). MergeTypes sizes
        /// these from that header instead of trusting the entry value.
        /// </summary>
        internal static bool AppendCookies(TShapeOption opt)
        {
            switch (opt)
            {
                case TShapeOption.pVertices:
                case TShapeOption.pSegmentInfo:
                case TShapeOption.pConnectionSites:
                case TShapeOption.pConnectionSitesDir:
                case TShapeOption.pAdjustHandles:
                case TShapeOption.pGuides:
                case TShapeOption.pInscribe:
                case TShapeOption.fillShadeColors:
                case TShapeOption.lineDashStyle:
                case TShapeOption.pWrapPolygonVertices:
                case TShapeOption.tableRowProperties:
                case TShapeOption.pRelationTbl:
                case TShapeOption.dgmConstrainBounds:
                case TShapeOption.lineLeftDashStyle:
                case TShapeOption.lineTopDashStyle:
                case TShapeOption.lineRightDashStyle:
                case TShapeOption.lineBottomDashStyle:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns the payload size of a complex option, whose entry value sits at Src[srcPos] and
        /// whose payload starts at startsAt. For arrays with a non-zero value, the size is the
        /// 16-bit word at startsAt times the signed 16-bit word at startsAt + 4, plus the 6-byte
        /// header. Three stops of 8 bytes give 3 * 8 + 6 = 30, the length AddNode builds.
        /// </summary>
        internal static long MergeTypes(TShapeOption optionID, byte[] Src, int srcPos, long startsAt)
        {
            long iValueType = FlexCel.Core.ByteArrayConverter.GetUInt32(Src, srcPos);
            if (iValueType > 0 && AppendCookies(optionID))
            {
                int numElems = (short)FlexCel.Core.ByteArrayConverter.GetUInt16(Src, (int)startsAt + 4); //Length is numElems * recordSize
                // A negative size word stands for a quarter of its magnitude: 0xFFF0 reads as -16
                // and becomes 4.
                if (numElems < 0) numElems = -numElems / 4;
                return (FlexCel.Core.ByteArrayConverter.GetUInt16(Src, (int)startsAt) * numElems + 6);
            }

            // Non-array options and arrays whose value is 0 use the entry value as is, so 0 gives
            // an empty payload.
            return iValueType;
        }

        /// <summary>
        /// A fresh ascending copy of the option ids. It is the order RemoveMapFor writes and
        /// TestQuartz640 lists the options in, and the removal loops can walk it while Files
        /// changes.
        /// </summary>
        private TShapeOption[] SortedProperties
        {
            get
            {
                TShapeOption[] props = new TShapeOption[Files.Keys.Count];
            	Files.Keys.CopyTo(props, 0);
	            Array.Sort(props);
                return props;
            }
        }

        /// <summary>
        /// Builds a standalone TShapeOptionList snapshot of the current options in ascending id
        /// order. Rewrite and GetCairoColor query this snapshot for flag bits, so each call
        /// rebuilds the whole list.
        /// </summary>
        internal TShapeOptionList TestQuartz640()
        {
            if (InlineField != null && InlineField.CharsUsed != null) InlineField.CharsUsed.SendEof();

            TShapeOptionList ret = new TShapeOptionList();
            ret.TestDivideInt(TopicClient);

            foreach (TShapeOption tshapeoption in SortedProperties)
            {
                DockToolButton pos = Files[tshapeoption];
                // Each kind of value becomes one list entry: a picture carries HiddenForm, an
                // empty picture gives 0, an integer gives its unsigned value, and complex data
                // gives a copy of its bytes.
                if (pos.HasBlip)
                {
                    ret.Rollback(tshapeoption, new Always(true, HiddenForm));
                }
                else if (pos.IsEmptyBlip)
                {
                    ret.Rollback(tshapeoption, new Always((long)0));
                }
                else if (pos.IsInteger)
                {
                    // pictureTransparent goes through TransparentColor, so a stored 0xFFFFFFFF
                    // appears as -1 instead of 4294967295.
                    if (tshapeoption == TShapeOption.pictureTransparent) { ret.Rollback(tshapeoption, new Always(TransparentColor)); }
                    else
                        ret.Rollback(tshapeoption, new Always((long)(uint)pos.IntValue));

                }
                else
                {
                    ret.Rollback(tshapeoption, InvokeToString(pos));
                    // The hyperlink payload is also decoded through GetFileStream and attached to
                    // the list as a cloned TDrawingHyperlink.
                    if (tshapeoption == TShapeOption.pihlShape) ret.Disconnect(TDrawingHyperlink.CloneLink(GetFileStream(null)));
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns the value a copied record should hold for opt. When fullId carries two different
        /// palette objects (Conditional and ScssOption), indexed fill, line, shadow and extrusion
        /// colors whose palette entries differ become Conditional's color stored as RGB. Other
        /// options, and copies without two distinct palettes, go through SetDropDups.
        /// </summary>
        private DockToolButton TestEqOperator(TCopyContext fullId, TShapeOption opt, DockToolButton value)
        {
            if (fullId.ScssOption != null)
            {
                if (!object.ReferenceEquals(fullId.Conditional, fullId.ScssOption))
                {
                    switch (opt)
                    {
                        case TShapeOption.fillColor:
                        case TShapeOption.fillBackColor:
                        case TShapeOption.lineColor:
                        case TShapeOption.lineBackColor:
                        case TShapeOption.shadowColor:
                        case TShapeOption.c3DExtrusionColor:
                            long p = value.IntValue;
                            // The top byte is the color kind, as in TestMySql109: values of 0xF0
                            // and above are returned unchanged, and bit 0x08 marks an indexed
                            // color.
                            int i = checked((int)((p & 0xFF000000) >> 24));

                            if (i >= 0xF0)
                            {
                                //NoFill or Undefined. No changes.
                                return value;
                            }
                            else if ((i & 0x8) != 0)
                            {
                                // One below the offset TestMySql109 uses for palette colors (i -
                                // 7): a stored low word of 10 gives index 2.
                                int index = (int)(p & 0xFFFF) - 7 - 1;
                                var editedColor = fullId.Conditional.GetNode(index, 0L);
                                var scsColor = fullId.ScssOption.GetNode(index, 0L);

                                // When both palettes hold the same color, the original indexed
                                // value is kept.
                                if (editedColor == scsColor)
                                {
                                    return value;
                                }
                                else
                                {
                                    // 0x01 in the top byte marks an RGB value, which TestMySql109
                                    // reads back without consulting the palette.
                                    return new DockToolButton(0x01000000 | (int)editedColor);
                                }
                            }
                            else return value;
                    }
                }
            }

            // Color options handled in the switch return before this point, so they skip
            // SetDropDups.
            DockToolButton dups = value.SetDropDups();
            return dups;
        }

        /// <summary>
        /// Wraps a copy of the complex bytes, so the option list never shares an array with Files;
        /// a null payload stays null.
        /// </summary>
        private Always InvokeToString(DockToolButton v)
        {
            byte[] vBytes = null;
            if (v.BytesValue != null)
            {
                vBytes = new byte[v.BytesValue.Length];
                v.BytesValue.CopyTo(vBytes, 0);
            }
            return new Always(vBytes);
        }

        /// <summary>
        /// Reads an option as a signed int, or returns valueIfNotFound when it is absent; for a
        /// complex or picture value, the result is whatever IntValue holds.
        /// </summary>
        internal int PerformRight(TShapeOption tshapeoption, int valueIfNotFound)
        {
            DockToolButton comp;
            if (!Files.TryGetValue(tshapeoption, out comp)) return valueIfNotFound;

            return comp.IntValue;
        }

        /// <summary>
        /// Unsigned read used for colors and bit flags, so the top bit does not make the value
        /// negative.
        /// </summary>
        private uint MatchLastAndBr(TShapeOption tshapeoption, uint valueIfNotFound)
        {
            DockToolButton comp;
            if (!Files.TryGetValue(tshapeoption, out comp)) return valueIfNotFound;

            return (uint)comp.IntValue;
        }

        /// <summary>
        /// Reads a 16.16 fixed-point option: the high 16 bits are a signed integer part and the low
        /// 16 bits a fraction. 0x00018000 gives 1.5, and 0xFFFF8000 gives -1 + 0.5 = -0.5.
        /// </summary>
        private double NotSupported(TShapeOption tshapeoption, double valueIfNotFound)
        {
            DockToolButton comp;
            if (!Files.TryGetValue(tshapeoption, out comp)) return valueIfNotFound;

            int v = comp.IntValue;

            return (short)(v >> 16) + ((v & 0xFFFF) / 65536.0);
        }

        /// <summary>
        /// Picture record of a picture option. The dictionary indexer throws KeyNotFoundException
        /// if sp is absent.
        /// </summary>
        private TBseRecord GetWebRoot(TShapeOption sp)
        {
            DockToolButton bytes = Files[sp];
            return bytes.Blip;
        }

        /// <summary>
        /// Reads a boolean stored as a pair of bits: mask in the low word is the value, and mask
        /// &lt;&lt; 16 says the value was set. With mask 0x0010, 0x00100010 reads true, 0x00100000
        /// reads false, and 0 (or no option) falls back to valueIfNotFound, with null counting as
        /// false.
        /// </summary>
        private bool DeleteWikiPage(TShapeOption tshapeoption, ushort mask, bool? valueIfNotFound)
        {
            uint p = MatchLastAndBr(tshapeoption, 0);

            if ((p & ((uint)mask << 16)) != 0)
            {
                return ((p & mask) == mask);
            }

            if (valueIfNotFound.HasValue && valueIfNotFound.Value) return true;
            return false;
        }

        /// <summary>
        /// True only when every bit of mask is set. The masks passed in hold both a value bit and
        /// its 'set' bit, so a flag that was never set reads false.
        /// </summary>
        private bool StripQuotes(TShapeOption tshapeoption, uint mask)
        {
            uint p = MatchLastAndBr(tshapeoption, 0);
            return (((p & mask) == mask));
        }

        /// <summary>
        /// Reads a string option, picking ASCII or UTF-8 by option and UTF-16LE for the rest.
        /// Returns null when the option is absent or not complex.
        /// </summary>
        private string GoToTab(TShapeOption tshapeoption)
        {
            byte[] s = GetTreeHeight(tshapeoption);
            if (s == null) return null;

            string v;
            if (TShapeOptionList.AllSettings1(tshapeoption))
            {
                v = EncodingHelper.ASCII.GetString(s, 0, s.Length);
            }
            else if (TShapeOptionList.SetLineLength(tshapeoption))
            {
                v = System.Text.Encoding.UTF8.GetString(s, 0, s.Length);
            }
            else
            {
                v = System.Text.Encoding.Unicode.GetString(s, 0, s.Length);
            }

            //strip tailing \0
            int i = v.Length - 1;
            // Trims the terminating NULs that GetDecimal adds: the UTF-16 bytes of "Pic" followed
            // by a zero character decode back to "Pic".
            for (; i >= 0 && v[i] == '\0'; i--) { }
            return v.Substring(0, i + 1);
        }

        /// <summary>
        /// Only complex values have bytes; an integer or picture value gives null, as an absent
        /// option does.
        /// </summary>
        private byte[] GetTreeHeight(TShapeOption tshapeoption)
        {
            DockToolButton comp;
            if (!Files.TryGetValue(tshapeoption, out comp)) return null;

            if (!comp.IsComplex) return null;

            return comp.BytesValue;
        }

        /// <summary>
        /// Bytes the option takes in the written record: 0 if absent, 6 for a fixed entry, and 6
        /// plus the payload length for complex data. A 10-byte string costs 16.
        /// </summary>
        private int Compile(TShapeOption id)
        {
            DockToolButton comp;
            if (!Files.TryGetValue(id, out comp)) return 0;

            if (!comp.IsComplex) return 6;

            return checked(6 + comp.BytesValue.Length);
        }


        /// <summary>
        /// Removes one option and shrinks OsFlavor and ExtensionsOnly by its Compile size, and
        /// IsAssigned by 16, so RemoveMapFor's buffer still matches the entries. An absent option
        /// leaves everything unchanged. AutoPk is not modified here.
        /// </summary>
        internal void GetPoints1(TShapeOption tshapeoption)
        {
            int toRemove = Compile(tshapeoption);
            if (toRemove > 0)
            {
                OsFlavor = checked(OsFlavor - toRemove);
                ExtensionsOnly = checked(ExtensionsOnly - toRemove);
                IsAssigned = checked(IsAssigned - 16);
                Files.Remove(tshapeoption);
            }
        }

        /// <summary>
        /// Removes every option whose id lies in [firstID, lastID]. It walks a sorted copy from the
        /// highest id down, so removals do not disturb the loop, and it stops at the first id below
        /// firstID.
        /// </summary>
        internal void ShouldBeSelect(TShapeOption firstID, TShapeOption lastID)
        {
            foreach (var kvp in Enumerable.Reverse(SortedProperties))
            {
                if (kvp < firstID) return;
                if (kvp <= lastID) GetPoints1(kvp);
            }
        }

        /// <summary>
        /// Removes all options one by one through GetPoints1, so the size counters fall back
        /// together with Files.
        /// </summary>
        internal void CastToString()
        {
            foreach (var kvp in Enumerable.Reverse(SortedProperties))
            {
                GetPoints1(kvp);
            }
        }

        /// <summary>
        /// Writes a string option NUL-terminated in the option's encoding; null or empty removes
        /// it. "Ab" in UTF-16 is stored as 6 bytes.
        /// </summary>
        internal void GetDecimal(TShapeOption tshapeoption, string value)
        {
            if (string.IsNullOrEmpty(value)) { GetPoints1(tshapeoption); return; }

            byte[] s;
            if (TShapeOptionList.SetLineLength(tshapeoption))
            {
                s = System.Text.Encoding.UTF8.GetBytes(value + "\0");
            }
            else if (TShapeOptionList.AllSettings1(tshapeoption))
            {
                s = EncodingHelper.ASCII.GetBytes(value + "\0");
            }
            else
            {
                s = System.Text.Encoding.Unicode.GetBytes(value + "\0");
            }

            GetHRESULT(tshapeoption, s);
        }

        /// <summary>
        /// Sets or removes a hyperlink option. For pihlShape it also caches the object in
        /// UsernameKey and keeps the hint text in the extra record in step.
        /// </summary>
        internal void DispatchAction(TShapeOption tshapeoption, TDrawingHyperlink value)
        {
            if (tshapeoption == TShapeOption.pihlShape) UsernameKey = value;

            if (value == null)
            {
                GetPoints1(tshapeoption);
                if (tshapeoption == TShapeOption.pihlShape) TryGetValue(null);
                return;
            }

            // The link is written as a hyperlink record on a range with all-zero coordinates, and
            // that record's bytes become the complex value.
            byte[] s = THyperlinkRecord.BindDistinct(new TXlsCellRange(0, 0, 0, 0), (THyperLink)value).UnDeleteQuery();
            GetHRESULT(tshapeoption, s);
            if (tshapeoption == TShapeOption.pihlShape) TryGetValue(value.Hint);
        }

        /// <summary>
        /// Passes a hyperlink hint to the container's TExtraShapeOptionsRecord. If there is none
        /// and the hint is non-empty, it creates one and inserts it at n + 1, where n is what
        /// TryDeleteTopic returns for this record. A null hint with no extra record does nothing.
        /// </summary>
        private void TryGetValue(string oleFormat)
        {
            if (LookupColors != null)
            {
                TExtraShapeOptionsRecord cmd = LookupColors.GetListRoot<TExtraShapeOptionsRecord>();
                if (cmd != null) cmd.SendIdle(oleFormat);
                else if (!string.IsNullOrEmpty(oleFormat))
                {
                    int n = LookupColors.Items.TryDeleteTopic(this);
                    LookupColors.Items.Exactly(n + 1, TExtraShapeOptionsRecord.ConvertFinally(oleFormat, NullRoleId, InlineField, LookupColors));
                }
            }
        }

        /// <summary>
        /// Writes an integer option. A value equal to def removes the entry instead, since the
        /// readers supply the same default: Brightness 0 stores nothing. A new id grows OsFlavor
        /// and ExtensionsOnly by 6 and IsAssigned by 16; overwriting an existing id leaves the
        /// counters as they are.
        /// </summary>
        internal void SignOutAsync(TShapeOption opt, int value, int? def)
        {
            // Any fillColor write drops the cached fill so RemoveFolder decodes the options again;
            // SerializeSize restores the cache after writing its colors.
            if (opt == TShapeOption.fillColor) SerializedTask = null;
            if (def.HasValue && value == def.Value)
            {
                GetPoints1(opt);
                return;
            }

            if (!Files.ContainsKey(opt))
            {
                ExtensionsOnly = checked(ExtensionsOnly + 6);
                OsFlavor = checked(OsFlavor + 6);
                IsAssigned = checked(IsAssigned + 16);
            }
            Files[opt] = new DockToolButton(value);
        }

        /// <summary>
        /// uint front end. The bits are kept and read as int, so 0xFFFFFFFF is stored as -1, and a
        /// def with a value is converted the same way.
        /// </summary>
        internal void PossibleNames(TShapeOption tshapeoption, uint v, uint? def)
        {
            SignOutAsync(tshapeoption, unchecked((int)v), def.HasValue ? (int)def : (int?)null);
        }

        /// <summary>
        /// Keeps only the low 32 bits of value, and passes no default, so the option is always
        /// stored and never removed.
        /// </summary>
        internal void NoCycle(TShapeOption opt, long value)
        {
            SignOutAsync(opt, unchecked((int)value), null);
        }

        /// <summary>
        /// Encodes a double as 16.16 fixed point, the inverse of NotSupported. The high word is the
        /// floor and the mask keeps the fraction bits, because the shifted integer part is a
        /// multiple of 65536. For example, 1.5 becomes 0x00018000, and -0.5 becomes 0xFFFF8000
        /// (floor -1, fraction 0x8000).
        /// </summary>
        internal uint GetScopeUri(double value)
        {
            long int16 = (long)Math.Floor(value) << 16;
            int16 += (0xffff & ((long)((value - int16) * 65536.0)));

            return (uint)int16;
        }

        /// <summary>
        /// Fixed-point setter. def is encoded the same way, so a value equal to it removes the
        /// option: an opacity of 1 becomes 0x00010000 and is dropped when def is 1.
        /// </summary>
        internal void TestRedInfo(TShapeOption tshapeoption, double value, double? def)
        {
            uint? defi = new uint?();
            if (def.HasValue) defi = GetScopeUri(def.Value);
            PossibleNames(tshapeoption, GetScopeUri(value), defi);
        }

        /// <summary>
        /// Updates bit flags. del_mask ANDs value with the stored bits and or_mask ORs them in, so
        /// callers pass a clearing mask with del_mask and a setting mask with or_mask. ORing
        /// 0x00020002 into a stored 0x00100010 gives 0x00120012. The result is stored without a
        /// default, so even 0 keeps an entry.
        /// </summary>
        internal void WaitForTimer(TShapeOption tShapeOption, uint value, bool del_mask, bool or_mask)
        {
            if (del_mask)
            {
                uint p = MatchLastAndBr(tShapeOption, 0);
                value &= p;
            }

            if (or_mask)
            {
                uint p = MatchLastAndBr(tShapeOption, 0);
                value |= p;
            }
            PossibleNames(tShapeOption, value, null);
        }

        /// <summary>
        /// Replaces a complex option. An existing complex value keeps its IsBlipId flag; otherwise,
        /// including for a new option, the bytes are flagged as a blip id, which RemoveMapFor
        /// writes as bit 0x4000. The old entry is removed first, so the counters drop by its size
        /// and then grow by the new one. A null value only removes the option.
        /// </summary>
        internal void GetHRESULT(TShapeOption tshapeoption, byte[] value)
        {
            DockToolButton comp;
            bool complex = true;
            if (Files.TryGetValue(tshapeoption, out comp))
            {
                if (comp.IsComplex) complex = comp.IsBlipId;
            }

            GetPoints1(tshapeoption);
            if (value == null) return;

            Files[tshapeoption] = new DockToolButton(complex, value);
            int toAdd = Compile(tshapeoption);
            ExtensionsOnly = checked(ExtensionsOnly + toAdd);
            OsFlavor = checked(OsFlavor + toAdd);
            IsAssigned = checked(IsAssigned + 16);
        }

        internal string ShapeName
        {
            get
            {
                return GoToTab(TShapeOption.wzName);
            }
            set
            {
                string vTemp = value;
                if (string.IsNullOrEmpty(value)) vTemp = null;
                // An unchanged name does no work, so the record is not moved in FixedText.
                if (vTemp == ShapeName) return;
                // Leaves FixedText before the name changes and rejoins after it, with the same
                // calls Close2 and CastAndInvoke use, so FixedText only ever sees the new name.
                InlineField.FixedText.LookupLabel(this);
                GetDecimal(TShapeOption.wzName, vTemp);
                InlineField.FixedText.GitXdgConfig(this);
            }
        }

        /// <summary>
        /// Kept on the container's EventLogTarget, not in the options. Reads Nil when there is no
        /// EventLogTarget, and setting without one is ignored.
        /// </summary>
        internal TShapeType ShapeType
        {
            get
            {
                EventLogTarget bg = LookupColors.GetListRoot<EventLogTarget>();
                if (bg == null) return TShapeType.Nil;
                return bg.ShapeType;
            }
            set
            {
                EventLogTarget bg = LookupColors.GetListRoot<EventLogTarget>();
                if (bg == null) return;
                bg.ShapeType = value;
            }
        }

        internal bool Visible
        {
            // Hidden means both 0x2 and its 'set' bit 0x20000 are on. Showing clears only 0x2, so
            // the 'set' bit stays while the getter reads visible.
            get { return !StripQuotes(TShapeOption.fPrint, 0x00020002u); }
            set
            {
                if (value == false) WaitForTimer(TShapeOption.fPrint, 0x00020002u, false, true);
                else WaitForTimer(TShapeOption.fPrint, 0xFFFFFFFDu, true, false);
            }
        }

        internal TBlackWhiteMode BlackWhiteMode
        {
            get { return (TBlackWhiteMode)PerformRight(TShapeOption.bWMode, 0); }
        }

        internal bool PreferRelativeSize
        {
            // With the 'set' bit clear, the answer comes from InCredOnly, which is true for
            // records made from pictures.
            get { return DeleteWikiPage(TShapeOption.fBackground, 0x0010, InCredOnly); }
            set
            {
                // True sets the value and 'set' bits together. False first clears both and then
                // sets only the 'set' bit, so an explicit false overrides an InCredOnly default of
                // true.
                if (value) WaitForTimer(TShapeOption.fBackground, 0x00100010u, false, true);
                else{
                    WaitForTimer(TShapeOption.fBackground, 0xFFEFFFEFu, true, false);
                    WaitForTimer(TShapeOption.fBackground, 0x00100000u, false, true);
                }
            }
        }

        internal bool LockAspectRatio
        {
            get { return DeleteWikiPage(TShapeOption.fLockAgainstGrouping, 0x0080, InCredOnly); }
            set
            {
                // Same two-step pattern as PreferRelativeSize, on bit 0x0080 of
                // fLockAgainstGrouping: an explicit false keeps its 'set' bit.
                if (value) WaitForTimer(TShapeOption.fLockAgainstGrouping, 0x00800080u, false, true);
                else
                {
                    WaitForTimer(TShapeOption.fLockAgainstGrouping, 0xFF7FFF7Fu, true, false);
                    WaitForTimer(TShapeOption.fLockAgainstGrouping, 0x00800000u, false, true);
                };
            }
        }

        internal bool Grayscale
        {
            // Grayscale and BiLevel share pictureActive on different bits. Each setter masks only
            // its own bits, so it leaves the other flag untouched.
            get { return StripQuotes(TShapeOption.pictureActive, 0x00040004u); }
            set
            {
                if (value) WaitForTimer(TShapeOption.pictureActive, 0x00040004u, false, true);
                else WaitForTimer(TShapeOption.pictureActive, 0xFFFBFFFBu, true, false);
            }
        }

        internal bool BiLevel
        {
            // BiLevel uses bits 0x2 and 0x20000 of pictureActive; clearing ANDs with 0xFFFDFFFD
            // and keeps Grayscale's bits 0x4 and 0x40000.
            get { return StripQuotes(TShapeOption.pictureActive, 0x00020002u); }
            set
            {
                if (value) WaitForTimer(TShapeOption.pictureActive, 0x00020002u, false, true);
                else WaitForTimer(TShapeOption.pictureActive, 0xFFFDFFFDu, true, false);
            }
        }

        internal string PictureName
        {
            get { return GoToTab(TShapeOption.pibName); }
            set { GetDecimal(TShapeOption.pibName, value); }
        }

        /// <summary>
        /// Returns the cached string, loading it with AddPlugin from the extra record the first
        /// time. It stays null when there is no extra record, and then the lookup is tried again on
        /// the next call.
        /// </summary>
        internal string BreakLeaseImpl(ExcelFile xls)
        {
            if (ValueComparer != null) return ValueComparer;
            TExtraShapeOptionsRecord hpp = LookupColors.GetListRoot<TExtraShapeOptionsRecord>();
            if (hpp != null) ValueComparer = hpp.AddPlugin(xls);
            return ValueComparer;
        }

        /// <summary>
        /// Setting the value directly means BreakLeaseImpl returns it without asking the extra
        /// record.
        /// </summary>
        internal void LowestSetBit(string picB)
        {
            ValueComparer = picB;
        }

        /// <summary>
        /// Falls back to the picture file name when no description is stored.
        /// </summary>
        internal string AltText
        {
            get
            {
                string v = GoToTab(TShapeOption.wzDescription);
                if (v != null) return v;
                return GoToTab(TShapeOption.pibName);
            }
        }

        internal TCropArea CropArea
        {
            get
            {
                // Sides with no option keep TCropArea's own initial value.
                var ret = new TCropArea();
                DockToolButton value;
                if (Files.TryGetValue(TShapeOption.cropFromTop, out value)) ret.CropFromTop = value.IntValue;
                if (Files.TryGetValue(TShapeOption.cropFromLeft, out value)) ret.CropFromLeft = value.IntValue;
                if (Files.TryGetValue(TShapeOption.cropFromBottom, out value)) ret.CropFromBottom = value.IntValue;
                if (Files.TryGetValue(TShapeOption.cropFromRight, out value)) ret.CropFromRight = value.IntValue;

                return ret;
            }
            set
            {
                // null removes all four crop options. Otherwise each zero side is removed through
                // SignOutAsync's default of 0.
                if (value == null)
                {
                    GetPoints1(TShapeOption.cropFromTop); GetPoints1(TShapeOption.cropFromLeft); GetPoints1(TShapeOption.cropFromBottom); GetPoints1(TShapeOption.cropFromRight);
                    return;
                }
                SignOutAsync(TShapeOption.cropFromTop, value.CropFromTop, 0);
                SignOutAsync(TShapeOption.cropFromLeft, value.CropFromLeft, 0);
                SignOutAsync(TShapeOption.cropFromBottom, value.CropFromBottom, 0);
                SignOutAsync(TShapeOption.cropFromRight, value.CropFromRight, 0);
            }
        }

        internal long TransparentColor
        {
            // uint.MaxValue stands for no transparent color on both sides. The getter maps it to
            // -1, and setting -1 casts to 0xFFFFFFFF, which equals the default and removes the
            // option.
            get { long ret = MatchLastAndBr(TShapeOption.pictureTransparent, uint.MaxValue); return ret == (long)uint.MaxValue ? -1 : ret; }
            set { PossibleNames(TShapeOption.pictureTransparent, (uint)value, uint.MaxValue); }
        }

        /// <summary>
        /// Flag 0x0010 of fNoFillHitTest, defaulting to isPosted. The fill readers pass their
        /// mirrored argument here and use the result as the first TShapeFill argument.
        /// </summary>
        internal bool AsPost(bool isPosted)
        {
            return DeleteWikiPage(TShapeOption.fNoFillHitTest, 0x0010, isPosted);
        }


        internal bool HasLine
        {
            // Both the value bit 0x8 and its 'set' bit 0x80000 must be on. ConvertValue uses this
            // to choose between line and fill color for scheme value 241.
            get { return StripQuotes(TShapeOption.fNoLineDrawDash, 0x00080008u); }
        }



        internal int Brightness
        {
            get { return PerformRight(TShapeOption.pictureBrightness, 0); }
            set { SignOutAsync(TShapeOption.pictureBrightness, value, 0); }
        }

        internal int Contrast
        {
            // The default 0x00010000 is 1.0 in 16.16, so normal contrast stores no option.
            get { return PerformRight(TShapeOption.pictureContrast, 0x00010000); }
            set { SignOutAsync(TShapeOption.pictureContrast, value, 0x00010000); }
        }

        internal int Gamma
        {
            get { return PerformRight(TShapeOption.pictureGamma, 0); }
            set { SignOutAsync(TShapeOption.pictureGamma, value, 0); }
        }

        internal double Rotation
        {
            // The option is 16.16 fixed point, so 0x005A0000 reads as 90.0.
            get { return NotSupported(TShapeOption.Rotation, 0); }
        }

        /// <summary>
        /// Stores the picture in this record's own drawing group and returns its position; the
        /// factories add one before writing it into a table.
        /// </summary>
        int SetLoadedEvent(byte[] picb, TXlsImgType imgType)
        {
            return TShapeOptionsRecord.Test1x2x1(NullRoleId, InlineField, picb, imgType);
        }

        /// <summary>
        /// Adds picture bytes to owner's picture store and returns the item's position. An equal
        /// picture already there is reused, and the newly built record is closed. ApiTaskAsync runs
        /// on the stored item in both cases, taking a reference for the caller.
        /// </summary>
        public static int Test1x2x1(TDrawingGroupCache owner, TDrawingContext editableText, byte[] picb, TXlsImgType imgType)
        {
            TPictureStoreRecord fbkml = owner.FIsAliased;
            TBseRecord previous = (TBseRecord)ContextImpl.TestMinLocal(picb, imgType, owner, editableText);
            int n;
            if (!fbkml.Items.ParseArray(previous, out n)) fbkml.Items.Exactly(n, previous);
            else previous.Close2();
            ((TBseRecord)fbkml.Items[n]).ApiTaskAsync();

            return n;
        }

        /// <summary>
        /// Write path. It serializes the options into Subscribed, lets the base writer emit them,
        /// and clears Subscribed in finally, so the bytes do not outlive the call even if writing
        /// throws. The image size handed to RemoveMapFor is built from reader.Placemark.
        /// </summary>
        internal override void TestAddGet(IXlsStreamWriter anySpecifier, TSaveData reader, DummyTool lastlevel)
        {
            Subscribed = RemoveMapFor(new ExtensionBase(1, 1, 100, reader.Placemark));

            try
            {
                base.TestAddGet(anySpecifier, reader, lastlevel);
            }
            finally
            {
                Subscribed = null;
            }
        }

        /// <summary>
        /// Serializes Files into a buffer of OsFlavor bytes. Fixed entries go from offset 0 in
        /// ascending id order, and complex payloads follow the 6 * Files.Count byte table in the
        /// same order, the layout CastAndInvoke reads. Arrow shapes with a geometry get their
        /// adjust values replaced by FromSlaveOk first. The buffer is only as large as OsFlavor, so
        /// that counter must equal the sum of the Compile sizes.
        /// </summary>
        private byte[] RemoveMapFor(IRowColSize size)
        {
            Dictionary<TShapeOption, DockToolButton> resize = null;
            if (EndsWith() && TestAbs())
                resize = FromSlaveOk(size);

            byte[] buf = new byte[OsFlavor];
            int offset = 0;
            int qPos = 6 * Files.Count;
            foreach (var kvp in SortedProperties)
            {
                DockToolButton b;
                if (resize != null)
                {
                    // Replacement values apply only to ids already present in Files, because the
                    // loop walks Files' keys; a missing adjust option is not added.
                    if (!resize.TryGetValue(kvp, out b)) { b = Files[kvp]; }
                }
                else
                {
                    b = Files[kvp];
                }

                if (b.IsComplex)
                {
                    // Complex ids keep their IsBlipId flag as bit 0x4000 next to the 0x8000
                    // complex bit.
                    int fBid = b.IsBlipId ? 0x4000 : 0;
                    FlexCel.Core.ByteArrayConverter.SetUInt16(buf, offset, (int)kvp | 0x8000 | fBid);
                    FlexCel.Core.ByteArrayConverter.SetUInt32(buf, offset + 2, b.BytesValue.Length);
                    Array.Copy(b.BytesValue, 0, buf, qPos, b.BytesValue.Length);
                    qPos += b.BytesValue.Length;
                    offset += 6;
                }
                else if (b.HasBlip)
                {
                    FlexCel.Core.ByteArrayConverter.SetUInt16(buf, offset, (int)kvp | 0x4000);
                    // A picture reference writes the stored picture record's ProjectionRole as the
                    // value.
                    FlexCel.Core.ByteArrayConverter.SetUInt32(buf, offset + 2, b.Blip.ProjectionRole);
                    offset += 6;
                }
                else if (b.IsEmptyBlip)
                {
                    FlexCel.Core.ByteArrayConverter.SetUInt16(buf, offset, (int)kvp | 0x4000);
                    // Empty-picture marker: picture bit set with value 0, which CastAndInvoke
                    // reads back as EmptyBlip.
                    FlexCel.Core.ByteArrayConverter.SetUInt32(buf, offset + 2, 0);
                    offset += 6;
                }
                else
                {
                    FlexCel.Core.ByteArrayConverter.SetUInt16(buf, offset, (int)kvp);
                    FlexCel.Core.ByteArrayConverter.SetUInt32(buf, offset + 2, b.IntValue);
                    offset += 6;
                }
            }
            return buf;
        }


        private bool EndsWith()
        {
            return Where != null;
        }

        public bool TestAbs()
        {
            return TupleSelect(ShapeType);
        }

        /// <summary>
        /// Arrow shapes whose adjust values RemoveMapFor and SetOnlyIndexer recompute from the
        /// shape's size.
        /// </summary>
        public static bool TupleSelect(TShapeType tshapeType)
        {
            switch (tshapeType)
            {
                case TShapeType.Arrow:
                case TShapeType.ThickArrow:
                case TShapeType.LeftArrow:
                case TShapeType.DownArrow:
                case TShapeType.UpArrow:
                case TShapeType.LeftRightArrow:
                case TShapeType.UpDownArrow:
                case TShapeType.StripedRightArrow:
                case TShapeType.NotchedRightArrow:
                case TShapeType.RightArrow:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Shapes measured against their width (the vertical arrows and their callouts);
        /// GetTokenString uses the height for every other shape.
        /// </summary>
        private bool ScalePoint()
        {
            switch (ShapeType)
            {
                case TShapeType.DownArrow:
                case TShapeType.UpArrow:
                case TShapeType.UpDownArrow:
                case TShapeType.UpArrowCallout:
                case TShapeType.DownArrowCallout:
                case TShapeType.UpDownArrowCallout:
                    return true;
                default: return false;
            }
        }
        /// <summary>
        /// Picks which adjust option receives the length-based value: adjust2Value for UpDownArrow,
        /// adjustValue for the rest. GetPrimaryKey always returns the other one.
        /// </summary>
        private TShapeOption IgnoreRequest()
        {
            if (ShapeType == TShapeType.UpDownArrow) return TShapeOption.adjust2Value;
            return TShapeOption.adjustValue;
        }

        private TShapeOption GetPrimaryKey()
        {
            if (IgnoreRequest() == TShapeOption.adjust2Value) return TShapeOption.adjustValue;
            return TShapeOption.adjust2Value;
        }

        /// <summary>
        /// Shapes whose computed value is used as is; for all other shapes FromSlaveOk and
        /// UpdateCaret count it back from 21600.
        /// </summary>
        public bool CreateScanner()
        {
            switch (ShapeType)
            {
                case TShapeType.LeftArrow:
                case TShapeType.UpArrow:
                case TShapeType.LeftRightArrow:
                case TShapeType.UpDownArrow:
                case TShapeType.LeftArrowCallout:
                case TShapeType.UpArrowCallout:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Computes replacement adjust values from the shape size. The first is adjust2Value (10800
        /// if absent) scaled by maxDimOrg / unit, clamped to 0..21600 and turned into 21600 - x
        /// unless CreateScanner. The second is 10800 - adjustValue / 2 with integer division. For a
        /// 400 x 100 DownArrow, unit 400 and max 100 give 10800 / 400 * 100 = 2700, stored as 18900
        /// under adjustValue; an adjustValue of 5400 gives 8100 under adjust2Value.
        /// </summary>
        private Dictionary<TShapeOption, DockToolButton> FromSlaveOk(IRowColSize imageSize)
        {

            double rootNodes;
            double maxDimOrg;
            GetTokenString(imageSize, out rootNodes, out maxDimOrg);

            Dictionary<TShapeOption, DockToolButton> ret = new Dictionary<TShapeOption, DockToolButton>();

            int iValue = PerformRight(TShapeOption.adjust2Value, 10800);

            // A zero unit (no anchor found) gives 0 and avoids dividing by zero.
            if (rootNodes == 0)
            {
                iValue = 0;
            }
            else
            {
                double flAngle = ((double)iValue / rootNodes) * maxDimOrg;

                if (flAngle < 0) flAngle = 0;
                if (flAngle > 21600) flAngle = 21600;

                if (CreateScanner())
                    iValue = Convert.ToInt32(flAngle);
                else
                    iValue = 21600 - Convert.ToInt32(flAngle);
            }

            ret.Add(IgnoreRequest(), new DockToolButton(iValue));

            int iValueA = PerformRight(TShapeOption.adjustValue, 0);
            iValueA = 10800 - iValueA / 2;

            ret.Add(GetPrimaryKey(), new DockToolButton(iValueA));
            return ret;
        }
        
        /// <summary>
        /// Reads the shape size from its ProxyBehavior anchor through CalcImageCoords; both sizes
        /// stay 0 without one. oneUnit is the width for ScalePoint shapes and the height otherwise;
        /// maxDimOrg is the smaller side.
        /// </summary>
        private void GetTokenString(IRowColSize imageSize, out double oneUnit, out double maxDimOrg)
        {

            double shapeCX = 0;
            double shapeCY = 0;
            ProxyBehavior sa = LookupColors.GetListRoot<ProxyBehavior>();
            if (sa != null) sa.WriteBlob().CalcImageCoords(ref shapeCX, ref shapeCY, imageSize);

            oneUnit = ScalePoint() ? shapeCX : shapeCY;

            maxDimOrg = Math.Min(shapeCY, shapeCX); 
        }

        /// <summary>
        /// Value of an adjust handle for geometry output. For arrow shapes the two adjust options
        /// are converted on the fly: the IgnoreRequest one becomes 100000 * (10800 - adjust2Value)
        /// / 10800, so the default 5400 gives 50000, and the other goes through UpdateCaret.
        /// Everything else goes to Panorama.SkipTakeSource with the fallback value and width.
        /// </summary>
        internal int SetOnlyIndexer(IRowColSize imageSize, TShapeOption tshapeoption, int valueIfNotFound, string width)
        {
            if (TestAbs())
            {
                if (tshapeoption == GetPrimaryKey()) return UpdateCaret(PerformRight(TShapeOption.adjustValue, 0), imageSize);
                if (tshapeoption == IgnoreRequest()) return Convert.ToInt32(100000.0 * ((10800.0 - PerformRight(TShapeOption.adjust2Value, 5400)) / 10800.0));
            }

            return Panorama.SkipTakeSource(valueIfNotFound, width);
        }

        /// <summary>
        /// Converts adjustValue to 100000ths scaled by the shape's proportions, counted back from
        /// 21600 unless CreateScanner. For a 200 x 100 RightArrow, both sides used are 100, so
        /// adjustValue 16200 gives 21600 - 16200 = 5400, then 5400 / 21600 * 100000 = 25000.
        /// </summary>
        private int UpdateCaret(int adjustValueOut, IRowColSize imageSize)
        {
            double shapeCX, shapeCY;
            GetTokenString(imageSize, out shapeCX, out shapeCY);

            // A zero side (no anchor) returns 0 instead of dividing by zero.
            if (shapeCX == 0 || shapeCY == 0) return 0; //we don't really know...

            if (!CreateScanner())
            {
                adjustValueOut = 21600 - adjustValueOut;
            }

            return Convert.ToInt32((adjustValueOut / 21600.0) * 100000.0 * shapeCX / shapeCY);

        }

        #endregion
        #region Internal functions

        /// <summary>
        /// The int constructor's value takes precedence. Otherwise it is the container's ShapeId,
        /// or 0 when InlineField.Payment, the SanityTest record or its MethodCache is missing.
        /// </summary>
        internal int ShapeId
        {
            get
            {
                if (FileIsDirty.HasValue) return FileIsDirty.Value;
                TDrawingRecord s = SanityTest();
                TShapeContainer quartzTable = s as TShapeContainer;
                if (InlineField.Payment == null || s == null || quartzTable.MethodCache == null) return 0;

                return quartzTable.ShapeId;
            }
        }

        /// <summary>
        /// Same guards as ShapeId, without the constructor override.
        /// </summary>
        internal int ObjectIndex
        {
            get
            {
                TDrawingRecord s = SanityTest();
                TShapeContainer quartzTable = s as TShapeContainer;
                if (InlineField.Payment == null || s == null || quartzTable.MethodCache == null) return 0;

                return quartzTable.ObjectIndex;
            }
        }

        /// <summary>
        /// These flags come from the object record in the container's TClientData (see ToRegex);
        /// each reads false when there is none.
        /// </summary>
        public bool Locked
        {
            get
            {
                TObjRecordData drawCell = ToRegex();
                if (drawCell == null) return false;
                return drawCell.IsLocked;
            }
        }
        public bool DefaultSize
        {
            get
            {
                TObjRecordData drawCell = ToRegex();
                if (drawCell == null) return false;
                return drawCell.IsDefaultSize;
            }
        }
        public bool Published
        {
            get
            {
                TObjRecordData drawCell = ToRegex();
                if (drawCell == null) return false;
                return drawCell.IsPublished;
            }
        }
        public bool Printed
        {
            get
            {
                TObjRecordData drawCell = ToRegex();
                if (drawCell == null) return false;
                return drawCell.IsPrinted;
            }
        }
        public bool Disabled
        {
            get
            {
                TObjRecordData drawCell = ToRegex();
                if (drawCell == null) return false;
                return drawCell.IsDisabled;
            }
        }
        public bool UIObject
        {
            get
            {
                TObjRecordData drawCell = ToRegex();
                if (drawCell == null) return false;
                return drawCell.IsUIObject;
            }
        }
        public bool RecalcObj
        {
            get
            {
                TObjRecordData drawCell = ToRegex();
                if (drawCell == null) return false;
                return drawCell.IsRecalcObj;
            }
        }



        /// <summary>
        /// Expresses cr's corners as fractions of the picPos box (left, top, right, bottom). With
        /// picPos {0, 0, 1000, 500}, a left edge of 250 maps to 0.25. A null box gives a bare
        /// anchor, and a box without positive width and height leaves ChildAnchor unset.
        /// </summary>
        private static TClientAnchor SetCaretPos(long[] picPos, TableConstants cr)
        {
            if (picPos == null) return new TClientAnchor();

            var ret = new TClientAnchor();

            double PicWidth = checked(picPos[2] - picPos[0]);
            double PicHeight = checked(picPos[3] - picPos[1]);
            if (PicWidth > 0 && PicHeight > 0)
                ret.ChildAnchor = checked(new TChildAnchor((cr.VarName - picPos[0]) / PicWidth, (cr.WinExe - picPos[1]) / PicHeight,
                                                   (cr.File2Contents - picPos[0]) / PicWidth, (cr.Noconstruct - picPos[1]) / PicHeight));
                
            return ret;
        }

        /// <summary>
        /// Returns the shape's anchor. Inside a PreludeScript parent, the child anchor is computed
        /// against the caller's picPos. For that parent's first item, picPos is then replaced with
        /// the RouteFixture bounds, after the anchor has used the old value, so the caller gets
        /// this item's bounds back.
        /// </summary>
        internal TClientAnchor VerifyMatchIs(ref long[] picPos)
        {
            // Without a payment context or a TShapeContainer parent, the result is an empty anchor
            // and picPos is left as passed.
            if (InlineField.Payment == null) return new TClientAnchor();

            TShapeContainer patternLayout = LookupColors as TShapeContainer;
            if (patternLayout != null)
            {
                TClientAnchor ret;
                if (patternLayout.MethodCache == null) ret = new TClientAnchor();
                else ret = ((ProxyBehavior)patternLayout.MethodCache).WriteBlob();

                PreludeScript s = patternLayout.LookupColors as PreludeScript;
                if (s != null && s.Items.Count > 0)
                {
                    TShapeContainer quartzTable0 = s.Items[0] as TShapeContainer;
                    if (object.ReferenceEquals(patternLayout, quartzTable0))
                    {
                        RouteFixture bg = ((TContainerRecord)patternLayout).GetListRoot<RouteFixture>();
                        if (bg != null)
                        {
                            if (patternLayout.ObjectArray != null) 
                                ret = SetCaretPos(picPos, patternLayout.ObjectArray);
                            picPos = bg.Bounds;
                        }
                    }
                    else
                    {
                        if (patternLayout.ObjectArray != null) 
                            ret = SetCaretPos(picPos, patternLayout.ObjectArray);
                    }
                }

                return ret;
            }

            return new TClientAnchor();

        }

        /// <summary>
        /// Header or footer anchor from the container's MethodCache, or a zero anchor when any of
        /// the pieces is missing.
        /// </summary>
        internal THeaderOrFooterAnchor CheckComImport()
        {
            TShapeContainer quartzTable = SanityTest() as TShapeContainer;
            if (InlineField.Payment == null || quartzTable == null || quartzTable.MethodCache == null)
            {
                return new THeaderOrFooterAnchor(0, 0);
            }

            return ((DumpingHandler)quartzTable.MethodCache).NonJson();
        }

        /// <summary>
        /// Writes the client anchor through the container's MethodCache; it silently does nothing
        /// when any piece is missing, as the getters do.
        /// </summary>
        internal void AppDomainTypes(TClientAnchor clientAnchor, TSheet array)
        {            
            TShapeContainer quartzTable = SanityTest() as TShapeContainer;
            if (InlineField.Payment == null || quartzTable == null || quartzTable.MethodCache == null)
            {
                return;
            }

            ((ProxyBehavior)quartzTable.MethodCache).Test1x1x2(clientAnchor, array);
        }

        /// <summary>
        /// Header and footer counterpart of AppDomainTypes, with the same silent return.
        /// </summary>
        internal void SimpleEdit1(THeaderOrFooterAnchor headerOrFooterAnchor)
        {
            TShapeContainer quartzTable = SanityTest() as TShapeContainer;
            if (InlineField.Payment == null || quartzTable == null || quartzTable.MethodCache == null)
            {
                return;
            }

            ((DumpingHandler)quartzTable.MethodCache).SchedulerError(headerOrFooterAnchor);
        }


        /// <summary>
        /// Points every picture option at pictureScene. For each option that held a different
        /// picture, it takes a reference on the new one and gives up the old one; options already
        /// pointing at pictureScene are left alone. Throws ErrChangingEscher when the record has no
        /// picture options.
        /// </summary>
        internal void FindName(TBseRecord pictureScene)
        {
            if (AutoPk.Count < 1) XlsMessages.ThrowException(XlsErr.ErrChangingEscher);

            for (int i = 0; i < AutoPk.Count; i++)
            {
                if (!object.ReferenceEquals(GetWebRoot(AutoPk[i]), pictureScene))
                {
                    pictureScene.ApiTaskAsync();
                    GetWebRoot(AutoPk[i]).WriteLong();

                    Files[AutoPk[i]] = new DockToolButton(pictureScene);
                }
            }

        }

        /// <summary>
        /// Replaces the record's pictures with new image bytes, reusing an equal picture already in
        /// the store and closing the duplicate.
        /// </summary>
        internal void ClickHandler(byte[] picb, TXlsImgType imgType)
        {
            TPictureStoreRecord fbkml = NullRoleId.FIsAliased;
            TBseRecord pictureScene = (TBseRecord)ContextImpl.TestMinLocal(picb, imgType, NullRoleId, InlineField);

            int n;
            if (!fbkml.Items.ParseArray(pictureScene, out n))
            {
                fbkml.Items.Exactly(n, pictureScene);
            }
            else
            {
                pictureScene.Close2();
            }

            FindName((TBseRecord)fbkml.Items[n]);
        }

        internal bool GetStringValue()
        {
            return AutoPk.Count > 0;
        }

        /// <summary>
        /// Whether one of the picture options is pib; CastAndInvoke, GetTestBitmap and the blip
        /// setters pass this to CharsUsed.GetAlias.
        /// </summary>
        internal bool GetDirectories()
        {
            for (int i = 0; i < AutoPk.Count; i++)
            {
                if (AutoPk[i] == TShapeOption.pib)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the picture of option picFormat to stream and reports its type through picType;
        /// both are left untouched when there is no such picture.
        /// </summary>
        internal void EnumAppDomains(Stream stream, ref TXlsImgType picType, TShapeOption picFormat)
        {
            if (AutoPk.Count == 0) return;
            TBseRecord ret = UpdateSearch(picFormat);
            if (ret == null) return;
            ret.MatchEvaluator(stream, out picType);
        }

        /// <summary>
        /// Looks only at options listed in AutoPk, so a complex payload stored under picFormat is
        /// not found here.
        /// </summary>
        private TBseRecord UpdateSearch(TShapeOption picFormat)
        {
            for (int i = 0; i < AutoPk.Count; i++)
            {
                if (AutoPk[i] == picFormat) return GetWebRoot(AutoPk[i]);
            }
            return null;
        }

        internal int GetValue2(TShapeOption picFormat)
        {
            if (AutoPk.Count == 0) return -1;
            TBseRecord ret = UpdateSearch(picFormat);
            if (ret == null) return -1;
            return ret.ProjectionRole;
        }

        internal void IsCorStepper(TCellAddressRange cr)
        {
            if (AutoPk.Count == 0) return;
            TBseRecord ret = UpdateSearch(TShapeOption.pib);
            if (ret == null) return;

            ret.ForKeywordRole = cr;
        }

        /// <summary>
        /// Reports Png whenever the picture has a valid linked range in ForKeywordRole, otherwise
        /// the type stored with the picture, and Unknown when there is no picture.
        /// </summary>
        internal TXlsImgType FromUInt32(TShapeOption picFormat)
        {
            if (AutoPk.Count == 0) return TXlsImgType.Unknown;
            TBseRecord ret = UpdateSearch(picFormat);
            if (ret == null) return TXlsImgType.Unknown;

            if (ret.ForKeywordRole != null && ret.ForKeywordRole.HasValidAddress()) return TXlsImgType.Png;

            return ret.AssertNotNull();
        }

        internal long SetDocumentId(TShapeOption picFormat)
        {
            TBseRecord ret = UpdateSearch(picFormat);
            if (ret == null) return -1;

            return ret.b5e55844437ed41309da149ab7d8dcba1;
        }

        internal TShapeContainer Rulesets()
        {
            return LookupColors as TShapeContainer;
        }

        /// <summary>
        /// Object record from the container's TClientData, or null when the container has none or
        /// its data is another kind.
        /// </summary>
        internal TObjRecordData ToRegex()
        {
            TClientData obj = LookupColors.GetListRoot<TClientData>();
            if (obj == null) return null;
            return obj.Thisadjust as TObjRecordData;
        }

        internal TTextObjectData SetupCookies()
        {
            TClientTextBox cpp = LookupColors.GetListRoot<TClientTextBox>();
            if (cpp == null) return null;
            return cpp.Thisadjust as TTextObjectData;
        }

        /// <summary>
        /// Shape id from the container's EventLogTarget, or -1 without one; unlike ShapeId, it
        /// ignores the constructor override.
        /// </summary>
        internal long GetMaxOf()
        {
            EventLogTarget bg = LookupColors.GetListRoot<EventLogTarget>();
            if (bg == null) return -1;
            return bg.ShapeId;
        }

        internal void DoRound()
        {
            if (InlineField.FixedText == null) return;
            InlineField.FixedText.HashStream(this);
        }

        /// <summary>
        /// Applies a whole shape description. The container's shape type changes only for a
        /// tshapetype in [0x3E8, 0xFFF) when the shape is not a PictureFrame, while CommitCountEnv
        /// and the fill and line caches always take the new values. Geometry and the typed option
        /// list are applied only when the type changed or is something other than NotPrimitive,
        /// PictureFrame or Nil.
        /// </summary>
        internal void GetLoggerTest(TShapeType tshapetype, TShapeFill shapeFill, TShapeLine shapeLine, FlexCel.Core.TShapeGeometry lastlevel, TShapeFont shapeFont, TShapeEffects shapeEffects, TShapeOptionList properties, TChildAnchor relRect, SeatAssignment headerFooterAnchor, bool pibMustBeNil, TTextHorzOverflow? horzOverflow, TTextVertOverflow? vertOverflow)
        {
            TShapeType TempShapeType = ShapeType;
            if ((int)tshapetype >= 0x3E8 && (int)tshapetype < 0xFFF && ShapeType != TShapeType.PictureFrame)
            {
                ShapeType = tshapetype;
            }
            CommitCountEnv = tshapetype;
			SerializedTask = shapeFill;
			Three = shapeLine;
            // TempShapeType holds the type from before the change above, so passing a different
            // tshapetype always counts as a change.
            if (TempShapeType != tshapetype || (ShapeType != TShapeType.NotPrimitive && ShapeType != TShapeType.PictureFrame && ShapeType != TShapeType.Nil))
            {
                Where = lastlevel;
                if (properties != null)
                {
                    foreach (var v in properties.Keys)
                    {
                        // Each option goes through the setter matching its type. Numbers are
                        // stored even when 0, because no default is passed, while an empty string
                        // removes the option; unknown types are skipped.
                        switch (TShapeOptionList.ShapeOptionType(v))
                        {

                            case TShapeOptionType.FixedPoint:
                                TestRedInfo(v, properties.As1616(v, 0), null);
                                break;
                            case TShapeOptionType.SignedInt:
                                SignOutAsync(v, properties.AsInt32(v, 0), null);
                                break;
                            case TShapeOptionType.UnsignedInt:
                                PossibleNames(v, properties.RemoveFlag(v, 0), null);
                                break;
                            case TShapeOptionType.String:
                                GetDecimal(v, properties.AsUnicodeString(v, ""));
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            // Text body properties, when given, also write margins and text flags into the options
            // through FindProperty.
            if (headerFooterAnchor != null)
            {
                FindProperty(headerFooterAnchor, pibMustBeNil);
            }
            FrameFunc = headerFooterAnchor == null;
            KeptRecords = shapeFont;
            Antialias = horzOverflow;
            ModeImpl = vertOverflow;
            WordList = shapeEffects;
            WasDoubleClick = relRect;
        }

        /// <summary>
        /// Writes a fill as options: the fill flag through Rewrite on bit 4 of fNoFillHitTest, then
        /// color and opacity for solid fills, gradient options for gradients, or picture,
        /// transforms and extensions for picture fills. Other fill kinds set only the flag.
        /// SerializedTask is set again after each branch because writing fillColor through
        /// SignOutAsync clears it.
        /// </summary>
        internal void SerializeSize(IFlexCelPalette palette, TShapeFill shapeFill, TSystemColor defaultSysColor, bool defaultFillStyle)
        {
            SerializedTask = shapeFill;
            TFillStyle fill = shapeFill == null ? null : shapeFill.GetFill(palette);
            // Without a fill object, defaultFillStyle decides whether the fill flag is on.
            bool fillStyle = shapeFill == null ? defaultFillStyle : shapeFill.HasFill;
            Rewrite(fillStyle, TShapeOption.fNoFillHitTest, 4);

            TSolidFill solidFill = fill as TSolidFill;
            if (solidFill != null)
            {
                FindUsername(palette, TShapeOption.fillColor, defaultSysColor, solidFill.Color);
                AddLink(solidFill.Color.GetColorTransform(), false);
                SerializedTask = shapeFill;
                return;
            }


            TGradientFill gr = fill as TGradientFill;
            if (gr != null)
            {
                IsCollection(gr, palette, defaultSysColor);
                SerializedTask = shapeFill;
                return;
            }

            TBlipFill bl = fill as TBlipFill;
            // A picture fill without picture data writes nothing beyond the fill flag.
            if (bl != null && bl.Blip != null && bl.Blip.PictureData != null)
            {
                GetRuleSet(bl);
                Supports(palette, bl.Blip.Transforms);
                NullNotInEnum(bl.Blip.BgEffects);
                AsRedirect(bl.Blip.Extensions);              
                SerializedTask = shapeFill;
                return;
            }
        }

        /// <summary>
        /// Shadow flag is bit 1 of fshadowObscured, written through Rewrite; the opacity is stored
        /// as 16.16 and always kept, since no default is passed.
        /// </summary>
        internal void Freeze(IFlexCelPalette palette, bool objectVisible, TDrawingColor shadowColor, double shadowOpacity, TSystemColor defaultSysColor)
        {
            Rewrite(objectVisible, TShapeOption.fshadowObscured, 1);
            TestRedInfo(TShapeOption.shadowOpacity, shadowOpacity, null);
            FindUsername(palette, TShapeOption.shadowColor, defaultSysColor, shadowColor);
        }

        /// <summary>
        /// Keeps only the Alpha transform, as fill or back-fill opacity; the other transform kinds
        /// have no option here. An alpha of 1 equals the default and removes the option.
        /// </summary>
        private void AddLink(TColorTransform[] tColorTransform, bool fBg)
        {
            if (tColorTransform == null) return;

            foreach (var v in tColorTransform)
            {
                switch (v.ColorTransformType)
                {
                    case TColorTransformType.Tint:	break;
                    case TColorTransformType.Shade: break;
                    case TColorTransformType.Complement: break;
                    case TColorTransformType.Inverse:break;
                    case TColorTransformType.Gray:break;
                    case TColorTransformType.Alpha: 
                            if (fBg) TestRedInfo(TShapeOption.fillBackOpacity, v.Value, 1);
                            else TestRedInfo(TShapeOption.fillOpacity, v.Value, 1);
                        break;
                    case TColorTransformType.AlphaOff: break;
                    case TColorTransformType.AlphaMod: break;
                    case TColorTransformType.Hue: break;
                    case TColorTransformType.HueOff: break;
                    case TColorTransformType.HueMod: break;
                    case TColorTransformType.Sat: break;
                    case TColorTransformType.SatOff: break;
                    case TColorTransformType.SatMod: break;
                    case TColorTransformType.Lum: break;
                    case TColorTransformType.LumOff: break;
                    case TColorTransformType.LumMod: break;
                    case TColorTransformType.Red: break;
                    case TColorTransformType.RedOff: break;
                    case TColorTransformType.RedMod: break;
                    case TColorTransformType.Green: break;
                    case TColorTransformType.GreenOff: break;
                    case TColorTransformType.GreenMod: break;
                    case TColorTransformType.Blue: break;
                    case TColorTransformType.BlueOff: break;
                    case TColorTransformType.BlueMod: break;
                    case TColorTransformType.Gamma: break;
                    case TColorTransformType.InvGamma: break;
                }
            }
            return;
        }

        /// <summary>
        /// Writes a gradient. The first stop becomes fillColor and the last fillBackColor; with
        /// more than two stops, the full list also goes to fillShadeColors and the per-stop alphas
        /// to TopicClient. Path gradients use ShadeCenter with a focus point from FillToRect, and
        /// linear ones use Shade or ShadeScale with an angle.
        /// </summary>
        private void IsCollection(TGradientFill grad, IFlexCelPalette pal, TSystemColor sys)
        {

            // Cleared first, so a gradient with two or fewer stops does not keep alphas from an
            // earlier one.
            TopicClient = null;
            // fillFocus 100 makes ReadAsInt32Int compute a middle distance of 0, so the stops are
            // read back without mirroring.
            SignOutAsync(TShapeOption.fillFocus, 100, null);

            if (grad.GradientDef is TDrawingPathGradient)
            {
                TDrawingPathGradient d = (TDrawingPathGradient)grad.GradientDef;
                if (d.FillToRect != null)
                {
                    double x = d.FillToRect.Value.Left;
                    double y = d.FillToRect.Value.Top;
                    // FillToRect's left goes to both fillToLeft and fillToRight, and its top to
                    // both fillToTop and fillToBottom, so only one corner point is kept.
                    TestRedInfo(TShapeOption.fillToLeft, x, 0);
                    TestRedInfo(TShapeOption.fillToRight, x, 0);

                    TestRedInfo(TShapeOption.fillToTop, y, 0);
                    TestRedInfo(TShapeOption.fillToBottom, y, 0);
                }
                if (grad.GradientStops.Length != 0)
                {
                    FindUsername(pal, TShapeOption.fillColor, sys, grad.GradientStops[0].Color);
                    AddLink(grad.GradientStops[0].Color.GetColorTransform(), false);
                    FindUsername(pal, TShapeOption.fillBackColor, sys, grad.GradientStops[grad.GradientStops.Length - 1].Color);
                    AddLink(grad.GradientStops[grad.GradientStops.Length - 1].Color.GetColorTransform(), true);
                }

                if (grad.GradientStops.Length > 2)
                {
                    GetHRESULT(TShapeOption.fillShadeColors, AddNode(grad.GradientStops, pal, sys, false));
                    TopicClient = OnWarning(grad.GradientStops);
                }

                SignOutAsync(TShapeOption.fillType, (int)TFillType.ShadeCenter, null);
            }
            else //linear
            {
                TDrawingLinearGradient lg = grad.GradientDef as TDrawingLinearGradient;
                // A linear gradient that is not scaled is stored as Shade; a scaled one, or a
                // definition of another kind, as ShadeScale.
                if (lg != null && !lg.Scaled)
                {
                    SignOutAsync(TShapeOption.fillType, (int)TFillType.Shade, null);
                }
                else
                {
                    SignOutAsync(TShapeOption.fillType, (int)TFillType.ShadeScale, null);
                }

                if (grad.GradientStops.Length != 0)
                {
                    FindUsername(pal, TShapeOption.fillColor, sys, grad.GradientStops[0].Color);
                    AddLink(grad.GradientStops[0].Color.GetColorTransform(), false);
                    FindUsername(pal, TShapeOption.fillBackColor, sys, grad.GradientStops[grad.GradientStops.Length - 1].Color);
                    AddLink(grad.GradientStops[grad.GradientStops.Length - 1].Color.GetColorTransform(), true);
                }

                if (grad.GradientStops.Length > 2)
                {
                    GetHRESULT(TShapeOption.fillShadeColors, AddNode(grad.GradientStops, pal, sys, false));
                    TopicClient = OnWarning(grad.GradientStops);
                }

                if (lg != null)
                {
                    // The stored angle is 90 minus the gradient's angle, wrapped by MathMod to
                    // 360: 0 becomes 90 and 30 becomes 60.
                    TestRedInfo(TShapeOption.fillAngle, FlxUtils.MathMod(-lg.Angle + 90, 360), 0);
                }
            }


            return;
        }

        /// <summary>
        /// Stores a picture fill: a stretched fill becomes Picture, any other fill mode Texture.
        /// The picture enters the store, and fillBlip is added to AutoPk and Files with the
        /// counters grown as for a new fixed entry.
        /// </summary>
        private void GetRuleSet(TBlipFill FillStyle)
        {
            if (FillStyle.FillMode is TBlipFillStretch)
            {
                SignOutAsync(TShapeOption.fillType, (int)TFillType.Picture, null);
            }
            else
            {
                SignOutAsync(TShapeOption.fillType, (int)TFillType.Texture, null);
            }

            int niShape = SetLoadedEvent(FillStyle.Blip.PictureData, ImageUtils.GetImageType(FillStyle.Blip.PictureData, 0));
            AutoPk.Add(TShapeOption.fillBlip);
            ExtensionsOnly = checked(ExtensionsOnly + 6);
            OsFlavor = checked(OsFlavor + 6);
            IsAssigned = checked(IsAssigned + 16);
            Files[TShapeOption.fillBlip] = new DockToolButton((TBseRecord)NullRoleId.FIsAliased.Items[niShape]);
            if (InlineField.CharsUsed != null && AutoPk.Count == 1) InlineField.CharsUsed.GetAlias(this, GetDirectories());

        }

        /// <summary>
        /// Same as the picture part of GetRuleSet, for any option id; the first picture added
        /// registers the record with CharsUsed.
        /// </summary>
        public void RemoveTarget(TShapeOption option, byte[] value)
        {
            int niShape = SetLoadedEvent(value, ImageUtils.GetImageType(value, 0));
            AutoPk.Add(option);
            ExtensionsOnly = checked(ExtensionsOnly + 6);
            OsFlavor = checked(OsFlavor + 6);
            IsAssigned = checked(IsAssigned + 16);
            Files[option] = new DockToolButton((TBseRecord)NullRoleId.FIsAliased.Items[niShape]);
            if (InlineField.CharsUsed != null && AutoPk.Count == 1) InlineField.CharsUsed.GetAlias(this, GetDirectories());
        }

        /// <summary>
        /// Writes a line as options. The line flag (bit 3 of fNoLineDrawDash) is on only for a line
        /// that exists, has a fill other than NoFill, and reports HasLine. Width (default 9525 EMU,
        /// 0.75 pt), dashing and arrowheads are written only for a non-null line, each dropped when
        /// it equals its default.
        /// </summary>
        internal void Logical1(IFlexCelPalette palette, TShapeLine line, TSystemColor defaultSysColor)
        {
            Three = line;
            TFillStyle lineFill = line == null ? null : line.GetLineFill(palette);
            TSolidFill solidFill = lineFill as TSolidFill;

            if (solidFill != null)
            {
                FindUsername(palette, TShapeOption.lineColor, defaultSysColor, solidFill.Color);
            }

            bool fLine = line != null && !(lineFill is TNoFill) && line.HasLine;

            Rewrite(fLine, TShapeOption.fNoLineDrawDash, 3);
            if (line != null)
            {
                SignOutAsync(TShapeOption.lineWidth, line.GetWidth(palette, 0), 9525);
                SignOutAsync(TShapeOption.lineDashing, (int)line.GetDashing(palette), 0);
                TLineArrow? startArrow = line.GetHeadArrow(palette);
                if (startArrow.HasValue)
                {
                    SignOutAsync(TShapeOption.lineStartArrowhead, (int)startArrow.Value.Style, 0);
                    SignOutAsync(TShapeOption.lineStartArrowLength, (int)startArrow.Value.Len, (int)TArrowLen.Medium);
                    SignOutAsync(TShapeOption.lineStartArrowWidth, (int)startArrow.Value.Width, (int)TArrowWidth.Medium);
                }
                TLineArrow? endArrow = line.GetTailArrow(palette);
                if (endArrow.HasValue)
                {
                    SignOutAsync(TShapeOption.lineEndArrowhead, (int)endArrow.Value.Style, 0);
                    SignOutAsync(TShapeOption.lineEndArrowLength, (int)endArrow.Value.Len, (int)TArrowLen.Medium);
                    SignOutAsync(TShapeOption.lineEndArrowWidth, (int)endArrow.Value.Width, (int)TArrowWidth.Medium);
                }
            }
        }

        private void FindUsername(IFlexCelPalette palette, TShapeOption opt, TSystemColor defaultSysColor, TDrawingColor col)
        {

            long iValue = OnEndRead(palette, defaultSysColor, col);
            NoCycle(opt, iValue);
        }

        /// <summary>
        /// Encodes a color as a 32-bit option value. System colors become 0x08000000 plus their
        /// index, falling back to defaultSysColor's index for an unknown one. Any other color
        /// becomes RGB in the low 24 bits with a zero top byte, which TestMySql109 reads back as
        /// RGB.
        /// </summary>
        private static long OnEndRead(IFlexCelPalette palette, TSystemColor defaultSysColor, TDrawingColor col)
        {
            long iValue = 0x08000000 | TDrawingColor.FindError(defaultSysColor);
            if (col.ColorType == TDrawingColorType.System)
            {
                int rgb = TDrawingColor.FindError(col.System);
                if (rgb < 0) rgb = TDrawingColor.FindError(defaultSysColor);
                iValue = 0x08000000 | rgb;
            }
            else
            {
                iValue = TUIColor.WriteOpCode(col.ToColor(palette).ToArgb());
                iValue &= 0xFFFFFF;
            }
            return iValue;
        }

        /// <summary>
        /// Writes a two-bit flag only when it currently reads differently. True ORs in 0x10001
        /// &lt;&lt; bit, so bit 4 gives 0x00100010. False clears the value bit and sets the 'set'
        /// bit, so bit 3 ends as 0x00080000 in those positions. The current value comes from a
        /// TestQuartz640 snapshot, with default false when turning on and true when turning off.
        /// </summary>
        private void Rewrite(bool fVal, TShapeOption propName, int bit)
        {
            if (fVal)
            {
                if (!TestQuartz640().AsBool(propName, false, bit))
                {
                    uint v = 0x10001u << bit;
                    WaitForTimer(propName, v, false, true);
                }
            }
            else
            {
                if (TestQuartz640().AsBool(propName, true, bit))
                {
                    uint v = (uint)(1 << bit);
                    WaitForTimer(propName, ~v, true, false);

                    v = (uint)(1 << (16 + bit));
                    WaitForTimer(propName, v, false, true);
                }
            }
        }

        private bool TakePicture()
        {
            return LastCleaning != null && LastCleaning.HasOuterShadowEffect();
        }

        /// <summary>
        /// A shadow exists if the effect style has an outer shadow, or otherwise if bit 1 of
        /// fshadowObscured reads true in the option list.
        /// </summary>
        internal bool GetCairoColor()
        {
            if (TakePicture()) return true;

            return TestQuartz640().AsBool(TShapeOption.fshadowObscured, false, 1);
        }

        /// <summary>
        /// Without an effect-style shadow, the color is shadowColor (default 0) with shadowOpacity
        /// applied as alpha when below 1.
        /// </summary>
        internal TDrawingColor RunOpenQasm(ExcelFile xls)
        {
            if (TakePicture()) return LastCleaning.Properties.EffectLst.OuterShadow.ShadowColor;
            double opacity = NotSupported(TShapeOption.shadowOpacity, 1);
            return DrawLine(TShapeOption.shadowColor, 0, opacity, xls, false, 0);
        }

        /// <summary>
        /// Shadow distance from the X and Y offsets, each 25400 by default. The defaults give
        /// sqrt(2 * 2 + 2 * 2) * 12700 = 35921 after rounding; checked throws if the rounded value
        /// does not fit in a long.
        /// </summary>
        internal long TryCombine()
        {
            if (TakePicture()) return LastCleaning.Properties.EffectLst.OuterShadow.Distance;

            double x = PerformRight(TShapeOption.shadowOffsetX, 25400) / 12700.0;
            double y = PerformRight(TShapeOption.shadowOffsetY, 25400) / 12700.0;
            return checked((long)Math.Round(Math.Sqrt(x * x + y * y) * 12700.0));
        }

        /// <summary>
        /// Shadow direction in degrees from atan2 of the offsets: the defaults (equal X and Y) give
        /// 45, and zero offsets give 0 instead of an undefined angle.
        /// </summary>
        internal double GetClassLayout()
        {
            if (TakePicture()) return LastCleaning.Properties.EffectLst.OuterShadow.Direction;

            double x = PerformRight(TShapeOption.shadowOffsetX, 25400) / 12700.0;
            double y = PerformRight(TShapeOption.shadowOffsetY, 25400) / 12700.0;
            if (x == 0 && y == 0) return 0;
            return Math.Atan2(y, x) * 180 / Math.PI;
        }

        /// <summary>
        /// Builds the shape's fill from the options. A cached fill is cloned and returned first.
        /// fillType then chooses between pattern, picture, gradient and solid decoding, and
        /// mirrored flows into AsPost for each.
        /// </summary>
        internal TShapeFill RemoveFolder(ExcelFile xls, bool mirrored, bool forceProperties)
        {
            if (SerializedTask != null) return SerializedTask.Clone();
            // Without forceProperties, a record with neither fillType nor fillColor has no fill
            // and returns null; with it, missing options decode from their defaults.
            if (!forceProperties && !Files.ContainsKey(TShapeOption.fillType) && !Files.ContainsKey(TShapeOption.fillColor)) return null;

            TFillType fillType = (TFillType)MatchLastAndBr(TShapeOption.fillType, 0);
            switch (fillType)
            {
                case TFillType.Pattern:
                    // A pattern with bytes in fillBlip is drawn as a recolored picture (see
                    // MakeBackground); otherwise it becomes a 10% pattern of fillColor and
                    // fillBackColor.
                    if (GetTreeHeight(TShapeOption.fillBlip) != null) return QueueSASTest(xls, fillType, mirrored);
                    return GetAsync(xls, fillType, mirrored);
                case TFillType.Texture:
                case TFillType.Picture:
                    return QueueSASTest(xls, fillType, mirrored);
                case TFillType.Shade:
                case TFillType.ShadeCenter:
                case TFillType.ShadeShape:
                case TFillType.ShadeScale:
                case TFillType.ShadeTitle:
                    return ReadAsInt32Int(xls, fillType, mirrored);
                default:
                    return BinaryToHex(xls, mirrored);
            }
        }

        private TShapeFill GetAsync(ExcelFile xls, TFillType t, bool mirrored)
        {
            double opacity = NotSupported(TShapeOption.fillOpacity, 1);
            double opacityB = NotSupported(TShapeOption.fillBackOpacity, 1);

            // back reads fillColor and fore reads fillBackColor, both white by default, each with
            // its own opacity.
            TDrawingColor back = DrawLine(TShapeOption.fillColor, 0xFFFFFF, opacity, xls, true, 0);
            TDrawingColor fore = DrawLine(TShapeOption.fillBackColor, 0xFFFFFF, opacityB, xls, true, 0);
            return new TShapeFill(AsPost(mirrored), new TPatternFill(back, fore, TDrawingPattern.pct10));
        }

        /// <summary>
        /// A fillBlip that points into the picture store is referenced by index. Otherwise embedded
        /// bytes in fillBlip are decoded, and a missing or unrecognized image gives an invisible
        /// NoFill.
        /// </summary>
        private TShapeFill QueueSASTest(ExcelFile xls, TFillType t, bool mirrored)
        {
            int index = GetValue2(TShapeOption.fillBlip);
            if (index < 0)
            {
                byte[] b = GetTreeHeight(TShapeOption.fillBlip);

                if (b == null) return new TShapeFill(false, new TNoFill());
                TXlsImgType imgType;
                using (MemoryStream stream = new MemoryStream())
                {
                    imgType = TShapeProperties.IEnumToArray(xls, b, stream);

                    if (imgType == TXlsImgType.Unknown) return new TShapeFill(false, new TNoFill());

                    b = MakeBackground(xls, t, stream.ToArray());
                }
                return new TShapeFill(AsPost(mirrored), new TBlipFill(0, true, new TBlip(TBlipCompression.None, b, null, TDrawingMLWriter.VisitImport(imgType), GetLineNumber(), HttpImageShown.BuiltInLibs, HttpImageShown.StatsSelector, HttpImageShown.ChunkUpper), null, Forward1()));
            }
            else
            {
                return new TShapeFill(AsPost(mirrored), new TBlipFill(0, true, new TBlip(TBlipCompression.None, null, null, TDrawingMLWriter.VisitImport(FromUInt32(TShapeOption.fillBlip)), GetLineNumber(), index, HttpImageShown.BuiltInLibs, HttpImageShown.StatsSelector, HttpImageShown.ChunkUpper), null, Forward1()));
            }
        }

        /// <summary>
        /// Only Pattern fills are recolored: the picture is drawn with fillBackColor and fillColor
        /// through TUIImageAttributes and returned as PNG bytes. Other fill types, and a ColorImage
        /// call that leaves att null, return rawResult unchanged. att is disposed in finally
        /// however the method leaves.
        /// </summary>
        private byte[] MakeBackground(ExcelFile xls, TFillType t, byte[] rawResult)
        {
            if (t != TFillType.Pattern) return rawResult;
            double opacity = NotSupported(TShapeOption.fillOpacity, 1);
            TDrawingColor back = DrawLine(TShapeOption.fillBackColor, 0xFFFFFFFF, opacity, xls, true, 0);
            TDrawingColor fore = DrawLine(TShapeOption.fillColor, 0xFFFFFFFF, opacity, xls, true, 0);
            TUIImageAttributes att = null;

            try
            {
                TUIImageAttributes.ColorImage(ref att, back.ToColor(xls), fore.ToColor(xls));
                if (att == null) return rawResult;

                using (MemoryStream s = new MemoryStream(rawResult))
                {
                    using (TUIImage image = TUIImage.FromStream(s))
                    using (TUIImage result = image.GetTextureBitmap(att))
                    using (MemoryStream resStream = new MemoryStream())
                    {
                        result.Save(resStream, TXlsImgType.Png);
                        return resStream.ToArray();
                    }
                }
            }
            finally
            {
                if (att != null) att.Dispose();
            }
        }

        /// <summary>
        /// Pattern and Texture fills tile from the top-left at scale 1 with no offset; every other
        /// fill type stretches over the shape.
        /// </summary>
        private TBlipFillMode Forward1()
        {
            TFillType t = (TFillType)PerformRight(TShapeOption.fillType, 0);
            switch (t)
            {
                case TFillType.Pattern:
                case TFillType.Texture:
                    return new TBlipFillTile(TDrawingRectAlign.TopLeft, TFlipMode.None, TDrawingCoordinate.FromPoints(0), TDrawingCoordinate.FromPoints(0), 1, 1);
                default:
                    return new TBlipFillStretch(new TDrawingRelativeRect());
            }
        }

        /// <summary>
        /// Builds a gradient fill from the options. It normalizes the angle, turns fillFocus into a
        /// middle distance plus direction flags, swaps colors when the direction is inverted, and
        /// builds the stops with AddDeclarator. As a trace, an angle-0 linear gradient written by
        /// IsCollection (fillAngle 90, focus 100) reads back with distance 0, invert true and angle
        /// -180.
        /// </summary>
        private TShapeFill ReadAsInt32Int(ExcelFile xls, TFillType fillType, bool mirrored)
        {
            double opacity = NotSupported(TShapeOption.fillOpacity, 1);
            TDrawingColor backColor = DrawLine(TShapeOption.fillColor, 0xFFFFFF, opacity, xls, true, 0);
            double oppB = NotSupported(TShapeOption.fillBackOpacity, 1);
            TDrawingColor color = DrawLine(TShapeOption.fillBackColor, 0xFFFFFF, oppB, xls, true, 0);
            bool isCenter = fillType == TFillType.ShadeCenter || fillType == TFillType.ShadeShape;

            double angle = isCenter ? 0 : NotSupported(TShapeOption.fillAngle, 0);

            // Brings the angle into (-360, 360) keeping its sign: 450 becomes 90 and -450 becomes
            // -90.
            for (; angle <= -360; angle += 360)
                continue;
            for (; angle >= 360; angle -= 360)
                continue;

            // The focus is read as a plain int, clamped to [-100, 100] below.
            double focus = PerformRight(TShapeOption.fillFocus, 0);

            bool invert = !isCenter;
            bool hasTwo = false;

            if (focus < -100) focus = -100;
            if (focus > 100) focus = 100;

            // A negative focus means the gradient runs from the other end: -50 becomes 50, and
            // both invert and hasTwo flip.
            if (focus < 0)
            {
                focus += 100;
                invert = !invert;
                hasTwo = !hasTwo;
            }

            // Converts the focus to the distance of the middle point from the end: 100 gives 0 and
            // 50 gives 0.5. A focus of 0 gives 1, which is turned into 0 with the direction
            // flipped once more.
            focus = 1.0 - focus / 100.0;
            if (focus >= 1)
            {
                focus = 0;
                invert = !invert;
            }

            if (angle < 0) invert = !invert;

            // Inversion swaps fill and back colors together with their opacities; AddDeclarator
            // then receives invert as its symetricGradient argument, which also mirrors the stops.
            if (invert) NoArgMethod(ref opacity, ref backColor, ref oppB, ref color);

            byte[] lineArray = GetTreeHeight(TShapeOption.fillShadeColors);
            byte[] al = TopicClient;
            TFlipMode flip = TFlipMode.XY;
            TDrawingGradientDef def;
            TDrawingGradientStop[] pos;

            switch (fillType)
            {
                case TFillType.ShadeCenter:
                case TFillType.ShadeShape:
                    def = new TDrawingPathGradient(StartSSH(), TPathShadeType.Rect);
                    pos = AddDeclarator(xls, lineArray, opacity, oppB, al, focus, invert, hasTwo, backColor, color, false);
                    break;
                default:
                    // Turns the stored angle back: a stored 90 gives -180.
                    def = new TDrawingLinearGradient(-angle - 90, fillType == TFillType.ShadeScale);
                    pos = AddDeclarator(xls, lineArray, opacity, oppB, al, focus, invert, hasTwo, backColor, color, isCenter);
                    break;
            }
            

            bool rotateShape = true;

            return new TShapeFill(AsPost(mirrored), new TGradientFill(null, rotateShape, flip, pos, def));
        }

        /// <summary>
        /// Builds the focus rectangle from fillToLeft and fillToTop alone, passing 1 - left and 1 -
        /// top as the other two values.
        /// </summary>
        private TDrawingRelativeRect? StartSSH()
        {
            double fTop = NotSupported(TShapeOption.fillToTop, 0);
            double fLeft = NotSupported(TShapeOption.fillToLeft, 0);

            return new TDrawingRelativeRect(fLeft, fTop, 1 - fLeft, 1 - fTop);
        }

        /// <summary>
        /// Mirrors the stops around distFromEnd into 2 * len - 1 stops. With A at 0, B at 1 and a
        /// distance of 0.5, the result is B at 0, A at 0.5 and B at 1. The middle slot is written
        /// twice with the same stop.
        /// </summary>
        private static TDrawingGradientStop[] SetQuery(TDrawingGradientStop[] alpha, double distFromEnd)
        {
            int len = alpha.Length;
            TDrawingGradientStop[] ret = new TDrawingGradientStop[len * 2 - 1];
            for (int j = 0; j < len; j++)
            {
                ret[j] = new TDrawingGradientStop((1 - alpha[len - j - 1].Position) * distFromEnd, alpha[len - 1 - j].Color);
                ret[len * 2 - 2 - j] = new TDrawingGradientStop(distFromEnd + alpha[len - 1 - j].Position * (1 - distFromEnd), alpha[len - 1 - j].Color);
            }
            return ret;
        }

        /// <summary>
        /// Swaps the two colors and the two opacities together, so each color keeps the opacity
        /// that belonged to it.
        /// </summary>
        private static void NoArgMethod(ref double o, ref TDrawingColor backColor, ref double opacityB, ref TDrawingColor fillColor)
        {
            TDrawingColor tempc = backColor;
            backColor = fillColor;
            fillColor = tempc;

            double op = opacityB;
            opacityB = o;
            o = op;
        }

        /// <summary>
        /// Packs stops as an array payload: a 6-byte header (count, count, element size 8), then
        /// per stop a 4-byte color from OnEndRead and a 16.16 position. Three stops take 30 bytes.
        /// With directin set, the stops are written last-first and the positions become 1 - pos.
        /// </summary>
        private byte[] AddNode(TDrawingGradientStop[] gradientStops, IFlexCelPalette palette, TSystemColor sys, bool directin)
        {
            byte[] ret = new byte[6 + (2 + 2 + 4) * gradientStops.Length];

            FlexCel.Core.ByteArrayConverter.SetUInt16(ret, 0, gradientStops.Length);
            //Num elements
            FlexCel.Core.ByteArrayConverter.SetUInt16(ret, 2, gradientStops.Length);
            //Record size
            FlexCel.Core.ByteArrayConverter.SetUInt16(ret, 4, (2 + 2 + 4));

            int j = directin ? gradientStops.Length - 1 : 0;
            int i = directin ? -1 : 1;
            int k = directin ? 1 : 0;

            for (int s = 0; s < gradientStops.Length; s++)
            {
                FlexCel.Core.ByteArrayConverter.SetUInt32(ret, 6 + s * 8, OnEndRead(palette, sys, gradientStops[j].Color));
                FlexCel.Core.ByteArrayConverter.SetUInt32(ret, 6 + s * 8 + 4, GetScopeUri(k + i * gradientStops[j].Position));
                j += i;
            }
            return ret;
        }

        /// <summary>
        /// One alpha byte per stop: 255 unless the stop's color has an Alpha transform, which is
        /// clamped to [0, 1] and scaled, so 0.5 gives Math.Round(127.5) = 128. A null array gives
        /// null.
        /// </summary>
        private byte[] OnWarning(TDrawingGradientStop[] gradientStops)
        {
            if (gradientStops == null) return null;

            byte[] ret = new byte[gradientStops.Length];

            for (int i = 0; i < gradientStops.Length; i++)
            {
                ret[i] = 255;
                TColorTransform[] tC = gradientStops[i].Color.GetColorTransform();
                if (tC != null)
                {
                    foreach (var v in tC)
                    {
                        switch (v.ColorTransformType)
                        {
                            case TColorTransformType.Alpha:
                                double alpha = v.Value;
                                if (alpha > 1) alpha = 1;
                                if (alpha < 0) alpha = 0;

                                ret[i] = (byte)Math.Round(alpha * 255.0);
                                break;
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Decodes fillShadeColors into gradient stops, adds the missing 0 and 1 ends, then mirrors
        /// the stops for symmetric gradients and around distFromEnd when it lies strictly between 0
        /// and 1. Without a payload, the result has only the two end stops.
        /// </summary>
        private TDrawingGradientStop[] AddDeclarator(ExcelFile xls, byte[] cs, double minOpacity, double maxOpacity,
            byte[] alphaArray, double distFromEnd, bool symetricGradient, bool hasTwoSegments, TDrawingColor initialColor, TDrawingColor finalColor,
            bool invert)
        {
            int len = 0;
            // Payload length minus the 6-byte header, in 8-byte stops: 30 bytes give 3 stops.
            if (cs != null && cs.Length > 0) len = (cs.Length - 6) / 8;

            TDrawingGradientStop[] ret = new TDrawingGradientStop[len];

            int offset = 6;

            for (int i = 0; i < len; i++)
            {
                double op;
                if (alphaArray == null || alphaArray.Length != len)
                {
                    // Without a matching alpha array, opacity is interpolated linearly from
                    // minOpacity to maxOpacity: from 1 to 0.5 over three stops gives 1, 0.75 and
                    // 0.5.
                    op = minOpacity + (maxOpacity - minOpacity) * i / (len - 1.0);
                }
                else
                {
                    op = alphaArray[i] / 255.0;
                }
                TDrawingColor col = ApplyFilters(checked((uint)FlexCel.Core.ByteArrayConverter.GetUInt32(cs, offset)), op, xls, true, 0);

                // Takes the position from the middle two bytes of the 16.16 value: 0x00008000
                // reads as 0x0080 / 256 = 0.5, and 0x00010000 as 0x0100 / 256 = 1.
                double pos = BitConverter.ToUInt16(cs, offset + 5) / 256.0;

                // The invert argument stores the stops in reverse order with positions 1 - pos, so
                // the array still runs from 0 upward.
                if (invert)
                {
                    ret[len - 1 - i] = new TDrawingGradientStop(1 - pos, col);
                }
                else
                {
                    ret[i] = new TDrawingGradientStop(pos, col);
                }

                offset += 8;
            }

            // The colors used to fill missing ends swap places when the gradient is symmetric.
            TDrawingColor tempc = symetricGradient ? finalColor : initialColor;
            TDrawingColor tempc2 = symetricGradient ? initialColor : finalColor;

            SetProperties(tempc, tempc2, ref ret);

            if (symetricGradient) CreateView(ret);

            if (distFromEnd > 0 && distFromEnd < 1)
            {
                bool hasStart = hasTwoSegments;
                if (symetricGradient) hasStart = !hasStart;
                double distCalc = hasStart ? distFromEnd : 1 - distFromEnd;
                ret = SetQuery(ret, distCalc);
            }

            return ret;
        }

        /// <summary>
        /// Adds a stop at 0 with the left color and at 1 with the right color when the array does
        /// not start or end there. Stops at 0.2 and 0.7 become four stops, and an empty array
        /// becomes two. stops is replaced only when something was added.
        /// </summary>
        internal static void SetProperties(TDrawingColor leftFillingColor, TDrawingColor rightFillingColor, ref TDrawingGradientStop[] stops)
        {
            int lim = stops.Length;
            bool missingStart = lim <= 0 || stops[0].Position != 0;
            bool missingEnd = lim <= 0 || stops[lim - 1].Position != 1;
            if (missingStart || missingEnd)
            {
                if (missingStart) lim++;
                if (missingEnd) lim++;

                TDrawingGradientStop[] ret = new TDrawingGradientStop[lim];

                int ofs = 0;

                if (missingStart)
                {
                    ret[0] = new TDrawingGradientStop(0, leftFillingColor);
                    ofs++;
                }

                for (int i = 0; i < stops.Length; i++)
                {
                    ret[ofs + i] = new TDrawingGradientStop(stops[i].Position, stops[i].Color);
                }

                if (missingEnd) ret[lim - 1] = new TDrawingGradientStop(1, rightFillingColor);

                stops = ret;
            }
        }

        /// <summary>
        /// Reverses the stops in place and maps each position to 1 - pos: A at 0, B at 0.3, C at 1
        /// becomes C at 0, B at 0.7, A at 1. The loop runs (length + 1) / 2 times, so the middle
        /// stop of an odd-length array is also mapped.
        /// </summary>
        internal static void CreateView(TDrawingGradientStop[] gradientStops)
        {
            for (int i = 0; i < ((gradientStops.Length + 1) / 2); i++)
            {
                int j = gradientStops.Length - 1 - i;
                var tempi = gradientStops[j];

                gradientStops[j] = new TDrawingGradientStop(1 - gradientStops[i].Position, gradientStops[i].Color);
                gradientStops[i] = new TDrawingGradientStop(1 - tempi.Position, tempi.Color);
            }
        }


        /// <summary>
        /// Solid fill of fillColor (white by default), with fillOpacity applied as alpha when below
        /// 1.
        /// </summary>
        private TShapeFill BinaryToHex(ExcelFile xls, bool mirrored)
        {
            double opacity = NotSupported(TShapeOption.fillOpacity, 1);
            TFillStyle fillStyle = (TFillStyle) new TSolidFill(DrawLine(TShapeOption.fillColor, 0xFFFFFF, opacity, xls, true, 0));

            return new TShapeFill(AsPost(mirrored), fillStyle);
        }

        /// <summary>
        /// Reads a color option with default def and decodes it, applying opacity op.
        /// </summary>
        TDrawingColor DrawLine(TShapeOption o, uint def, double op, ExcelFile xls, bool transparentProperty, int branch)
        {
            uint iValueLine = MatchLastAndBr(o, def);
            return ApplyFilters(iValueLine, op, xls, transparentProperty, branch);
        }

        /// <summary>
        /// Opacity below 1 is added as an Alpha transform; 1 or more leaves the decoded color as it
        /// is.
        /// </summary>
        private TDrawingColor ApplyFilters(uint iValueLine, double op, ExcelFile xls, bool transparentProperty, int branch)
        {
            var col = TestMySql109(iValueLine, xls, transparentProperty, branch);
            
            if (op < 1)
            {
                col = TDrawingColor.AddTransform(col, new TColorTransform(TColorTransformType.Alpha, op));
            }

            return col;
        }

        /// <summary>
        /// Decodes a color value by its top byte. Bit 0x01 is RGB with red in the low byte
        /// (0x000000FF gives red 255), bit 0x08 is indexed, bit 0x10 is a scheme value handled by
        /// ConvertValue, and anything else is read as RGB as well.
        /// </summary>
        private TDrawingColor TestMySql109(uint rgb, ExcelFile xls, bool black, int branch)
        {
            int type = (int)((rgb & 0xff000000) >> 24);
            // 0xFF is treated like 0, which falls through to the plain RGB read at the end.
            if (type == 0xFF) type = 0; //NoFill, transparent.
            if ((type & 0x01) != 0) /*rgb*/
            {
                return TDrawingColor.FromRgb((byte)(rgb & 0xFF), (byte)((rgb & 0xFF00) >> 8), (byte)((rgb & 0xFF0000) >> 16));
            }
            if ((type & 0x08) != 0) /*index*/
            {
                int i = (int)(rgb & 0xFFFF);
                // Indexes up to 7 are fixed colors, and the next ones map to the workbook palette
                // at i - 7: 0x08000009 gives palette entry 2 when the palette is large enough.
                // Values up to 80 fall back to built-in colors.
                if (i <= 7) return TDrawingColor.IndexedSolidPalette(i);
                if (i - 7 <= xls.ColorPaletteCount) return (TDrawingColor)xls.GetColorPalette(i - 7);

                if (i <= 80) return TDrawingColor.VariadicArgs3b(i);

                // Indexes past all ranges give white when black is true and black otherwise.
                return black ? TDrawingColor.FromRgb(0xFF, 0xFF, 0xFF) : TDrawingColor.FromRgb(0,0,0);
            }
            if ((type & 0x10) != 0) /*scheme*/
            {
                return ConvertValue(xls, rgb, branch);
            }

            return TDrawingColor.FromRgb((byte)(rgb & 0xFF), (byte)((rgb & 0xFF00) >> 8), (byte)((rgb & 0xFF0000) >> 16));
        }

        /// <summary>
        /// Decodes a scheme color: a base (system color, gray, another option's color or literal
        /// RGB), then the operation in bits 8 to 11 with percent from bits 16 to 23, then the XOR
        /// and invert flags. Example: 0x108001F0 takes the fill color (low byte 240) and applies
        /// 0x100 with percent 128, so a channel of 200 becomes (int)(200 * 128 / 255.0) = 100.
        /// </summary>
        private TDrawingColor ConvertValue(ExcelFile xls, long col, int branch)
        {
            // branch counts nested references through values 240 to 247; beyond 20 levels the
            // result is Transparent, which ends cycles such as a fill color that refers to itself.
            if (branch > 20) return TDrawingColor.Transparent;

            if (col <= 20) return FinalCleanup(col);

            TDrawingColor ret = TDrawingColor.Transparent;

            if ((col & 0xFF) <= 20) ret = FinalCleanup(col & 0xFF);

            if ((col & 0x00008000) != 0) ret = TDrawingColor.FromRgb(128, 128, 128);

            // Byte 2 of the value holds the amount used by the operations below.
            byte percent = (byte)((col & 0x00FF0000) >> 16);

            switch (col & 0xFF)
            {
                case 240:	            /*msocbvcsFill*/
                    ret = DrawLine(TShapeOption.fillColor, 0, NotSupported(TShapeOption.fillOpacity, 1), xls, true, branch + 1);
                    break;
                case 241:	            /*msocbvcsLineOrFillText*/
                    if (HasLine)
                        ret = DrawLine(TShapeOption.lineColor, 0x808080, NotSupported(TShapeOption.lineOpacity, 1), xls, true, branch + 1);
                    else ret = DrawLine(TShapeOption.fillColor, 0, NotSupported(TShapeOption.fillOpacity, 1), xls, true, branch + 1);
                    break;
                case 242:	            /*msocbvcsLine*/
                    ret = DrawLine(TShapeOption.lineColor, 0, NotSupported(TShapeOption.lineOpacity, 1), xls, true, branch + 1);
                    break;
                case 243:	            /*msocbvcsShadow*/
                    ret = DrawLine(TShapeOption.shadowColor, 0, NotSupported(TShapeOption.shadowOpacity, 1), xls, true, branch + 1);
                    break;
                case 245:	            /*msocbvcsFillBackground*/
                    ret = DrawLine(TShapeOption.fillBackColor, 0, NotSupported(TShapeOption.fillBackOpacity, 1), xls, true, branch + 1);
                    break;
                case 246:	            /*msocbvcsLineBackground*/
                    ret = DrawLine(TShapeOption.lineBackColor, 0, 1, xls, true, branch + 1);
                    break;
                case 247:	            /*msocbvcsFillForeground*/
                    ret = DrawLine(TShapeOption.fillColor, 0, NotSupported(TShapeOption.fillOpacity, 1), xls, true, branch + 1);
                    break;
                case 0xFF:
                    ret = TDrawingColor.FromRgb((byte)((col & 0xFF00) >> 8), (byte)((col & 0xFF0000) >> 16), (byte)((col & 0xFF000000) >> 24));
                    break;
            }

            // The operation nibble adjusts ret by percent: 0x100 scales toward black, 0x200 toward
            // white, 0x300 adds percent to each channel and 0x400 subtracts it, 0x500 adds each
            // channel to a gray of value percent, and 0x600 thresholds each channel to 0 or 255.
            // Results are clamped to 0..255.
            switch (col & 0xF00)
            {
                case 0x100: ret = BuildCache(xls, ret, percent / 255.0); break;
                case 0x200: ret = IsInPartial(xls, ret, percent / 255.0); break;
                case 0x300: ret = WrapWith(xls, ret, percent); break;
                case 0x400: ret = WrapWith(xls, ret, -percent); break;
                case 0x500: 
                    {
                        byte r, g, b; ret.GetComponents(xls, out r, out g, out b);
                        ret = StartDelayed(xls, TDrawingColor.FromRgb(percent, percent, percent), r, g, b);
                        break;
                    }
                case 0x600:
                    {
                        byte r, g, b; ret.GetComponents(xls, out r, out g, out b);
                        r = r < percent ? (byte)0 : (byte)0xFF;
                        g = g < percent ? (byte)0 : (byte)0xFF;
                        b = b < percent ? (byte)0 : (byte)0xFF;
                        ret = TDrawingColor.FromRgb(r, g, b);
                        break;
                    }
            }

            // Bit 0x4000 flips the top bit of each channel: 0x10 becomes 0x90.
            if ((col & 0x00004000) != 0)
            {
                byte r, g, b; ret.GetComponents(xls, out r, out g, out b);
                ret = TDrawingColor.FromRgb((byte)(r ^ 0x80), (byte)(g ^ 0x80), (byte)(b ^ 0x80));
            }

            // Bit 0x2000 inverts each channel: 200 becomes 55.
            if ((col & 0x00002000) != 0)
            {
                byte r, g, b; ret.GetComponents(xls, out r, out g, out b);
                ret = TDrawingColor.FromRgb((byte)(255 - r), (byte)(255 - g), (byte)(255 - b));
            }

            return ret;
        }

        /// <summary>
        /// Maps the scheme values 0 to 19 to system colors and 20 to Transparent; any other value
        /// gives an empty color.
        /// </summary>
        private static TDrawingColor FinalCleanup(long col)
        {
            switch (col)
            {
                case 0: return TDrawingColor.FromSystem(TSystemColor.BtnFace);
                case 1: return TDrawingColor.FromSystem(TSystemColor.WindowText);
                case 2: return TDrawingColor.FromSystem(TSystemColor.Menu);
                case 3: return TDrawingColor.FromSystem(TSystemColor.Highlight);
                case 4: return TDrawingColor.FromSystem(TSystemColor.HighlightText);
                case 5: return TDrawingColor.FromSystem(TSystemColor.CaptionText);
                case 6: return TDrawingColor.FromSystem(TSystemColor.ActiveCaption);
                case 7: return TDrawingColor.FromSystem(TSystemColor.BtnHighlight);
                case 8: return TDrawingColor.FromSystem(TSystemColor.BtnShadow);
                case 9: return TDrawingColor.FromSystem(TSystemColor.BtnText);
                case 10: return TDrawingColor.FromSystem(TSystemColor.GrayText);
                case 11: return TDrawingColor.FromSystem(TSystemColor.InactiveCaption);
                case 12: return TDrawingColor.FromSystem(TSystemColor.InactiveCaptionText);
                case 13: return TDrawingColor.FromSystem(TSystemColor.InfoBk);
                case 14: return TDrawingColor.FromSystem(TSystemColor.InfoText);
                case 15: return TDrawingColor.FromSystem(TSystemColor.MenuText);
                case 16: return TDrawingColor.FromSystem(TSystemColor.ScrollBar);
                case 17: return TDrawingColor.FromSystem(TSystemColor.Window);
                case 18: return TDrawingColor.FromSystem(TSystemColor.WindowFrame);
                case 19: return TDrawingColor.FromSystem(TSystemColor.Light3d);
                case 20: return TDrawingColor.Transparent;
            }

            return (TDrawingColor)TUIColor.Empty;

        }

        /// <summary>
        /// Adds perc to a channel and clamps the sum: 250 + 10 gives 255, and 5 - 10 gives 0.
        /// </summary>
        private static byte GetRunAs(int baseck, int perc)
        {
            int calc = baseck + perc;
            if (calc < 0) calc = 0;
            if (calc > 0xFF) calc = 0xFF;
            return (byte)calc;
        }

        private static TDrawingColor WrapWith(ExcelFile xls, TDrawingColor col, int perc)
        {
            byte r, g, b; col.GetComponents(xls, out r, out g, out b);
            return TDrawingColor.FromRgb(GetRunAs(r, perc), GetRunAs(g, perc), GetRunAs(b, perc));
        }

        private static TDrawingColor StartDelayed(ExcelFile xls, TDrawingColor col, int r, int g, int b)
        {
            byte r1, g1, b1; col.GetComponents(xls, out r1, out g1, out b1);
            return TDrawingColor.FromRgb(GetRunAs(r1, r), GetRunAs(g1, g), GetRunAs(b1, b));
        }

        /// <summary>
        /// Scales a channel by perc, truncating, and clamps the result: 200 * 0.5 gives 100.
        /// </summary>
        private static byte FindAllAs(int baseck, double perc)
        {
            int calc = (int)(baseck * perc);
            if (calc < 0) return 0;
            if (calc > 0xFF) return 0xFF;
            return (byte)calc;
        }

        private static TDrawingColor BuildCache(ExcelFile xls, TDrawingColor col, double perc)
        {
            byte r, g, b; col.GetComponents(xls, out r, out g, out b);
            return TDrawingColor.FromRgb(FindAllAs(r, perc), FindAllAs(g, perc), FindAllAs(b, perc));
        }

        /// <summary>
        /// Moves a channel toward white by scaling its distance from 255: 100 with perc 0.5 gives
        /// 255 - (int)(155 * 0.5) = 178.
        /// </summary>
        private static TDrawingColor IsInPartial(ExcelFile xls, TDrawingColor col, double perc)
        {
            byte r, g, b; col.GetComponents(xls, out r, out g, out b);
            return TDrawingColor.FromRgb((byte)(255 - FindAllAs(255 - r, perc)), (byte)(255 - FindAllAs(255 - g, perc)), (byte)(255 - FindAllAs(255 - b, perc)));
        }

        /// <summary>
        /// Gets the line for a shape
        /// </summary>
        /// <param name="xls">Workbook we are reading</param>
        /// <returns>The line of the shape, or null if the line does not have a substance.</returns>
		public TShapeLine TestUnion(ExcelFile xls)
        {
            return ToStatement(xls, false, true, false, 0, true);
        }

        /// <summary>
        /// Gets the line for a shape
        /// </summary>
        /// <param name="xls">Workbook we are reading</param>
        /// <param name="visibleProp">True if fLine property should be taken in account.</param>
        /// <param name="visible">If visibleProp is true, this is the other value of fLine to take in account.</param>
        /// <param name="shadowPattern">True if the line pattern should be changed for shadows.</param>
        /// <param name="spt">Shape Type.</param>
        /// <param name="defWidth">True to include the line width even if fLine == false.</param>
        /// <returns>The line of the shape, or null if the line does not have a substance.</returns>
        public TShapeLine ToStatement(ExcelFile xls, bool visibleProp, bool visible, bool shadowPattern,
            int spt, bool defWidth)
        {
            // A cached line is cloned and returned before any of the checks below, so visibleProp,
            // shadowPattern and defWidth have no effect then.
            if (Three != null) return Three.Clone();

            // Unless defWidth is set, a record without lineColor has no line.
            if (!defWidth && !Files.ContainsKey(TShapeOption.lineColor)) return null;
            uint iValueLine = MatchLastAndBr(TShapeOption.lineColor, 0);

            // The line flag is bit 0x8 of fNoLineDrawDash, defaulting to visible when it was never
            // set.
            bool f = DeleteWikiPage(TShapeOption.fNoLineDrawDash, 8, visible);
            if (!visibleProp && !f) return null;

            // 9525 EMU is 0.75 pt; without defWidth, an absent lineWidth leaves the width null
            // instead.
            int? width = PerformRight(TShapeOption.lineWidth, 9525); //In emu
            if (!defWidth && !Files.ContainsKey(TShapeOption.lineWidth)) width = null;

            TDrawingColor col = ApplyFilters(iValueLine, 1, xls, false, 0);
            // The color is decoded with transparentProperty false, so an index past the palette
            // ranges gives black.
            if (!visibleProp && col == TDrawingColor.Transparent) return null;

            // Shadow lines use shadowColor, or shadowHighlight when spt is above 1, gray 0x808080
            // by default, with the shadow opacity; a transparent result means no line.
            if (shadowPattern)
            {
                iValueLine = MatchLastAndBr(spt <= 1 ? TShapeOption.shadowColor : TShapeOption.shadowHighlight, 0x808080);
                col = ApplyFilters(iValueLine, NotSupported(TShapeOption.shadowOpacity, 1), xls, true, 0);
                if (col == TDrawingColor.Transparent) return null;
            }

            int dashing = PerformRight(TShapeOption.lineDashing, 0);

            TFillStyle fillStyle = new TSolidFill(col);

            int j = PerformRight(TShapeOption.lineJoinStyle, 1);
            // -1 marks an absent miter limit and is turned into null.
            double? miterLimit = NotSupported(TShapeOption.lineMiterLimit, -1);
            if (miterLimit == -1) miterLimit = null;

            var a = new TLineArrow((TArrowStyle)PerformRight(TShapeOption.lineStartArrowhead, 0),
                (TArrowLen)PerformRight(TShapeOption.lineStartArrowLength, (int)TArrowLen.Medium),
                (TArrowWidth)PerformRight(TShapeOption.lineStartArrowWidth, (int)TArrowWidth.Medium));

            var b = new TLineArrow((TArrowStyle)PerformRight(TShapeOption.lineEndArrowhead, 0),
                (TArrowLen)PerformRight(TShapeOption.lineEndArrowLength, (int)TArrowLen.Medium),
                (TArrowWidth)PerformRight(TShapeOption.lineEndArrowWidth, (int)TArrowWidth.Medium));

            int q = PerformRight(TShapeOption.lineEndCapStyle, (int)TLineCap.Flat);

            int r = PerformRight(TShapeOption.lineStyle, (int)TCompoundLineType.Single);
            // Inside alignment only when flag 0x40 reads true (default false) and flag 0x20 reads
            // true (default true); otherwise Center.
            TPenAlignment pen = DeleteWikiPage(TShapeOption.fNoLineDrawDash, 0x40, false) && DeleteWikiPage(TShapeOption.fNoLineDrawDash, 0x20, true) ? TPenAlignment.Inside : TPenAlignment.Center;
            return new TShapeLine(f, new TLineStyle(fillStyle, width, pen, (TLineCap?)q, (TCompoundLineType?)r, (TLineDashing?)dashing, (TLineJoin?)j, miterLimit, a, b));
        }

        /// <summary>
        /// Stores the geometry and hands it to the container's extra record. When there is no extra
        /// record but there is a geometry, it builds one with Autofac and inserts it after this
        /// record.
        /// </summary>
        internal void GetPageRanges(ExcelFile xls, TSheet array, FlexCel.Core.TShapeGeometry note)
        {
            Where = note;
            if (LookupColors != null && array != null)
            {
                TExtraShapeOptionsRecord cmd = LookupColors.GetListRoot<TExtraShapeOptionsRecord>();
                if (cmd != null) cmd.TestContrast(xls, array, this);
                else if (Where != null)
                {
                    int n = LookupColors.Items.TryDeleteTopic(this);
                    var generatedCommand = TExtraShapeOptionsRecord.Autofac(xls, array, this, NullRoleId, InlineField, LookupColors);
                    if (generatedCommand != null) LookupColors.Items.Exactly(n + 1, generatedCommand);

                }
            }
        }

        internal void ToOrdinal(TShapeFont font)
        {
            KeptRecords = font;
        }

        internal void WriteBuffer(TShapeEffects effects)
        {
            WordList = effects;
        }

        internal void PushIndent(TEffectStyle effectStyle)
        {
            LastCleaning = effectStyle;
        }

        internal void CsvLayoutTest(TDrawingRichString txt)
        {
            LayoutCache.Text = txt;
        }

        internal void LogRoute(TDrawingHyperlink link)
        {
            DispatchAction(TShapeOption.pihlShape, link);
        }

        internal void UpdateOne(TDrawingHyperlink link)
        {
            ImageSep = link;
        }

        /// <summary>
        /// Writes text body properties as options: the four margins (defaults 91440 and 45720 EMU,
        /// which are 0.1 and 0.05 inch), the anchor, the fit-to-shape bit 0x2 and WrapText None
        /// when wrapping is off. The overflow settings are copied into Antialias and ModeImpl.
        /// </summary>
        internal void FindProperty(SeatAssignment cz, bool pibMustBeNil)
        {
            LayoutCache.BodyProperties = cz;
            // AddDefines runs even when cz is null, so bit 0x8 of fFitTextToShape is cleared
            // before the early return.
            if (!pibMustBeNil) AddDefines();
            if (LayoutCache.BodyProperties == null) return;

            WithUsingScope(TShapeOption.dxTextLeft, LayoutCache.BodyProperties.DllImport, 91440);
            WithUsingScope(TShapeOption.dyTextTop, LayoutCache.BodyProperties.ThreadAgnostic, 45720);
            WithUsingScope(TShapeOption.dxTextRight, LayoutCache.BodyProperties.Stderr, 91440);
            WithUsingScope(TShapeOption.dyTextBottom, LayoutCache.BodyProperties.SshPassphrase, 45720);
            SignOutAsync(TShapeOption.anchorText, LayoutCache.BodyProperties.AnchorText, 0);
            if (LayoutCache.BodyProperties.LastWriteDate) WaitForTimer(TShapeOption.fFitTextToShape, 0x00020002u, false, true);
            else WaitForTimer(TShapeOption.fFitTextToShape, 0xFFFDFFFDu, true, false);
            if (!LayoutCache.BodyProperties.RouteValues) SignOutAsync(TShapeOption.WrapText, (int)TextWrap.None, 0);
            Antialias = LayoutCache.BodyProperties.LiteralInteger;
            ModeImpl = LayoutCache.BodyProperties.KeepUsername;
        }

        /// <summary>
        /// Clears bit 0x8 of fFitTextToShape together with its 'set' bit 0x80000, keeping every
        /// other bit.
        /// </summary>
        private void AddDefines()
        {
            WaitForTimer(TShapeOption.fFitTextToShape, 0xFFF7FFF7u, true, false);
        }

        /// <summary>
        /// A margin with a value is stored (and dropped when it equals def); a missing margin
        /// removes the option.
        /// </summary>
        private void WithUsingScope(TShapeOption id, TDrawingCoordinate? margin, int def)
        {
            if (margin.HasValue) SignOutAsync(id, checked((int)margin.Value.Emu), def);
            else GetPoints1(id);
        }


        internal void WriteCharBytes(string encMapFile)
        {
            LayoutCache.ListStyleXml = encMapFile;
        }

        /// <summary>
        /// Returns a copy of the geometry. A named preset found in Panorama.MonoPowered is rebuilt
        /// from that preset with ShowStats and the stored AnalyzedEvent list; an unnamed geometry
        /// or an unknown preset is copied with Enumerate.
        /// </summary>
        internal FlexCel.Core.TShapeGeometry EscapedQuote()
        {
            if (Where == null) return null;
            if (string.IsNullOrEmpty(Where.PresetName)) return Where.Enumerate();

            FlexCel.Core.TShapeGeometry ret;
            if (!Panorama.MonoPowered.TryGetValue(Where.PresetName, out ret)) return Where.Enumerate();
            return ret.ShowStats(Where.AnalyzedEvent);
        }

        /// <summary>
        /// Returns the stored geometry itself, not a copy. Without one, it builds a preset from the
        /// name KeyProcessor.NestedClass gives for ShapeType, then for CommitCountEnv, and returns
        /// null when neither has a name.
        /// </summary>
        internal FlexCel.Core.TShapeGeometry AsUInt32Test(IRowColSize imageSize)
        {
            if (Where != null) return Where;

            string editText;
            if (FlexCel.Core.KeyProcessor.NestedClass.TryGetValue(ShapeType, out editText))
            {
                return IsValidType(editText, imageSize);
            }
            if (FlexCel.Core.KeyProcessor.NestedClass.TryGetValue(CommitCountEnv, out editText))
            {
                return IsValidType(editText, imageSize);
            }
            return null;
        }

        /// <summary>
        /// Builds a preset geometry from its name. Each entry of the preset whose name maps to an
        /// option id through Panorama.ToRgbColor gets that option's value, or a scaled default when
        /// the option is absent, converted by SetOnlyIndexer. Entries without an option id are
        /// skipped.
        /// </summary>
        private FlexCel.Core.TShapeGeometry IsValidType(string v, IRowColSize imageSize)
        {
            FlexCel.Core.TShapeGeometry ret = new FlexCel.Core.TShapeGeometry(v);

            FlexCel.Core.TShapeGeometry tree;
            if (!Panorama.MonoPowered.TryGetValue(v, out tree)) return ret;

            for (int i = 0; i < tree.AnalyzedEvent.Count; i++)
            {
                string FormulaString = tree.AnalyzedEvent[i].MinSpin;

                TShapeOption id;
                if (!Panorama.ToRgbColor(FormulaString, out id)) continue;

                DockToolButton b;
                int p;

                // The fallback multiplies the preset's evaluated default by 0.216, which is 21600
                // / 100000, the ratio between the two scales UpdateCaret converts between.
                if (Files.TryGetValue(id, out b)) p = b.IntValue;
                else p = Convert.ToInt32(0.216 * tree.AnalyzedEvent[i].ReadUInt32(0, default(TDrawingRelativeRect), Guid.NewGuid()));

                ret.AnalyzedEvent.CreateModel(new FlexCel.Core.TFChunkManager(FormulaString, new FlexCel.Core.Unwrap(SetOnlyIndexer(imageSize, id, p, v))));
            }

            return ret;
        }

        /// <summary>
        /// Returns the cached font, loading it once from the extra record; without an extra record
        /// it stays null and the load is tried again next time.
        /// </summary>
        internal TShapeFont AddEntries(ExcelFile xls)
        {
            if (KeptRecords != null) return KeptRecords;

            TExtraShapeOptionsRecord cmd = LookupColors.GetListRoot<TExtraShapeOptionsRecord>();
            if (cmd != null)
            {
                KeptRecords = cmd.AsLine(xls);
            }
            return KeptRecords;
        }

        internal TShapeEffects BarDock(ExcelFile xls)
        {
            if (WordList != null) return WordList;

            TExtraShapeOptionsRecord cmd = LookupColors.GetListRoot<TExtraShapeOptionsRecord>();
            if (cmd != null)
            {
                WordList = cmd.ToIPEndPoint(xls);
            }
            return WordList;
        }

        internal TEffectStyle GetPopDelta()
        {
            return LastCleaning;
        }

        /// <summary>
        /// Returns the stored effect style; otherwise builds one holding only an outer shadow taken
        /// from the shadow options, or null when the shadow flag is off. The built style is not
        /// cached.
        /// </summary>
        internal TEffectStyle ParseInternal(ExcelFile xls)
        {
            if (LastCleaning != null) return LastCleaning;

            if (!GetCairoColor()) return null;

            TEffectStyle ret = new TEffectStyle(); 
            ret.EnsureEffectLst();
            if (ret.Properties.EffectLst == null) ret.Properties.EffectLst = new TEffectList();
            
            ret.Properties.EffectLst.OuterShadow = new TOuterShadowEffect(RunOpenQasm(xls), 0, TryCombine(), 
                GetClassLayout(), 1, 1, 0, 0, TDrawingRectAlign.Center, false);
            
            return ret;
        }

        /// <summary>
        /// Loads the text body once from the extra record and keeps it. Without an extra record, it
        /// returns whatever LayoutCache already holds and tries again next time.
        /// </summary>
        internal TShapeTextBody TestValidate(ExcelFile xls)
        {
            if (PersonName) return LayoutCache;

            TExtraShapeOptionsRecord cmd = LookupColors.GetListRoot<TExtraShapeOptionsRecord>();
            if (cmd != null)
            {
                LayoutCache = cmd.EnumMemberRefs(xls);
                PersonName = true;
            }

            return LayoutCache;
        }

        /// <summary>
        /// Returns the cached hyperlink. Without one, it decodes the stored pihlShape bytes into a
        /// new object on each call, adding the hint from the extra record when there is one.
        /// Returns null when there is no stored link.
        /// </summary>
        internal TDrawingHyperlink GetFileStream(string baseUri)
        {
            if (UsernameKey == null)
            {
                DockToolButton c;
                if (!Files.TryGetValue(TShapeOption.pihlShape, out c)) return null;

                if (c == null) return null;
                byte[] value = c.BytesValue;

                // Eight zero bytes go in front of the stored payload before
                // THyperlinkRecord.EmptyUrl reads it.
                byte[] woCounts = new byte[value.Length + 8];

                Array.Copy(value, 0, woCounts, 8, value.Length);

                TDrawingHyperlink hlink = new TDrawingHyperlink(THyperlinkRecord.EmptyUrl(0, woCounts).TestMongoDB(baseUri));

                if (LookupColors != null)
                {
                    TExtraShapeOptionsRecord cmd = LookupColors.GetListRoot<TExtraShapeOptionsRecord>();
                    if (cmd != null) hlink.Hint = cmd.LoadDialogRoot(null);
                }

                return hlink;
            }
            return UsernameKey;
        }

        internal TDrawingHyperlink DeleteIfExists()
        {
            return ImageSep;
        }

        internal TShapeFill TestUnset(ExcelFile xls)
        {
            if (SerializedTask != null) return SerializedTask;

            TExtraShapeOptionsRecord cmd = LookupColors.GetListRoot<TExtraShapeOptionsRecord>();
            if (cmd != null)
            {
                SerializedTask = cmd.CreateTextMap(xls);
            }
            return SerializedTask;
        }

        internal TShapeLine TriggersFired(ExcelFile xls)
        {
            if (Three != null) return Three;

            TExtraShapeOptionsRecord cmd = LookupColors.GetListRoot<TExtraShapeOptionsRecord>();
            if (cmd != null)
            {
                Three = cmd.UseFormatter(xls);
            }
            return Three;
        }

        /// <summary>
        /// True unless bit 0x8 of fFitTextToShape is set and reads true; the same bit that
        /// AddDefines clears.
        /// </summary>
        internal bool GetCorrectPath()
        {
            return (!DeleteWikiPage(TShapeOption.fFitTextToShape, 8, false));
        }

        internal HttpCompleted Errmsg()
        {
            TObjRecordData drawCell = ToRegex();
            if (drawCell == null) return null;
            return drawCell.SetBit();
        }

        /// <summary>
        /// Linked cell of the object record, or null without an object record or link.
        /// </summary>
        internal TCellAddressRange CheckFrozen(ExcelFile xls)
        {
            TObjRecordData drawCell = ToRegex();
            if (drawCell == null) return null;
            if (!drawCell.HasLinkedCell) return null;

            return drawCell.Directives(xls, RestfulService.RedLevels);
        }

        internal string GetRequestId(TCellList dt)
        {
            TObjRecordData drawCell = ToRegex();
            if (drawCell == null) return null;
            if (!drawCell.HasLinkedCell) return null;

            return drawCell.TestRemoveAt(dt);
        }

        internal AlphaFixture ShareLink()
        {
            if (InlineField.FirstQpcValue == null) return null;
            return InlineField.FirstQpcValue.ParseColor(GetMaxOf());
        }

        /// <summary>
        /// Bit 0x100 of the shape record's Flags; false when the container has no EventLogTarget.
        /// </summary>
        internal bool ConvertNodes()
        {
            EventLogTarget bg = LookupColors.GetListRoot<EventLogTarget>();
            if (bg == null) return false;
            return ((bg.Flags & 0x100) != 0);
        }

        /// <summary>
        /// Returns a clone of the stored transforms, or transforms derived from the options when
        /// none were stored.
        /// </summary>
        internal TBlipTransformList SetDayExcluded()
        {
            if (FiltersGoHere.ResizeCursorW != null) return FiltersGoHere.ResizeCursorW.Clone();

            return OnCopy();
        }

        /// <summary>
        /// Rebuilds picture transforms from the options: a transparent color becomes a color change
        /// to the same color at alpha 0, and a fill opacity other than 1 becomes an alpha
        /// modulation. Returns null when neither applies.
        /// </summary>
        private TBlipTransformList OnCopy()
        {
            TBlipTransformList ret = null;

            DockToolButton imgTrans;
            if (Files.TryGetValue(TShapeOption.pictureTransparent, out imgTrans))
            {
                // The transparent color is read as RGB with red in the low byte, as TestMySql109
                // reads RGB values.
                TDrawingColor c = TDrawingColor.FromRgb((byte)(imgTrans.IntValue & 0xFF),
                    (byte)((imgTrans.IntValue & 0xFF00) >> 8),
                    (byte)((imgTrans.IntValue & 0xFF0000) >> 16));

                var ct = TDrawingColor.AddTransform(c, new TColorTransform(TColorTransformType.Alpha, 0));
                TColorChangeBlipTransform t = new TColorChangeBlipTransform(c, ct, true);
                if (ret == null) ret = new TBlipTransformList(new TBlipTransform[] { t }, false);
                else ret = ret.GetQueryAsync(t, false);
            }

            double opacity = NotSupported(TShapeOption.fillOpacity, 1);
            if (opacity != 1)
            {
                TAlphaModFixBlipTransform t = new TAlphaModFixBlipTransform(opacity);
                if (ret == null) ret = new TBlipTransformList(new TBlipTransform[] { t }, false);
                else ret = ret.GetQueryAsync(t, false);
            }

            return ret;
        }

        internal TBlipTransformList GetLineNumber()
        {
            if (HttpImageShown.ResizeCursorW != null) return HttpImageShown.ResizeCursorW.Clone();

            return OnCopy();
        }

        /// <summary>
        /// Stores a clone of the transforms and writes what they mean into the options; a null list
        /// only clears the stored transforms and leaves the options alone.
        /// </summary>
        internal void UpdateRotation(IFlexCelPalette palette, TBlipTransformList htdescEftTransforms)
        {
            FiltersGoHere.ResizeCursorW = null;
            if (htdescEftTransforms != null)
            {
                FiltersGoHere.ResizeCursorW = htdescEftTransforms.Clone();
                AsArraySegment(palette, htdescEftTransforms);
            }
        }

        /// <summary>
        /// Copies transforms into options. Only a change from an opaque color to the same RGB at
        /// alpha 0 maps to pictureTransparent; other color changes are kept only in the stored
        /// list. An alpha modulation is multiplied into fillOpacity.
        /// </summary>
        private void AsArraySegment(IFlexCelPalette palette, TBlipTransformList t)
        {
            for (int i = 0; i < t.Length; i++)
            {
                switch (t[i].TransformType)
                {
                    case TBlipTransformType.ColorChange:
                        TColorChangeBlipTransform c = (TColorChangeBlipTransform)t[i];
                        TUIColor from = c.ColorFrom.ToColor(palette);
                        TUIColor to = c.ColorTo.ToColor(palette);
                        if (from.A == 255 && to.A == 0)
                        {
                            int colFrom = from.ToArgb() & 0xFFFFFF;
                            int colTo = to.ToArgb() & 0xFFFFFF;
                            if (colTo == colFrom)
                            {
                                SignOutAsync(TShapeOption.pictureTransparent, TUIColor.WriteOpCode(colTo), null);
                            }
                        }

                        break;
                    case TBlipTransformType.AlphaModFix:
                        TAlphaModFixBlipTransform a = (TAlphaModFixBlipTransform)t[i];
                        double opacity = NotSupported(TShapeOption.fillOpacity, 1);
                        // Multiplies into the existing opacity: 0.8 with alpha 0.5 gives 0.4, and
                        // a result of 1 removes the option.
                        TestRedInfo(TShapeOption.fillOpacity, opacity * a.Alpha, 1);
                        break;
                }
            }
        }

        /// <summary>
        /// Picture-fill counterpart of UpdateRotation: it keeps a clone in HttpImageShown and
        /// applies the same option writes.
        /// </summary>
        internal void Supports(IFlexCelPalette palette, TBlipTransformList htdescTransforms)
        {
            HttpImageShown.ResizeCursorW = null;

            if (htdescTransforms != null)
            {
                HttpImageShown.ResizeCursorW = htdescTransforms.Clone();
                AsArraySegment(palette, htdescTransforms);
            }
        }

        /// <summary>
        /// null clears the stored data; otherwise MethodCalls is called on the argument and its
        /// result is kept in FiltersGoHere.BuiltInLibs.
        /// </summary>
        internal void BoolFromYaml(FlexCel.Core.ULongConstant htdescBgTransforms)
        {
            FiltersGoHere.BuiltInLibs = null;

            if (htdescBgTransforms != null)
            {
                FiltersGoHere.BuiltInLibs = htdescBgTransforms.MethodCalls();
            }
        }

        internal void OnProcessExit(TSVGBlip EffSvgBlip)
        {
            FiltersGoHere.ChunkUpper = EffSvgBlip.Clone();
        }

        /// <summary>
        /// Same as BoolFromYaml for the picture fill holder HttpImageShown.
        /// </summary>
        internal void NullNotInEnum(FlexCel.Core.ULongConstant htdescBgTransforms)
        {
            HttpImageShown.BuiltInLibs = null;

            if (htdescBgTransforms != null)
            {
                HttpImageShown.BuiltInLibs = htdescBgTransforms.MethodCalls();
            }
        }

        /// <summary>
        /// Stores a copy of the array, so later changes to q do not reach the record; null clears
        /// it.
        /// </summary>
        internal void GetQuery(string[] q)
        {
            FiltersGoHere.StatsSelector = null;
            if (q != null)
            {
                FiltersGoHere.StatsSelector = new string[q.Length];
                q.CopyTo(FiltersGoHere.StatsSelector, 0);
            }
        }

        /// <summary>
        /// Copy of r for the picture fill holder; null clears it.
        /// </summary>
        internal void AsRedirect(string[] r)
        {
            HttpImageShown.StatsSelector = null;
            if (r != null)
            {
                HttpImageShown.StatsSelector = new string[r.Length];
                r.CopyTo(HttpImageShown.StatsSelector, 0);
            }
        }

        #endregion

        #region Members used under their hash names
        // Each reads and writes the property named in its body.
        internal string r652fea2b3be94807ae4baba3a5836421 { get { return ShapeName; } set { ShapeName = value; } }
        internal string s8eb91b240b594de79cabad80ad4b770b { get { return PictureName; } set { PictureName = value; } }
        internal string v976d863f77ec4000ade56656b3a69408 { get { return AltText; } }
        internal TCropArea mc183d7f5c59f4a6f814a01526a882abd { get { return CropArea; } set { CropArea = value; } }
        internal long m9648686f562f4c5fbd0714839d00749c { get { return TransparentColor; } set { TransparentColor = value; } }
        internal int c8311f4f4c579416292a183f8b46e0e8d { get { return Brightness; } set { Brightness = value; } }
        internal int x65e3b932a0124625914a6301aa53633b { get { return Contrast; } set { Contrast = value; } }
        internal int x96c32a3be3e245b68d2ecb5b002006d8 { get { return Gamma; } set { Gamma = value; } }
        internal bool q8d43551dc244495eac7fa7651238b805 { get { return PreferRelativeSize; } set { PreferRelativeSize = value; } }
        internal bool x732ad0b19d6f426bab4a93c12125d3b2 { get { return LockAspectRatio; } set { LockAspectRatio = value; } }
        internal bool ba3fd28e99a2b4a8896ac61d23453e294 { get { return Grayscale; } set { Grayscale = value; } }
        internal bool ad3a90ccc44e94aac87357061c0ad5ae1 { get { return BiLevel; } set { BiLevel = value; } }
        internal bool g3eebbfa95bc740619ea8ee0e720b6119 { get { return Visible; } set { Visible = value; } }
        internal int z04ab342df23c4c57a964da4ee9ad94ec { get { return ShapeId; } }
        internal TContainerRecord d563a5293f58145e9bd3f9a41d0d93c5b { get { return LookupColors; } }
        internal TContainerRecord TotalReplace { get { return LookupColors; } }
        #endregion

        #region Embedded objects and controls
        // What the shape's object record says of an embedded object or control, under the names the
        // xlsx writer reads them by: it writes OLE objects and ActiveX controls (with a 2007 copy) and
        // form controls (with their properties in a ctrlProp part) after the drawing.

        /// <summary>An embedded or linked OLE object.</summary>
        internal bool kac04383590814a03849e21cbe834e56e
        {
            get
            {
                TObjRecordData obj = ToRegex();
                return obj != null && obj.x7b70e25e7c0c47e7bc4113c2cbcc5a7e;
            }
        }

        /// <summary>An ActiveX control.</summary>
        internal bool n4093ad5255854ebc9f06279c90b0b849
        {
            get
            {
                TObjRecordData obj = ToRegex();
                return obj != null && obj.j8f71c50890ac4838894aca119946d170;
            }
        }

        /// <summary>A form control (button, check box, option button, list or combo box, group box, label, edit box, spinner, scroll bar or dialog).</summary>
        internal bool h11db943a301d46049602e45d99d4da60
        {
            get
            {
                TObjRecordData obj = ToRegex();
                if (obj == null) return false;
                // Any object type not listed, and a shape without an object record, reads false.
                switch (obj.Object)
                {
                    case TObjectType.Button:
                    case TObjectType.CheckBox:
                    case TObjectType.OptionButton:
                    case TObjectType.ComboBox:
                    case TObjectType.ListBox:
                    case TObjectType.GroupBox:
                    case TObjectType.Label:
                    case TObjectType.EditBox:
                    case TObjectType.Spinner:
                    case TObjectType.ScrollBar:
                    case TObjectType.DialogBox:
                        return true;
                }
                return false;
            }
        }

        /// <summary>A control, ActiveX or form control.</summary>
        internal bool q015cdb81f1504fa7b50e52258f791505
        {
            // True for either kind, so an OLE object alone does not count.
            get { return n4093ad5255854ebc9f06279c90b0b849 || h11db943a301d46049602e45d99d4da60; }
        }

        /// <summary>An OLE object linked by DDE.</summary>
        internal bool c35a7fe2bba85485cb99dc88acdaa1cdc
        {
            get
            {
                TObjRecordData obj = ToRegex();
                return obj != null && obj.oeed7ec996ca4400d9a43889788cd6e66;
            }
        }

        /// <summary>An OLE object shown as an icon.</summary>
        internal bool jc0954cd59cf341e3ad0d33c1b16de88c
        {
            get
            {
                TObjRecordData obj = ToRegex();
                return obj != null && obj.IsIcon;
            }
        }

        /// <summary>An OLE object or control loaded when the file opens.</summary>
        internal bool r323180a7c5b34b0f87f3bb7b7e9c3453
        {
            get
            {
                TObjRecordData obj = ToRegex();
                return obj != null && obj.IsAutoLoad;
            }
        }
        #endregion
    }

}
