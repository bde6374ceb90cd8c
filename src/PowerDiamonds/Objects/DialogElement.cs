namespace PowerDiamonds.Objects
{
 /// <summary>
    /// The current active dialog element. 
    /// There is a win dialog element , an end dialog element and a credit dialog element
    /// </summary>
    public enum DialogElement
    {
        /// <summary>
        /// Win is 0, so it is the default of an unset field.
        /// </summary>
        Win,
        End,
        Credits
    }
}
