/*
 * Exercises the account, organisation, lower-level account, rights, function-limit, tree and
 * school-structure code against a database that the tests fill with Sql and read back through
 * Single. Most tests call Orgs first to build a three-level org hierarchy with matching frameworks
 * and school rows. Each test then drives one helper or DAO through save, lookup, paged list and
 * delete, checking return codes and Paging counts. The ids the assertions use, such as GetModel(2)
 * after two saves, depend on the tables being empty when a test starts.
 */
using System;
using System.Data;
using HSExamBusiness.DataCode;
using HSExamBusiness.FuncLimit;
using HSExamBusiness.LowerManagement;
using HSExamBusiness.SchoolOrgStructure;
using HSExamBusiness.SystemManage;
using HSExamModel.SystemManage;
using HSExamModel.TypedDataSet;
using Xunit;

namespace HSExamBusiness.Tests
{
    /// <summary>
    /// Accounts, organisations, lower-level accounts, rights, org trees, school structure.
    /// </summary>
    public class OrganisationTests : TestDatabase
    {
        /// <summary>
        /// The city office (1), a county bureau (2) under it, two high schools (3, 4) and a junior school (5) under the bureau,
        /// with the frameworks 1 (city), 2 (county) and 3 (high school 3).
        /// </summary>
        private static void Orgs()
        {
            // Org 1 has no parent, 2 sits under 1, and 3, 4 and 5 sit under 2, so OrgType 1, 2 and
            // 3 mark the three levels that the rights and tree tests depend on.
            Sql("INSERT INTO CityOrg (OrgId, ParentOrgId, OrgName, OrgType, Status, RegionId) VALUES (1, NULL, '市局', 1, 1, 1), (2, 1, '区局', 2, 1, 1), "
                + "(3, 2, '一高', 3, 1, 1), (4, 2, '二高', 3, 1, 1), (5, 2, '一初', 3, 1, 1)");
            // Each framework points at one org through OrgId, and framework 1 carries parent 0 as
            // the top of the framework chain.
            Sql("INSERT INTO OrgFramework (FrameworkId, FrameworkName, ParentFrameworkId, OrgId) VALUES (1, '市', 0, 1), (2, '区', 1, 2), (3, '校', 2, 3)");
            // Only the three lowest orgs get School rows, and InnerSchoolCode 1 to 3 follows their
            // org ids.
            Sql("INSERT INTO School (OrgId, InnerSchoolCode, SchoolName) VALUES (3, 1, '一高'), (4, 2, '二高'), (5, 3, '一初')");
            // The two high schools get length 3 and org 5 gets 2, which is why
            // GetBelongSchools(..., 3) later finds two schools rather than three.
            Sql("INSERT INTO SchoolScholingLength (OrgId, SchoolingLengthCode) VALUES (3, 3), (4, 3), (5, 2)");
        }

