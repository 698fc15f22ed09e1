namespace ObviLio.Data {

    #region PreUseUFStatus
    /// <summary>
    /// Sync state of a reported defect: InProgress as saved, VPassApproved ready to sync.
    /// </summary>
    public enum PreUseUFStatus : int {
        InProgress = 2,
        VPassApproved = 4,
    }
    #endregion
}
