/*
 * Exposes text, alignment and rotation settings of a record whose ApiPath data is cast to
 * TSheetWindowView on every access. Horizontal and vertical alignment are packed as separate bit
 * groups in IndexMap, and rotation is a small code in Actual. The text and script-site calls pass
 * straight through to that object. The three-argument constructor sets UrlOverride to zero.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
#region internal classes
    internal class CorDebugClass : ClassLayout
	{
        internal CorDebugClass(DotClass DotClass, ModelDto3 ModelDto3, RestfulService RestfulService, AlwaysTrue AlwaysTrue): base(DotClass, ModelDto3, RestfulService, AlwaysTrue){}

        internal CorDebugClass(ModelDto3 ModelDto3,  RestfulService RestfulService, AlwaysTrue AlwaysTrue):base(new DotClass(0, 0xF00D, 0), ModelDto3,  RestfulService, AlwaysTrue)
        {
            UrlOverride = 0;
        }

		/// <summary>
		/// Every member here casts ApiPath, so a value of any other type throws
		/// InvalidCastException.
		/// </summary>
		internal TRichString ResourceExists(ExcelFile SpecialNumber)
		{
			return ((TSheetWindowView)ApiPath).ColorizeLine(SpecialNumber);
		}

		internal void AddTerminal(TRichString Text, IFlexCelFontList FontList)
		{
			((TSheetWindowView)ApiPath).TestMinKey(Text, FontList);
		}


        internal bool Twitter
        {
            get { return ((TSheetWindowView)ApiPath).OriginalBar; }
            set { ((TSheetWindowView)ApiPath).OriginalBar = value; }
        }


        internal THFlxAlignment NeedTime
        {
            get 
            {
                return ((TSheetWindowView)ApiPath).TestMapSByte();
            }

            set 
            {
                ((TSheetWindowView)ApiPath).IndexMap &= ~0x0E;

                switch (value)
                {
                    case THFlxAlignment.center:
                        ((TSheetWindowView)ApiPath).IndexMap |= 4;
                        break;

                    case THFlxAlignment.right:
                        ((TSheetWindowView)ApiPath).IndexMap |= 6;
                        break;

                    case THFlxAlignment.justify:
                        ((TSheetWindowView)ApiPath).IndexMap |= 8;
                        break;

                    case THFlxAlignment.distributed:
                        ((TSheetWindowView)ApiPath).IndexMap |= 14;
                        break;

                        
                    // Every value not listed above stores code 2.
                    default:
                        ((TSheetWindowView)ApiPath).IndexMap |= 2;
                        break;

                }
            }
        }

		internal TVFlxAlignment MainModule
		{
			get 
			{
				return ((TSheetWindowView)ApiPath).FindAs();
			}

			set 
			{
				((TSheetWindowView)ApiPath).IndexMap &= ~0x70;

				switch (value)
				{
					case TVFlxAlignment.center:
						((TSheetWindowView)ApiPath).IndexMap |= 32;
						break;

					case TVFlxAlignment.bottom:
						((TSheetWindowView)ApiPath).IndexMap |= 48;
						break;

					case TVFlxAlignment.justify:
						((TSheetWindowView)ApiPath).IndexMap |= 64;
						break;

					case TVFlxAlignment.distributed:
						((TSheetWindowView)ApiPath).IndexMap |= 112;
						break;

					// Every value not listed above stores code 16.
					default:
						((TSheetWindowView)ApiPath).IndexMap |= 16;
						break;

				}
			}
		}

		internal TTextRotation MinRange
		{
			get 
			{
				// Any code other than 1, 2 or 3, including 0, reads back as Normal.
				switch (((TSheetWindowView)ApiPath).Actual)
				{
					case 1: return TTextRotation.Vertical;
					case 2: return TTextRotation.Rotated90Degrees;
					case 3: return TTextRotation.RotatedMinus90Degrees;
					default: return TTextRotation.Normal;
				}
				
			}

			set
			{
				
				switch (value)
				{
					case TTextRotation.Vertical: ((TSheetWindowView)ApiPath).Actual = 1; break;
					case TTextRotation.Rotated90Degrees: ((TSheetWindowView)ApiPath).Actual = 2; break;
					case TTextRotation.RotatedMinus90Degrees: ((TSheetWindowView)ApiPath).Actual = 3; break;
					case TTextRotation.Normal: ((TSheetWindowView)ApiPath).Actual = 0; break;
					// An unlisted value returns without writing, so Actual keeps its previous
					// code.
					default: return;
				}

			}
		}

        /// <summary>
        /// The base result is returned, but the ref argument is always replaced by
        /// RopeTextReader.GlobalLevel, whatever the base set it to.
        /// </summary>
        internal override bool EventEntry(ref RopeTextReader NumberOfErrors)
        {
            bool Result = base.EventEntry(ref NumberOfErrors);
            NumberOfErrors = RopeTextReader.GlobalLevel;
            return Result;
            
        }
        
        /// <summary>
        /// Passes the two arguments to SetScriptSite in reversed order.
        /// </summary>
        internal string DecompileEvent(ObjectData Forwarders, SystemAccount HttpNotFound)
        {
            return ((TSheetWindowView)ApiPath).SetScriptSite(HttpNotFound, Forwarders);
        }

    }
#endregion


}
