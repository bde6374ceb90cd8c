/*
 * Shows a dimmed full-screen overlay with a centred box of localized text. Content is loaded on a
 * thread-pool thread, and callers poll ShowMessageBox and EndMessageBox each frame. The showing
 * and ending flags stop repeated calls from restarting the timer or the fade. Closing the box
 * unloads its font and texture.
 */
using System;
using RENNONEX.Core;
using RENNONEX.Core.Animation;
using Microsoft.Xna.Framework;
using RENNONEX.Core.SpriteBatchExt;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using PowerDiamonds.Logic;
using RENNONEX.Core.Interfaces;
using System.Threading;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Timer;
using RENNONEX.Core.UI;
using RENNONEX.Core.Localization;

namespace PowerDiamonds.Objects
{
	/// <summary>
	/// Event data carrying a dialog type and a settable CanClose flag.
	/// </summary>
	public class DialogBoxEventArgs : System.EventArgs
	{
		public DialogBoxEventArgs ()
		{
			
		}

		public DialogBoxType DialogType { get; set;}

		public bool CanClose { get; set; }
	}

	/// <summary>
	/// Announces a respin: loaded with BeginLoading, shown for a while with ShowMessageBox,
	/// faded out with EndMessageBox. The text is the localized string "dialog_" + type name.
	/// </summary>
	public class DialogBox : Widget2
	{
		/// <summary>
		/// Length of both the fade-in when shown and the fade-out when ended.
		/// </summary>
		private static readonly TimeSpan fadeTime = TimeSpan.FromMilliseconds(200);

		private Texture2D blank;
		private SpriteFont font;
		private SimpleTimer timer = new SimpleTimer();
		private DialogBoxType dialogType;
		/// <summary>
		/// showing stays set from the first ShowMessageBox until the box has closed; ending records
		/// that the fade-out has already been started.
		/// </summary>
		private bool showing;
		private bool ending;

		public DialogBox(IWidgetManager manager, IWidget parent)
			: base(manager, parent)
		{
			// Content arrives through BeginLoading, which calls ManualLoadContent on a pool
			// thread.
			ManualLoading = true;
		}

		public bool IsLoaded
		{
			get { return isLoaded; }
		}

		public void BeginLoading()
		{
			// Returns at once; IsLoaded tells when the content is in.
			ThreadPool.QueueUserWorkItem(ThreadLoadContent);
		}

		protected void ThreadLoadContent(object state)
		{
			ManualLoadContent(manager.ContentByName(ContentName));
		}

		/// <summary>
		/// Shows the box for the given time; answers true while it is showing.
		/// </summary>
		public bool ShowMessageBox(DialogBoxType type, TimeSpan time)
		{
			if (!showing)
			{
				showing = true;
				ending = false;
				dialogType = type;
				timer.Start(time);
				FadeInTransition(fadeTime);
				return true;
			}
			// Later calls only report whether the display time is still running; the type and time
			// passed in are ignored then.
			return timer.Enabled;
		}

		/// <summary>
		/// Closes the box (at once or fading out); answers true once it is closed.
		/// </summary>
		public bool EndMessageBox(bool immediately)
		{
			if (showing)
			{
				if (immediately)
				{
					Visible = false;
				}
				else if (!ending)
				{
					ending = true;
					FadeOutTransition(fadeTime);
				}

				// Keeps answering false on every call for as long as Visible is still set.
				if (Visible)
					return false;

				showing = false;
				ending = false;
				UnLoadContent();
			}
			// When nothing is showing, the call answers true straight away.
			return true;
		}

		protected override void DoLoadContent(ContentManager content)
		{
			blank = content.Load<Texture2D>("Core/Textures/blank");
			font = content.Load<SpriteFont>("Gamebar/fontMessage");
		}

		public override void UnLoadContent()
		{
			blank = null;
			font = null;
			base.UnLoadContent();
		}

		protected override void DoUpdate(GameTime gameTime)
		{
			timer.Update(gameTime);
		}

		protected override void DoDraw(SpriteBatch spriteBatch, Color color)
		{
			// Each type is looked up under "dialog_" followed by its lowercased enum name.
			string text = MultiLanguageSupport.GetLocalizedString("dialog_" + dialogType.ToString().ToLower());
			Vector2 size = font.MeasureString(text);
			Rectangle screen = manager.ScreenRect;
			// The box is the text size padded 60 px left and right and 40 px top and bottom,
			// centred on screen. For example, 200x30 text on a 1280x720 screen gives a 320x110 box
			// at (480, 305).
			Rectangle box = new Rectangle(
				screen.Center.X - (int)size.X / 2 - 60, screen.Center.Y - (int)size.Y / 2 - 40,
				(int)size.X + 120, (int)size.Y + 80);
			// The fade comes from the alpha of the colour passed in and scales every layer: the
			// backdrop at half, the box at 0.8 and the text in full.
			float alpha = color.A / 255.0f;

			SpriteBatchExtension.Begin(spriteBatch);
			try
			{
				spriteBatch.Draw(blank, screen, Color.Black * (0.5f * alpha));
				spriteBatch.Draw(blank, box, Color.Black * (0.8f * alpha));
				TextHelper.DrawText(spriteBatch, font, text, new Vector2(screen.Center.X, screen.Center.Y), TextAlignment.taCenter, 1.0f, Color.Yellow * alpha);
			}
			finally
			{
				spriteBatch.End();
			}
		}
	}
}
