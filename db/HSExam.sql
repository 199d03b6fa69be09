-- HSExam database: the tables, views and procedures the business layer uses (T-SQL, batches separated by GO)

-- Tables
CREATE TABLE Account (
    AccountId int NOT NULL PRIMARY KEY,
    FrameworkId int NOT NULL,
    UserName nvarchar(50) NOT NULL,
    Password nvarchar(50) NULL,
    Name nvarchar(50) NULL,
    MobilePhone varchar(20) NULL,
    Status tinyint NOT NULL,
    IdentifyCode varchar(20) NULL,
    OrgTypeCode smallint NULL,
    AccountType tinyint NULL,
    winno varchar(20) NULL
)
GO
CREATE TABLE AccountDetail (
    AccountId int NOT NULL PRIMARY KEY,
    UserName nvarchar(50) NOT NULL,
    Password nvarchar(50) NULL,
    Name nvarchar(50) NULL,
    FrameworkId int NULL
)
GO
CREATE TABLE AccountRole (
    AccountId int NOT NULL,
    RoleId int NOT NULL,
    PRIMARY KEY (AccountId, RoleId)
)
GO
CREATE TABLE AccountScope (
    AccountId int NOT NULL,
    ScopeId int NOT NULL,
    PRIMARY KEY (AccountId, ScopeId)
)
GO
CREATE TABLE ApplicationKind (
    AppId int NOT NULL PRIMARY KEY,
    AppName nvarchar(50) NOT NULL
)
GO
CREATE TABLE ApplicationRole (
    RoleId int NOT NULL PRIMARY KEY,
    AppId int NOT NULL,
    RoleName nvarchar(50) NOT NULL,
    OrgTypeCode smallint NOT NULL,
    RoleType tinyint NOT NULL
)
GO
CREATE TABLE AuditRecord (
    ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    BatchCode varchar(10) NULL,
    HighSchoolMatriculateTypeCode varchar(20) NULL,
    WillOrder int NULL,
    AccountId int NULL,
    AuditStatus int NULL,
    [Desc] nvarchar(500) NULL,
    AuditTime datetime NULL,
    AuditRecordType int NULL
)
GO
CREATE TABLE Batch (
    BatchCode varchar(10) NOT NULL PRIMARY KEY,
    BatchName nvarchar(50) NOT NULL
)
GO
CREATE TABLE C_CityRegion (
    RegionId int NOT NULL PRIMARY KEY,
    RegionCode varchar(20) NOT NULL,
    CodeName nvarchar(50) NOT NULL,
    ParentRegionId int NOT NULL
)
GO
CREATE TABLE C_OrgType (
    OrgTypeCode smallint NOT NULL PRIMARY KEY,
    CodeName nvarchar(50) NOT NULL
)
GO
CREATE TABLE C_SchoolingLength (
    SchoolingLengthCode int NOT NULL PRIMARY KEY
)
GO
CREATE TABLE C_SexType (
    SexTypeCode int NOT NULL PRIMARY KEY,
    CodeName nvarchar(10) NOT NULL
)
GO
CREATE TABLE C_StudentType (
    StudentTypeCode int NOT NULL PRIMARY KEY,
    CodeName nvarchar(20) NOT NULL
)
GO
CREATE TABLE C_Subject (
    SubjectId int NOT NULL PRIMARY KEY,
    CodeName nvarchar(20) NOT NULL
)
GO
CREATE TABLE CityOrg (
    OrgId int NOT NULL PRIMARY KEY,
    ParentOrgId int NULL,
    OrgName nvarchar(50) NOT NULL,
    OrgType tinyint NOT NULL,
    Status tinyint NOT NULL,
    RegionId int NOT NULL,
    SchoolingGradeId int NULL,
    Comment nvarchar(200) NULL
)
GO
CREATE TABLE Class (
    ClassId int NOT NULL PRIMARY KEY,
    GradeId int NOT NULL,
    ClassName nvarchar(50) NOT NULL,
    CLASSCODE varchar(13) NULL
)
GO
CREATE TABLE ENROLLEEGROUP (
    ENROLLEEGROUPID int NOT NULL PRIMARY KEY,
    GROUPNAME nvarchar(50) NOT NULL,
    STATUS int NOT NULL,
    REGIONID int NULL
)
GO
CREATE TABLE ENROLLERGROUP (
    ENROLLERGROUPID int NOT NULL PRIMARY KEY,
    GROUPNAME nvarchar(50) NOT NULL,
    STATUS int NOT NULL
)
GO
CREATE TABLE ExamPoint (
    ExamPointID tinyint NOT NULL PRIMARY KEY,
    OrgId int NOT NULL,
    ExamRoomSum int NOT NULL
)
GO
CREATE TABLE ExamPointSchool (
    ExamPointID tinyint NOT NULL,
    OrgId int NOT NULL,
    PRIMARY KEY (ExamPointID, OrgId)
)
GO
CREATE TABLE ExamRoom (
    UniqueExamRoomID int NOT NULL PRIMARY KEY,
    ExamPointID tinyint NOT NULL,
    ExamRoomID tinyint NOT NULL,
    SeatCount tinyint NOT NULL,
    ExamRoomState tinyint NOT NULL
)
GO
CREATE TABLE ExamSeat (
    UniqueExamRoomID int NOT NULL,
    SeatNo int NOT NULL,
    ExamPointID tinyint NOT NULL,
    StudentId varchar(32) NOT NULL,
    PRIMARY KEY (UniqueExamRoomID, SeatNo)
)
GO
CREATE TABLE FunctionLimitControl (
    LimitFuncID int NOT NULL PRIMARY KEY,
    StatusID int NOT NULL
)
GO
CREATE TABLE Grade (
    GradeId int NOT NULL PRIMARY KEY,
    SchoolId int NOT NULL,
    SchoolingGradeId int NULL
)
GO
CREATE TABLE HighSchool (
    OrgId int NOT NULL PRIMARY KEY,
    SchoolName nvarchar(50) NOT NULL,
    RegionId int NULL
)
GO
CREATE TABLE HighSchoolMatriculateType (
    HighSchoolMatriculateTypeCode varchar(20) NOT NULL PRIMARY KEY,
    OrgId int NOT NULL,
    HighSchoolMatriculateTypeName nvarchar(50) NULL,
    MatriculateTypeID int NOT NULL
)
GO
CREATE TABLE HighSchoolMatriculateTypeBatch (
    HighSchoolMatriculateTypeCode varchar(20) NOT NULL,
    BatchCode varchar(10) NOT NULL,
    PRIMARY KEY (HighSchoolMatriculateTypeCode, BatchCode)
)
GO
CREATE TABLE HighSchoolStudent (
    StudentId varchar(32) NOT NULL PRIMARY KEY,
    OrgId int NOT NULL,
    SignUpCode varchar(9) NULL,
    ArchiveCode varchar(9) NULL,
    StudentTypeCode int NULL,
    GraduateSchoolName nvarchar(50) NULL,
    RemarkLevel varchar(10) NULL,
    ISAREASTUDENT int NULL,
    VALIDATEAREATYPE int NULL
)
GO
CREATE TABLE HighSchoolStudentWill (
    StudentWillID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    StudentId varchar(32) NOT NULL,
    BatchCode varchar(10) NOT NULL,
    HighSchoolMatriculateTypeCode varchar(20) NOT NULL,
    WillOrder int NOT NULL,
    FillTime datetime NULL,
    FillUserID int NULL
)
GO
CREATE TABLE MatriculateType (
    MatriculateTypeID int NOT NULL PRIMARY KEY,
    MatriculateTypeName nvarchar(50) NOT NULL
)
GO
CREATE TABLE MinScore (
    SchoolCode varchar(20) NOT NULL,
    BatchCode varchar(10) NOT NULL,
    [Order] int NOT NULL,
    MinScore decimal(6,2) NULL,
    PRIMARY KEY (SchoolCode, BatchCode, [Order])
)
GO
CREATE TABLE OperationHistory (
    OperationHistoryId int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    StudentId varchar(32) NOT NULL,
    AccountId int NULL,
    OperateLog nvarchar(500) NULL,
    OperateDataTime datetime NULL,
    OperateKind int NULL
)
GO
CREATE TABLE OrgFramework (
    FrameworkId int NOT NULL PRIMARY KEY,
    FrameworkName nvarchar(50) NOT NULL,
    ParentFrameworkId int NOT NULL,
    OrgId int NOT NULL
)
GO
CREATE TABLE ReverseControl (
    ControlId int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    BatchCode varchar(10) NOT NULL,
    Deadline datetime NULL
)
GO
CREATE TABLE RoleRight (
    RoleId int NOT NULL,
    RightId int NOT NULL,
    PRIMARY KEY (RoleId, RightId)
)
GO
CREATE TABLE School (
    OrgId int NOT NULL PRIMARY KEY,
    InnerSchoolCode int NOT NULL,
    SchoolName nvarchar(50) NOT NULL
)
GO
CREATE TABLE SchoolingGrade (
    SchoolingGradeId int NOT NULL PRIMARY KEY,
    SchoolingLengthCode int NOT NULL,
    No int NOT NULL,
    GradeName nvarchar(20) NOT NULL
)
GO
CREATE TABLE SchoolOrder (
    OrgId int NOT NULL PRIMARY KEY,
    OrderNum int NULL
)
GO
CREATE TABLE SCHOOLRECRUITTYPEPLAN (
    ORGID int NOT NULL,
    RECRUITTYPECODE int NOT NULL,
    PLANNUM int NULL,
    PRIMARY KEY (ORGID, RECRUITTYPECODE)
)
GO
CREATE TABLE SchoolScholingLength (
    OrgId int NOT NULL,
    SchoolingLengthCode int NOT NULL,
    ENROLLEEGROUPID int NULL,
    ENROLLERGROUPID int NULL,
    PRIMARY KEY (OrgId, SchoolingLengthCode)
)
GO
CREATE TABLE Student (
    StudentId varchar(32) NOT NULL PRIMARY KEY,
    ClassId int NULL,
    StudentCode varchar(16) NULL,
    StudentName nvarchar(20) NOT NULL,
    SexTypeCode int NULL,
    Birthday datetime NULL,
    CorrespondAddress nvarchar(100) NULL,
    Nation nvarchar(20) NULL,
    Photo image NULL
)
GO
CREATE TABLE StudentExamResult (
    StudentId varchar(32) NOT NULL,
    SubjectId int NOT NULL,
    ExamResult varchar(10) NULL,
    ExamScore decimal(6,2) NULL,
    PRIMARY KEY (StudentId, SubjectId)
)
GO
CREATE TABLE StudentExamResultSummary (
    StudentId varchar(32) NOT NULL PRIMARY KEY,
    ChineseResult varchar(10) NULL,
    Chinese decimal(6,2) NULL,
    ArithResult varchar(10) NULL,
    Arith decimal(6,2) NULL,
    EnglishResult varchar(10) NULL,
    English decimal(6,2) NULL,
    PhysicsResult varchar(10) NULL,
    Physics decimal(6,2) NULL,
    ChemistryResult varchar(10) NULL,
    Chemistry decimal(6,2) NULL,
    SynthetizeResult varchar(10) NULL,
    Synthetize decimal(6,2) NULL,
    SumScoreResult varchar(10) NULL,
    SumScore decimal(6,2) NULL,
    PhysicalEducation decimal(6,2) NULL,
    AddingScore decimal(6,2) NULL,
    CombinedScoreResult varchar(10) NULL,
    CombinedScore decimal(6,2) NULL,
    PhysicsExperimentResult varchar(10) NULL,
    ChemistryExperimentResult varchar(10) NULL,
    InformationTechnique varchar(10) NULL,
    SynthetizeEducation varchar(10) NULL,
    SubjectOrderScore decimal(18,2) NULL
)
GO
CREATE TABLE StudentFamilyMember (
    FamilyMemberId int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    StudentId varchar(32) NOT NULL,
    MemberName nvarchar(20) NULL,
    ContactTel varchar(20) NULL,
    HouseholdAddress nvarchar(100) NULL,
    UnitName nvarchar(50) NULL
)
GO
CREATE TABLE StudentResume (
    ResumeId int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    StudentId varchar(32) NOT NULL,
    StartDate datetime NULL
)
GO
CREATE TABLE StudentScore (
    StudentId varchar(32) NOT NULL PRIMARY KEY,
    SumScore decimal(6,2) NULL
)
GO
CREATE TABLE STUDENTWILL (
    STUDENTID varchar(32) NOT NULL,
    ORGID int NOT NULL,
    RECRUITTYPECODE int NOT NULL,
    STATUS int NOT NULL,
    PRIMARY KEY (STUDENTID, ORGID)
)
GO
CREATE TABLE StudentWillContent (
    StudentId varchar(32) NOT NULL PRIMARY KEY
)
GO
CREATE TABLE STUDENTWILLSYMBOL (
    STUDENTID varchar(32) NOT NULL PRIMARY KEY
)
GO
CREATE TABLE VocationalWill (
    ArchiveCode varchar(9) NOT NULL,
    Sort int NOT NULL,
    StudentName nvarchar(20) NULL,
    GraduateSchoolName nvarchar(50) NULL,
    SchoolName nvarchar(50) NULL,
    PRIMARY KEY (ArchiveCode, Sort)
)
GO
CREATE TABLE WillPick (
    StudentWillID int NOT NULL PRIMARY KEY,
    HighSchoolMatriculateTypeCode varchar(20) NULL,
    Status int NOT NULL,
    AccountId int NULL,
    WillPickTypeID int NULL,
    Memo nvarchar(200) NULL,
    PickNo varchar(10) NULL
)
GO

