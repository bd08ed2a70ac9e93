/*
 * Holds two strings and two string arrays, set once in the constructor and read through
 * properties. The getters return the stored arrays themselves, so any change to their elements is
 * visible through this object.
 */
using FlexCel.Core;
using System.ComponentModel.Design;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;

namespace FlexCel.Report
{
	internal class NoopPublisher
	{
		private readonly string responseFlag;
		private readonly string characterClass;
		private readonly string[] xmlSerializer;
		private readonly string[] showRoot;


		public NoopPublisher(string IsCountdown, string IsLink, string[] IsGenerated, string[] IsFirstLine)
		{
			responseFlag = IsCountdown;
			characterClass = IsLink;
			xmlSerializer = IsGenerated;
			showRoot = IsFirstLine;
		}

		public string[] XmlSerializer
		{
			get
			{
				return xmlSerializer;
			}
		}

		public string[] ShowRoot
		{
			get
			{
				return showRoot;
			}
		}

		public string ResponseFlag
		{
			get { return responseFlag; }
		}

		public string CharacterClass
		{
			get { return characterClass;}
		}
	}
}
