/*
 * Holds one rectangle, scaled once at construction, and returns it unchanged from its SetHandler
 * calls; a small struct pairs two flags with point arrays.
 */
using System.ComponentModel.Design.Serialization;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Reflection;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Report;




namespace FlexCel.Render
{
	internal class SystemRoles : SetHandler
	{
		#region _DirectFlexCelCoreAssembly
		private readonly TUIRectangle InitException;

        /// <summary>
        /// Width and height scale by the factor while the origin is kept: a 10 by 20 rectangle at
        /// 1.5 gives 15 by 30.
        /// </summary>
        public SystemRoles(TUIRectangle LastMessage, double ShowSpinner)
        {
            if (ShowSpinner == 1) 
            {
                InitException = LastMessage;
                return; 
            }
            InitException = new TUIRectangle(LastMessage.X, LastMessage.Y, LastMessage.Width * ShowSpinner, LastMessage.Height * ShowSpinner);
        }
		#endregion

		/// <summary>
		/// Ignores its arguments and returns the rectangle fixed in the constructor.
		/// </summary>
		public TUIRectangle GetLocalized(TXlsCellRange BookMeeting, TUIRectangle Queues, TClientAnchor BodyString)
		{
            return InitException;
		}

		/// <summary>
		/// Always returns null.
		/// </summary>
		public TPointF? TryHandleCut(TXlsCellRange HasClrType, TUIRectangle EventId, int IsNullableType, int OrderType)
		{
			return null;
		}


        public void TestInnerEnum(int ValidationData, int MatchCase, SetRemove CredentialData, DockFrame AddToDo, ref TUIRectangle JustAInt32, ref TUIRectangle OrderbyToken)
        {            
        }



	}

	internal struct ConfigLog
	{
		internal bool ApiPath;
		internal bool OffColumnEnd;
		internal bool[] DefaultMember;
		internal TPointF[][] NeverVertical;

		/// <summary>
		/// Both arrays start null, so SpeedTest gives false until NeverVertical is set.
		/// </summary>
		internal ConfigLog(bool LocalFileName, bool OverflowAction)
		{
			DefaultMember = null;
			ApiPath = LocalFileName;
			OffColumnEnd = OverflowAction;
			NeverVertical = null;
		}

		/// <summary>
		/// True once any inner array is non-null and non-empty; a null outer array, or only null or
		/// empty entries, give false.
		/// </summary>
		internal bool SpeedTest()
		{
			if (NeverVertical == null) return false;
			for (int i = 0; i < NeverVertical.Length; i++)
			{
				if(NeverVertical[i] != null && NeverVertical[i].Length > 0) return true;
			}
			return false;
		}

	}
}
