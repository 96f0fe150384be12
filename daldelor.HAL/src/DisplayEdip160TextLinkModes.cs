namespace daldelor.HAL
{
    /// <summary>
    /// link modes for writing at a textline.
    /// </summary>
    public enum DisplayEdip160TextLinkModes
    {
        /// <summary>
        /// writes the value directly
        /// </summary>
        Set = 1,
        /// <summary>
        /// writes ' ' instead of requested value
        /// </summary>
        Delete = 2,
        /// <summary>
        /// writes the inverted string (black & white inverted)
        /// </summary>
        Inverse = 3,
        /// <summary>
        /// writes the defined char for replacing
        /// </summary>
        Replace = 4,
        /// <summary>
        /// writes the infernet string with defined replacement char
        /// </summary>
        InverseReplace = 5,
    }
}
