namespace ObviLio.Operational_Data {

    #region Units
    /// <summary>
    /// Units of a usage reading.
    /// </summary>
    public enum Units : int {
        /// <summary>
        /// Kms is zero, so an unset or default unit reads as Kms.
        /// </summary>
        Kms = 0,
        Miles = 1,
        Hours = 2,
    }
    #endregion
}
