/*
 * Carries the settings collected for one drawing object and writes them into a TObjectProperties
 * in ExpectWeak. It writes the name when it is not empty, then the parts that Drawing and
 * EmptyEdit supply. Without EmptyEdit, an Undefined object type becomes Picture.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal class BsonChunk
	{
		public BsonChunk(bool openSetType)
		{
			this.OpenSetType = openSetType;
		}

		public readonly bool OpenSetType;

		public int Division;
		public HttpCompleted AnsiClass;
		public string ChildSections;
		public String SkydriveUpdate;
		public String SetCookie;
		public string LeftThumb;
		public bool NoNewTime;
		public bool OneWayToSource;
		public PackageObject Drawing;
		public MyOwnUrlMaker EmptyEdit;

		#region " Get Object "

		internal void ExpectWeak(TObjectProperties properties)
		{
			if (!string.IsNullOrEmpty(ChildSections))
				properties.ShapeName = this.ChildSections;

			if (Drawing != null)
				Drawing.GetNewOffset(properties);

			if (EmptyEdit != null)
				EmptyEdit.GetByte(properties);
			else if (properties.LpszClass.ObjectType == TObjectType.Undefined) properties.LpszClass.ObjectType = TObjectType.Picture;


			// OpenSetType is fixed by the constructor. When it is true, these five properties keep
			// the values they already had.
			if (!OpenSetType)
			{
				properties.TargetSize = this.SkydriveUpdate;
				properties.MessageElement = this.SetCookie;
				properties.SourceBundle = this.LeftThumb;
				properties.DockBarTop = this.NoNewTime;
				properties.AddRole = this.OneWayToSource;
			}
		}

		#endregion
	}
}
