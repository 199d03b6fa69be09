namespace HSExamBusiness.FuncLimit
{
    /// <summary>
    /// 限制枚举
    /// Stop**代表**功能的无权限状态
    /// Allow**代表**功能的有权限状态
    /// </summary>
    public enum LimitEnums
    {
        /// <summary>
        /// 无权录入
        /// </summary>
        StopInputInfor,
        /// <summary>
        /// 有权录入
        /// </summary>
        AllowInputInfor,
        /// <summary>
        /// 无权照相
        /// </summary>
        StopPhoto,
        /// <summary>
        /// 有全权照相
        /// </summary>
        AllowPhoto,
        /// <summary>
        /// 无权访问综合素质统计
        /// </summary>
        StopAllAround,
        /// <summary>
        /// 有权访问综合素质统计
        /// </summary>
        AllowAllAround,

        /// <summary>
        /// 无权打印花名册
        /// </summary>
        StopRoster,
        /// <summary>
        /// 有权打印花名册
        /// </summary>
        AllowRoster,

        /// <summary>
        /// 无权设置区域类别
        /// </summary>
        StopAreaTypeSetting,
        /// <summary>
        /// 有权设置区域类别
        /// </summary>
        AllowAreaTypeSetting,

        /// <summary>
        /// 无权验证区域类别
        /// </summary>
        StopValidateAreaType,
        /// <summary>
        /// 有权验证区域类别
        /// </summary>
        AllowValidateAreaType
    }

    /// <summary>
    /// 功能枚举
    /// </summary>
    public enum FunctionEnums
    {
        /// <summary>
        /// 录入
        /// </summary>
        InputInfor = 1,
        /// <summary>
        /// 照相
        /// </summary>
        TakePhoto = 2,
        /// <summary>
        /// 综合素质划分统计
        /// </summary>
        AllAround = 3,
        /// <summary>
        /// 打印花名册
        /// </summary>
        Roster = 4,
        /// <summary>
        /// 区域类别设置
        /// </summary>
        SetAreaType = 5,
        /// <summary>
        /// 验证高职补招区域类别设置
        /// </summary>
        ValidateAreaType = 6
    }
}
