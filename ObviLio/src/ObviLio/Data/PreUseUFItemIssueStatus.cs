namespace ObviLio.Data {

    #region PreUseUFItemIssueStatus
    /// <summary>
    /// State of an issue: Open is inserted on save, Rejected (an existing issue being edited) is updated.
    /// </summary>
    public enum PreUseUFItemIssueStatus : int {
        Open = 1,
        Rejected = 2,
    }
    #endregion
}
