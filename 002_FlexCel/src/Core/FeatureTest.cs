/*
 * Declares two attributes. AliasAttribute keeps a target name and an optional source name in
 * private fields that nothing here reads, and BaseBrushTool carries no data.
 */
using System.Diagnostics.CodeAnalysis;
using System;

#nullable disable
namespace  FlexCel.Core
{
    #region Attributes
    internal sealed class AliasAttribute : Attribute
    {
        private readonly string SourceName;
        private readonly string TargetName;

        /// <summary>
        /// SourceName stays null with this constructor.
        /// </summary>
        public AliasAttribute(string TargetName)
        {
            this.TargetName = TargetName;
        }

        public AliasAttribute(string SourceName, string TargetName)
        {
            this.SourceName = SourceName;
            this.TargetName = TargetName;
        }
    }

    internal sealed class BaseBrushTool : Attribute
    {
        /// <summary>
        /// Creates a new BaseBrushTool attribute.
        /// </summary>
        public BaseBrushTool() { }
    }
    #endregion
}
