/*
 * Keeps a player's point state in a PlayerLogic and mirrors it on a SlotGameBar3 bar. Each Action
 * method changes the logic and then either calls LogicChanged, which copies account, win and stake
 * to the bar at once, or starts a bar animation so the shown number counts toward the new value.
 * The methods that start animations, and CollectingDone, use the bar without a null check, so
 * PlayerUI must be assigned first.
 */
using System;
using Microsoft.Xna.Framework;
using RENNONEX.Core;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;
using RENNONEX.UI;
using RENNONEX.Core.Logic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Logic;

namespace RENNONEX.Objects
{
    /// <summary>
    /// Holds the player informations as punktekonto, gewinn, etc. 
    /// </summary>
    public class Player : Widget
    {
        private PlayerLogic logic = null;
        private SlotGameBar3 playerUI = null;
        /// <summary>
        /// Set by ActionUpdateFeature and passed to logic.UpdatePunkteKonto when a win is banked.
        /// </summary>
        bool freeGame = false;

        public Player(IWidgetManager manager, IWidget parent) : base(manager, parent)
        {
            logic = new PlayerLogic();
        }

        public PlayerLogic Logic
        {
            get { return logic; }
        }

        public bool CanPlay
        {
            get { return logic.CanPlay; }
        }
        
        public bool CanBetMax
        {
            get { return logic.CanMaxBet; }
        }

        public bool CanGamble
        {
            get { return logic.PunkteGewinn > 0 && logic.PunkteGewinn < logic.GambleLimit; }
        }


        public SlotGameBar3 PlayerUI
        {
            get { return playerUI; }
            
            set
            {
                playerUI = value;
                LogicChanged();
            }
        }


        public void ActionBetUpdate(bool increase)
        {
            if (increase)
                logic.IncBet();
            else
                logic.DecBet();

            LogicChanged();
        }

        /// <summary>
        /// Turning the feature on only refreshes the bar; turning it off resets the free games in
        /// the logic without refreshing.
        /// </summary>
        public void ActionUpdateFeature(bool value)
        {
            this.freeGame = value;

            if (value == true)
                LogicChanged();
            else
                logic.ResetFreispiele();

        }

        public void ActionUpdateFreispiele()
        {
            if (logic.Freispiele > 0)
            {
                logic.UpdateFreispiele(-1);
                LogicChanged();
            }
        }

        public void ActionStartGame(bool feature)
        {
            if (feature == false)
            {
                logic.UpdatePunkteKonto(false, feature);
                PlayerAccount.Instance.Net_UpdateCredits(false);
                LogicChanged();
            }
            else
            {
                LogicChanged();
            }
        }

        /// <summary>
        /// With add the amount is added to the current win, e.g. 50 on top of 20 sets 70; otherwise
        /// it replaces the win.
        /// </summary>
        public void ActionPunkteGewinn(int gewinn, bool add)
        {
            if (add == true)
            {
                gewinn += logic.PunkteGewinn;
            }
            logic.UpdatePunkteGewinn(gewinn);
            LogicChanged();
        }

        /// <summary>
        /// Adds to the win in the logic at once but lets the bar count up by the same amount over
        /// duration milliseconds; zero or negative amounts are ignored.
        /// </summary>
        public void ActionPunkteGewinn(int gewinn, double duration)
        {
            if (gewinn > 0)
            {                
                logic.UpdatePunkteGewinn(gewinn + logic.PunkteGewinn);
                playerUI.AddPunktegewinn(gewinn, TimeSpan.FromMilliseconds(duration));
            }
        }

        public void ActionUpdatePunkteGewinn(int value, TimeSpan duration)
        {
            logic.UpdatePunkteGewinn(value);
            // Animates only the difference from what the bar shows now, e.g. 100 shown and value
            // 250 counts up by 150.
            playerUI.AddPunktegewinn(value - playerUI.Punktegewinn, duration);
        }

        public void ActionUpdatePunkteKonto(bool delayed)
        {
            // Banks the win: the bar moves it from the win field to the account over 550 ms,
            // reading logic.PunkteGewinn before UpdatePunkteKonto changes the logic.
            if (logic.PunkteGewinn > 0)
            {
                float time = 550;
                PlayerUI.AddPunktespeicher(logic.PunkteGewinn, TimeSpan.FromMilliseconds(time));
                PlayerUI.AddPunktegewinn(-logic.PunkteGewinn, TimeSpan.FromMilliseconds(time));
                logic.UpdatePunkteKonto(true, freeGame);
            }

            // The stake is pushed to the bar only when the logic reports it changed.
            if (logic.UpdateEinsatz() == true)
            {
                PlayerUI.Einsatz = logic.Einsatz;
            }
        }

        public void UpdatePunkteKonto(int value, TimeSpan duration)
        {
            PlayerUI.AddPunktespeicher(value, duration);
            logic.PunkteKonto += value;
        }

        public void UpdatePunkteKonto(int value)
        {
            logic.PunkteKonto = value;
            LogicChanged();
        }

        public void ActionAbortUpdatePunkteKonto()
        {
            // Stops running bar animations and snaps the bar to the logic values.
            PlayerUI.AbortAnimation();
            LogicChanged();
        }

        public void ActionRefill(int amount)
        {
            logic.Refill(amount);
            PlayerUI.AddPunktespeicher(amount, TimeSpan.FromMilliseconds(550));
            LogicChanged();
        }

        public void ActionUpdateEinsatz()
        {
            if (logic.UpdateEinsatz() == true)
            {
                LogicChanged();
            }
        }

        /// <summary>
        /// True once the bar has no running animation, e.g. after banking has finished.
        /// </summary>
        public bool CollectingDone
        {
            get { return !PlayerUI.InAnimation; }
        }

        public void LogicChanged()
        {
            if (PlayerUI != null)
            {
                PlayerUI.Punktespeicher = logic.PunkteKonto;
                PlayerUI.Punktegewinn = logic.PunkteGewinn;
                PlayerUI.Einsatz = logic.Einsatz;
            }
        }        
    }
}