-- Views
CREATE VIEW V_EducationRoster AS
SELECT H.StudentId, H.OrgId, S.ClassId, H.SignUpCode, H.ArchiveCode, S.StudentName
FROM HighSchoolStudent H
JOIN Student S ON S.StudentId = H.StudentId
GO
CREATE VIEW V_EducationRosterByPhoto AS
SELECT H.StudentId, H.OrgId, S.ClassId, H.SignUpCode, H.ArchiveCode, S.StudentName, S.Photo
FROM HighSchoolStudent H
JOIN Student S ON S.StudentId = H.StudentId
GO
CREATE VIEW V_EXAMPLANARRANGE AS
SELECT S.ExamPointID AS EXAMPOINTID, R.ExamRoomID AS EXAMROOM, S.SeatNo AS SEATNO, H.OrgId AS ORGID, H.ArchiveCode, T.StudentName
FROM ExamSeat S
JOIN ExamRoom R ON R.UniqueExamRoomID = S.UniqueExamRoomID
JOIN HighSchoolStudent H ON H.StudentId = S.StudentId
JOIN Student T ON T.StudentId = S.StudentId
GO
CREATE VIEW V_EXAMWARRANTDATA AS
SELECT S.ExamPointID, R.ExamRoomID, S.SeatNo, H.ArchiveCode, H.SignUpCode, H.OrgId, T.ClassId, C.ClassName, T.StudentName,
    X.CodeName AS SexType, Y.CodeName AS StudentType, O.SchoolName, P.SchoolName AS ExamPointName
FROM HighSchoolStudent H
JOIN Student T ON T.StudentId = H.StudentId
LEFT JOIN Class C ON C.ClassId = T.ClassId
LEFT JOIN C_SexType X ON X.SexTypeCode = T.SexTypeCode
LEFT JOIN C_StudentType Y ON Y.StudentTypeCode = H.StudentTypeCode
LEFT JOIN School O ON O.OrgId = H.OrgId
LEFT JOIN ExamSeat S ON S.StudentId = H.StudentId
LEFT JOIN ExamRoom R ON R.UniqueExamRoomID = S.UniqueExamRoomID
LEFT JOIN ExamPoint E ON E.ExamPointID = S.ExamPointID
LEFT JOIN School P ON P.OrgId = E.OrgId
GO
CREATE VIEW V_EXPORT_SCHOOLDOWNLOAD AS
SELECT W.STATUS AS MATRISTATUS, W.ORGID AS MATRISCHOOLID, H.ArchiveCode, S.StudentName,
    -E.SumScore AS SORTSCORE1, -E.CombinedScore AS SORTSCORE2, H.RemarkLevel AS SORTSCORE3, -E.SubjectOrderScore AS SORTSCORE4
