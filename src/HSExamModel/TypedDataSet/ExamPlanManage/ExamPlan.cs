/*
 * Provides a typed DataSet for exam arrangement with four tables: exam points, the schools
 * assigned to each point, exam rooms and exam seats. Two named relations link point to room on
 * ExamPointID and room to seat on UniqueExamRoomID, and ExamPointRow.GetExamRoomRows and
 * ExamRoomRow.GetExamSeatRows walk them; no relation touches ExamPointSchool. Every table sets a
 * primary key, single or composite, so adding a row with a duplicate key throws. Rows come from
 * each table's New...Row method and join the table only when its Add...Row method is called.
 */
using System;
using System.Data;

namespace HSExamModel.TypedDataSet.ExamPlanManage
{
    /// <summary>
    /// 考试安排：ExamPoint、ExamPointSchool、ExamRoom、ExamSeat
    /// </summary>
    public class ExamPlan : DataSet
    {
        public ExamPlan()
        {
            DataSetName = "ExamPlan";
            Tables.Add(new ExamPointDataTable());
            Tables.Add(new ExamPointSchoolDataTable());
            Tables.Add(new ExamRoomDataTable());
            Tables.Add(new ExamSeatDataTable());
            // Relations are added after all four tables exist, because the column properties look
            // tables up by name. Passing false for createConstraints adds no foreign-key
            // constraint, so an ExamRoom row with ExamPointID 3 can be added when no point 3
            // exists, and deleting a point leaves its rooms in place.
            Relations.Add(new DataRelation("FK_ExamPoint_ExamRoom", ExamPoint.ExamPointIDColumn, ExamRoom.ExamPointIDColumn, false));
            // Links on UniqueExamRoomID only; a seat's own ExamPointID is never compared with its
            // room's.
            Relations.Add(new DataRelation("FK_ExamRoom_ExamSeat", ExamRoom.UniqueExamRoomIDColumn, ExamSeat.UniqueExamRoomIDColumn, false));
        }

        /// <summary>
        /// Returns null rather than throwing if no table named ExamPoint exists, since casting a
        /// null lookup yields null.
        /// </summary>
        public ExamPointDataTable ExamPoint
        {
            get { return (ExamPointDataTable)Tables["ExamPoint"]; }
        }

        public ExamPointSchoolDataTable ExamPointSchool
        {
            get { return (ExamPointSchoolDataTable)Tables["ExamPointSchool"]; }
        }

        public ExamRoomDataTable ExamRoom
        {
            get { return (ExamRoomDataTable)Tables["ExamRoom"]; }
        }

        public ExamSeatDataTable ExamSeat
        {
            get { return (ExamSeatDataTable)Tables["ExamSeat"]; }
        }

        #region ExamPoint
        public class ExamPointDataTable : TypedTableBase<ExamPointRow>
        {
            public ExamPointDataTable()
            {
                TableName = "ExamPoint";
                // A byte column, so point ids run from 0 to 255.
                Columns.Add("ExamPointID", typeof(byte));
                Columns.Add("OrgId", typeof(int));
                Columns.Add("ExamRoomSum", typeof(int));
                // Set after the columns exist and looked up by name, which makes ExamPointID
                // unique and non-null.
                PrimaryKey = new[] { Columns["ExamPointID"] };
            }

            public DataColumn ExamPointIDColumn { get { return Columns["ExamPointID"]; } }
            public DataColumn OrgIdColumn { get { return Columns["OrgId"]; } }
            public DataColumn ExamRoomSumColumn { get { return Columns["ExamRoomSum"]; } }

            public int Count
            {
                get { return Rows.Count; }
            }

            public ExamPointRow this[int index]
            {
                get { return (ExamPointRow)Rows[index]; }
            }

            public ExamPointRow NewExamPointRow()
            {
                return (ExamPointRow)NewRow();
            }

            public void AddExamPointRow(ExamPointRow row)
            {
                Rows.Add(row);
            }

            /// <summary>
            /// Rows.Find relies on the primary key set in the constructor and returns null when no
            /// row has the id; the byte argument matches the byte key column, so
            /// FindByExamPointID(5) finds the point whose ExamPointID is 5.
            /// </summary>
            public ExamPointRow FindByExamPointID(byte examPointID)
            {
                return (ExamPointRow)Rows.Find(examPointID);
            }

            protected override Type GetRowType()
            {
                return typeof(ExamPointRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ExamPointRow(builder);
            }
        }