        /// <summary>
        /// Save takes the account plus three ints and returns 0 when it stores the row; the last
        /// two of its calls below show a duplicate name and a zero argument being refused.
        /// </summary>
        [Fact]
        public void AccountsAreSavedFoundListedAndDeleted()
        {
            Orgs();
            AccountDao dao = new AccountDao();
            Assert.Equal(0, dao.Save(new Account { FrameworkId = 1, UserName = "city", Password = "p1", Name = "市", Status = 1 }, 1, 1, 1));
            Assert.Equal(0, dao.Save(new Account { FrameworkId = 2, UserName = "county", Password = "p2", Name = "区", Status = 1, MobilePhone = "" }, 2, 2, 2));
            // A second account named "county" returns 1 and is not stored.
            Assert.Equal(1, dao.Save(new Account { FrameworkId = 2, UserName = "county", Password = "p3", Status = 1 }, 2, 2, 2));
            // A zero middle argument returns 2, and the RecordCount of 2 further down shows this
            // account was not stored either.
            Assert.Equal(2, dao.Save(new Account { FrameworkId = 2, UserName = "other", Password = "p4", Status = 1 }, 2, 0, 2));
            // With AccountId 2 set, this call updates the existing row instead of tripping the
            // duplicate-name check. The empty password keeps the stored "p2", the first int 3
            // becomes the role row and the last int 2 becomes the scope row, as the next
            // assertions show.
            Assert.Equal(0, dao.Save(new Account { AccountId = 2, FrameworkId = 2, UserName = "county", Password = "", Name = "金城江", Status = 1 }, 3, 2, 2));

            Account model = dao.GetModel(2);
            Assert.Equal("p2", model.Password);
            Assert.Equal("金城江", model.Name);
            Assert.Equal(1, model.OrgTypeCode);
            Assert.Equal(1, model.AccountType);
            Assert.Equal("3", Single(dao.GetAccountRoleByAccountId("2"))["RoleId"].ToString());
            Assert.Equal("2", Single(dao.GetAccountScopeByAccountId("2"))["ScopeId"].ToString());
            // With one row per page, page 2 holds the second of the two active accounts, which is
            // "county".
            Paging paging = new Paging { PageSize = 1, CurrentPage = 2 };
            Assert.Equal("county", Single(dao.GetList(new Account { Status = 1 }, ref paging).Tables[0])["UserName"]);
            Assert.Equal(2, paging.RecordCount);
            paging = new Paging { PageSize = 10, CurrentPage = 1 };
            Assert.Equal("city", Single(dao.GetAccountByFrameworkId(new Account { FrameworkId = 1 }, ref paging).Tables[0])["UserName"]);
            Assert.Equal("区", Single(dao.GetOrgFrameworkByOrgId("2"))["FrameworkName"]);
            Sql("INSERT INTO C_SchoolingLength (SchoolingLengthCode) VALUES (2), (3)");
            // Row 0 holds 3 even though 2 was inserted first, so the list comes back with the
            // larger code first.
            Assert.Equal(3, dao.GetC_SchoolingLength().Rows[0]["SchoolingLengthCode"]);

            // Delete(1) returns 1 while Delete(2) returns 0; after the 0, GetModel returns a model
            // whose AccountId is 0 rather than null, and the account's role rows are gone too.
            Assert.Equal(1, dao.Delete(1));
            Assert.Equal(0, dao.Delete(2));
            Assert.Equal(0, dao.GetModel(2).AccountId);
            Assert.Empty(dao.GetAccountRoleByAccountId("2").Rows);
        }

        [Fact]
        public void OrganisationsAreSavedFoundListedAndDeleted()
        {
            Sql("INSERT INTO C_OrgType (OrgTypeCode, CodeName) VALUES (1, '招生办'), (3, '高中')");
            Sql("INSERT INTO C_CityRegion (RegionId, RegionCode, CodeName, ParentRegionId) VALUES (1, '4512', '河池市', 0)");
            Sql("INSERT INTO SchoolingGrade (SchoolingGradeId, SchoolingLengthCode, No, GradeName) VALUES (1, 3, 1, '高一')");
            CityOrgDao dao = new CityOrgDao();
            // Saves return 0 on success, and the first org has no parent, which reads back as 0
            // further down.
            Assert.Equal(0, dao.Save(new CityOrg { OrgName = "河池市招生办", OrgType = 1, RegionId = 1, Status = 1, Comment = "" }));
            Assert.Equal(0, dao.Save(new CityOrg { OrgName = "河池高中", OrgType = 3, RegionId = 1, ParentOrgId = 1, SchoolingGradeId = 1, Status = 2, Comment = "市属" }));
            // A second org with the same OrgName returns 1 and is not stored.
            Assert.Equal(1, dao.Save(new CityOrg { OrgName = "河池高中", OrgType = 3, RegionId = 1, ParentOrgId = 1, Status = 1, Comment = "" }));

            CityOrg model = dao.GetModel(2);
            Assert.Equal(1, model.ParentOrgId);
            Assert.Equal("市属", model.Comment);
            Assert.Equal(0, dao.GetModel(1).ParentOrgId);
            DataRow org = Single(dao.GetOrg("2"));
            // GetOrg resolves the type, parent org (in the column named Patent), region, grade and
            // status into display text; Status 2 maps to the StatusName shown.
            Assert.Equal(new object[] { "高中", "河池市招生办", "河池市", "高一", "停用" }, new[] { org["OrgTypeName"], org["Patent"], org["Region"], org["GradeName"], org["StatusName"] });
            // Only org 1 has no parent, so it is the single master org.
            Assert.Equal("河池市招生办", Single(dao.GetMasterOrg())["OrgName"]);
            Paging paging = new Paging { PageSize = 10, CurrentPage = 1 };
            Assert.Equal("河池高中", Single(dao.GetList(new CityOrg { OrgType = 3 }, ref paging).Tables[0])["OrgName"]);
            // The same Paging object is reused here, and its RecordCount of 1 comes from this
            // parent-filtered query.
            Assert.Equal(2, Single(dao.GetOrgsByParentOrgId(new CityOrg { ParentOrgId = 1 }, ref paging).Tables[0])["OrgId"]);
            Assert.Equal(1, paging.RecordCount);

            // As with accounts, deleting 1 returns 1 and deleting 2 returns 0, and a deleted org
            // reads back with OrgId 0.
            Assert.Equal(1, dao.Delete(1));
            Assert.Equal(0, dao.Delete(2));
            Assert.Equal(0, dao.GetModel(2).OrgId);
        }

