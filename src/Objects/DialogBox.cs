using System;
using RENNONEX.Core;
using RENNONEX.Core.Animation;
using RENNONEX.Core.Events;
using Microsoft.Xna.Framework;
using RENNONEX.Core.SpriteBatchExt;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using PowerDiamonds.Logic;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Graphics;

namespace PowerDiamonds.Objects
{
	public class DialogBoxEventArgs : System.EventArgs
	{
		public DialogBoxEventArgs ()
		{
			
		}

		public DialogBoxType DialogType { get; set;}

		public bool CanClose { get; set; }
	}
}
