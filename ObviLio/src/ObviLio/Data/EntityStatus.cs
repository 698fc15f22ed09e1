namespace ObviLio.Data {

    #region EntityStatus
    /// <summary>
    /// Save state of a stored entity.
    /// </summary>
    public enum EntityStatus : int {
        /// <summary>
        /// No member is zero, so an unset status matches none.
        /// </summary>
        SAVED = 1,
        UPDATED = 2,
    }
    #endregion
}
