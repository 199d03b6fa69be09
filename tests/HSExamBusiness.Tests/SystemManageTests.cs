/*
 * Runs the system-management DAOs for regions, application kinds, application roles and org types
 * through save, lookup, paged listing and delete. In these tests Save returns 0 when it stores or
 * updates a row and 1 when the code or name is already taken, and it updates in place when the
 * model's id is set. After a Delete that returns 0, GetModel gives a model whose id is 0. Paging
 * is passed by ref, so the DAO can fill in RecordCount and PageCount.
 */
using System.Data;
using HSExamBusiness.SystemManage;
using HSExamModel.SystemManage;
using Xunit;

namespace HSExamBusiness.Tests
{
    /// <summary>
    /// Regions, application kinds, application roles, org types and grades.
    /// </summary>
    public class SystemManageTests : TestDatabase
    {
        [Fact]
        public void RegionsAreSavedFoundListedAndDeleted()
        {
            C_CityRegionDao dao = new C_CityRegionDao();
            Assert.Equal(0, dao.Save(new CCityregion { RegionCode = "4512", CodeName = "河池市" }));
            Assert.Equal(0, dao.Save(new CCityregion { RegionCode = "451202", CodeName = "金城江区", ParentRegionId = 1 }));
            // A RegionCode already held by region 2 returns 1, even with a different name.
            Assert.Equal(1, dao.Save(new CCityregion { RegionCode = "451202", CodeName = "宜州区", ParentRegionId = 1 }));
            // With RegionId 2 set, the same code counts as an update of that row, not a duplicate.
            Assert.Equal(0, dao.Save(new CCityregion { RegionId = 2, RegionCode = "451202", CodeName = "金城江", ParentRegionId = 1 }));

            Assert.Equal("金城江", dao.GetModel(2).CodeName);
            Paging paging = new Paging { PageSize = 10, CurrentPage = 1 };
            DataTable list = dao.GetList(new CCityregion { ParentRegionId = 1 }, ref paging).Tables[0];
            Assert.Equal("451202", Single(list)["RegionCode"]);
            // The org-type DAO also lists regions and sees both.
            Assert.Equal(2, new C_OrgTypeDao().GetC_CityRegion().Rows.Count);

            // Deleting region 1 returns 1 and deleting region 2 returns 0; the deleted row then
            // reads back with RegionId 0.
            Assert.Equal(1, dao.Delete(1));
            Assert.Equal(0, dao.Delete(2));
            Assert.Equal(0, dao.GetModel(2).RegionId);
        }

        [Fact]
        public void RegionSearchPagesAndCounts()
        {
            C_CityRegionDao dao = new C_CityRegionDao();
            for (int i = 1; i <= 5; i++)
            {
                dao.Save(new CCityregion { RegionCode = "45120" + i, CodeName = "区" + i });
            }

            Paging paging = new Paging { PageSize = 2, CurrentPage = 2 };
            DataTable page = dao.GetNewList(new CCityregion(), ref paging).Tables[0];

            // Five rows at two per page make three pages.
            Assert.Equal(3, paging.PageCount);
            Assert.Equal(5, paging.RecordCount);
            Assert.Equal(2, page.Rows.Count);
            // Page 2 begins with the third code saved.
            Assert.Equal("451203", page.Rows[0]["RegionCode"]);
        }

        [Fact]
        public void SystemManageDaoSavesAndReadsRegions()
        {
            SystemManageDao dao = new SystemManageDao();
            dao.SaveCCityRegion(new CCityregion { RegionCode = "4512", CodeName = "河池市" });
            dao.SaveCCityRegion(new CCityregion { RegionCode = "451281", CodeName = "宜州市", ParentRegionId = 1 });

            // A set RegionId filters to that region, and an empty model returns every region.
            DataTable one = dao.GetCCityRegion(new CCityregion { RegionId = 2 });

            Assert.Equal("宜州市", Single(one)["CodeName"]);
            Assert.Equal(2, dao.GetCCityRegion(new CCityregion()).Rows.Count);
        }

