using FlexCel.Core;

namespace FlexCel.Pdf;

	/// <summary>
	/// Contains information about a PDF file  (such as author, title).
	/// </summary>
	public class TPdfProperties
	{
		/// <summary>
		/// Constructs an instance of a TPdfProperties class.
		/// </summary>
		public TPdfProperties()
		{
		}

		/// <summary>
		/// Constructs an instance of a TPdfProperties class.
		/// </summary>
		public TPdfProperties(string aTitle, string aAuthor, string aSubject, string aKeywords, string aCreator)
		{
			// Unset fields stay "" instead of null, since every field starts empty.
			this.MD5Hash = aTitle;
			this.IntentPrefix = aAuthor;
			this.Idempotent = aSubject;
			this.AliasManager = aKeywords;
			this.NoCodecs = aCreator;
		}

		/// <summary>
		/// Constructs an instance of a TPdfProperties class.
		/// </summary>
		public TPdfProperties(string aTitle, string aAuthor, string aSubject, string aKeywords, string aCreator, string aLanguage)
		{
			this.MD5Hash = aTitle;
			this.IntentPrefix = aAuthor;
			this.Idempotent = aSubject;
			this.AliasManager = aKeywords;
			this.NoCodecs = aCreator;
			// Only this constructor sets the language; the others leave it "".
			this.DayOfMonth = aLanguage;
		}

		/// <summary>
		/// Gets or sets the PDF Title.
		/// </summary>
		public string Title
		{
			get { return MD5Hash; }
			set { MD5Hash = value; }
		}

		/// <summary>
		/// Gets or sets the PDF Author.
		/// </summary>
		public string Author
		{
			get { return IntentPrefix; }
			set { IntentPrefix = value; }
		}

		/// <summary>
		/// Gets or sets the PDF Subject.
		/// </summary>
		public string Subject
		{
			get { return Idempotent; }
			set { Idempotent = value; }
		}

		/// <summary>
		/// Gets or sets the PDF Keywords.
		/// </summary>
		public string Keywords
		{
			get { return AliasManager; }
			set { AliasManager = value; }
		}

		/// <summary>
		/// Gets or sets the PDF Creator.
		/// </summary>
		public string Creator
		{
			get { return NoCodecs; }
			set { NoCodecs = value; }
		}

		/// <summary>
		/// Gets or sets the PDF Language.
		/// </summary>
		public string Language
		{
			get { return DayOfMonth; }
			set { DayOfMonth = value; }
		}

		private string MD5Hash = "";
		private string IntentPrefix = "";
		private string Idempotent = "";
		private string AliasManager = "";
		private string NoCodecs = "";
		private string DayOfMonth = "";
	}

	/// <summary>
	/// Contains information about a comment.
	/// </summary>
	public class TPdfCommentProperties
	{
		/// <summary>
		/// Constructs an instance of a TPdfCommentProperties class.
		/// </summary>
		public TPdfCommentProperties(TPdfCommentType aCommentType, TPdfCommentIcon aIcon, double aOpacity, TUIColor aBackgroundColor, TUIColor aLineColor)
		{
            // Opacity is kept as given; no range check is done here.
            this.Hash1 = aCommentType;
            this.SentTotal = aIcon;
            this.Units = aOpacity;
            this.ScheduleField = aBackgroundColor;
            this.IsectStart = aLineColor;
		}

		/// <summary>
		/// Constructs an instance of a TPdfCommentProperties class.
		/// </summary>
		public TPdfCommentProperties(TPdfCommentProperties aProps)
		{
            // Copies the values from the given properties, so later changes to the source do not
            // reach this instance.
            this.Hash1 = aProps.CommentType;
            this.SentTotal = aProps.Icon;
            this.Units = aProps.Opacity;
            this.ScheduleField = aProps.BackgroundColor;
            this.IsectStart = aProps.LineColor;
		}

        /// <summary>
        /// Gets or sets the type of comment to be displayed.
        /// </summary>
        public TPdfCommentType CommentType
        {
            get { return Hash1; }
            set { Hash1 = value; }
        }

        /// <summary>
        /// Gets or sets the icon to be displayed on a comment of <see cref="TPdfCommentProperties.CommentType">CommentType</see> Text.
        /// </summary>
        public TPdfCommentIcon Icon
        {
            get { return SentTotal; }
            set { SentTotal = value; }
        }

        /// <summary>
        /// Gets or sets the transparency of the icon in the <see cref="TPdfCommentProperties.CommentType">CommentType</see> text comment.
        /// </summary>
        public double Opacity
        {
            get { return Units; }
            set { Units = value; }
        }

		/// <summary>
		/// Gets or sets the background color to be used for the comment.
		/// </summary>
		/// <remarks>Use an empty color to ommit the background color.</remarks>
		public TUIColor BackgroundColor
		{
			get { return ScheduleField; }
			set { ScheduleField = value; }
		}

		/// <summary>
		/// Gets or sets the color of the lines in drawn in <see cref="TPdfCommentProperties.CommentType"/> 
		/// <see cref="TPdfCommentType.Line">TPdfCommentType.Line</see>, <see cref="TPdfCommentType.Square">TPdfCommentType.Square</see>, 
		/// <see cref="TPdfCommentType.Circle">TPdfCommentType.Circle</see> and <see cref="TPdfCommentType.Highlight">TPdfCommentType.Highlight</see>.
		/// </summary>
		public TUIColor LineColor
		{
			get { return IsectStart; }
			set { IsectStart = value; }
		}

        private TPdfCommentType Hash1;

        private TPdfCommentIcon SentTotal;

        private double Units;

        private TUIColor ScheduleField;

        private TUIColor IsectStart;
	}
