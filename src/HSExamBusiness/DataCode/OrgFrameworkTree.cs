/*
 * Builds an XML tree from the OrgFramework table in the same way as the city tree.
 * GetTreeXmlString clears the document, GetData loads the whole table and picks the root, and
 * BuildTreeNode recursively attaches children through ParentFrameworkId. Every element is named
 * orgnode and carries FrameworkId, FrameworkName and a SelNode click handler.
 */
using System;
using System.Data;
using System.Web;
using System.Xml;

using DxbClient;
using HSExamModel.TypedDataSet;

namespace HSExamBusiness.DataCode
{
    /// <summary>
    /// using OrgFramework and all.
    /// </summary>
    public class OrgFrameworkTree
    {
        private DataTable _srcTab;
        private XmlDocument _doc;

        public OrgFrameworkTree()
        {
            this._srcTab = new DataTable();
            this._doc = new XmlDocument();
        }

        private void GetData(int orgID)
        {
            using (DataExchangeBridge dxb = new DataExchangeBridge(new ConnectionManager(CommonData.StudentStatusConnection)))
            {
                try
                {
                    // Loads every row with no filter, so the tree can hold any framework reachable
                    // from the root.
                    this._srcTab = dxb.GetDxbInstance.GetSingleDataTable("SELECT * FROM OrgFramework");

                    dxb.GetDxbInstance.TransactionCommit();
                }
                catch
                {
                    dxb.GetDxbInstance.TransactionRollback();
                    throw;
                }
            }

            // The root is chosen by its OrgId column, but from here on the links use FrameworkId.
            // Only the first match is used, and no match leaves the document empty, so the result
            // is an empty string.
            DataRow[] orgTab = this._srcTab.Select(string.Format("OrgId = {0}", orgID));
            if (orgTab.Length == 0)
            {
                return;
            }
            else
            {
                XmlNode fwNode = this._doc.CreateNode(XmlNodeType.Element, "orgnode", "");
                fwNode.Attributes.Append(this._doc.CreateAttribute("FrameworkId")).Value = orgTab[0]["FrameworkId"].ToString();
                fwNode.Attributes.Append(this._doc.CreateAttribute("FrameworkName")).Value = orgTab[0]["FrameworkName"].ToString();
                fwNode.Attributes.Append(this._doc.CreateAttribute("ClickEvent")).Value = string.Format("javascript:SelNode('{0}','{1}');", orgTab[0]["FrameworkId"].ToString(), HttpUtility.JavaScriptStringEncode(orgTab[0]["FrameworkName"].ToString()));

                this._doc.AppendChild(fwNode);

                this.BuildTreeNode(Convert.ToInt32(orgTab[0]["FrameworkId"].ToString()), fwNode);
            }
        }

        /// <summary>
        /// Depth-first: each child element is appended before its own children are searched, so
        /// document order follows the hierarchy. ParentFrameworkId links must not form a loop, or
        /// the recursion never ends.
        /// </summary>
        private void BuildTreeNode(int parentID, XmlNode fwNode)
        {
            DataRow[] childOrgTabs = this._srcTab.Select(string.Format("ParentFrameworkId = {0}", parentID));
            XmlNode childFWNode;
            foreach (DataRow childOrgTab in childOrgTabs)
            {
                childFWNode = this._doc.CreateNode(XmlNodeType.Element, "orgnode", "");
                childFWNode.Attributes.Append(this._doc.CreateAttribute("FrameworkId")).Value = childOrgTab["FrameworkId"].ToString();
                childFWNode.Attributes.Append(this._doc.CreateAttribute("FrameworkName")).Value = childOrgTab["FrameworkName"].ToString();
                childFWNode.Attributes.Append(this._doc.CreateAttribute("ClickEvent")).Value = string.Format("javascript:SelNode('{0}','{1}');", childOrgTab["FrameworkId"].ToString(), HttpUtility.JavaScriptStringEncode(childOrgTab["FrameworkName"].ToString()));

                fwNode.AppendChild(childFWNode);

                this.BuildTreeNode(Convert.ToInt32(childOrgTab["FrameworkId"].ToString()), childFWNode);
            }
        }

        public string GetTreeXmlString(int orgID)
        {
            // Clearing first is required because an XmlDocument cannot take a second root element.
            this._doc.RemoveAll();
            this.GetData(orgID);

            return this._doc.OuterXml;
        }
    }
}
