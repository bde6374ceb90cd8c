using System;
using System.Linq;
using RENNONEX.Core.Logic;

namespace RENNONEX.Logic
{
    public class PlayerLogic
    {
        #region Fields & Properties

        /// <summary>
        /// Einsatz (in Punkten)
        /// </summary>
        public int Einsatz = 40;

        /// <summary>
        /// Multiplikator (x2)
        /// </summary>
        public int Multiplier = 2;

        /// <summary>
        /// Punktekonto.
        /// </summary>
        private int punkteKonto;

        /// <summary>
        /// Gewinnkonto.
        /// </summary>
        private int punkteGewinn;

        /// <summary>
        /// Letzter Gewinn.
        /// </summary>
        private int letzterPunkteGewinn;

        /// <summary>
        /// Remaining freespins.
        /// </summary>
        private int freispiele;

        /// <summary>
        /// Punkte in Freespins
        /// </summary>
        private int punkteFreispiele;

        /// <summary>
        /// Total freespins.
        /// </summary>
        public int FreispieleTotal;

        /// <summary>
        /// Minimaler Einsatz : 40
        /// </summary>
        public int minBet
        {
            get { return 40; }
        }

        /// <summary>
        /// Gets the class Gamble Limit.
        /// </summary>
        /// <value>Returns: the gamble limit</value>
        public int GambleLimit
        {
            get
            {
                return 14000;
            }
        }

        /// <summary>
        /// Max. Einsatz (ohne Continue). Es kann immer 200 gesetzt
        /// werden, solange man noch die Punkte hat.
        /// </summary>
        protected int MaxEinsatz
        {
            get
            {
                // The cap is the balance when it is below MaxBet. For example, a balance of 150
                // gives 150, and 500 gives 200.
                if (punkteKonto - MaxBet < 0)
                    return punkteKonto;
                return MaxBet;
            }
        }

        /// <summary>
        /// Aktueller Punkte-Kontostand.
        /// </summary>
        public int PunkteKonto
        {
            get { return punkteKonto; }
            set { punkteKonto = value; }
        }

        /// <summary>
        /// Aktueller Gewinn.
        /// </summary>
        public int PunkteGewinn
        {
            get { return punkteGewinn; }
        }

        /// <summary>
        /// Letzter Gewinn.
        /// </summary>
        public int LetzterPunkteGewinn
        {
            get { return letzterPunkteGewinn; }
        }

