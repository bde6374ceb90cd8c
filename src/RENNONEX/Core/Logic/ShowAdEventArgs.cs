using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SevensUp.Objects;
using SevensUp.Reels;

namespace RENNONEX.Core.Logic{
	/// <summary>
	/// The EventArgs for showing an ad.
	/// </summary>
	public class ShowAdEventArgs:System.EventArgs{
		/// <summary>
		/// Whether the ad can be shown.
		/// </summary>
		public bool CanShowAdd = true;
		
	}

}
