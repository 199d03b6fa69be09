/*
 * Gives derived business classes a typed DataSet bound to two connections: _hsCm, opened from
 * CommonData.HighSchoolExamConnection, and _stuCm, opened from CommonData.StudentStatusConnection.
 * The bulk load and save methods wrap the bound entity in a short-lived TypedDataSetManager
 * pointed at one of the two connections. The single-parameter loaders instead build a
 * SqlQueryString, attach it to the target DataSet's ExtendedProperties and let a local manager run
 * it. The two DataExchangeBridge objects are created lazily on first property access, and Dispose
 * releases them together with the last bulk manager.
 */
using System;
using System.Data;
using DxbClient;
using DxbClient.DataExchangeBridgeExtension;

namespace HSExamBusiness
{
    /// <summary>
    /// 招生系统基类
    /// </summary>
    /// <typeparam name="THSEntity"></typeparam>
    public class BaseHSExam<THSEntity>
        : IDisposable
        where THSEntity : DataSet
    {
        #region 构造函数
        /// <summary>
        /// Leaves _entity null, so BusinessEntity must be set before any bulk load or save. It must
        /// also be set before the single-parameter loaders without tabName, which read the table
        /// name from _entity.Tables[0].
        /// </summary>
        public BaseHSExam()
        {
            _hsCm = new ConnectionManager(CommonData.HighSchoolExamConnection);
            _stuCm = new ConnectionManager(CommonData.StudentStatusConnection);

        }

        /// <summary>
        /// Binds the given DataSet, so every later bulk load and save reads or writes this same
        /// instance.
        /// </summary>
        public BaseHSExam(THSEntity entity)
        {
            _hsCm = new ConnectionManager(CommonData.HighSchoolExamConnection);
            _stuCm = new ConnectionManager(CommonData.StudentStatusConnection);
            _entity = entity;
        }
        #endregion

        #region 字段
        /// <summary>
        /// 数据库链接
        /// </summary>
        protected ConnectionManager _hsCm;

        /// <summary>
        /// 查学生状态库链接
        /// </summary>
        protected ConnectionManager _stuCm;

        /// <summary>
        /// 作用于高中招生库事务对象
        /// </summary>
        private DataExchangeBridge _hsDxb;
        /// <summary>
        /// 作用于学生跟踪库事务库管理
        /// </summary>
        private DataExchangeBridge _stuDxb;

        /// <summary>
        /// 数据集管理器
        /// </summary>
        protected DxbClient.DataExchangeBridgeExtension.TypedDataSetManager<THSEntity> _entityMag;

        /// <summary>
        /// 绑定的实体
        /// </summary>
        protected THSEntity _entity;
        #endregion

        #region 方法

        #region 批量查询
        /// <summary>
        /// 获取高中招生库所有实体数据
        /// </summary>
        /// <returns></returns>
        public THSEntity GetAllHSEntityData()
        {
            // Each call replaces _entityMag with a new manager over _entity, which the using block
            // disposes. The rows stay in _entity, and the caller gets back the same object that
            // was bound.
            using (_entityMag = new TypedDataSetManager<THSEntity>(_entity))
            {
                // Pointing the manager at _hsCm before BindData is what makes this the
                // HighSchoolExam variant; GetAllStuEntityData differs only in this line.
                _entityMag.ConnectionManager = _hsCm;
                _entityMag.BindData();
            }

            return _entity;
        }

        /// <summary>
        /// 更新高中招生数据所有实体
        /// </summary>
        /// <returns></returns>
        public int SaveAllHSEntityData()
        {
            int result = 0;
            // result starts at 0 and is overwritten by the count UpdateData reports for the
            // pending changes in _entity.
            using (_entityMag = new TypedDataSetManager<THSEntity>(_entity))
            {
                _entityMag.ConnectionManager = _hsCm;
                result = _entityMag.UpdateData();
            }
            return result;
        }

        /// <summary>
        /// 获取学生状态跟踪库所有实体数据
        /// </summary>
        /// <returns></returns>
        public THSEntity GetAllStuEntityData()
        {
            // Loads through _stuCm into the same bound _entity that GetAllHSEntityData fills, so
            // both methods share one DataSet object.
            using (_entityMag = new TypedDataSetManager<THSEntity>(_entity))
            {
                _entityMag.ConnectionManager = _stuCm;
                _entityMag.BindData();
            }
            return _entity;
        }

        /// <summary>
        /// 更新学生状态跟踪数据所有实体
        /// </summary>
        /// <returns></returns>
        public int SaveAllStuEntityData()
        {
            int result = 0;
            // The entity is shared with SaveAllHSEntityData, so which database receives the
            // changes depends only on which of the two methods is called.
            using (_entityMag = new TypedDataSetManager<THSEntity>(_entity))
            {
                _entityMag.ConnectionManager = _stuCm;
                result = _entityMag.UpdateData();
            }
            return result;
        }
        #endregion

        #region 查询单个实体
        /// <summary>
        /// 根据字段参数加载高中招生库实体对象
        /// </summary>
        /// <param name="pName">字段列名称</param>
        /// <param name="pValue">字段值</param>
        /// <param name="refEntity">引用实体DataSet</param>
        public void GetHSEntityBySingleParam(string pName, object pValue, ref THSEntity refEntity)
        {
            // The parameter placeholder is built from the connection, so the same column name may
            // be formatted differently for _hsCm and _stuCm.
            FormatParameterName psarseParam = new FormatParameterName(_hsCm);

            SqlQueryString queryString = new SqlQueryString();
            // The SQL is keyed by the name of _entity's first table, not refEntity's, so that
            // table must be the one refEntity is meant to fill. Example: table Student with pName
            // ArchiveCode gives SELECT * FROM Student WHERE ArchiveCode = followed by the
            // placeholder built for ArchiveCode.
            queryString.SqlStrings.Add(
                _entity.Tables[0].TableName,
                string.Format("SELECT * FROM {0} WHERE {1} = {2}",
                    _entity.Tables[0].TableName,
                    pName,
                    psarseParam.BuildSqlParameterName(pName)));

            // The value is stored under Table.Column, for example Student.ArchiveCode, which
            // matches the table key used for the SQL text above.
            string queryKey = string.Format("{0}.{1}", _entity.Tables[0].TableName, pName);
            queryString.QueryParameters.Add(queryKey, pValue);
            // Clear removes every row from an earlier load, so refEntity ends up holding only this
            // query's result. The query then reaches the manager through ExtendedProperties under
            // QueryObjectKey.
            refEntity.Clear();
            refEntity.ExtendedProperties[TypedDataSetManager<DataSet>.QueryObjectKey] = queryString;
            // A local manager is used here, so _entityMag is left untouched by single-entity
            // loads.
            using (TypedDataSetManager<THSEntity> entityMag = new TypedDataSetManager<THSEntity>(refEntity))
            {
                entityMag.ConnectionManager = _hsCm;
                entityMag.BindData();
            }
        }

        /// <summary>
        /// 根据字段参数加载高中招生库实体对象
        /// </summary>
        /// <param name="pName">字段列名称</param>
        /// <param name="pValue">字段值</param>
        /// <param name="refEntity">引用实体DataSet</param>
        /// <param name="tabName">表名</param>
        public void GetHSEntityBySingleParam(string pName, object pValue, string tabName, ref THSEntity refEntity)
        {
            // Works like the overload above, except the caller names the table, so _entity need
            // not be bound. The parameter key becomes tabName.pName.
            FormatParameterName psarseParam = new FormatParameterName(_hsCm);

            SqlQueryString queryString = new SqlQueryString();
            queryString.SqlStrings.Add(
                tabName,
                string.Format("SELECT * FROM {0} WHERE {1} = {2}",
                    tabName,
                    pName,
                    psarseParam.BuildSqlParameterName(pName)));
            queryString.QueryParameters.Add(tabName + "." + pName, pValue);
            refEntity.Clear();
            refEntity.ExtendedProperties[TypedDataSetManager<DataSet>.QueryObjectKey] = queryString;
            using (TypedDataSetManager<THSEntity> entityMag = new TypedDataSetManager<THSEntity>(refEntity))
            {
                entityMag.ConnectionManager = _hsCm;
                entityMag.BindData();
            }
        }


        /// <summary>
        /// 根据字段参数加载学生状态跟踪库实体对象
        /// </summary>
        /// <param name="pName">字段列名称</param>
        /// <param name="pValue">字段值</param>
        /// <param name="refEntity">引用实体DataSet</param>
        public void GetStuEntityBySingleParam(string pName, object pValue, ref THSEntity refEntity)
        {
            // Mirrors the first HighSchoolExam overload, but both the placeholder and the query go
            // through _stuCm.
            FormatParameterName psarseParam = new FormatParameterName(_stuCm);

            SqlQueryString queryString = new SqlQueryString();
            queryString.SqlStrings.Add(
                _entity.Tables[0].TableName,
                string.Format("SELECT * FROM {0} WHERE {1} = {2}",
                    _entity.Tables[0].TableName,
                    pName,
                    psarseParam.BuildSqlParameterName(pName)));

            string queryKey = string.Format("{0}.{1}", _entity.Tables[0].TableName, pName);
            queryString.QueryParameters.Add(queryKey, pValue);
            refEntity.Clear();
            refEntity.ExtendedProperties[TypedDataSetManager<DataSet>.QueryObjectKey] = queryString;
            using (TypedDataSetManager<THSEntity> entityMag = new TypedDataSetManager<THSEntity>(refEntity))
            {
                entityMag.ConnectionManager = _stuCm;
                entityMag.BindData();
            }
        }

        /// <summary>
        /// 根据字段参数加载学生状态跟踪库实体对象
        /// </summary>
        /// <param name="pName">字段列名称</param>
        /// <param name="pValue">字段值</param>
        /// <param name="refEntity">引用实体DataSet</param>
        /// <param name="tabName">表名</param>
        public void GetStuEntityBySingleParam(string pName, object pValue, string tabName, ref THSEntity refEntity)
        {
            // The caller-supplied table name is used for the SQL, the parameter key and the query
            // dictionary alike.
            FormatParameterName psarseParam = new FormatParameterName(_stuCm);

            SqlQueryString queryString = new SqlQueryString();
            queryString.SqlStrings.Add(
                tabName,
                string.Format("SELECT * FROM {0} WHERE {1} = {2}",
                    tabName,
                    pName,
                    psarseParam.BuildSqlParameterName(pName)));
            queryString.QueryParameters.Add(tabName + "." + pName, pValue);
            refEntity.Clear();
            refEntity.ExtendedProperties[TypedDataSetManager<DataSet>.QueryObjectKey] = queryString;
            using (TypedDataSetManager<THSEntity> entityMag = new TypedDataSetManager<THSEntity>(refEntity))
            {
                entityMag.ConnectionManager = _stuCm;
                entityMag.BindData();
            }
        }
        #endregion

        #region 属性

        /// <summary>
        /// 设置或获取强类型业务对象
        /// </summary>
        public THSEntity BusinessEntity
        {
            // Replacing the entity affects every later bulk load and save; DataSets already passed
            // as refEntity are not touched.
            get { return _entity; }
            set { _entity = value; }
        }

        /// <summary>
        /// 获取高中招生库事务对象
        /// </summary>
        public IDataExchangeBridge GetHSDxb
        {
            get
            {
                // The bridge is created on first access and then reused, so every read of this
                // property gets its instance from the same bridge until Dispose.
                if (_hsDxb == null)
                {
                    _hsDxb = new DataExchangeBridge(_hsCm);
                }
                return _hsDxb.GetDxbInstance;
            }
        }

        /// <summary>
        /// 获取学生状态跟踪库事务对象
        /// </summary>
        public  IDataExchangeBridge GetStuDxb
        {
            get
            {
                if (_stuDxb == null)
                {
                    // Built over _stuCm, independently of the HighSchoolExam bridge; reading one
                    // property never creates the other bridge.
                    _stuDxb = new DataExchangeBridge(_stuCm);
                }
                return _stuDxb.GetDxbInstance;
            }
        }
        #endregion

        #region IDispose

        public void Dispose()
        {
            // Each bridge is disposed only if its property was read at least once. _entityMag
            // holds the manager from the most recent bulk call, or is null if none ran.
            if (_hsDxb != null)
            {
                _hsDxb.Dispose();
            }
            if (_stuDxb != null)
            {
                _stuDxb.Dispose();
            }
            if (_entityMag != null)
            {
                _entityMag.Dispose();
            }
        }
        #endregion

        #endregion

    }
}