FROM STUDENTWILL W
JOIN HighSchoolStudent H ON H.StudentId = W.STUDENTID
JOIN Student S ON S.StudentId = W.STUDENTID
LEFT JOIN StudentExamResultSummary E ON E.StudentId = W.STUDENTID
GO
CREATE VIEW V_HighSchoolStudentForSchool AS
SELECT H.StudentId, H.OrgId, O.InnerSchoolCode, O.SchoolName, H.SignUpCode, S.StudentName
FROM HighSchoolStudent H
JOIN Student S ON S.StudentId = H.StudentId
LEFT JOIN School O ON O.OrgId = H.OrgId
GO
CREATE VIEW V_HSEXAMINEE AS
SELECT H.StudentId, H.OrgId, S.ClassId, H.SignUpCode, S.StudentName, CASE WHEN S.Photo IS NULL THEN 0 ELSE 1 END AS isphoto
FROM HighSchoolStudent H
JOIN Student S ON S.StudentId = H.StudentId
GO
CREATE VIEW V_INNERMATRI_MATRILIST AS
SELECT W.STATUS AS RECRUITSTATUS, W.RECRUITTYPECODE, H.OrgId AS ORGID, W.ORGID AS INPUTORGID, H.ArchiveCode, S.StudentName,
    -E.SumScore AS SORTSCORE1, -E.CombinedScore AS SORTSCORE2, H.RemarkLevel AS SORTSCORE3, -E.SubjectOrderScore AS SORTSCORE4
FROM STUDENTWILL W
JOIN HighSchoolStudent H ON H.StudentId = W.STUDENTID
JOIN Student S ON S.StudentId = W.STUDENTID
LEFT JOIN StudentExamResultSummary E ON E.StudentId = W.STUDENTID
GO
CREATE VIEW V_INNERMATRI_STUDENTLIST AS
SELECT W.STATUS AS RECRUITSTATUS, W.RECRUITTYPECODE, H.OrgId AS ORGID, W.ORGID AS INPUTORGID, H.ArchiveCode, S.StudentName,
    -E.SumScore AS SORTSCORE1, -E.CombinedScore AS SORTSCORE2, H.RemarkLevel AS SORTSCORE3, -E.SubjectOrderScore AS SORTSCORE4
FROM STUDENTWILL W
JOIN HighSchoolStudent H ON H.StudentId = W.STUDENTID
JOIN Student S ON S.StudentId = W.STUDENTID
LEFT JOIN StudentExamResultSummary E ON E.StudentId = W.STUDENTID
GO
CREATE VIEW V_INNERMATRI_TRACESTATUS AS
SELECT W.STUDENTID, H.ArchiveCode, S.StudentName, W.ORGID, W.RECRUITTYPECODE, W.STATUS
FROM STUDENTWILL W
JOIN HighSchoolStudent H ON H.StudentId = W.STUDENTID
JOIN Student S ON S.StudentId = W.STUDENTID
GO
CREATE VIEW V_MATRI_GROUPINGSCHOOL_REMAINDER AS
SELECT S.OrgId AS ORGID, S.SchoolName AS SCHOOLNAME, L.ENROLLEEGROUPID, L.ENROLLERGROUPID, L.SchoolingLengthCode AS SCHOOLINGLENGTHCODE
FROM School S
JOIN SchoolScholingLength L ON L.OrgId = S.OrgId
GO
CREATE VIEW V_MATRI_MAINLIST_DATA AS
SELECT W.STUDENTID, H.ArchiveCode, S.StudentName, W.RECRUITTYPECODE, W.ORGID AS WILLSCHOOLID, H.ISAREASTUDENT,
    -E.SumScore AS SORTSUMSCORE, -E.CombinedScore AS SORTCOMBINEDSCORE, H.RemarkLevel AS SORTREMARKSCORE, -E.SubjectOrderScore AS SORTSUBJECTORDERSCORE
FROM STUDENTWILL W
JOIN HighSchoolStudent H ON H.StudentId = W.STUDENTID
JOIN Student S ON S.StudentId = W.STUDENTID
LEFT JOIN StudentExamResultSummary E ON E.StudentId = W.STUDENTID
GO
CREATE VIEW V_MATRI_MAINLIST_FINALDATA AS
SELECT W.STUDENTID, H.ArchiveCode, S.StudentName, W.RECRUITTYPECODE, W.ORGID AS WILLSCHOOLID, H.ISAREASTUDENT, W.STATUS AS RECRUITSTATUS,
    -E.SumScore AS SORTSUMSCORE, -E.CombinedScore AS SORTCOMBINEDSCORE, H.RemarkLevel AS SORTREMARKSCORE, -E.SubjectOrderScore AS SORTSUBJECTORDERSCORE
FROM STUDENTWILL W
JOIN HighSchoolStudent H ON H.StudentId = W.STUDENTID
JOIN Student S ON S.StudentId = W.STUDENTID
LEFT JOIN StudentExamResultSummary E ON E.StudentId = W.STUDENTID
GO
CREATE VIEW V_MATRI_MAINLIST_FINALDATA_ALLSTUDENTINFO AS
SELECT W.STUDENTID, H.ArchiveCode, H.SignUpCode, S.StudentName, X.CodeName AS Sex, H.GraduateSchoolName, E.SumScore, E.CombinedScoreResult,
    W.RECRUITTYPECODE, W.ORGID AS WILLSCHOOLID, H.ISAREASTUDENT, W.STATUS AS RECRUITSTATUS,
    -E.SumScore AS SORTSUMSCORE, -E.CombinedScore AS SORTCOMBINEDSCORE, H.RemarkLevel AS SORTREMARKSCORE, -E.SubjectOrderScore AS SORTSUBJECTORDERSCORE
FROM STUDENTWILL W
JOIN HighSchoolStudent H ON H.StudentId = W.STUDENTID
JOIN Student S ON S.StudentId = W.STUDENTID
LEFT JOIN C_SexType X ON X.SexTypeCode = S.SexTypeCode
LEFT JOIN StudentExamResultSummary E ON E.StudentId = W.STUDENTID
GO
CREATE VIEW V_MATRI_QUOTA_MAINLIST AS
SELECT R.ENROLLERGROUPID, R.GROUPNAME AS ENROLLERGROUPNAME, E.ENROLLEEGROUPID, E.GROUPNAME AS ENROLLEEGROUPNAME, E.REGIONID
FROM ENROLLERGROUP R
CROSS JOIN ENROLLEEGROUP E
GO
CREATE VIEW V_MATRI_SEARCH_STUDENT AS
SELECT H.StudentId, H.OrgId, H.SignUpCode, H.ArchiveCode AS ARCHIVECODE, S.StudentName AS STUDENTNAME
FROM HighSchoolStudent H
JOIN Student S ON S.StudentId = H.StudentId
GO
CREATE VIEW V_SCHOOLORG AS
SELECT C.ClassId AS CLASSID, C.ClassName AS CLASSNAME, G.SchoolId AS ORGID, S.SchoolingLengthCode AS SCHOOLINGLENGTHGRADE, S.No AS GRADENO
FROM Class C
JOIN Grade G ON G.GradeId = C.GradeId
JOIN SchoolingGrade S ON S.SchoolingGradeId = G.SchoolingGradeId
GO
CREATE VIEW V_UNARRANGEEXAMSTUDENT AS
SELECT H.StudentId, H.OrgId AS ORGID, H.SignUpCode, S.StudentName, O.SchoolName
FROM HighSchoolStudent H
JOIN Student S ON S.StudentId = H.StudentId
LEFT JOIN School O ON O.OrgId = H.OrgId
WHERE H.StudentId NOT IN (SELECT StudentId FROM ExamSeat)
GO

-- Procedures
CREATE PROCEDURE ehsMakeStudentEvaluate2
    @ArchiveCode varchar(9) = '',
    @StudentId varchar(32) = ''
AS
BEGIN
    IF @StudentId = ''
        SELECT @StudentId = StudentId FROM HighSchoolStudent WHERE ArchiveCode = @ArchiveCode
    UPDATE StudentExamResultSummary
    SET SubjectOrderScore = ISNULL(SumScore, 0) * 1000000 + ISNULL(Chinese, 0) * 1000 + ISNULL(Arith, 0)
    WHERE StudentId = @StudentId
END
GO
CREATE PROCEDURE Luqu_ExportAll
    @ZoneCode varchar(10) = '0',
    @HighSchoolMatriculateTypeCode varchar(20) = '',
    @HighSchoolWillCode varchar(20) = '',
    @ArchiveCode varchar(2000) = '',
    @Status varchar(10) = '',
    @MinScoreLevel varchar(10) = ''
