namespace PowerDiamonds.Reels
{
    /// <summary>
    /// The finite state of the slot machine
    /// </summary>
    public enum SlotMachineState
    {
        /// <summary>
        /// Slot machine is ready to start
        /// </summary>
        Ready,

        /// <summary>
        /// The slot machine is starting (the reels are not moving yet)
        /// </summary>
        Starting,

        /// <summary>
        /// The slot machine is spinning
        /// </summary>
        Spinning,

        /// <summary>
        /// The slot machine has finished
        /// </summary>
        Finished,

        /// <summary>
        /// An animation is playing
        /// </summary>
        Animation,
    }
}
