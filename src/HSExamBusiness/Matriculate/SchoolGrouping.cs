/*
 * Reads matriculation grouping data and returns it as DataSets with named tables. These cover
 * schools still without a group, the combined list of both kinds of group with region names and a
 * type lookup, and the quota rows of one enroller group. Each method runs its own queries through
 * the static DataExchangeBridge helpers and shares no state with the others.
 */
using System;
using System.Data;

using DxbClient;

namespace HSExamBusiness.Matriculate
{
    public class SchoolGrouping
    {
        public SchoolGrouping() { }

        public DataSet GetSchoolRemainder(int schoolType)
        {
            // schoolType picks both the group column and the schooling length code. A value of 2
            // tests ENROLLEEGROUPID and any other value tests ENROLLERGROUPID, so 3 gives WHERE
            // ENROLLERGROUPID IS NULL AND SCHOOLINGLENGTHCODE = 3.
            string sql = string.Format("SELECT DISTINCT ORGID,SCHOOLNAME FROM V_MATRI_GROUPINGSCHOOL_REMAINDER "
                 + "WHERE {0} IS NULL AND SCHOOLINGLENGTHCODE = {1}", schoolType == 2 ? "ENROLLEEGROUPID" : "ENROLLERGROUPID", schoolType);

            DataTable resTab = DataExchangeBridge.ExecuteDataTable(sql);
            resTab.TableName = "SchoolRemainder";
            DataSet res = new DataSet();
            res.Tables.Add(resTab);
            return res;
        }

        public DataSet GetGroupsList()
        {
            DataSet resDS = new DataSet("GroupInfor");

            DataTable regTab = DataExchangeBridge.ExecuteDataTable("SELECT REGIONID,CODENAME AS REGIONNAME FROM C_CITYREGION");
            regTab.TableName = "CityRegion";
            // A blank region with id -1 is placed first, and AcceptChanges marks it unchanged like
            // the loaded rows.
            DataRow rdr = regTab.NewRow();
            rdr["REGIONID"] = -1;
            rdr["REGIONNAME"] = "";
            regTab.Rows.InsertAt(rdr, 0);
            regTab.AcceptChanges();
            resDS.Tables.Add(regTab);

            DataTable erTab = DataExchangeBridge.ExecuteDataTable("SELECT * FROM ENROLLERGROUP ORDER BY GROUPNAME DESC");
            DataTable eeTab = DataExchangeBridge.ExecuteDataTable("SELECT * FROM ENROLLEEGROUP ORDER BY REGIONID DESC,GROUPNAME DESC");
            DataTable resTab = new DataTable("SchoolGroups");
            resTab.Columns.Add("groupid", typeof(int));
            resTab.Columns.Add("groupname", typeof(string));
            resTab.Columns.Add("grouptype", typeof(int));
            resTab.Columns.Add("grouptypename", typeof(string));
            resTab.Columns.Add("groupregion", typeof(string));
            resTab.Columns.Add("groupregionid", typeof(int));
            resTab.Columns.Add("groupstatus", typeof(int));
            resTab.AcceptChanges();

            DataRow nr;
            // Enroller groups come first, in descending name order, as type 3 with both region
            // columns left null.
            foreach (DataRow dr in erTab.Rows)
            {
                nr = resTab.NewRow();
                nr["groupid"] = dr["enrollergroupid"];
                nr["groupname"] = dr["groupname"];
                nr["grouptype"] = 3;
                nr["grouptypename"] = "高中组";
                nr["groupstatus"] = dr["status"];
                resTab.Rows.Add(nr);
            }

            foreach (DataRow dr in eeTab.Rows)
            {
                nr = resTab.NewRow();
                nr["groupid"] = dr["enrolleegroupid"];
                nr["groupname"] = dr["groupname"];
                nr["grouptype"] = 2;
                nr["grouptypename"] = "初中组";
                nr["groupstatus"] = dr["status"];
                // Enrollee groups are type 2, and the region name is looked up in the CityRegion
                // table built above. Id -1 maps to the blank name, an unknown id gives an empty
                // string, and a null RegionID leaves groupregion null.
                nr["groupregionid"] = dr["RegionID"];
                if (!Convert.IsDBNull(dr["RegionID"]))
                {
                    DataRow[] rgs = resDS.Tables["CityRegion"].Select(string.Format("Regionid = {0}", dr["RegionID"]));
                    nr["groupregion"] = rgs.Length > 0 ? rgs[0]["REGIONNAME"].ToString() : "";
                }

                resTab.Rows.Add(nr);
            }

            resTab.AcceptChanges();
            resDS.Tables.Add(resTab);

            // The variable is reused for a fixed two-row type table whose ids and names match the
            // grouptype values written into SchoolGroups.
            resTab = new DataTable("GroupType");
            resTab.Columns.Add("grouptypeid", typeof(int));
            resTab.Columns.Add("grouptypename", typeof(string));

            resTab.AcceptChanges();
            nr = resTab.NewRow();
            nr["grouptypeid"] = 3;
            nr["grouptypename"] = "高中组";
            resTab.Rows.Add(nr);

            nr = resTab.NewRow();
            nr["grouptypeid"] = 2;
            nr["grouptypename"] = "初中组";
            resTab.Rows.Add(nr);

            resTab.AcceptChanges();
            resDS.Tables.Add(resTab);

            return resDS;
        }

        public DataSet GetEnrolleeGroupsByEnrollerGroupID(int erGID)
        {
            // Returns every view column for the given enroller group id in a DataSet named
            // QuotaList; the table keeps whatever name the bridge gives it.
            string sql = string.Format("SELECT * FROM V_MATRI_QUOTA_MAINLIST WHERE ENROLLERGROUPID = {0}", erGID);
            DataTable resTab = DataExchangeBridge.ExecuteDataTable(sql);
            DataSet res = new DataSet();
            res.DataSetName = "QuotaList";
            res.Tables.Add(resTab);
            return res;
        }
    }
}