AS
BEGIN
    SELECT ISNULL(W.Status, 0) AS Status, F.StudentWillID, F.StudentId, F.HighSchoolMatriculateTypeCode, T.HighSchoolMatriculateTypeName, F.BatchCode, F.WillOrder,
        A.StudentName, X.CodeName AS Sex, C.SignUpCode, C.ArchiveCode, C.GraduateSchoolName, A.CorrespondAddress, E.SumScore, E.CombinedScoreResult, W.AccountId, W.Memo
    FROM HighSchoolStudentWill F
    JOIN Student A ON A.StudentId = F.StudentId
    JOIN HighSchoolStudent C ON C.StudentId = F.StudentId
    LEFT JOIN C_SexType X ON X.SexTypeCode = A.SexTypeCode
    LEFT JOIN StudentExamResultSummary E ON E.StudentId = F.StudentId
    LEFT JOIN WillPick W ON W.StudentWillID = F.StudentWillID
    LEFT JOIN HighSchoolMatriculateType T ON T.HighSchoolMatriculateTypeCode = F.HighSchoolMatriculateTypeCode
    WHERE (@ZoneCode IN ('', '0') OR C.SignUpCode LIKE @ZoneCode + '%')
        AND (@HighSchoolMatriculateTypeCode = '' OR W.HighSchoolMatriculateTypeCode = @HighSchoolMatriculateTypeCode)
        AND (@HighSchoolWillCode = '' OR F.HighSchoolMatriculateTypeCode = @HighSchoolWillCode)
        AND (@ArchiveCode = '' OR ',' + @ArchiveCode + ',' LIKE '%,' + C.ArchiveCode + ',%')
        AND (@Status = '' OR ISNULL(W.Status, 0) = CAST(@Status AS int))
        AND (@MinScoreLevel = '' OR (CHARINDEX('+', @MinScoreLevel) > 0 AND E.CombinedScoreResult <= @MinScoreLevel AND E.CombinedScoreResult <> LEFT(@MinScoreLevel, 1))
            OR (CHARINDEX('+', @MinScoreLevel) = 0 AND E.CombinedScoreResult <= @MinScoreLevel + '+'))
    ORDER BY E.SubjectOrderScore DESC
END
GO
CREATE PROCEDURE Luqu_GetAuditListByTypeId
    @TypeId int,
    @HighSchoolMatriculateTypeCode varchar(20) = ''
AS
BEGIN
    SELECT W.Status, F.StudentWillID, F.StudentId, F.HighSchoolMatriculateTypeCode, F.BatchCode, F.WillOrder, A.StudentName, C.SignUpCode, C.ArchiveCode,
        E.SumScore, E.CombinedScoreResult, W.AccountId, W.WillPickTypeID, W.Memo
    FROM WillPick W
    JOIN HighSchoolStudentWill F ON F.StudentWillID = W.StudentWillID
    JOIN Student A ON A.StudentId = F.StudentId
    JOIN HighSchoolStudent C ON C.StudentId = F.StudentId
    LEFT JOIN StudentExamResultSummary E ON E.StudentId = F.StudentId
    WHERE W.WillPickTypeID = @TypeId AND W.Status = 2
        AND (@HighSchoolMatriculateTypeCode = '' OR F.HighSchoolMatriculateTypeCode = @HighSchoolMatriculateTypeCode)
    ORDER BY E.SubjectOrderScore DESC
END
GO
CREATE PROCEDURE Luqu_GetAuditWillListByPickNo
    @PickNo varchar(10),
    @Status int
AS
BEGIN
    SELECT W.Status, F.StudentWillID, F.StudentId, F.HighSchoolMatriculateTypeCode, F.BatchCode, F.WillOrder, A.StudentName, C.SignUpCode, C.ArchiveCode,
        E.SumScore, E.CombinedScoreResult, W.AccountId, W.WillPickTypeID, W.Memo
    FROM WillPick W
    JOIN HighSchoolStudentWill F ON F.StudentWillID = W.StudentWillID
    JOIN Student A ON A.StudentId = F.StudentId
    JOIN HighSchoolStudent C ON C.StudentId = F.StudentId
    LEFT JOIN StudentExamResultSummary E ON E.StudentId = F.StudentId
    WHERE W.PickNo = @PickNo AND W.Status = @Status
    ORDER BY E.SubjectOrderScore DESC
END
GO
CREATE PROCEDURE Luqu_GetMyPickList
    @AccountId int,
    @TypeId int
AS
BEGIN
    SELECT W.Status, F.StudentWillID, F.StudentId, F.HighSchoolMatriculateTypeCode, F.BatchCode, F.WillOrder, A.StudentName, C.SignUpCode, C.ArchiveCode,
        E.SumScore, E.CombinedScoreResult, W.AccountId, W.WillPickTypeID, W.Memo
    FROM WillPick W
    JOIN HighSchoolStudentWill F ON F.StudentWillID = W.StudentWillID
    JOIN Student A ON A.StudentId = F.StudentId
    JOIN HighSchoolStudent C ON C.StudentId = F.StudentId
    LEFT JOIN StudentExamResultSummary E ON E.StudentId = F.StudentId
    WHERE W.AccountId = @AccountId AND W.WillPickTypeID = @TypeId
    ORDER BY E.SubjectOrderScore DESC
END
GO
CREATE PROCEDURE Luqu_GetPickUpList
AS
BEGIN
    -- the students already picked
    SELECT W.Status, F.StudentWillID, F.StudentId, F.HighSchoolMatriculateTypeCode, T.HighSchoolMatriculateTypeName, F.BatchCode, B.BatchName, F.WillOrder,
        A.StudentName, C.SignUpCode, C.ArchiveCode, E.SumScore, E.CombinedScoreResult, W.AccountId, W.WillPickTypeID, W.PickNo
    FROM WillPick W
    JOIN HighSchoolStudentWill F ON F.StudentWillID = W.StudentWillID
    JOIN Student A ON A.StudentId = F.StudentId
    JOIN HighSchoolStudent C ON C.StudentId = F.StudentId
    LEFT JOIN StudentExamResultSummary E ON E.StudentId = F.StudentId
    LEFT JOIN HighSchoolMatriculateType T ON T.HighSchoolMatriculateTypeCode = F.HighSchoolMatriculateTypeCode
    LEFT JOIN Batch B ON B.BatchCode = F.BatchCode
    WHERE W.Status <> 0
    ORDER BY F.HighSchoolMatriculateTypeCode, E.SubjectOrderScore DESC
END
GO
CREATE PROCEDURE Luqu_GetRevocationPickWill
    @ArchiveCode varchar(9) = '',
    @StudentName nvarchar(20) = ''
AS
BEGIN
    SELECT W.Status, F.StudentWillID, F.StudentId, F.HighSchoolMatriculateTypeCode, F.BatchCode, F.WillOrder, A.StudentName, C.SignUpCode, C.ArchiveCode, W.Memo
    FROM WillPick W
    JOIN HighSchoolStudentWill F ON F.StudentWillID = W.StudentWillID
    JOIN Student A ON A.StudentId = F.StudentId
    JOIN HighSchoolStudent C ON C.StudentId = F.StudentId
    WHERE W.Status = 4
        AND (@ArchiveCode = '' OR C.ArchiveCode = @ArchiveCode)
        AND (@StudentName = '' OR A.StudentName LIKE '%' + @StudentName + '%')
    ORDER BY C.ArchiveCode
END
GO
CREATE PROCEDURE Luqu_GetSchoolExport
    @MatriculateTypeCode varchar(20),
    @PickNo varchar(10) = '',
    @IsExport int = 0
AS
BEGIN
    SELECT W.Status, F.StudentWillID, F.StudentId, F.HighSchoolMatriculateTypeCode, F.BatchCode, F.WillOrder, A.StudentName, X.CodeName AS Sex,
        C.SignUpCode, C.ArchiveCode, C.GraduateSchoolName, A.CorrespondAddress, E.SumScore, E.CombinedScoreResult
    FROM WillPick W
    JOIN HighSchoolStudentWill F ON F.StudentWillID = W.StudentWillID
    JOIN Student A ON A.StudentId = F.StudentId
    JOIN HighSchoolStudent C ON C.StudentId = F.StudentId
    LEFT JOIN C_SexType X ON X.SexTypeCode = A.SexTypeCode
    LEFT JOIN StudentExamResultSummary E ON E.StudentId = F.StudentId
    WHERE F.HighSchoolMatriculateTypeCode = @MatriculateTypeCode AND (@PickNo = '' OR W.PickNo = @PickNo)
        AND W.Status <> 0 AND (@IsExport = 0 OR W.Status = 5)
    ORDER BY E.SubjectOrderScore DESC
END
GO
CREATE PROCEDURE Luqu_GetStudentFillWill
    @StudentId varchar(32)
