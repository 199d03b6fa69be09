namespace HSExamModel
{
    /// <summary>
    /// 考场状态
    /// </summary>
    public enum ExamRoomState
    {
        /// <summary>
        /// 正常
        /// </summary>
        Normal = 0
    }
}
