using System;

#nullable disable
namespace FlexCel.Pdf;

/// <summary>
/// Holds the data of a file attachment.
/// </summary>
internal readonly struct Entity3
{
    #region Public Fields (5)

    /// <summary>
    /// The method used to get the attachment.
    /// </summary>
    public readonly TPdfAttachmentDataProviderDelegate ToExpression;

    /// <summary>
    /// The property used to identify the attachment data.
    /// </summary>
    public readonly string UrlModifier;

    /// <summary>
    /// The date of the attachment.
    /// </summary>
    public readonly DateTime ErrorOutput;

    /// <summary>
    /// The value of the DescriptionXmp property of the attachment.
    /// </summary>
    public readonly string IsWarnEnabled;

    /// <summary>
    /// The kind of the attachment.
    /// </summary>
    public readonly TPdfAttachmentKind ColumnWidths;
    #endregion Public Fields

    #region Constructors (1)

    /// <summary>
    /// Creates a new attachment entry.
    /// </summary>
    /// <param name="Myself">Data identifier of the attachment.</param>
    /// <param name="IsCustom">The value of the DescriptionXmp property of the attachment.</param>
    /// <param name="RegisterValue">The date of the attachment.</param>
    /// <param name="ModulesFolder">The kind of the attachment.</param>
    /// <param name="IndexSizes">The method used to get the attachment.</param>
    public Entity3(string Myself, string IsCustom, DateTime RegisterValue, TPdfAttachmentKind ModulesFolder, TPdfAttachmentDataProviderDelegate IndexSizes)
    {
        // Parameter order differs from field order: the data identifier comes first in the call
        // but the provider delegate last.
        ToExpression = IndexSizes;
        UrlModifier = Myself;
        IsWarnEnabled = IsCustom;
        ErrorOutput = RegisterValue;
        ColumnWidths = ModulesFolder;
    }
    #endregion Constructors
}
