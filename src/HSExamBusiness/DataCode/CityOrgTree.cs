/*
 * Builds an XML tree of organisations from the flat CityOrg table and returns it as a string for a
 * client-side tree whose nodes call SelNode when clicked. GetTreeXmlString clears the shared
 * document, then GetData loads the rows into _srcTab and adds the root element. BuildTreeNode then
 * follows ParentOrgId links depth-first to attach every descendant. Both fields are reused across
 * calls, so one instance serves one request at a time.
 */
using System;
using System.Data;
using System.Web;
using System.Xml;
using System.Transactions;

using DxbClient;
using HSExamModel.TypedDataSet;

namespace HSExamBusiness.DataCode
{
    /// <summary>
    /// using CityOrg.
    /// </summary>
    public class CityOrgTree
    {
        /// <summary>
        /// Flat rows from the last GetData query; BuildTreeNode searches them for the children at
        /// each level.
        /// </summary>
        private DataTable _srcTab;
        private XmlDocument _doc;

        public CityOrgTree()
        {
            this._srcTab = new DataTable();
            this._doc = new XmlDocument();
        }

        /// <summary>
        /// OrgType "1" gives a council element, "2" a college element, and any other value,
        /// including an empty one, a school element.
        /// </summary>
        private string GetNodeName(string orgType)
        {
            if (orgType == "1")
                return "council";
            else if (orgType == "2")
                return "college";
            else
                return "school";
        }

        private void GetData(int orgID, int schoolingLength)//学制
        {
            using (DataExchangeBridge dxb = new DataExchangeBridge(new ConnectionManager(CommonData.StudentStatusConnection)))
            {
                try
                {
                    string sqlStatement;
                    // Rows with OrgType below 3 are always kept, and type 3 rows only when a
                    // matching schooling length row exists. For 4 the code must be 2 or 3; for any
                    // other value n it must equal n, so 3 keeps only schools with code 3.
                    if (schoolingLength == 4)
                        //高中
                        sqlStatement = @"SELECT OrgId,ParentOrgId,OrgName,OrgType FROM CityOrg WHERE (OrgType = 3 AND OrgID in (SELECT ORGID FROM SchoolScholingLength WHERE SchoolingLengthCode = 2 or SchoolingLengthCode = 3 )) OR OrgType < 3 order by orgid";
                    else
                        sqlStatement = string.Format("SELECT OrgId,ParentOrgId,OrgName,OrgType FROM CityOrg WHERE (OrgType = 3 AND OrgID in (SELECT ORGID FROM SchoolScholingLength WHERE SchoolingLengthCode = {0})) OR OrgType < 3 order by orgid", schoolingLength);

                    this._srcTab = dxb.GetDxbInstance.GetSingleDataTable(sqlStatement);
                    // The read runs inside the bridge's transaction, which is committed once the
                    // table is loaded; any failure rolls it back and rethrows the original
                    // exception.
                    dxb.GetDxbInstance.TransactionCommit();
                }
                catch
                {
                    dxb.GetDxbInstance.TransactionRollback();
                    throw;
                }
            }

            // Only the first row with the requested id becomes the root; if none matches, the
            // document stays empty and GetTreeXmlString returns an empty string.
            DataRow[] orgTab = this._srcTab.Select(string.Format("OrgId = {0}", orgID));
            if (orgTab.Length == 0)
            {
                return;
            }
            else
            {
                XmlNode orgNode = this._doc.CreateNode(XmlNodeType.Element, GetNodeName(orgTab[0]["OrgType"].ToString()), "");
                orgNode.Attributes.Append(this._doc.CreateAttribute("OrgId")).Value = orgTab[0]["OrgId"].ToString();
                orgNode.Attributes.Append(this._doc.CreateAttribute("OrgName")).Value = orgTab[0]["OrgName"].ToString();
                // The name goes through JavaScriptStringEncode so that quotes or backslashes in it
                // cannot end the quoted JavaScript argument early.
                orgNode.Attributes.Append(this._doc.CreateAttribute("ClickEvent")).Value = string.Format("javascript:SelNode('{0}','{1}');", orgTab[0]["OrgId"].ToString(), HttpUtility.JavaScriptStringEncode(orgTab[0]["OrgName"].ToString()));

                this._doc.AppendChild(orgNode);

                this.BuildTreeNode(orgID, orgNode);
            }
        }

        /// <summary>
        /// Recurses once per child row, so the ParentOrgId links below the root must not loop back
        /// on themselves. Rows whose parent was dropped by the query's filter are never reached.
        /// </summary>
        private void BuildTreeNode(int parentOrgID, XmlNode orgNode)
        {
            DataRow[] childOrgTabs = this._srcTab.Select(string.Format("ParentOrgId = {0}", parentOrgID));
            XmlNode childOrgNode;
            foreach (DataRow childOrgTab in childOrgTabs)
            {
                childOrgNode = this._doc.CreateNode(XmlNodeType.Element, GetNodeName(childOrgTab["OrgType"].ToString()), "");
                childOrgNode.Attributes.Append(this._doc.CreateAttribute("OrgId")).Value = childOrgTab["OrgId"].ToString();
                childOrgNode.Attributes.Append(this._doc.CreateAttribute("OrgName")).Value = childOrgTab["OrgName"].ToString();
                childOrgNode.Attributes.Append(this._doc.CreateAttribute("ClickEvent")).Value = string.Format("javascript:SelNode('{0}','{1}');", childOrgTab["OrgId"].ToString(), HttpUtility.JavaScriptStringEncode(childOrgTab["OrgName"].ToString()));

                orgNode.AppendChild(childOrgNode);

                this.BuildTreeNode(Convert.ToInt32(childOrgTab["OrgId"].ToString()), childOrgNode);
            }
        }

        public string GetTreeXmlString(int orgID, int schoolingLength)
        {
            // An XmlDocument holds only one root element, so the previous tree must be removed
            // before GetData appends a new root.
            this._doc.RemoveAll();
            this.GetData(orgID, schoolingLength);

            return this._doc.OuterXml;
        }
    }
}
