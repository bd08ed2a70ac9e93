/*
 * Exposes printer and page-setup values held in BlockComment and its RefOutMask record as
 * properties. The printer-settings setter copies the supplied bytes into a new record and then
 * clears bit 0x4 of the print options through DefaultPoint. The integer setters check the range 0
 * to 0xFFFF before storing. Chart sheets pass a different argument to RefOutMask when the options
 * and the flag are read.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal abstract partial class MetadataSystem
	{
		#region RD Access

		internal TPrinterDriverSettings CallCount
		{
			get 
			{ 
				// Null means no printer-settings record exists; RecordHandled removes the record
				// through this setter.
				if (this.BlockComment.InitException == null) return null;
				return new TPrinterDriverSettings(this.BlockComment.InitException.MdHasSecurity);
			}
			set 
			{ 
				// A null object, or one whose data is null, removes the record instead of storing
				// an empty one.
				if (value == null || value.GetData() == null)
				{
					this.BlockComment.InitException = null;
				}
				else
				{
					// Copying into a new array keeps the stored record separate from the array
					// GetData returned.
					byte[] devMode = new byte[value.GetData().Length];
					value.GetData().CopyTo(devMode, 0);
					this.BlockComment.InitException = new FlexCel.Core.CapturedKind(77, devMode, null);
					// The assignment goes through DefaultPoint, so the range check runs on the new
					// value.
					this.DefaultPoint = this.DefaultPoint & ~0x4;
				}
			}
		}

		internal int DefaultPoint 
		{ 
			get 
			{ 
				return this.BlockComment.RefOutMask.GetSpanStack((this.Geolocation == TSheetType.Chart)? false : true); 
			} 
			set 
			{ 
				// Values outside 0 to 0xFFFF are passed to ClientType.NewObjectId with the
				// out-of-bounds code before the write.
				if ((value < 0)||(value > 0xFFFF)) 
                    ClientType.NewObjectId(XlsErr.ErrXlsIndexOutBounds, value, "PrintOptions", 0, 0xFFFF);
				this.BlockComment.RefOutMask.BuildRegEx(value);
			} 
		}
		internal bool RequestedBy 
		{ 
			get 
			{
                return this.BlockComment.RefOutMask.IsPlural(this.Geolocation == TSheetType.Chart);
			} 
			set 
			{
                this.BlockComment.RefOutMask.JoinTest(value);
			} 
		}
		internal TPaperSize DeletedCount 
		{ 
			get 
			{
				return (TPaperSize)this.BlockComment.RefOutMask.LoginValidator;
			} 
			set 
			{
				if ((value < 0)||(value > (TPaperSize)0xFFFF)) 
                    ClientType.NewObjectId(XlsErr.ErrXlsIndexOutBounds, value, "PrintPageSize", 0, 0xFFFF);

				this.BlockComment.RefOutMask.LoginValidator = (int)value;
			} 

		}
		#endregion
	}
}
