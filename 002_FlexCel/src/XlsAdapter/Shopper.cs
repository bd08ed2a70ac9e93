using System;

#if (WPF)
using System.Windows.Media;
using System.Windows.Controls;
using SysColor = System.Windows.Media.Color;
using SysColors = System.Windows.Media.Colors;
using SysPointF = System.Windows.Point;
using SysRectangleF = System.Windows.Rect;
using SysImage = System.Windows.Media.ImageSource;
#else
using System.Drawing;
using SysColor = System.Drawing.Color;
using SysColors = System.Drawing.Color;
using SysPointF = System.Drawing.PointF;
using SysRectangleF = System.Drawing.RectangleF;
using SysImage = System.Drawing.Image;
#endif
namespace FlexCel.XlsAdapter
{
	using FlexCel.Core;

    #region auto
    internal sealed class Shopper : PdbWriter
    {
        #region Variables
        private readonly byte[] m_Data;
        #endregion

        #region Properties
        internal override int SubValue
        {
            get
            {
                return 516;
            }
        }

        internal override byte NumberBasic()
        {
            return 4;
        }
        #endregion

        #region Constructor
        internal Shopper(byte[] data)
            : base(data)
        {
            m_Data = data;
        }
        #endregion


        internal override object GetFileSet(LabelsRange names, ref UnknownOption options)
        {
            ActionJackson reader = new ActionJackson(SubValue, m_Data, null);
            int position = 6;
            EventField text = new EventField(CommandWrapper.TheFlashObject, ref reader, ref position);
            return text.MainTryCatch;
        }

        internal override double VisitNewArray(out TCellType cellType, out TFlxFormulaErrorValue errorValue)
        {
            cellType = TCellType.String;
            errorValue = TFlxFormulaErrorValue.ErrUnknownName;
            return ScreenFunction.LookupFile(true, m_Data, 6, false, 0) == 0 ? (double)0 : 1;
        }

        internal override void GetImports(FileActions writer, InstanceProxy proxy, int index)
        {
            writer.RunQueries(m_Data, 6, m_Data.Length - 6);
        }

        internal override int PullWrapped()
        {
            return base.PullWrapped() + m_Data.Length - 6;
        }

        internal override void GetKeyMapping1(DestDto writer, int sheet, ByteEnum cellFormat, MongoGridFS cell)
        {
            ActionJackson reader = new ActionJackson(SubValue, m_Data, null);
            int position = 6;
            EventField text = new EventField(CommandWrapper.TheFlashObject, ref reader, ref position);
            writer.GetNestedTypes("t", "inlineStr");
            writer.WhenStopped("is");
            writer.Inflate(text, cellFormat.BeginRegexType, cell.LinkDemand);
            writer.TypeForward2();
        }
    }
    #endregion

}