AS
BEGIN
    SELECT F.StudentWillID, F.BatchCode, B.BatchName, F.HighSchoolMatriculateTypeCode, T.HighSchoolMatriculateTypeName, F.WillOrder, ISNULL(W.Status, 0) AS Status
    FROM HighSchoolStudentWill F
    LEFT JOIN Batch B ON B.BatchCode = F.BatchCode
    LEFT JOIN HighSchoolMatriculateType T ON T.HighSchoolMatriculateTypeCode = F.HighSchoolMatriculateTypeCode
    LEFT JOIN WillPick W ON W.StudentWillID = F.StudentWillID
    WHERE F.StudentId = @StudentId
    ORDER BY F.BatchCode, F.WillOrder
END
GO
CREATE PROCEDURE Luqu_GetStudentWill
    @ZoneCode varchar(10) = '0',
    @MatriculateTypeCode varchar(20) = '',
    @BatchCode varchar(10) = '',
    @Order varchar(10) = '',
    @MinScoreLevel varchar(10) = ''
AS
BEGIN
    -- the unpicked students of a batch and will order: what WillHelper.GetStudentWillPick gives with status "1"
    SELECT ISNULL(G.Status, 0) AS Status, F.StudentWillID, A.StudentId, F.HighSchoolMatriculateTypeCode, StudentName, B.CodeName AS Sex, D.CodeName AS StudentType, ArchiveCode,
        ChineseResult, Chinese, ArithResult, Arith, EnglishResult, English, PhysicsResult, Physics, ChemistryResult, Chemistry, SynthetizeResult, Synthetize, SumScoreResult, SumScore, PhysicalEducation,
        AddingScore, CombinedScoreResult, CombinedScore, PhysicsExperimentResult, ChemistryExperimentResult, InformationTechnique, SynthetizeEducation, G.AccountId, G.WillPickTypeID
    FROM Student A
    LEFT JOIN C_SexType B ON A.SexTypeCode = B.SexTypeCode
    LEFT JOIN HighSchoolStudent C ON A.StudentId = C.StudentId
    LEFT JOIN C_StudentType D ON C.StudentTypeCode = D.StudentTypeCode
    LEFT JOIN StudentExamResultSummary E ON A.StudentId = E.StudentId
    LEFT JOIN HighSchoolStudentWill F ON A.StudentId = F.StudentId
    LEFT JOIN WillPick G ON G.StudentWillID = F.StudentWillID
    WHERE F.BatchCode = @BatchCode AND F.WillOrder = @Order AND ISNULL(G.Status, 0) < 2
        AND F.StudentId NOT IN (SELECT StudentId FROM HighSchoolStudentWill WHERE StudentWillID IN (SELECT StudentWillID FROM WillPick WHERE Status <> 0))
        AND (@ZoneCode = '0' OR C.SignUpCode LIKE @ZoneCode + '%')
        AND (@MatriculateTypeCode = '' OR F.HighSchoolMatriculateTypeCode = @MatriculateTypeCode)
        AND (@MinScoreLevel = '' OR (CHARINDEX('+', @MinScoreLevel) > 0 AND E.CombinedScoreResult <= @MinScoreLevel AND E.CombinedScoreResult <> LEFT(@MinScoreLevel, 1))
            OR (CHARINDEX('+', @MinScoreLevel) = 0 AND E.CombinedScoreResult <= @MinScoreLevel + '+'))
    ORDER BY E.SubjectOrderScore DESC
END
GO
CREATE PROCEDURE Luqu_GetStudentWillByArchiveCode
    @MatriculateTypeCode varchar(20),
    @ArchiveCode varchar(2000)
AS
BEGIN
    SELECT ISNULL(W.Status, 0) AS Status, F.StudentWillID, F.StudentId, F.HighSchoolMatriculateTypeCode, F.BatchCode, F.WillOrder, A.StudentName, C.SignUpCode, C.ArchiveCode,
        E.SumScore, E.CombinedScoreResult
    FROM HighSchoolStudentWill F
    JOIN Student A ON A.StudentId = F.StudentId
    JOIN HighSchoolStudent C ON C.StudentId = F.StudentId
    LEFT JOIN StudentExamResultSummary E ON E.StudentId = F.StudentId
    LEFT JOIN WillPick W ON W.StudentWillID = F.StudentWillID
    WHERE F.HighSchoolMatriculateTypeCode = @MatriculateTypeCode AND ',' + @ArchiveCode + ',' LIKE '%,' + C.ArchiveCode + ',%'
    ORDER BY E.SubjectOrderScore DESC
END
GO
CREATE PROCEDURE Luqu_GetWillListByPickNo
    @PickNo varchar(10)
AS
BEGIN
    SELECT W.Status, F.StudentWillID, F.StudentId, F.HighSchoolMatriculateTypeCode, F.BatchCode, F.WillOrder, A.StudentName, C.SignUpCode, C.ArchiveCode,
        E.SumScore, E.CombinedScoreResult, W.AccountId, W.WillPickTypeID, W.Memo
    FROM WillPick W
    JOIN HighSchoolStudentWill F ON F.StudentWillID = W.StudentWillID
    JOIN Student A ON A.StudentId = F.StudentId
    JOIN HighSchoolStudent C ON C.StudentId = F.StudentId
    LEFT JOIN StudentExamResultSummary E ON E.StudentId = F.StudentId
    WHERE W.PickNo = @PickNo
    ORDER BY E.SubjectOrderScore DESC
END
GO
CREATE PROCEDURE Luqu_IsHaveOperator
    @PickNo varchar(10),
    @OperatorType int
AS
BEGIN
    SELECT StudentWillID FROM WillPick WHERE PickNo = @PickNo AND WillPickTypeID = @OperatorType
END
GO
CREATE PROCEDURE Luqu_Search
    @ZoneCode varchar(10) = '0',
    @HighSchoolMatriculateTypeCode varchar(20) = '',
    @HighSchoolWillCode varchar(20) = '',
    @ArchiveCode varchar(2000) = '',
    @Status varchar(10) = '',
    @MinScoreLevel varchar(10) = ''
AS
BEGIN
    SELECT ISNULL(W.Status, 0) AS Status, F.StudentWillID, F.StudentId, F.HighSchoolMatriculateTypeCode, T.HighSchoolMatriculateTypeName, F.BatchCode, F.WillOrder,
        A.StudentName, C.SignUpCode, C.ArchiveCode, E.SumScore, E.CombinedScoreResult, W.AccountId, W.Memo
    FROM HighSchoolStudentWill F
    JOIN Student A ON A.StudentId = F.StudentId
    JOIN HighSchoolStudent C ON C.StudentId = F.StudentId
    LEFT JOIN StudentExamResultSummary E ON E.StudentId = F.StudentId
    LEFT JOIN WillPick W ON W.StudentWillID = F.StudentWillID
    LEFT JOIN HighSchoolMatriculateType T ON T.HighSchoolMatriculateTypeCode = F.HighSchoolMatriculateTypeCode
    WHERE (@ZoneCode IN ('', '0') OR C.SignUpCode LIKE @ZoneCode + '%')
        AND (@HighSchoolMatriculateTypeCode = '' OR W.HighSchoolMatriculateTypeCode = @HighSchoolMatriculateTypeCode)
        AND (@HighSchoolWillCode = '' OR F.HighSchoolMatriculateTypeCode = @HighSchoolWillCode)
        AND (@ArchiveCode = '' OR ',' + @ArchiveCode + ',' LIKE '%,' + C.ArchiveCode + ',%')
        AND (@Status = '' OR ISNULL(W.Status, 0) = CAST(@Status AS int))
        AND (@MinScoreLevel = '' OR (CHARINDEX('+', @MinScoreLevel) > 0 AND E.CombinedScoreResult <= @MinScoreLevel AND E.CombinedScoreResult <> LEFT(@MinScoreLevel, 1))
            OR (CHARINDEX('+', @MinScoreLevel) = 0 AND E.CombinedScoreResult <= @MinScoreLevel + '+'))
    ORDER BY E.SubjectOrderScore DESC
END
GO
CREATE PROCEDURE Luqu_Stastic
AS
BEGIN
    SELECT F.HighSchoolMatriculateTypeCode, T.HighSchoolMatriculateTypeName, W.Status, COUNT(*) AS Total
    FROM WillPick W
    JOIN HighSchoolStudentWill F ON F.StudentWillID = W.StudentWillID
    LEFT JOIN HighSchoolMatriculateType T ON T.HighSchoolMatriculateTypeCode = F.HighSchoolMatriculateTypeCode
    GROUP BY F.HighSchoolMatriculateTypeCode, T.HighSchoolMatriculateTypeName, W.Status
    ORDER BY F.HighSchoolMatriculateTypeCode, W.Status
END
GO
CREATE PROCEDURE Luqu_StasticSchoolPick
    @HighSchoolMatriculateTypeCode varchar(20) = ''
