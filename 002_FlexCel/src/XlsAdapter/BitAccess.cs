/*
 * Wraps the text record that owns it (its parent group, cast to Promise) and exposes that record's
 * text and formatting through typed properties. The horizontal and vertical alignment setters turn
 * enum values into separate bit groups inside LastMessages, and rotation maps to small integer
 * codes in Serialized. The getters and the text methods hand off to the parent's own methods.
 * Every member goes through the parent, so the object must be attached to a Promise group before
 * any property or method is used.
 */
using FlexCel.Render;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class BitAccess : ServiceImage
    {
        #region Constructors
        internal BitAccess(OAuthToken field, NewDelegate StackTraceEdgesType, FileMetadata XmlSnippet, ServiceRemoved FunCharPoints)
            : base(field, StackTraceEdgesType, XmlSnippet, FunCharPoints)
		{
		}


		/// <summary>
		/// Builds a record with a zero-filled header using the fixed type code shown, then resets
		/// DefaultAccept to 0 after the base constructor has run.
		/// </summary>
		internal BitAccess(NewDelegate StackTraceEdgesType, FileMetadata XmlSnippet, ServiceRemoved FunCharPoints)
            : base(new OAuthToken(0, 0xF00D, 0), StackTraceEdgesType, XmlSnippet, FunCharPoints)
		{
			DefaultAccept = 0;
		}
		#endregion

		#region Internal functions
		/// <summary>
		/// Throws InvalidCastException if the parent group is not a Promise; a null parent makes
		/// every caller below fail with NullReferenceException.
		/// </summary>
		private Promise TextRecord
		{
			get { return (Promise)ParentGroup; }
		}

		internal FlexCel.Core.TRichString FillFromStatic(FlexCel.Core.ExcelFile xls)
		{
            return TextRecord.OnPostShutdown(xls);
		}

		internal void GetWebRoot(FlexCel.Core.TRichString rs, Core.IFlexCelFontList formags)
		{
            TextRecord.ReadEntity(rs, formags);
		}


		internal bool IsMissing
		{
		    get { return TextRecord.FormKey; }
            set { TextRecord.FormKey = value; }
		}

		internal FlexCel.Core.THFlxAlignment WhatsNearby
		{
            get { return TextRecord.AsGetAsync(); }
			set
			{
                // Clearing mask 0xE first is required because the codes overlap: without it,
                // changing from right (0x6) to justify (0x8) would leave 0xE, which is the
                // distributed pattern.
                TextRecord.LastMessages &= ~(0xE); //Erase all bits.
				switch(value)
				{
					case FlexCel.Core.THFlxAlignment.center:
                        TextRecord.LastMessages |= 0x4;
						break;

					case FlexCel.Core.THFlxAlignment.right:
                        TextRecord.LastMessages |= 0x6;
						break;

					case FlexCel.Core.THFlxAlignment.justify:
                        TextRecord.LastMessages |= 0x8;
						break;

					case FlexCel.Core.THFlxAlignment.distributed:
                        TextRecord.LastMessages |= 0x2 | 0x4 | 0x8;
						break;

					// Left, general and any value not listed above store 0x2.
					default:
                        TextRecord.LastMessages |= 0x2;
						break;
				}
			}
		}


		internal FlexCel.Core.TVFlxAlignment IsExecuting
		{
            get { return TextRecord.TextView1(); }
			set 
			{
                // Only bits 0x70 are cleared, so the horizontal bits inside 0xE survive a change
                // of vertical alignment.
                TextRecord.LastMessages &= ~(0x70); //Erase all bits.
				switch(value)
				{
					case FlexCel.Core.TVFlxAlignment.center:
                        TextRecord.LastMessages |= 0x20;
						break;

					case FlexCel.Core.TVFlxAlignment.bottom:
                        TextRecord.LastMessages |= 0x30;
						break;

					case FlexCel.Core.TVFlxAlignment.justify:
                        TextRecord.LastMessages |= 0x40;
						break;

					case FlexCel.Core.TVFlxAlignment.distributed:
                        // The three constants OR together to 0x70, which fills the whole vertical
                        // field.
                        TextRecord.LastMessages |= 0x20 | 0x40 | 0x50;
						break;

					default:
                        TextRecord.LastMessages |= 0x10;
						break;
				}
			}
		}

		internal FlexCel.Core.TTextRotation Frames
		{
			get
			{
			    // 0 and any code above 3 read back as Normal.
			    switch(TextRecord.Serialized)
				{
					case 1:
						return FlexCel.Core.TTextRotation.Vertical;

					case 2:
						return FlexCel.Core.TTextRotation.Rotated90Degrees;

					case 3:
						return FlexCel.Core.TTextRotation.RotatedMinus90Degrees;

					default:
						return FlexCel.Core.TTextRotation.Normal;
				}
			}
			set
			{
				// A value outside these four cases leaves Serialized unchanged.
				switch(value)
				{
					case FlexCel.Core.TTextRotation.Normal:
                        TextRecord.Serialized = 0;
						break;

					case FlexCel.Core.TTextRotation.Rotated90Degrees:
                        TextRecord.Serialized = 2;
						break;

					case FlexCel.Core.TTextRotation.RotatedMinus90Degrees:
                        TextRecord.Serialized = 3;
						break;

					case FlexCel.Core.TTextRotation.Vertical:
                        TextRecord.Serialized = 1;
						break;
				}
			}
		}


		internal override bool OnEnter(ref AzureADClaims WatermarkVersion)
		{
            // The base result is kept and returned, but the ref value is always replaced with
            // CorILFrame, whatever the base left there.
            bool Buffer5 = base.OnEnter(ref WatermarkVersion);
            WatermarkVersion = AzureADClaims.CorILFrame;
			return Buffer5;
		}


		internal string RemoveInstance(MongoIndex FirstRestart, SoftEncoder MmuRegion)
		{
            return TextRecord.Colorize(MmuRegion, FirstRestart);
		}
		#endregion
	}
}
