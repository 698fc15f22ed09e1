namespace ObviLio.Data {

    #region SyncStatus
    /// <summary>
    /// Synchronisation state of a check.
    /// </summary>
    public enum SyncStatus : int {
        /// <summary>
        /// No member is zero, so an unset status matches none.
        /// </summary>
        SYNCED = 1,
        NOT_SYNCED = 2,
        SYNC_IN_PROGRESS = 3,
        NEW_CHECK = 4,
    }
    #endregion
}
