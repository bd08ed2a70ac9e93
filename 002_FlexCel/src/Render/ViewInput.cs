/*
 * Describes one attribute by its kind and a colour, number or string value, filling only the value
 * its constructor takes. IsCacheFile maps the kind to an SVG attribute name, StringTest1 gives the
 * XLink namespace for href, and ReadEmail formats the value field that belongs to that kind. A
 * kind with no case in either switch raises an internal error, so both switches need a case for
 * every kind in use.
 */
using FlexCel.Core;
using FlexCel.Pdf;


namespace FlexCel.Render
{
	internal struct ViewInput
	{
		/// <summary>
		/// Attribute kind; it decides which of the three value fields ReadEmail reads.
		/// </summary>
		public readonly Conical CheckpointByte;
		public readonly TUIColor OpAssociations;
		public readonly double HttpUserAgent;
		public readonly string BufferSize;


		/// <summary>
		/// Each constructor sets one value field and leaves the others Empty, 0 or null, so
		/// equality over all four fields stays consistent.
		/// </summary>
		public ViewInput(Conical field, TUIColor writerSettings)
		{
			this.CheckpointByte = field;
			this.OpAssociations = writerSettings;
			this.HttpUserAgent = 0;
            BufferSize = null;
		}

		public ViewInput(Conical field, double HasStackTrace)
		{
			this.CheckpointByte = field;
			this.OpAssociations = TUIColor.Empty;
			this.HttpUserAgent = HasStackTrace;
			BufferSize = null;
		}

		public ViewInput(Conical field, string Mimetype)
		{
			this.CheckpointByte = field;
			this.OpAssociations = TUIColor.Empty;
			this.HttpUserAgent = 0;
			this.BufferSize = Mimetype;
		}

		static public bool operator == (ViewInput v1, ViewInput v2)
		{
			// Every field takes part: the string compares by value, and the double with ==.
			return v1.CheckpointByte == v2.CheckpointByte && v1.OpAssociations == v2.OpAssociations && v1.HttpUserAgent == v2.HttpUserAgent && v1.BufferSize == v2.BufferSize;
		}

		static public bool operator != (ViewInput v1, ViewInput v2)
		{
			return !(v1 == v2); 
		}

		public override bool Equals(object obj)
		{
			if (!(obj is ViewInput)) return false;
			return (ViewInput)obj == this; 
		}

		public override int GetHashCode()
		{
            // A null string hashes as 0, so colour and number entries hash without error.
            var textHash = BufferSize == null ? 0 : BufferSize.GetHashCode();
			return PaymentItem.ToInputAsync(new int[4]{((int)CheckpointByte).GetHashCode(), OpAssociations.GetHashCode(), HttpUserAgent.GetHashCode(), textHash});
		}

		internal string IsCacheFile()
		{
			// Example: LastWriteTime gives "x1" and TheModel gives "href".
			switch (CheckpointByte)
			{
				case Conical.MethodCache:
					return "offset";

				case Conical.DockBarBottom:
					return "stop-color";

				case Conical.LoopEntryPoint:
					return "stop-opacity";

				case Conical.FakeEngine:
					return "x";

				case Conical.ReadByte:
					return "y";

				case Conical.LastWriteTime:
					return "x1";

				case Conical.Controls:
					return "y1";

				case Conical.SendSignal:
					return "x2";

				case Conical.OpacitySlider:
					return "y2";

				case Conical.PftNegative:
					return "gradientTransform";
                
                case Conical.ParentModule:
                    return "gradientUnits";

                case Conical.Spinner:
                    return "patternTransform";
                                            
                case Conical.LeadingSpace:
                    return "width";

                case Conical.Event0:
                    return "height";

                case Conical.TheLogger:
                    return "patternUnits";
                
                case Conical.TheModel:
					return "href";

                case Conical.IndexDir:
                    return "fill";

                case Conical.DefaultMod:
                    return "fill-opacity";

                case Conical.LoginName:
                    return "stroke-width";

                case Conical.Launching:
                    return "stroke";

                case Conical.Heads:
                    return "stroke-opacity";

                case Conical.ChainStack:
                    return "cx";

                case Conical.SelectNone:
                    return "cy";

                case Conical.MarkMap:
                    return "r";
            }

            FlxMessages.ThrowException(FlxErr.ErrInternal);
            return null;
		}

		internal string StringTest1()
        {
			// Only href needs a namespace; null means the attribute has none.
			if (CheckpointByte == Conical.TheModel) return "http://www.w3.org/1999/xlink";
			return null;
		}


		internal string ReadEmail()
		{
			// The case groups must agree with the constructor used: a colour kind such as IndexDir
			// built with the number constructor formats TUIColor.Empty.
			switch (CheckpointByte)
			{
				case Conical.MethodCache:
				case Conical.LoopEntryPoint:
				case Conical.FakeEngine:
				case Conical.ReadByte:
				case Conical.LastWriteTime:
				case Conical.Controls:
				case Conical.SendSignal:
				case Conical.OpacitySlider:
                case Conical.LeadingSpace:
                case Conical.Event0:
                case Conical.DefaultMod:
                case Conical.LoginName:
                case Conical.Heads:
                case Conical.ChainStack:
                case Conical.SelectNone:
                case Conical.MarkMap:
                // Number kinds format HttpUserAgent; for example, Event0 ("height") built with 20
                // formats 20.
                return PolicyServer.ToEventInfo(HttpUserAgent);

                case Conical.DockBarBottom:
                case Conical.IndexDir:
                case Conical.Launching:
                    // Colour kinds (stop-color, fill, stroke) format OpAssociations.
                    return PolicyServer.IsSameDate(OpAssociations);


                case Conical.PftNegative:
                case Conical.ParentModule:
                case Conical.Spinner:
                case Conical.TheLogger:
                case Conical.TheModel:
                    // Transforms, units and href return the stored string as is, which is null if
                    // the entry came from another constructor.
                    return BufferSize;
            }

            FlxMessages.ThrowException(FlxErr.ErrInternal);
            return null;
		}
	}
}