        public class ExamPointRow : DataRow
        {
            internal ExamPointRow(DataRowBuilder builder) : base(builder)
            {
            }

            public byte ExamPointID
            {
                get { return RowValue.Get<byte>(this, "ExamPointID"); }
                set { this["ExamPointID"] = value; }
            }

            public int OrgId
            {
                get { return RowValue.Get<int>(this, "OrgId"); }
                set { this["OrgId"] = value; }
            }

            /// <summary>
            /// ExamRoomSum is stored on its own and is not recomputed from the rooms the relation
            /// returns.
            /// </summary>
            public int ExamRoomSum
            {
                get { return RowValue.Get<int>(this, "ExamRoomSum"); }
                set { this["ExamRoomSum"] = value; }
            }

            /// <summary>
            /// 考点的考场
            /// </summary>
            public ExamRoomRow[] GetExamRoomRows()
            {
                // The relation is fetched from ChildRelations by the name used in the ExamPlan
                // constructor; the result holds the rooms whose ExamPointID equals this point's,
                // or is empty when there are none.
                return (ExamRoomRow[])GetChildRows(Table.ChildRelations["FK_ExamPoint_ExamRoom"]);
            }
        }
        #endregion

        #region ExamPointSchool
        public class ExamPointSchoolDataTable : TypedTableBase<ExamPointSchoolRow>
        {
            public ExamPointSchoolDataTable()
            {
                TableName = "ExamPointSchool";
                // A byte like ExamPoint.ExamPointID, but no relation ties these two tables.
                Columns.Add("ExamPointID", typeof(byte));
                Columns.Add("OrgId", typeof(int));
                // A composite key: one point may list many schools and one school may appear under
                // several points, but a given pair, e.g. point 1 with OrgId 11, can appear only
                // once.
                PrimaryKey = new[] { Columns["ExamPointID"], Columns["OrgId"] };
            }

            public DataColumn ExamPointIDColumn { get { return Columns["ExamPointID"]; } }
            public DataColumn OrgIdColumn { get { return Columns["OrgId"]; } }

            public int Count
            {
                get { return Rows.Count; }
            }

            public ExamPointSchoolRow this[int index]
            {
                get { return (ExamPointSchoolRow)Rows[index]; }
            }

            public ExamPointSchoolRow NewExamPointSchoolRow()
            {
                return (ExamPointSchoolRow)NewRow();
            }

            public void AddExamPointSchoolRow(ExamPointSchoolRow row)
            {
                Rows.Add(row);
            }

            protected override Type GetRowType()
            {
                return typeof(ExamPointSchoolRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ExamPointSchoolRow(builder);
            }
        }

        public class ExamPointSchoolRow : DataRow
        {
            internal ExamPointSchoolRow(DataRowBuilder builder) : base(builder)
            {
            }

            public byte ExamPointID
            {
                get { return RowValue.Get<byte>(this, "ExamPointID"); }
                set { this["ExamPointID"] = value; }
            }

            public int OrgId
            {
                get { return RowValue.Get<int>(this, "OrgId"); }
                set { this["OrgId"] = value; }
            }
        }
        #endregion

        #region ExamRoom
        public class ExamRoomDataTable : TypedTableBase<ExamRoomRow>
        {
            public ExamRoomDataTable()
            {
                TableName = "ExamRoom";
                Columns.Add("UniqueExamRoomID", typeof(int));
                Columns.Add("ExamPointID", typeof(byte));
                Columns.Add("ExamRoomID", typeof(byte));
                // SeatCount is a byte, which caps the stored seat count at 255.
                Columns.Add("SeatCount", typeof(byte));
                Columns.Add("ExamRoomState", typeof(byte));
                // Only UniqueExamRoomID is the key, so ExamRoomID may repeat, e.g. room 1 at point
                // 1 and room 1 at point 2, as long as their UniqueExamRoomID values differ.
                PrimaryKey = new[] { Columns["UniqueExamRoomID"] };
            }

            public DataColumn UniqueExamRoomIDColumn { get { return Columns["UniqueExamRoomID"]; } }
            public DataColumn ExamPointIDColumn { get { return Columns["ExamPointID"]; } }
            public DataColumn ExamRoomIDColumn { get { return Columns["ExamRoomID"]; } }
            public DataColumn SeatCountColumn { get { return Columns["SeatCount"]; } }
            public DataColumn ExamRoomStateColumn { get { return Columns["ExamRoomState"]; } }

            public int Count
            {
                get { return Rows.Count; }
            }

