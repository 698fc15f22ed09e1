namespace ObviLio.Data {

    #region CheckStatus
    /// <summary>
    /// Answer given to a check item (PASS, FAIL, NODE as AnswerType) and whether the item was answered (UNANSWERED is the default AttemptStatus).
    /// </summary>
    public enum CheckStatus : int {
        FAIL = 0,
        PASS = 1,
        NODE = 2,
        UNANSWERED = 0,
        ANSWERED = 1,
    }
    #endregion
}
