/*
 * Holds an int, a string and an HttpFile kind, all fixed at construction, and MenuIcon turns the
 * kind into a name through AddToSetEach.
 */
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Pdf
{
    internal class DiffieHellman
    {
        public readonly int FullName;
        public readonly string AtomJson;
        public readonly HttpFile OnKeywordRole;

        public string MenuIcon
        {
            get
            {
                return AddToSetEach(OnKeywordRole);
            }
        }

        /// <summary>
        /// Only HttpFile.LastTop gives "Chart". Every other value, whether listed here or not,
        /// falls through to default and gives "Figure".
        /// </summary>
        public static string AddToSetEach(HttpFile Kind)
        {
            HttpFile tagKind = Kind;
            switch (tagKind)
            {
                case HttpFile.LastTop:
                    return "Chart";
                case HttpFile.ForceLogLevel:
                case HttpFile.DeleteTrigger:
                case HttpFile.ErrorMode:
                default:
                    return "Figure";
            }
        }

        public DiffieHellman(int RefType, string PdfID, HttpFile kind)
        {
            this.FullName = RefType;
            this.AtomJson = PdfID;
            this.OnKeywordRole = kind;
        }
    }
}