            public ExamRoomRow this[int index]
            {
                get { return (ExamRoomRow)Rows[index]; }
            }

            public ExamRoomRow NewExamRoomRow()
            {
                return (ExamRoomRow)NewRow();
            }

            public void AddExamRoomRow(ExamRoomRow row)
            {
                Rows.Add(row);
            }

            protected override Type GetRowType()
            {
                // GetChildRows builds its result array from the child table's row type, so this
                // override is what lets the ExamRoomRow[] cast in GetExamRoomRows succeed.
                return typeof(ExamRoomRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ExamRoomRow(builder);
            }
        }

        public class ExamRoomRow : DataRow
        {
            internal ExamRoomRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int UniqueExamRoomID
            {
                get { return RowValue.Get<int>(this, "UniqueExamRoomID"); }
                set { this["UniqueExamRoomID"] = value; }
            }

            public byte ExamPointID
            {
                get { return RowValue.Get<byte>(this, "ExamPointID"); }
                set { this["ExamPointID"] = value; }
            }

            public byte ExamRoomID
            {
                get { return RowValue.Get<byte>(this, "ExamRoomID"); }
                set { this["ExamRoomID"] = value; }
            }

            public byte SeatCount
            {
                get { return RowValue.Get<byte>(this, "SeatCount"); }
                set { this["SeatCount"] = value; }
            }

            public byte ExamRoomState
            {
                get { return RowValue.Get<byte>(this, "ExamRoomState"); }
                set { this["ExamRoomState"] = value; }
            }

            /// <summary>
            /// 考场的座位
            /// </summary>
            public ExamSeatRow[] GetExamSeatRows()
            {
                // Returns the seats whose UniqueExamRoomID equals this room's, through
                // FK_ExamRoom_ExamSeat; the cast depends on ExamSeatDataTable.GetRowType.
                return (ExamSeatRow[])GetChildRows(Table.ChildRelations["FK_ExamRoom_ExamSeat"]);
            }
        }
        #endregion

        #region ExamSeat
        public class ExamSeatDataTable : TypedTableBase<ExamSeatRow>
        {
            public ExamSeatDataTable()
            {
                TableName = "ExamSeat";
                Columns.Add("UniqueExamRoomID", typeof(int));
                Columns.Add("SeatNo", typeof(int));
                Columns.Add("ExamPointID", typeof(byte));
                Columns.Add("StudentId", typeof(string));
                // Seats are keyed by room and number, so SeatNo 1 may repeat across rooms but not
                // within one room; StudentId is outside the key and has no uniqueness rule here.
                PrimaryKey = new[] { Columns["UniqueExamRoomID"], Columns["SeatNo"] };
            }

            public DataColumn UniqueExamRoomIDColumn { get { return Columns["UniqueExamRoomID"]; } }
            public DataColumn SeatNoColumn { get { return Columns["SeatNo"]; } }
            public DataColumn ExamPointIDColumn { get { return Columns["ExamPointID"]; } }
            public DataColumn StudentIdColumn { get { return Columns["StudentId"]; } }

            public int Count
            {
                get { return Rows.Count; }
            }

            public ExamSeatRow this[int index]
            {
                get { return (ExamSeatRow)Rows[index]; }
            }

            /// <summary>
            /// The seat comes back detached, and it appears neither in the table nor among its
            /// room's child rows until AddExamSeatRow runs.
            /// </summary>
            public ExamSeatRow NewExamSeatRow()
            {
                return (ExamSeatRow)NewRow();
            }

            public void AddExamSeatRow(ExamSeatRow row)
            {
                // Rows.Add enforces the composite key, so a second seat with the same room and
                // number throws.
                Rows.Add(row);
            }

            protected override Type GetRowType()
            {
                return typeof(ExamSeatRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ExamSeatRow(builder);
            }
        }

        public class ExamSeatRow : DataRow
        {
            internal ExamSeatRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int UniqueExamRoomID
            {
                get { return RowValue.Get<int>(this, "UniqueExamRoomID"); }
                set { this["UniqueExamRoomID"] = value; }
            }

            public int SeatNo
            {
                get { return RowValue.Get<int>(this, "SeatNo"); }
                set { this["SeatNo"] = value; }
            }

            public byte ExamPointID
            {
                get { return RowValue.Get<byte>(this, "ExamPointID"); }
                set { this["ExamPointID"] = value; }
            }

            public string StudentId
            {
                get { return RowValue.Get<string>(this, "StudentId"); }
                set { this["StudentId"] = value; }
            }
        }
        #endregion
    }
}
