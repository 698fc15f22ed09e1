namespace ObviLio.Data {

    #region Status
    /// <summary>
    /// State of a new form.
    /// </summary>
    public enum Status : int {
        InComplete = 1,
    }
    #endregion
}