        [Fact]
        public void ApplicationKindsAreSavedFoundListedAndDeleted()
        {
            ApplicationKindDao dao = new ApplicationKindDao();
            Assert.Equal(0, dao.Save(new ApplicationKind { AppName = "招生系统" }));
            Assert.Equal(0, dao.Save(new ApplicationKind { AppName = "学籍系统" }));
            // A repeated AppName returns 1.
            Assert.Equal(1, dao.Save(new ApplicationKind { AppName = "学籍系统" }));

            Assert.Equal("学籍系统", dao.GetModel(2).AppName);
            Paging paging = new Paging { PageSize = 10, CurrentPage = 1 };
            Assert.Equal(2, dao.GetList(new ApplicationKind(), ref paging).Tables[0].Rows.Count);
            Assert.Equal(0, dao.Delete(2));
            // PageCount was filled by the GetList call above, before the delete.
            Assert.Equal(1, paging.PageCount);
            Assert.Equal(0, dao.GetModel(2).AppId);
        }

        [Fact]
        public void ApplicationRolesAreSavedFoundListedAndDeleted()
        {
            new ApplicationKindDao().Save(new ApplicationKind { AppName = "招生系统" });
            ApplicationRoleDao dao = new ApplicationRoleDao();
            Assert.Equal(0, dao.Save(new ApplicationRole { AppId = 1, RoleName = "招生办管理员", OrgTypeCode = 1, RoleType = 1 }));
            Assert.Equal(0, dao.Save(new ApplicationRole { AppId = 1, RoleName = "高中录取员", OrgTypeCode = 3, RoleType = 2 }));
            // An identical role returns 1.
            Assert.Equal(1, dao.Save(new ApplicationRole { AppId = 1, RoleName = "高中录取员", OrgTypeCode = 3, RoleType = 2 }));

            Assert.Equal(3, dao.GetModel(2).OrgTypeCode);
            Paging paging = new Paging { PageSize = 10, CurrentPage = 1 };
            Assert.Single(dao.GetList(new ApplicationRole { OrgTypeCode = 3 }, ref paging).Tables[0].Rows);
            AccountDao accounts = new AccountDao();
            // GetApplicationRole filters by the org-type code passed as a string, and "0" returns
            // every role.
            Assert.Equal("招生办管理员", Single(accounts.GetApplicationRole("1"))["RoleName"]);
            Assert.Equal("高中录取员", Single(accounts.GetApplicationRole("3"))["RoleName"]);
            Assert.Equal(2, accounts.GetApplicationRole("0").Rows.Count);

            Assert.Equal(0, dao.Delete(1));
            Assert.Equal(0, dao.GetModel(1).RoleId);
        }

        [Fact]
        public void OrgTypesAndGradesAreSavedAndListed()
        {
            C_OrgTypeDao dao = new C_OrgTypeDao();
            Assert.Equal(0, dao.Save(new C_OrgType { OrgTypeCode = 1, CodeName = "招生办" }));
            Assert.Equal(0, dao.Save(new C_OrgType { OrgTypeCode = 2, CodeName = "教育局" }));
            // A CodeName already in use returns 1, even with a new OrgTypeCode.
            Assert.Equal(1, dao.Save(new C_OrgType { OrgTypeCode = 3, CodeName = "教育局" }));
            Sql("INSERT INTO SchoolingGrade (SchoolingGradeId, SchoolingLengthCode, No, GradeName) VALUES (1, 2, 3, '初三')");

            Assert.Equal("教育局", dao.GetModel(2).CodeName);
            Paging paging = new Paging { PageSize = 10, CurrentPage = 1 };
            Assert.Equal(2, dao.GetList(new C_OrgType(), ref paging).Tables[0].Rows.Count);
            Assert.Equal(2, dao.GetC_OrgType().Rows.Count);
            Assert.Equal("初三", Single(dao.GetSchoolingGrade())["GradeName"]);
            Assert.Equal(0, dao.Delete(2));
            // After deleting type 2, only type 1 remains.
            Assert.Single(dao.GetC_OrgType().Rows);
        }
    }
}
