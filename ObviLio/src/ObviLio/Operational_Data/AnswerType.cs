namespace ObviLio.Operational_Data {

    #region AnswerType
    /// <summary>
    /// Answer given to a check item.
    /// </summary>
    public enum AnswerType : int {
        PASS = 1,
        /// <summary>
        /// FAIL is zero, so an unset or default answer reads as FAIL.
        /// </summary>
        FAIL = 0,
        NA = 2,
    }
    #endregion
}