AS
BEGIN
    SELECT T.OrgId, F.HighSchoolMatriculateTypeCode, T.HighSchoolMatriculateTypeName, COUNT(*) AS PickCount,
        SUM(CASE WHEN W.Status = 5 THEN 1 ELSE 0 END) AS AnswerCount
    FROM WillPick W
    JOIN HighSchoolStudentWill F ON F.StudentWillID = W.StudentWillID
    LEFT JOIN HighSchoolMatriculateType T ON T.HighSchoolMatriculateTypeCode = F.HighSchoolMatriculateTypeCode
    WHERE W.Status <> 0 AND (@HighSchoolMatriculateTypeCode = '' OR F.HighSchoolMatriculateTypeCode = @HighSchoolMatriculateTypeCode)
    GROUP BY T.OrgId, F.HighSchoolMatriculateTypeCode, T.HighSchoolMatriculateTypeName
    ORDER BY F.HighSchoolMatriculateTypeCode
END
GO
CREATE PROCEDURE p_DeleteAccount
    @AccountId int,
    @Result int OUTPUT
AS
BEGIN
    IF EXISTS (SELECT * FROM Account A JOIN OrgFramework F ON F.ParentFrameworkId = A.FrameworkId JOIN Account C ON C.FrameworkId = F.FrameworkId WHERE A.AccountId = @AccountId)
    BEGIN
        SET @Result = 1
        RETURN
    END
    DELETE FROM AccountRole WHERE AccountId = @AccountId
    DELETE FROM AccountScope WHERE AccountId = @AccountId
    DELETE FROM Account WHERE AccountId = @AccountId
    SET @Result = 0
END
GO
CREATE PROCEDURE p_DeleteApplicationKind
    @AppId int,
    @Result int OUTPUT
AS
BEGIN
    IF EXISTS (SELECT * FROM ApplicationRole WHERE AppId = @AppId)
    BEGIN
        SET @Result = 1
        RETURN
    END
    DELETE FROM ApplicationKind WHERE AppId = @AppId
    SET @Result = 0
END
GO
CREATE PROCEDURE p_DeleteApplicationRole
    @RoleId int,
    @Result int OUTPUT
AS
BEGIN
    IF EXISTS (SELECT * FROM AccountRole WHERE RoleId = @RoleId)
    BEGIN
        SET @Result = 1
        RETURN
    END
    DELETE FROM RoleRight WHERE RoleId = @RoleId
    DELETE FROM ApplicationRole WHERE RoleId = @RoleId
    SET @Result = 0
END
GO
CREATE PROCEDURE p_DeleteC_CityRegion
    @RegionId int,
    @Result int OUTPUT
AS
BEGIN
    IF EXISTS (SELECT * FROM C_CityRegion WHERE ParentRegionId = @RegionId) OR EXISTS (SELECT * FROM CityOrg WHERE RegionId = @RegionId)
    BEGIN
        SET @Result = 1
        RETURN
    END
    DELETE FROM C_CityRegion WHERE RegionId = @RegionId
    SET @Result = 0
END
GO
CREATE PROCEDURE p_DeleteC_OrgType
    @OrgTypeCode smallint,
    @Result int OUTPUT
AS
BEGIN
    IF EXISTS (SELECT * FROM CityOrg WHERE OrgType = @OrgTypeCode)
    BEGIN
        SET @Result = 1
        RETURN
    END
    DELETE FROM C_OrgType WHERE OrgTypeCode = @OrgTypeCode
    SET @Result = 0
END
GO
CREATE PROCEDURE p_DeleteCityOrg
    @OrgId int,
    @Result int OUTPUT
AS
BEGIN
    IF EXISTS (SELECT * FROM CityOrg WHERE ParentOrgId = @OrgId) OR EXISTS (SELECT * FROM OrgFramework WHERE OrgId = @OrgId)
    BEGIN
        SET @Result = 1
        RETURN
    END
    DELETE FROM CityOrg WHERE OrgId = @OrgId
    SET @Result = 0
END
GO
CREATE PROCEDURE p_FindAccountByAccountId
    @AccountId int
AS
BEGIN
    SELECT * FROM Account WHERE AccountId = @AccountId
END
GO
CREATE PROCEDURE p_FindApplicationKindByAppId
    @AppId int
AS
BEGIN
    SELECT * FROM ApplicationKind WHERE AppId = @AppId
END
GO
CREATE PROCEDURE p_FindApplicationRoleByRoleId
    @RoleId int
AS
BEGIN
    SELECT * FROM ApplicationRole WHERE RoleId = @RoleId
END
GO
CREATE PROCEDURE p_FindC_CityRegionByRegionId
    @RegionId int
AS
BEGIN
    SELECT * FROM C_CityRegion WHERE RegionId = @RegionId
END
GO
CREATE PROCEDURE p_FindC_OrgTypeByOrgTypeCode
    @OrgTypeCode smallint
AS
BEGIN
    SELECT * FROM C_OrgType WHERE OrgTypeCode = @OrgTypeCode
END
GO
CREATE PROCEDURE p_FindCityOrgByOrgId
    @OrgId int
AS
BEGIN
    SELECT * FROM CityOrg WHERE OrgId = @OrgId
END
GO
CREATE PROCEDURE p_SaveAccount
    @AccountId int,
    @FrameworkId int,
    @UserName nvarchar(50),
    @Password nvarchar(50),
    @Name nvarchar(50),
    @Status tinyint,
    @RoleID int,
    @ScopeID int = NULL,
    @OrgID int,
    @MobilePhone varchar(20) = NULL,
    @IdentifyCode varchar(20) = NULL,
    @OrgTypeCode smallint,
    @AccountType tinyint,
    @Result int OUTPUT
AS
BEGIN
    IF EXISTS (SELECT * FROM Account WHERE UserName = @UserName AND AccountId <> @AccountId)
    BEGIN
        SET @Result = 1
        RETURN
    END
    IF @ScopeID IS NULL
    BEGIN
        SET @Result = 2
        RETURN
    END
    IF @AccountId = 0
        SELECT @AccountId = ISNULL(MAX(AccountId), 0) + 1 FROM Account
    IF EXISTS (SELECT * FROM Account WHERE AccountId = @AccountId)
    BEGIN
        IF ISNULL(@Password, '') = ''
            SELECT @Password = Password FROM Account WHERE AccountId = @AccountId
        UPDATE Account SET FrameworkId = @FrameworkId, UserName = @UserName, Password = @Password, Name = @Name, MobilePhone = @MobilePhone,
            Status = @Status, IdentifyCode = @IdentifyCode, OrgTypeCode = @OrgTypeCode, AccountType = @AccountType
        WHERE AccountId = @AccountId
    END
    ELSE
        INSERT INTO Account (AccountId, FrameworkId, UserName, Password, Name, MobilePhone, Status, IdentifyCode, OrgTypeCode, AccountType)
        VALUES (@AccountId, @FrameworkId, @UserName, @Password, @Name, @MobilePhone, @Status, @IdentifyCode, @OrgTypeCode, @AccountType)
    DELETE FROM AccountRole WHERE AccountId = @AccountId
    INSERT INTO AccountRole (AccountId, RoleId) VALUES (@AccountId, @RoleID)
    DELETE FROM AccountScope WHERE AccountId = @AccountId
    INSERT INTO AccountScope (AccountId, ScopeId) VALUES (@AccountId, @ScopeID)
    SET @Result = 0
END
GO
CREATE PROCEDURE p_SaveApplicationKind
    @AppId int,
    @AppName nvarchar(50),
    @Result int OUTPUT
AS
BEGIN
    IF EXISTS (SELECT * FROM ApplicationKind WHERE AppName = @AppName AND AppId <> @AppId)
    BEGIN
        SET @Result = 1
        RETURN
    END
    IF @AppId = 0
        SELECT @AppId = ISNULL(MAX(AppId), 0) + 1 FROM ApplicationKind
    IF EXISTS (SELECT * FROM ApplicationKind WHERE AppId = @AppId)
        UPDATE ApplicationKind SET AppName = @AppName WHERE AppId = @AppId
    ELSE
        INSERT INTO ApplicationKind (AppId, AppName) VALUES (@AppId, @AppName)
    SET @Result = 0
END
GO
CREATE PROCEDURE p_SaveApplicationRole
    @RoleId int,
    @AppId int,
    @RoleName nvarchar(50),
    @OrgTypeCode smallint,
    @RoleType tinyint,
    @Result int OUTPUT
