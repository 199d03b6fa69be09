/*
 * Plain data holders for admission: a MatriculateType owns a list of Batch objects, a
 * HighSchoolMatriculateType ties a code, name and OrgId to one MatriculateType, and
 * ReverseControl, OperationHistory and AuditRecord each carry a single record. None of them has
 * behaviour beyond auto-properties.
 */
using System;
using System.Collections.Generic;

namespace HSExamModel.StudentAspirationModel
{
    /// <summary>
    /// 批次
    /// </summary>
    public class Batch
    {
        public string BatchCode { get; set; }
    }

    /// <summary>
    /// 录取方案及其批次
    /// </summary>
    public class MatriculateType
    {
        public int MatriculateTypeID { get; set; }
        /// <summary>
        /// Starts as an empty list, so a new MatriculateType can be iterated without a null check
        /// unless a caller later sets Batchs to null.
        /// </summary>
        public List<Batch> Batchs { get; set; } = new List<Batch>();
    }

    /// <summary>
    /// 高中录取方案：HighSchoolMatriculateType
    /// </summary>
    public class HighSchoolMatriculateType
    {
        public string HighSchoolMatriculateTypeCode { get; set; }
        public int OrgId { get; set; }
        public string HighSchoolMatriculateTypeName { get; set; }
        /// <summary>
        /// Stays null until assigned; nothing here creates it.
        /// </summary>
        public MatriculateType MatriculateType { get; set; }
    }

    /// <summary>
    /// 志愿修改截止控制：ReverseControl
    /// </summary>
    public class ReverseControl
    {
        public int ControlId { get; set; }
        public int BatchCode { get; set; }
        public DateTime Deadline { get; set; }
    }

    /// <summary>
    /// 操作历史：OperationHistory
    /// </summary>
    public class OperationHistory
    {
        public string StudentId { get; set; }
        public int AccountId { get; set; }
        public string OperateLog { get; set; }
        public DateTime OperateDataTime { get; set; }
        public int OperateKind { get; set; }
    }

    /// <summary>
    /// 审核记录：AuditRecord
    /// </summary>
    public class AuditRecord
    {
        public string BatchCode { get; set; }
        public int AccountId { get; set; }
        public int AuditStatus { get; set; }
        public string Desc { get; set; }
        public DateTime AuditTime { get; set; }
        public int AuditRecordType { get; set; }
    }
}