        [Fact]
        public void LowerLevelAccountsAreListedFoundAndChanged()
        {
            // Four accounts on frameworks 1, 3, 2 and 4.
            Sql("INSERT INTO AccountDetail (AccountId, UserName, Password, Name, FrameworkId) VALUES (1, 'a', 'a', '河池市招生办', 1), (2, 'b', 'b', '金局', 3), (3, 'c', 'c', '金高', 2), (4, 'd', 'd', '河高', 4)");
            LowerManagementHelper helper = new LowerManagementHelper();
            // Only three of the four come back, and GetAccountById("1") is empty, so the
            // framework-1 account is left out of these lookups.
            Assert.Equal(3, helper.GetAllAccount().Rows.Count);
            // The name match is a substring match that hits the two names containing 金.
            Assert.Equal(2, helper.GetAccountByName("金").Rows.Count);
            Assert.Empty(helper.GetAccountById("1").Rows);

            Assert.Equal(1, helper.UpdateAccountById(2, "new"));
            Assert.Equal("new", Single(helper.GetAccountById("2"))["Password"]);
            Assert.Equal("d", Single(helper.GetAccountBySql("SELECT * FROM AccountDetail WHERE AccountId = 4"))["UserName"]);
            // The second argument sizes the returned array: two names match, so the third slot
            // stays null.
            Assert.Equal(new[] { "金高", "金局", null }, helper.GetAccountNameHotSearchKeywords("金", 3));
        }

        [Fact]
        public void RightsFollowTheOrgTypeOfTheAccountsFramework()
        {
            Orgs();
            // One account per framework, so accounts 1, 2 and 3 sit on the city, county and school
            // orgs.
            Sql("INSERT INTO Account (AccountId, FrameworkId, UserName, Status) VALUES (1, 1, 'city', 1), (2, 2, 'county', 1), (3, 3, 'school', 1)");
            Sql("INSERT INTO AccountRole (AccountId, RoleId) VALUES (1, 1), (1, 2)");
            Sql("INSERT INTO RoleRight (RoleId, RightId) VALUES (1, 5), (2, 7)");
            // Account 1's roles 1 and 2 grant rights 5 and 7, joined with # and wrapped in # on
            // both ends; account 2 has no roles and yields only "#".
            Assert.Equal("#5#7#", new AccountHelper().GetRightsStringByAccountID(1));
            Assert.Equal("#", new AccountHelper().GetRightsStringByAccountID(2));

            int[] funcs = { 1, 2, 3, 4 }; // InputInfor, TakePhoto, AllAround, Roster
            // The same function ids give different answers by level: the city account gets 1 to 3,
            // the county account only 2, and the school account none.
            Assert.Equal(new[] { true, true, true, false }, Array.ConvertAll(funcs, f => new AccountHelper(1).GetRight(f)));
            Assert.Equal(new[] { false, true, false, false }, Array.ConvertAll(funcs, f => new AccountHelper(2).GetRight(f)));
            Assert.Equal(new[] { false, false, false, false }, Array.ConvertAll(funcs, f => new AccountHelper(3).GetRight(f)));
            // An unknown account id and the parameterless constructor both get no right.
            Assert.False(new AccountHelper(9).GetRight(2));
            Assert.False(new AccountHelper().GetRight(2));
        }

