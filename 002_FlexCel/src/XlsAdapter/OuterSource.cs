using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Five doubles at 8-byte steps from offset 0, followed by an integer at offset 40.
	/// </summary>
	internal class OuterSource : FieldReference
		{
        #region Interface
        internal OuterSource(
            int dataSourceAssetId, 
            byte[] state, 
            EnumClass type)
            : base(dataSourceAssetId, state, type)
		{
		}
	
	/// <summary>
	/// The doubles are read in Min X, Max Y, Max X, Min Y order, not paired by axis. Reordering
	/// would swap the axes.
	/// </summary>
	internal double MinX {
		 get {
			return (BitConverter.ToDouble(StateField, 0));
		}
	}

	internal double MaxY {
		 get {
			return (BitConverter.ToDouble(StateField, 8));
		}
	}

	internal double MaxX {
		 get {
			return (BitConverter.ToDouble(StateField, 16));
		}
	}

	internal double MinY {
		 get {
			return (BitConverter.ToDouble(StateField, 24));
		}
	}

	internal double Height {
		 get {
			return (BitConverter.ToDouble(StateField, 32));
		}
	}

	internal int SliderPosition { 
            get {
                return GenericEnum(40);
            }  
            set {
                IsTable(40, value);
            } 
        }
		#endregion
	}
}