        /// <summary>
        /// Maximaler Einsatz.
        /// </summary>
        public int MaxBet
        {
            get { return 200; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can play.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can play; otherwise, <c>false</c>.
        /// </value>
        public bool CanPlay
        {
            get
            {
                // Remaining free spins allow play even when the balance is below the bet.
                return ((Einsatz > 0) && (PunkteKonto - Einsatz >= 0)) || (freispiele > 0);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can max bet.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can max bet; otherwise, <c>false</c>.
        /// </value>
        public bool CanMaxBet
        {
            get
            {
                return Einsatz < MaxEinsatz;
            }
        }

        /// <summary>
        /// Gets the punkte freispiele.
        /// </summary>
        /// <value>The punkte freispiele.</value>
        public int PunkteFreispiele
        {
            get { return punkteFreispiele; }
        }

        /// <summary>
        /// Gets the freispiele.
        /// </summary>
        /// <value>The freispiele.</value>
        public int Freispiele
        {
            get { return freispiele; }
        }

        /// <summary>
        /// Gets the freisp g espielt.
        /// </summary>
        /// <value>The freisp g espielt.</value>
        public int FreispieleGespielt
        {
            get
            {
                // For example, FreispieleTotal 10 with 7 remaining gives 3. The result is never
                // below 1.
                return Math.Max(Math.Abs(Freispiele - FreispieleTotal), 1);
            }
        }
        #endregion

        /// <summary>
        /// Initializes the class.
        /// </summary>
        public PlayerLogic()
        {
            punkteKonto = PlayerAccount.Instance.Punktekonto;
            punkteGewinn = 0;
            Einsatz = 40;
        }

        /// <summary>
        /// Incs the bet.
        /// </summary>
        public void IncBet()
        {
            // With MaxBet at 200, the bet steps by minBet: 40, 80, 120, 160, 200. At 200 it does
            // not increase.
            if (Einsatz < MaxBet)
            {
                if (Einsatz < 200)
                {
                    Einsatz += minBet;
                }
                else if (Einsatz < 1000)
                {
                    Einsatz += 100;
                }
                else if (Einsatz < 10000)
                {
                    Einsatz += 1000;
                }
            }

            // The bet wraps to minBet when it passes MaxBet or the balance. For example, a balance
            // of 100 and a bet of 80 gives 120, which wraps to 40.
            if (Einsatz > MaxBet || Einsatz > PunkteKonto)
            {
                Einsatz = minBet;
            }

            PlayerAccount.Instance.Einsatz = Einsatz;
        }

        /// <summary>
        /// Decs the bet.
        /// </summary>
        public void DecBet()
        {
            // There is no lower bound here. CanDecBet, which is true only above minBet, is the
            // guard.
            if (Einsatz <= 200)
            {
                Einsatz -= minBet;
            }
            else if (Einsatz <= 1000)
            {
                Einsatz -= 100;
            }
            else if (Einsatz <= 10000)
            {
                Einsatz -= 1000;
            }

            PlayerAccount.Instance.Einsatz = Einsatz;
        }

        /// <summary>
        /// Determines whether this instance [can inc bet].
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance [can inc bet]; otherwise, <c>false</c>.
        /// </returns>
        public bool CanIncBet()
        {
            // This is still true when the bet equals the balance, and IncBet then wraps back to
            // minBet.
            return Einsatz < MaxBet && !(Einsatz > punkteKonto);
        }

        /// <summary>
        /// Determines whether this instance [can dec bet].
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance [can dec bet]; otherwise, <c>false</c>.
        /// </returns>
        public bool CanDecBet()
        {
            return Einsatz > minBet;
        }

        /// <summary>
        /// Aktualisiert die Punkte Konten nach einem Spiel
        /// </summary>
        public void UpdatePunkteKonto(bool win, bool feature)
        {
            // A winning round adds the pending win and clears it without deducting Einsatz. A
            // losing round deducts Einsatz only outside the feature.
            if (win)
            {
                punkteKonto += punkteGewinn;
                letzterPunkteGewinn = punkteGewinn;

                // Gewinn in Freespins gewinnen
                if (feature)
                {
                    punkteFreispiele += punkteGewinn;
                }
                PlayerAccount.WinTotal += punkteGewinn;
                punkteGewinn = 0;
            }
            else
            {
                if (!feature)
                    punkteKonto -= Einsatz;

                letzterPunkteGewinn = 0;

                if (!feature)
                    PlayerAccount.PayedTotal += Einsatz;
            }
            // The account balance is written back after every round, win or loss.
            PlayerAccount.Instance.Punktekonto = punkteKonto;
        }

        /// <summary>
        /// Aktualisiert den Einsatz falls das Punktekonto kleiner ist als der Einsatz
        /// </summary>
        /// <returns>true, falls der Einsatz > als der Kontostand</returns>
        public bool UpdateEinsatz()
        {
            var result = punkteKonto - Einsatz < 0;
            if (result)
            {
                // Integer division truncates before Math.Round, so the bet drops to a multiple of
                // 40 and never below minBet. For example, 130 gives 3, then 120, and 30 gives 40.
                Einsatz = Math.Max((int)Math.Round((double)(punkteKonto / minBet)) * minBet, minBet);
            }
            return result;
        }

        /// <summary>
        /// Updates the punkte gewinn.
        /// </summary>
        /// <param name="value">The value.</param>
        public void UpdatePunkteGewinn(int value)
        {
            punkteGewinn = value;
        }

        /// <summary>
        /// Refills the account.
        /// </summary>
        public void Refill(int amount)
        {
            punkteKonto += amount;

            UpdateEinsatz();

            PlayerAccount.Instance.Punktekonto = punkteKonto;
            PlayerAccount.Instance.Einsatz = Einsatz;
        }

        /// <summary>
        /// Returns a value indicating how much play gambles the player can do.
        /// We assume here the points can only be doubled.
        /// </summary>
        /// <param name="punkte"></param>
        /// <returns></returns>
        public int GetGambleTime(int punkte)
        {
            int result = 0;

            // This counts doublings until the value reaches GambleLimit. For example, 1000 becomes
            // 2000, 4000, 8000, 16000, giving 4. Zero, negative values or values of 14000 and up
            // give 0.
            while (punkte > 0 && punkte < GambleLimit)
            {
                punkte += punkte;
                result++;
            }

            return result;
        }

        /// <summary>
        /// Updates the freispiele.
        /// </summary>
        /// <param name="value">The value.</param>
        public void UpdateFreispiele(int value)
        {
            freispiele += value;
        }

        /// <summary>
        /// Setzt die Freispiele auf 0.
        /// </summary>
        public void ResetFreispiele()
        {
            freispiele = 0;
            punkteFreispiele = 0;
            FreispieleTotal = 0;
        }

        public void SyncWithAccount()
        {
            PunkteKonto = PlayerAccount.Instance.Punktekonto;
            // Einsatz is taken from the account as it is, without checking it against MaxBet or
            // the balance.
            Einsatz = PlayerAccount.Instance.Einsatz;
        }

        public void SyncToAccount()
        {
            PlayerAccount.Instance.Punktekonto = PunkteKonto;
            PlayerAccount.Instance.Einsatz = Einsatz;
        }
    }
}
