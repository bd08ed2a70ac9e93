/*
 * Wraps a record buffer as seven read-only integers. Each is read by GenericEnum at an even byte
 * offset from 0 to 12, in the order the properties appear.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class CompileSass : TChartDataRecord
		{
        #region Interface
        #region Public methods & Properties
        internal CompileSass(
                int dataSourceAssetId, 
                byte[] state, 
                TContinueRecord type)
                : base(dataSourceAssetId, state, type)
		{
		}

        /// <summary>
        /// Reads offset 0, and each later property reads 2 bytes further on, ending with
        /// AttributeSet at 12. None of these properties writes back; the records here that allow
        /// changes do it through IsTable at the same offset.
        /// </summary>
        internal int ExactLength
        {
            get
            {
                return GenericEnum(0);
            }
        }

        internal int ObserverAvailableEvents
        {
            get
            {
                return GenericEnum(2);
            }
        }

        internal int PropertyConfiguration
        {
            get
            {
                return GenericEnum(4);
            }
        }


        internal int PropertyAccessMode
        {
            get
            {
                return GenericEnum(6);
            }
        }

        internal int ServiceEndpoint
        {
            get
            {
                return GenericEnum(8);
            }
        }

        internal int MyConstraints
        {
            get
            {
                return GenericEnum(10);
            }
        }

        internal int AttributeSet
        {
            get
            {
                return GenericEnum(12);
            }
        }
        #endregion
        #endregion 
	}
}