        [Fact]
        public void FunctionLimitsAreSavedAndReadBack()
        {
            Orgs();
            Sql("INSERT INTO FunctionLimitControl (LimitFuncID, StatusID) VALUES (1, 0), (2, 1)");
            FunctionLimitHelper helper = new FunctionLimitHelper();
            // GetSpecialFunctionLimit returns the stored StatusID, and -1 for an id with no row.
            Assert.Equal(1, helper.GetSpecialFunctionLimit(2));
            Assert.Equal(-1, helper.GetSpecialFunctionLimit(3));

            FunctionLimit limits = helper.GetAllFunctionLimit;
            limits.FunctionLimitControl.FindByLimitFuncID(1).StatusID = 1;
            limits.FunctionLimitControl.Rows.Add(3, 5);
            // The 2 counts one modified row and one added row.
            Assert.Equal(2, helper.SaveLimitSettings(limits));
            // A new helper reads from the database, proving both changes were written and not just
            // kept in memory.
            FunctionLimitHelper again = new FunctionLimitHelper();
            Assert.Equal(1, again.GetSpecialFunctionLimit(1));
            Assert.Equal(5, again.GetSpecialFunctionLimit(3));

            // After the save, ids 1 and 2 both hold StatusID 1 and 3 holds 5, while 9 has no row.
            Assert.Equal(new[] { false, true, false, false }, Array.ConvertAll(new[] { 1, 2, 3, 9 }, f => again.HasRightAccessFunctionLimit(f)));
        }

        [Fact]
        public void OrgTreesNestChildren()
        {
            Orgs();
            // The CityOrgTree element names follow org level (council, college, school), and each
            // node carries its name and a SelNode script call.
            string tree = new CityOrgTree().GetTreeXmlString(1, 4);
            Assert.Contains("<school OrgId=\"3\" OrgName=\"一高\" ClickEvent=\"javascript:SelNode('3','一高');\" />", tree);
            Assert.Equal("<council OrgId=\"1\"><college OrgId=\"2\"><school OrgId=\"3\" /><school OrgId=\"4\" /><school OrgId=\"5\" /></college></council>", Ids(tree));
            // With 2 as the second argument, only org 5 remains among the schools, while 4 above
            // keeps all three.
            Assert.Equal("<college OrgId=\"2\"><school OrgId=\"5\" /></college>", Ids(new CityOrgTree().GetTreeXmlString(2, 2)));
            // Starting from a school org gives an empty string.
            Assert.Equal("", new CityOrgTree().GetTreeXmlString(3, 2));

            // OrgFrameworkTree takes an OrgId and roots the tree at that org's framework, nesting
            // children by ParentFrameworkId.
            tree = new OrgFrameworkTree().GetTreeXmlString(1);
            Assert.Contains("<orgnode FrameworkId=\"2\" FrameworkName=\"区\" ClickEvent=\"javascript:SelNode('2','区');\">", tree);
            Assert.Equal("<orgnode FrameworkId=\"1\"><orgnode FrameworkId=\"2\"><orgnode FrameworkId=\"3\" /></orgnode></orgnode>", Ids(tree));
            Assert.Equal("", new OrgFrameworkTree().GetTreeXmlString(9));

            Sql("INSERT INTO OrgFramework (FrameworkId, FrameworkName, ParentFrameworkId, OrgId) VALUES (12, '金城江', 1, 20), (121, '一中', 12, 21), (122, '二中', 12, 22)");
            // Org 20 maps to framework 12, so the tree starts there and holds only its two
            // children, not framework 1.
            Assert.Equal("<orgnode FrameworkId=\"12\"><orgnode FrameworkId=\"121\" /><orgnode FrameworkId=\"122\" /></orgnode>", Ids(new OrgFrameworkTree().GetTreeXmlString(20)));

            // A name with a quote stays one script string; the same tree can be asked for twice.
            Sql("INSERT INTO OrgFramework (FrameworkId, FrameworkName, ParentFrameworkId, OrgId) VALUES (123, 'St John''s', 12, 23)");
            OrgFrameworkTree again = new OrgFrameworkTree();
            Assert.Contains("ClickEvent=\"javascript:SelNode('123','St John\\u0027s');\"", again.GetTreeXmlString(20));
            // The second call on the same instance returns only framework 121, so nothing from the
            // first call's tree carries over.
            Assert.Equal("<orgnode FrameworkId=\"121\" />", Ids(again.GetTreeXmlString(21)));
        }

