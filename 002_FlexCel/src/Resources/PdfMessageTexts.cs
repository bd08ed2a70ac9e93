/*
 * Maps message keys from the PDF engine to English message texts, using the same switch-and-throw
 * lookup as the formula token table. Some texts hold composite-format placeholders such as {0} and
 * {1}. GetText returns them unfilled, so the caller must supply the arguments. The class holds no
 * state, so lookups can run in any order.
 */
using System;

namespace FlexCel.Resources
{
        internal class PdfMessageTexts
        {

                /// <summary>
                /// Keys match exactly and case-sensitively. A null or unlisted key reaches the
                /// default branch and throws.
                /// </summary>
                internal string GetText(string key)
                {
                                switch (key)
                {
                        case "ErrInternal":
                                return ("Internal PDF Engine Error.");
                                        case "ErrInvalidPngImage":
                                return ("The png image is corrupt, invalid, or not in a format FlexCel can understand.");
                                        case "ErrInvalidPageSize":
                                return ("This PaperKind is not supported. Please use a custom Paper size.");
                                        case "ErrInvalidFont":
                                // The {0} placeholder is left in the returned text and must be
                                // filled with the font name before the message is shown.
                                return ("Cannot load the font \"{0}\"");
                                        case "ErrFontNotFound":
                                // The \' escapes stand for a plain apostrophe. The message still
                                // has one {0} placeholder to fill with the font name.
                                return ("Cannot find the font \"{0}\". If you are in a server, you probably don\'t have permissions to read the path for the \"Font\" folder on it. You might fix this by setting an OnGetFontFolder event, or by copying the fonts to a \"Fonts\" folder where FlexCel.dll is.");
                                        case "ErrFontNotSupported":
                                return ("Font \"{0}\" is not supported. FlexCel only supports truetype or opentype CCF/Truetype fonts.");
                                        case "ErrInvalidPageNumber":
                                // Two arguments are needed: {0} for the rejected reference and {1}
                                // for the page count. Formatting with "7" and 5 gives "Invalid
                                // Page reference: "7"  Must be between 1 and 5."
                                return ("Invalid Page reference: \"{0}\"  Must be between 1 and {1}.");
                                        case "ErrTryingToSignStartedDocument":
                                return ("You must sign a PDF document *before* starting to export it.");
                                        case "ErrNoDotsInSigName":
                                // {0} is filled with the rejected signature name.
                                return ("Signature names cannot contain dots, be null or have length 0. Name \"{0}\" is not allowed.");
                                        case "ErrSigningLengthToSmall":
                                return ("The estimated size for the signature was smaller than the final size. Check the TPdfSigner.EstimatedLength implementation and ensure the returned value is long enough.");
                                        case "ErrUnassingedSignerFactory":
                                return ("There is no signer associated with the signature.");
                                        case "ErrInvalidAllowedChanges":
                                return ("\"{0}\" is an invalid value for AllowedChanges.");
                                        case "CannotAttachFilesInPDFA1OrA2":
                                return ("A PDF/A-1 or PDF/A-2 file can\'t have attached files. Use PDF/A-3 for allowing embedding files.");
                                        case "ErrInvalidUnicodeConversion":
                                return ("A glyph in the pdf file cannot be mapped back to an Unicode character.");
                        // As in the formula table, a missing key throws a System.Exception with
                        // the key appended rather than returning a default message.
                        default:
                                throw new Exception("Resource not found: " + key);
                }
                }



        }

}