AS
BEGIN
    IF EXISTS (SELECT * FROM ApplicationRole WHERE AppId = @AppId AND RoleName = @RoleName AND RoleId <> @RoleId)
    BEGIN
        SET @Result = 1
        RETURN
    END
    IF @RoleId = 0
        SELECT @RoleId = ISNULL(MAX(RoleId), 0) + 1 FROM ApplicationRole
    IF EXISTS (SELECT * FROM ApplicationRole WHERE RoleId = @RoleId)
        UPDATE ApplicationRole SET AppId = @AppId, RoleName = @RoleName, OrgTypeCode = @OrgTypeCode, RoleType = @RoleType WHERE RoleId = @RoleId
    ELSE
        INSERT INTO ApplicationRole (RoleId, AppId, RoleName, OrgTypeCode, RoleType) VALUES (@RoleId, @AppId, @RoleName, @OrgTypeCode, @RoleType)
    SET @Result = 0
END
GO
CREATE PROCEDURE p_SaveC_CityRegion
    @RegionId int = 0,
    @RegionCode varchar(20),
    @CodeName nvarchar(50),
    @ParentRegionId int = 0,
    @Result int = NULL OUTPUT
AS
BEGIN
    IF EXISTS (SELECT * FROM C_CityRegion WHERE RegionCode = @RegionCode AND RegionId <> @RegionId)
    BEGIN
        SET @Result = 1
        RETURN
    END
    IF @RegionId = 0
        SELECT @RegionId = ISNULL(MAX(RegionId), 0) + 1 FROM C_CityRegion
    IF EXISTS (SELECT * FROM C_CityRegion WHERE RegionId = @RegionId)
        UPDATE C_CityRegion SET RegionCode = @RegionCode, CodeName = @CodeName, ParentRegionId = @ParentRegionId WHERE RegionId = @RegionId
    ELSE
        INSERT INTO C_CityRegion (RegionId, RegionCode, CodeName, ParentRegionId) VALUES (@RegionId, @RegionCode, @CodeName, @ParentRegionId)
    SET @Result = 0
END
GO
CREATE PROCEDURE p_SaveC_OrgType
    @OrgTypeCode smallint,
    @CodeName nvarchar(50),
    @Result int OUTPUT
AS
BEGIN
    IF EXISTS (SELECT * FROM C_OrgType WHERE CodeName = @CodeName AND OrgTypeCode <> @OrgTypeCode)
    BEGIN
        SET @Result = 1
        RETURN
    END
    IF @OrgTypeCode = 0
        SELECT @OrgTypeCode = ISNULL(MAX(OrgTypeCode), 0) + 1 FROM C_OrgType
    IF EXISTS (SELECT * FROM C_OrgType WHERE OrgTypeCode = @OrgTypeCode)
        UPDATE C_OrgType SET CodeName = @CodeName WHERE OrgTypeCode = @OrgTypeCode
    ELSE
        INSERT INTO C_OrgType (OrgTypeCode, CodeName) VALUES (@OrgTypeCode, @CodeName)
    SET @Result = 0
END
GO
CREATE PROCEDURE p_SaveCityOrg
    @OrgId int,
    @OrgName nvarchar(50),
    @OrgType tinyint,
    @RegionId int,
    @ParentOrgId int = NULL,
    @SchoolingGradeId int = NULL,
    @Status tinyint,
    @Comment nvarchar(200) = NULL,
    @Result int OUTPUT
AS
BEGIN
    IF EXISTS (SELECT * FROM CityOrg WHERE OrgName = @OrgName AND ISNULL(ParentOrgId, 0) = ISNULL(@ParentOrgId, 0) AND OrgId <> @OrgId)
    BEGIN
        SET @Result = 1
        RETURN
    END
    IF @OrgId = 0
        SELECT @OrgId = ISNULL(MAX(OrgId), 0) + 1 FROM CityOrg
    IF EXISTS (SELECT * FROM CityOrg WHERE OrgId = @OrgId)
        UPDATE CityOrg SET OrgName = @OrgName, OrgType = @OrgType, RegionId = @RegionId, ParentOrgId = @ParentOrgId,
            SchoolingGradeId = @SchoolingGradeId, Status = @Status, Comment = @Comment
        WHERE OrgId = @OrgId
    ELSE
        INSERT INTO CityOrg (OrgId, OrgName, OrgType, RegionId, ParentOrgId, SchoolingGradeId, Status, Comment)
        VALUES (@OrgId, @OrgName, @OrgType, @RegionId, @ParentOrgId, @SchoolingGradeId, @Status, @Comment)
    SET @Result = 0
END
GO
CREATE PROCEDURE p_SearchAccount
    @PageSize int,
    @CurrentPage smallint,
    @StrCondition nvarchar(2000),
    @PageCount int OUTPUT,
    @RecordCount int OUTPUT
AS
BEGIN
    DECLARE @sql nvarchar(4000)
    CREATE TABLE #Total (n int)
    SET @sql = 'INSERT INTO #Total SELECT COUNT(*) FROM Account WHERE 1 = 1' + @StrCondition
    EXEC(@sql)
    SELECT @RecordCount = n FROM #Total
    SET @PageCount = (@RecordCount + @PageSize - 1) / @PageSize
    SET @sql = 'SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY AccountId) AS RowNo, * FROM Account WHERE 1 = 1' + @StrCondition
        + ') T WHERE RowNo > ' + CAST((@CurrentPage - 1) * @PageSize AS varchar(10)) + ' AND RowNo <= ' + CAST(@CurrentPage * @PageSize AS varchar(10))
    EXEC(@sql)
END
GO
CREATE PROCEDURE p_SearchAccounts
    @PageSize int,
    @CurrentPage smallint,
    @StrCondition nvarchar(2000),
    @PageCount int OUTPUT,
    @RecordCount int OUTPUT
AS
BEGIN
    DECLARE @sql nvarchar(4000)
    CREATE TABLE #Total (n int)
    SET @sql = 'INSERT INTO #Total SELECT COUNT(*) FROM Account WHERE 1 = 1' + @StrCondition
    EXEC(@sql)
    SELECT @RecordCount = n FROM #Total
    SET @PageCount = (@RecordCount + @PageSize - 1) / @PageSize
    SET @sql = 'SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY AccountId) AS RowNo, * FROM Account WHERE 1 = 1' + @StrCondition
        + ') T WHERE RowNo > ' + CAST((@CurrentPage - 1) * @PageSize AS varchar(10)) + ' AND RowNo <= ' + CAST(@CurrentPage * @PageSize AS varchar(10))
    EXEC(@sql)
END
GO
CREATE PROCEDURE p_SearchApplicationKind
    @PageSize int,
    @CurrentPage smallint,
    @StrCondition nvarchar(2000),
    @PageCount int OUTPUT,
    @RecordCount int OUTPUT
AS
BEGIN
    DECLARE @sql nvarchar(4000)
    CREATE TABLE #Total (n int)
    SET @sql = 'INSERT INTO #Total SELECT COUNT(*) FROM ApplicationKind WHERE 1 = 1' + @StrCondition
    EXEC(@sql)
    SELECT @RecordCount = n FROM #Total
    SET @PageCount = (@RecordCount + @PageSize - 1) / @PageSize
    SET @sql = 'SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY AppId) AS RowNo, * FROM ApplicationKind WHERE 1 = 1' + @StrCondition
        + ') T WHERE RowNo > ' + CAST((@CurrentPage - 1) * @PageSize AS varchar(10)) + ' AND RowNo <= ' + CAST(@CurrentPage * @PageSize AS varchar(10))
    EXEC(@sql)
END
GO
CREATE PROCEDURE p_SearchApplicationRole
    @PageSize int,
    @CurrentPage smallint,
    @StrCondition nvarchar(2000),
    @PageCount int OUTPUT,
    @RecordCount int OUTPUT
AS
BEGIN
    DECLARE @sql nvarchar(4000)
    CREATE TABLE #Total (n int)
    SET @sql = 'INSERT INTO #Total SELECT COUNT(*) FROM ApplicationRole A LEFT JOIN ApplicationKind K ON K.AppId = A.AppId WHERE 1 = 1' + @StrCondition
    EXEC(@sql)
    SELECT @RecordCount = n FROM #Total
    SET @PageCount = (@RecordCount + @PageSize - 1) / @PageSize
    SET @sql = 'SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY A.RoleId) AS RowNo, A.*, K.AppName FROM ApplicationRole A LEFT JOIN ApplicationKind K ON K.AppId = A.AppId WHERE 1 = 1' + @StrCondition
        + ') T WHERE RowNo > ' + CAST((@CurrentPage - 1) * @PageSize AS varchar(10)) + ' AND RowNo <= ' + CAST(@CurrentPage * @PageSize AS varchar(10))
    EXEC(@sql)
