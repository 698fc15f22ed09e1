namespace ObviLio.Data {

    #region PreUseCheckUserFormItemTypeEnum
    /// <summary>
    /// Kind of a check item.
    /// </summary>
    public enum PreUseCheckUserFormItemTypeEnum : int {
        Vehicle = 11,
    }
    #endregion
}
