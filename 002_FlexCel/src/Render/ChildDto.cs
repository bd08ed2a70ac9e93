using System.IO;
using System.Text;

using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// Pairs an output writer with its file name; a null writer marks output that is not to be
	/// written.
	/// </summary>
	internal class ChildDto
	{
		/// <summary>
		/// If Filters == null means Stream should not be written.
		/// </summary>
		public TextWriter Filters;

		public string OnMethod;

		public UIntConstant ImportedTypes;


        /// <summary>
        /// Creates a new ChildDto with an empty file.
        /// </summary>
        public ChildDto()
        {
            this.ImportedTypes = null;
        }

		/// <summary>
		/// Creates a new ChildDto.
		/// </summary>
		/// <param name="FirstName">TextWriter containing the file contents.</param>
		/// <param name="BlockStack">Name of the TextWriter file.</param>
        public ChildDto(TextWriter FirstName, string BlockStack)
		{
            this.ImportedTypes = null;
			this.OnMethod = BlockStack;
			this.Filters = FirstName;
		}

		/// <summary>
		/// The encoding of the Stream.
		/// </summary>
		public System.Text.Encoding ChildPopup
		{
			get
			{
				// Throws when Filters is null, for example after Close or with the parameterless
				// constructor.
				return Filters.Encoding;
			}
		}

        /// <summary>
		/// Closes the TextWriter and sets it to null.
		/// </summary>
		internal void Close()
		{
			// Setting the writer to null afterwards keeps a second Close from disposing it again.
			if (Filters != null) Filters.Dispose();
			Filters = null;
		}

	}
}
