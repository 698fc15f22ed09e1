namespace ObviLio.Data {

    #region UserFormSyncStatus
    /// <summary>
    /// Sync state given to a new form.
    /// </summary>
    public enum UserFormSyncStatus : int {
        PendingSync = 2,
    }
    #endregion
}
