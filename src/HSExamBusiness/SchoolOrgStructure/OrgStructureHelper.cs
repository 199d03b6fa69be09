/*
 * Wraps a new SchoolStructure typed dataset in BaseHSExam and calls the inherited
 * GetAllStuEntityData as soon as it is constructed.
 */
using DxbClient.DataExchangeBridgeExtension;
using DxbClient;
using HSExamModel.TypedDataSet.School;

using HSExamModel.TypedDataSet;

namespace HSExamBusiness.SchoolOrgStructure
{
    class OrgStructureHelper : BaseHSExam<SchoolStructure>
    {
        public OrgStructureHelper()
            : base(new SchoolStructure())
        {
            GetAllStuEntityData();
        }
    }
}