        /// <summary>
        /// A tree's XML with only its ids.
        /// </summary>
        private static string Ids(string xml)
        {
            // Strips the name and click attributes, leaving tag names and ids so a whole tree's
            // nesting can be compared with one string.
            return System.Text.RegularExpressions.Regex.Replace(xml, " (OrgName|FrameworkName|ClickEvent)=\"[^\"]*\"", "");
        }

        [Fact]
        public void SchoolStructureFindsSchoolsAndClasses()
        {
            Orgs();
            SchoolStructureHelper helper = new SchoolStructureHelper();
            Assert.Equal("一初", Single(helper.GetMiddleSchoolByID(5).School)["SchoolName"]);
            // The first argument is a framework id. Frameworks 1 and 2 both reach the two length-3
            // schools, framework 3 reaches only its own school, and an unknown framework gives
            // null rather than an empty set.
            Assert.Equal(2, new SchoolStructureHelper().GetBelongSchools(1, 3).Tables[0].Rows.Count);
            Assert.Equal(2, new SchoolStructureHelper().GetBelongSchools(2, 3).Tables[0].Rows.Count);
            Assert.Equal("一高", Single(new SchoolStructureHelper().GetBelongSchools(3, 3).Tables[0])["SchoolName"]);
            Assert.Null(new SchoolStructureHelper().GetBelongSchools(9, 3));

            Sql("INSERT INTO SchoolingGrade (SchoolingGradeId, SchoolingLengthCode, No, GradeName) VALUES (1, 2, 3, '初三'), (2, 2, 2, '初二')");
            Sql("INSERT INTO Grade (GradeId, SchoolId, SchoolingGradeId) VALUES (1, 5, 1), (2, 5, 2)");
            Sql("INSERT INTO Class (ClassId, GradeId, ClassName) VALUES (2, 1, '初三2班'), (1, 1, '初三1班'), (3, 2, '初二1班')");
            // Only the grade with No 3 counts, and its classes come back in ascending order
            // although class 2 was inserted first. DataRow lookup finds the ClassName column under
            // "CLASSNAME" because column names match case-insensitively when there is no exact
            // match.
            Assert.Equal(new object[] { "初三1班", "初三2班" }, Array.ConvertAll(helper.GetAllClassOfMiddleSchoolGrade3(5).Select(), r => r["CLASSNAME"]));
            Sql("INSERT INTO CityOrg (OrgId, ParentOrgId, OrgName, OrgType, Status, RegionId) VALUES (6, 1, '三高', 3, 1, 1)");
            // Org 6 is the only school whose parent is the city org itself.
            Assert.Equal("三高", Single(helper.GetCityEduSchools().Tables[0])["SchoolName"]);
            // Orgs 3, 4, 5 and 6 all have OrgType 3.
            Assert.Equal(4, helper.GetEduByOrgType(3).Tables[0].Rows.Count);

            // A county lists only its own schools.
            Sql("INSERT INTO CityOrg (OrgId, ParentOrgId, OrgName, OrgType, Status, RegionId) VALUES (7, 1, '宜州', 2, 1, 1), (8, 7, '宜高', 3, 1, 1)");
            Sql("INSERT INTO OrgFramework (FrameworkId, FrameworkName, ParentFrameworkId, OrgId) VALUES (4, '宜州', 1, 7)");
            Sql("INSERT INTO School (OrgId, InnerSchoolCode, SchoolName) VALUES (8, 4, '宜高')");
            Sql("INSERT INTO SchoolScholingLength (OrgId, SchoolingLengthCode) VALUES (8, 3)");
            // Framework 2 still gives exactly its own two high schools after a second county with
            // a school is added.
            Assert.Equal(new object[] { "一高", "二高" }, Array.ConvertAll(new SchoolStructureHelper().GetBelongSchools(2, 3).Tables[0].Select(), r => r["SchoolName"]));
            Assert.Equal("宜高", Single(new SchoolStructureHelper().GetBelongSchools(4, 3).Tables[0])["SchoolName"]);
        }
    }
}
