/*
 * Holds one tagged content item. ColumnExtract is passed on as its marked-content id, LogPath as
 * its alt text, and NEButton selects its structure role through SmtpUserName.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class FieldBase
    {
        public readonly int ColumnExtract;
        public readonly string LogPath;
        public readonly UpdateResult NEButton;

        public FieldBase(int ZipCode, string VisualLine, UpdateResult UsingToken)
        {
            ColumnExtract = ZipCode;
            LogPath = VisualLine;
            NEButton = UsingToken;
        }

        public string SmtpUserName
        {
            get
            {
                return IsOptimized(NEButton);
            }
        }

        /// <summary>
        /// ReadAsInt32 maps to the Chart role; every other value maps to Figure.
        /// </summary>
        public static string IsOptimized(UpdateResult CanToggle)
        {
            switch(CanToggle)
            {
                case UpdateResult.ReadAsInt32:
                    return "Chart";

                default:
                    return "Figure";
            }
        }

    }
}