END
GO
CREATE PROCEDURE p_SearchC_CityRegion
    @PageSize int = 10,
    @CurrentPage smallint = 1,
    @StrCondition nvarchar(2000) = '',
    @RegionId int = NULL,
    @PageCount int = NULL OUTPUT,
    @RecordCount int = NULL OUTPUT
AS
BEGIN
    IF @RegionId IS NOT NULL
    BEGIN
        SELECT * FROM C_CityRegion WHERE @RegionId = 0 OR RegionId = @RegionId OR ParentRegionId = @RegionId ORDER BY RegionId
        RETURN
    END
    DECLARE @sql nvarchar(4000)
    CREATE TABLE #Total (n int)
    SET @sql = 'INSERT INTO #Total SELECT COUNT(*) FROM C_CityRegion WHERE 1 = 1' + @StrCondition
    EXEC(@sql)
    SELECT @RecordCount = n FROM #Total
    SET @PageCount = (@RecordCount + @PageSize - 1) / @PageSize
    SET @sql = 'SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY RegionId) AS RowNo, * FROM C_CityRegion WHERE 1 = 1' + @StrCondition
        + ') T WHERE RowNo > ' + CAST((@CurrentPage - 1) * @PageSize AS varchar(10)) + ' AND RowNo <= ' + CAST(@CurrentPage * @PageSize AS varchar(10))
    EXEC(@sql)
END
GO
CREATE PROCEDURE p_SearchC_CityRegions
    @PageSize int,
    @CurrentPage smallint,
    @StrCondition nvarchar(2000),
    @PageCount int OUTPUT,
    @RecordCount int OUTPUT
AS
BEGIN
    DECLARE @sql nvarchar(4000)
    CREATE TABLE #Total (n int)
    SET @sql = 'INSERT INTO #Total SELECT COUNT(*) FROM C_CityRegion WHERE 1 = 1' + @StrCondition
    EXEC(@sql)
    SELECT @RecordCount = n FROM #Total
    SET @PageCount = (@RecordCount + @PageSize - 1) / @PageSize
    SET @sql = 'SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY RegionId) AS RowNo, * FROM C_CityRegion WHERE 1 = 1' + @StrCondition
        + ') T WHERE RowNo > ' + CAST((@CurrentPage - 1) * @PageSize AS varchar(10)) + ' AND RowNo <= ' + CAST(@CurrentPage * @PageSize AS varchar(10))
    EXEC(@sql)
END
GO
CREATE PROCEDURE p_SearchC_OrgType
    @PageSize int,
    @CurrentPage smallint,
    @StrCondition nvarchar(2000),
    @PageCount int OUTPUT,
    @RecordCount int OUTPUT
AS
BEGIN
    DECLARE @sql nvarchar(4000)
    CREATE TABLE #Total (n int)
    SET @sql = 'INSERT INTO #Total SELECT COUNT(*) FROM C_OrgType WHERE 1 = 1' + @StrCondition
    EXEC(@sql)
    SELECT @RecordCount = n FROM #Total
    SET @PageCount = (@RecordCount + @PageSize - 1) / @PageSize
    SET @sql = 'SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY OrgTypeCode) AS RowNo, * FROM C_OrgType WHERE 1 = 1' + @StrCondition
        + ') T WHERE RowNo > ' + CAST((@CurrentPage - 1) * @PageSize AS varchar(10)) + ' AND RowNo <= ' + CAST(@CurrentPage * @PageSize AS varchar(10))
    EXEC(@sql)
END
GO
CREATE PROCEDURE p_SearchCityOrg
    @PageSize int,
    @CurrentPage smallint,
    @StrCondition nvarchar(2000),
    @PageCount int OUTPUT,
    @RecordCount int OUTPUT
AS
BEGIN
    DECLARE @sql nvarchar(4000)
    CREATE TABLE #Total (n int)
    SET @sql = 'INSERT INTO #Total SELECT COUNT(*) FROM CityOrg WHERE 1 = 1' + @StrCondition
    EXEC(@sql)
    SELECT @RecordCount = n FROM #Total
    SET @PageCount = (@RecordCount + @PageSize - 1) / @PageSize
    SET @sql = 'SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY OrgId) AS RowNo, * FROM CityOrg WHERE 1 = 1' + @StrCondition
        + ') T WHERE RowNo > ' + CAST((@CurrentPage - 1) * @PageSize AS varchar(10)) + ' AND RowNo <= ' + CAST(@CurrentPage * @PageSize AS varchar(10))
    EXEC(@sql)
END
GO
CREATE PROCEDURE p_SearchCityOrgs
    @PageSize int,
    @CurrentPage smallint,
    @StrCondition nvarchar(2000),
    @PageCount int OUTPUT,
    @RecordCount int OUTPUT
AS
BEGIN
    DECLARE @sql nvarchar(4000)
    CREATE TABLE #Total (n int)
    SET @sql = 'INSERT INTO #Total SELECT COUNT(*) FROM CityOrg WHERE 1 = 1' + @StrCondition
    EXEC(@sql)
    SELECT @RecordCount = n FROM #Total
    SET @PageCount = (@RecordCount + @PageSize - 1) / @PageSize
    SET @sql = 'SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY OrgId) AS RowNo, * FROM CityOrg WHERE 1 = 1' + @StrCondition
        + ') T WHERE RowNo > ' + CAST((@CurrentPage - 1) * @PageSize AS varchar(10)) + ' AND RowNo <= ' + CAST(@CurrentPage * @PageSize AS varchar(10))
    EXEC(@sql)
END
GO
CREATE PROCEDURE ROSTERDATAQUERY
    @SCHOOLORGID int,
    @SeachType int = 0,
    @EduID int = 0
AS
BEGIN
    SELECT ROW_NUMBER() OVER (ORDER BY H.SignUpCode) AS SERIAL, H.SignUpCode AS SIGNUPCODE, H.ArchiveCode AS ARCHIVECODE, S.StudentName AS STUDENTNAME,
        X.CodeName AS SEX, S.Birthday AS BIRTHDAY, S.Nation AS NATION, T.CodeName AS STUTYPE, O.SchoolName AS SCHOOLNAME, C.ClassName AS CLASSNAME,
        F.MemberName, F.UnitName AS UnitName, F.ContactTel AS ProfessionCodeName, S.CorrespondAddress AS HOMEADDRESS, F.HouseholdAddress,
        '' AS POST, F.ContactTel AS TEL, H.ISAREASTUDENT AS AREASTU, '' AS POLITICAL, '' AS HEALTH, '' AS AREATYPE, H.VALIDATEAREATYPE
    FROM HighSchoolStudent H
    JOIN Student S ON S.StudentId = H.StudentId
    LEFT JOIN C_SexType X ON X.SexTypeCode = S.SexTypeCode
    LEFT JOIN C_StudentType T ON T.StudentTypeCode = H.StudentTypeCode
    LEFT JOIN School O ON O.OrgId = H.OrgId
    LEFT JOIN Class C ON C.ClassId = S.ClassId
    LEFT JOIN StudentFamilyMember F ON F.FamilyMemberId = (SELECT MIN(FamilyMemberId) FROM StudentFamilyMember WHERE StudentId = H.StudentId)
    WHERE (@SCHOOLORGID = 0 OR H.OrgId = @SCHOOLORGID)
        AND (@SeachType = 0 OR H.ISAREASTUDENT = 1)
        AND (@SCHOOLORGID <> 0 OR @EduID = 0 OR H.OrgId IN (SELECT G.OrgId FROM CityOrg G JOIN OrgFramework W ON W.OrgId = G.ParentOrgId WHERE W.FrameworkId = @EduID))
    ORDER BY H.SignUpCode
END
GO
CREATE PROCEDURE STUDENTSTAT
    @SCHOOLORGID int
AS
BEGIN
    SELECT C.ClassName, COUNT(*) AS StudentCount, SUM(ISNULL(H.ISAREASTUDENT, 0)) AS AreaStudentCount
    FROM HighSchoolStudent H
    JOIN Student S ON S.StudentId = H.StudentId
    LEFT JOIN Class C ON C.ClassId = S.ClassId
    WHERE @SCHOOLORGID = 0 OR H.OrgId = @SCHOOLORGID
    GROUP BY C.ClassName
    ORDER BY C.ClassName
END
GO
