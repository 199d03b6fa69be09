// SQL Server stand-in: turns ScriptDom T-SQL fragments (queries, expressions, data statements) into SQLite SQL text.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn
{
    /// <summary>
    /// 把一条 T-SQL 语句的语法树译成 SQLite 的 SQL;变量译作参数 @pN,N 是它在 Variables 里的下标
    /// </summary>
    internal sealed class TSqlTranslator
    {
        #region 字段
        public readonly List<string> Variables = new List<string>();
        private readonly Func<string, List<StandInColumn>> _columns;
        private readonly Dictionary<string, Dictionary<string, string>> _applied = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        public TSqlTranslator(Func<string, List<StandInColumn>> columns)
        {
            _columns = columns;
        }
        #endregion

        #region 名字
        public static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        public static string Literal(string s)
        {
            return "'" + s.Replace("'", "''") + "'";
        }

        /// <summary>
        /// 表名,去掉库名与架构名(dbo.)
        /// </summary>
        public static string TableName(SchemaObjectName name)
        {
            // Database and schema parts are dropped, so dbo.T and another schema's T resolve to
            // the same table here, unlike SQL Server.
            return name.BaseIdentifier.Value;
        }

        public static string TypeName(DataTypeReference type)
        {
            ParameterizedDataTypeReference p = type as ParameterizedDataTypeReference;
            return type.Name.BaseIdentifier.Value.ToLowerInvariant() + (p != null && p.Parameters.Count > 0 ? "(" + string.Join(",", p.Parameters.Select(l => l is MaxLiteral ? "max" : l.Value)) + ")" : "");
        }

        private static string Last(ColumnReferenceExpression c)
        {
            return c.MultiPartIdentifier.Identifiers.Last().Value;
        }

        private static string Multi(IList<Identifier> ids)
        {
            return string.Join(".", ids.Skip(Math.Max(0, ids.Count - 2)).Select(i => Quote(i.Value)));
        }

        private string Param(string name)
        {
            int i = Variables.FindIndex(v => string.Equals(v, name, StringComparison.OrdinalIgnoreCase));
            if (i < 0)
            {
                Variables.Add(name);
                i = Variables.Count - 1;
            }
            return "@p" + i;
        }
        #endregion

        #region 查询
        public string Query(QueryExpression q)
        {
            QuerySpecification s = (QuerySpecification)q;
            return s.ForClause is XmlForClause ? "SELECT " + ForXml(s) : Spec(s);
        }

        private string Spec(QuerySpecification s, string list = null)
        {
            string from = s.FromClause == null ? "" : " FROM " + From(s.FromClause.TableReferences);
            return "SELECT " + (s.UniqueRowFilter == UniqueRowFilter.Distinct ? "DISTINCT " : "") + (list ?? SelectList(s.SelectElements)) + from + Where(s.WhereClause)
                + (s.GroupByClause == null ? "" : " GROUP BY " + string.Join(", ", s.GroupByClause.GroupingSpecifications.Select(g => Expr(((ExpressionGroupingSpecification)g).Expression))))
                + (s.HavingClause == null ? "" : " HAVING " + Bool(s.HavingClause.SearchCondition))
                + Tail(s.OrderByClause, s.TopRowFilter);
        }

        /// <summary>
        /// 选择列表:alias = expr 译作 expr AS alias,无名的表达式列叫 Column1、Column2……
        /// </summary>
        private string SelectList(IList<SelectElement> elements)
        {
            int unnamed = 0;
            return string.Join(", ", elements.Select(e =>
            {
                switch (e)
                {
                    case SelectStarExpression star:
                        return star.Qualifier == null ? "*" : Multi(star.Qualifier.Identifiers) + ".*";
                    case SelectSetVariable set:
                        return Expr(set.Expression);
                }
                SelectScalarExpression se = (SelectScalarExpression)e;
                string text = Expr(se.Expression);
                ColumnReferenceExpression col = se.Expression as ColumnReferenceExpression;
                if (se.ColumnName != null)
                {
                    return text + " AS " + Quote(se.ColumnName.Value);
                }
                if (col == null || col.ColumnType != ColumnType.Regular)
                {
                    return text + " AS " + Quote("Column" + (++unnamed));
                }
                return text.StartsWith("(") ? text + " AS " + Quote(Last(col)) : text;
            }));
        }

        /// <summary>
        /// TOP becomes LIMIT with its expression only, and PERCENT and WITH TIES are not read,
        /// unlike SQL Server, where TOP 10 PERCENT returns a tenth of the rows.
        /// </summary>
        private string Tail(OrderByClause order, TopRowFilter top)
        {
            return (order == null ? "" : " ORDER BY " + string.Join(", ", order.OrderByElements.Select(o => Expr(o.Expression) + (o.SortOrder == SortOrder.Descending ? " DESC" : ""))))
                + (top == null ? "" : " LIMIT " + Expr(top.Expression));
        }

        public string Where(WhereClause where)
        {
            return where == null ? "" : " WHERE " + Bool(where.SearchCondition);
        }

        /// <summary>
        /// FOR XML AUTO:每行一个以第一个表的别名为名的元素,各列为属性(NULL 不出现),按查询次序连起来,无行时为 NULL
        /// </summary>
        private string ForXml(QuerySpecification s)
        {
            // Only the first table in FROM names the row elements, and every column becomes an
            // attribute of that element, unlike SQL Server's FOR XML AUTO, which nests a child
            // element for each joined table's columns.
            TableReference t = s.FromClause.TableReferences[0];
            while (t is JoinTableReference)
            {
                t = ((JoinTableReference)t).FirstTableReference;
            }
            NamedTableReference n = (NamedTableReference)t;
            string row = string.Join(" || ", s.SelectElements.Cast<SelectScalarExpression>().Select(e =>
                string.Format("tsql_xml({0}, {1})", Literal(e.ColumnName != null ? e.ColumnName.Value : Last((ColumnReferenceExpression)e.Expression)), Expr(e.Expression))));
            return string.Format("(SELECT group_concat(x, '') FROM ({0}))", Spec(s, string.Format("'<{0}' || {1} || '/>' AS x", n.Alias != null ? n.Alias.Value : TableName(n.SchemaObject), row)));
        }
        #endregion

        #region 表
        public string From(IList<TableReference> tables)
        {
            return string.Join(", ", tables.Select(Table));
        }

        private string Table(TableReference t)
        {
            switch (t)
            {
                case NamedTableReference n:
                    return Quote(TableName(n.SchemaObject)) + (n.Alias == null ? "" : " AS " + Quote(n.Alias.Value));
                case QualifiedJoin q:
                    string kind = q.QualifiedJoinType == QualifiedJoinType.Inner ? " JOIN " : q.QualifiedJoinType == QualifiedJoinType.LeftOuter ? " LEFT JOIN " : q.QualifiedJoinType == QualifiedJoinType.RightOuter ? " RIGHT JOIN " : " FULL JOIN ";
                    return Table(q.FirstTableReference) + kind + Table(q.SecondTableReference) + " ON " + Bool(q.SearchCondition);
                case UnqualifiedJoin u when u.UnqualifiedJoinType == UnqualifiedJoinType.CrossJoin:
                    return Table(u.FirstTableReference) + " CROSS JOIN " + Table(u.SecondTableReference);
                case UnqualifiedJoin u:
                    // CROSS/OUTER APPLY 一个没有 FROM 的 SELECT:恰好一行,它的列代入引用处
                    string first = Table(u.FirstTableReference);
                    QueryDerivedTable d = (QueryDerivedTable)u.SecondTableReference;
                    // Only an APPLY of a derived SELECT with no FROM is handled, and its columns
                    // are inlined wherever they are referenced; SQL Server also accepts
                    // table-valued functions and multi-row subqueries on the right side.
                    _applied[d.Alias.Value] = ((QuerySpecification)d.QueryExpression).SelectElements.Cast<SelectScalarExpression>()
                        .ToDictionary(e => e.ColumnName.Value, e => "(" + Expr(e.Expression) + ")", StringComparer.OrdinalIgnoreCase);
                    return first;
                case QueryDerivedTable dt:
                    return "(" + Query(dt.QueryExpression) + ") AS " + Quote(dt.Alias.Value);
                case JoinParenthesisTableReference jp:
                    return "(" + Table(jp.Join) + ")";
            }
            throw new NotSupportedException(t.GetType().Name);
        }
        #endregion

        #region 表达式
        public string Expr(ScalarExpression e)
        {
            switch (e)
            {
                case ColumnReferenceExpression c when c.ColumnType == ColumnType.Wildcard:
                    return "*";
                case ColumnReferenceExpression c:
                    IList<Identifier> ids = c.MultiPartIdentifier.Identifiers;
                    foreach (KeyValuePair<string, Dictionary<string, string>> a in _applied)
                    {
                        string sub;
                        if ((ids.Count == 1 || string.Equals(ids[ids.Count - 2].Value, a.Key, StringComparison.OrdinalIgnoreCase)) && a.Value.TryGetValue(Last(c), out sub))
                        {
                            return sub;
                        }
                    }
                    return Multi(ids);
                case StringLiteral s:
                    return Literal(s.Value);
                case NullLiteral _:
                    return "NULL";
                case BinaryLiteral b:
                    return "X'" + b.Value.Substring(2) + "'";
                case Literal l:
                    return l.Value;
                case VariableReference v:
                    return Param(v.Name);
                case GlobalVariableExpression g:
                    return Param(g.Name);
                case BinaryExpression b:
                    string x = Expr(b.FirstExpression), y = Expr(b.SecondExpression);
                    if (b.BinaryExpressionType == BinaryExpressionType.Add)
                    {
                        // + 连接字符串;看不出类型时由 tsql_add 在运行时决定
                        return IsString(b.FirstExpression) || IsString(b.SecondExpression) ? "(" + x + " || " + y + ")" : "tsql_add(" + x + ", " + y + ")";
                    }
                    string op = b.BinaryExpressionType == BinaryExpressionType.Subtract ? " - " : b.BinaryExpressionType == BinaryExpressionType.Multiply ? " * "
                        : b.BinaryExpressionType == BinaryExpressionType.Divide ? " / " : b.BinaryExpressionType == BinaryExpressionType.Modulo ? " % " : null;
                    return "(" + x + op + y + ")";
                case UnaryExpression u:
                    // Both ~ and unary + emit only the operand, so a bitwise NOT is not applied
                    // here, unlike SQL Server.
                    return (u.UnaryExpressionType == UnaryExpressionType.Negative ? "-" : "") + Expr(u.Expression);
                case ParenthesisExpression p:
                    return "(" + Expr(p.Expression) + ")";
                case FunctionCall f:
                    return Function(f);
                case LeftFunctionCall lf:
                    return "tsql_left(" + string.Join(", ", lf.Parameters.Select(Expr)) + ")";
                case RightFunctionCall rf:
                    return "tsql_right(" + string.Join(", ", rf.Parameters.Select(Expr)) + ")";
                case ConvertCall cv:
                    return "tsql_convert(" + Literal(TypeName(cv.DataType)) + ", " + Expr(cv.Parameter) + ")";
                case CastCall cc:
                    return "tsql_convert(" + Literal(TypeName(cc.DataType)) + ", " + Expr(cc.Parameter) + ")";
                case ScalarSubquery sq:
                    return sq.QueryExpression.ForClause is XmlForClause ? ForXml((QuerySpecification)sq.QueryExpression) : "(" + Query(sq.QueryExpression) + ")";
                case SearchedCaseExpression sc:
                    return "CASE" + string.Concat(sc.WhenClauses.Select(w => " WHEN " + Bool(w.WhenExpression) + " THEN " + Expr(w.ThenExpression))) + Else(sc.ElseExpression);
                case SimpleCaseExpression cs:
                    return "CASE " + Expr(cs.InputExpression) + string.Concat(cs.WhenClauses.Select(w => " WHEN " + Expr(w.WhenExpression) + " THEN " + Expr(w.ThenExpression))) + Else(cs.ElseExpression);
            }
            throw new NotSupportedException(e.GetType().Name);
        }

        private string Else(ScalarExpression e)
        {
            return (e == null ? "" : " ELSE " + Expr(e)) + " END";
        }

        /// <summary>
        /// 静态可知是字符串的表达式
        /// </summary>
        private static bool IsString(ScalarExpression e)
        {
            switch (e)
            {
                case ParenthesisExpression p:
                    return IsString(p.Expression);
                case BinaryExpression b:
                    return b.BinaryExpressionType == BinaryExpressionType.Add && (IsString(b.FirstExpression) || IsString(b.SecondExpression));
                case ConvertCall c:
                    return TypeName(c.DataType).Contains("char");
                case CastCall c:
                    return TypeName(c.DataType).Contains("char");
            }
            return e is StringLiteral || e is LeftFunctionCall || e is RightFunctionCall;
        }

        /// <summary>
        /// 与数字字面量比较时另一边按数比较(SQL Server 把字符列转成数)
        /// </summary>
        private string Num(ScalarExpression e, params ScalarExpression[] others)
        {
            return others.All(IsNumber) && !(e is Literal) && !(e is UnaryExpression) ? "(" + Expr(e) + " + 0)" : Expr(e);
        }

        /// <summary>
        /// 字符串字面量与没有列类型的表达式比较时,按那个表达式的值的类型转换(SQL Server 把 '3' 转成 int)
        /// </summary>
        private static string As(ScalarExpression e, string other, string text)
        {
            return e is StringLiteral && !(other.StartsWith("\"") || other.StartsWith("'")) ? "tsql_as(" + other + ", " + text + ")" : text;
        }

        private static bool IsNumber(ScalarExpression e)
        {
            return e is IntegerLiteral || e is NumericLiteral || (e is UnaryExpression && IsNumber(((UnaryExpression)e).Expression));
        }

        private string Function(FunctionCall f)
        {
            string name = f.FunctionName.Value.ToLowerInvariant();
            switch (name)
            {
                case "isnull": name = "ifnull"; break;
                // SQLite's substr counts a negative start from the end of the string, unlike SQL
                // Server's SUBSTRING, where positions before 1 only shorten the result.
                case "substring": name = "substr"; break;
                case "getdate": case "len": case "charindex": case "replicate": case "stuff": name = "tsql_" + name; break;
                // SCOPE_IDENTITY() becomes a parameter named @@SCOPE_IDENTITY, so it yields
                // whatever value is bound to that parameter, not the last identity inserted as in
                // SQL Server.
                case "scope_identity": return Param("@@SCOPE_IDENTITY");
            }
            string text = name + "(" + (f.UniqueRowFilter == UniqueRowFilter.Distinct ? "DISTINCT " : "") + string.Join(", ", f.Parameters.Select(Expr)) + ")";
            if (f.OverClause != null)
            {
                text += " OVER (" + (f.OverClause.Partitions.Count > 0 ? "PARTITION BY " + string.Join(", ", f.OverClause.Partitions.Select(Expr)) : "") + Tail(f.OverClause.OrderByClause, null) + ")";
            }
            return text;
        }

        public string Bool(BooleanExpression b)
        {
            switch (b)
            {
                case BooleanComparisonExpression c:
                    string op;
                    switch (c.ComparisonType)
                    {
                        case BooleanComparisonType.Equals: op = " = "; break;
                        case BooleanComparisonType.GreaterThan: op = " > "; break;
                        case BooleanComparisonType.LessThan: op = " < "; break;
                        case BooleanComparisonType.GreaterThanOrEqualTo: case BooleanComparisonType.NotLessThan: op = " >= "; break;
                        case BooleanComparisonType.LessThanOrEqualTo: case BooleanComparisonType.NotGreaterThan: op = " <= "; break;
                        default: op = " <> "; break;
                    }
                    string x = Num(c.FirstExpression, c.SecondExpression), y = Num(c.SecondExpression, c.FirstExpression);
                    // Text comparison remains SQLite's binary comparison, which is case-sensitive
                    // and counts trailing spaces, unlike SQL Server, which ignores trailing spaces
                    // and, under its usual case-insensitive collations, letter case.
                    return As(c.FirstExpression, y, x) + op + As(c.SecondExpression, x, y);
                case BooleanBinaryExpression bb:
                    return "(" + Bool(bb.FirstExpression) + (bb.BinaryExpressionType == BooleanBinaryExpressionType.And ? " AND " : " OR ") + Bool(bb.SecondExpression) + ")";
                case BooleanNotExpression n:
                    return "NOT (" + Bool(n.Expression) + ")";
                case BooleanParenthesisExpression p:
                    return "(" + Bool(p.Expression) + ")";
                case BooleanIsNullExpression i:
                    return Expr(i.Expression) + (i.IsNot ? " IS NOT NULL" : " IS NULL");
                case LikePredicate l:
                    // The pattern is passed through unchanged, so SQL Server's [ ] character
                    // ranges are treated as literal text by SQLite's LIKE.
                    return Expr(l.FirstExpression) + (l.NotDefined ? " NOT LIKE " : " LIKE ") + Expr(l.SecondExpression) + (l.EscapeExpression == null ? "" : " ESCAPE " + Expr(l.EscapeExpression));
                case InPredicate i:
                    return (i.Subquery != null ? Expr(i.Expression) : Num(i.Expression, i.Values.ToArray())) + (i.NotDefined ? " NOT IN (" : " IN (")
                        + (i.Subquery != null ? Query(i.Subquery.QueryExpression) : string.Join(", ", i.Values.Select(Expr))) + ")";
                case BooleanTernaryExpression t:
                    return Num(t.FirstExpression, t.SecondExpression, t.ThirdExpression) + (t.TernaryExpressionType == BooleanTernaryExpressionType.NotBetween ? " NOT BETWEEN " : " BETWEEN ")
                        + Expr(t.SecondExpression) + " AND " + Expr(t.ThirdExpression);
                case ExistsPredicate ex:
                    return "EXISTS (" + Query(ex.Subquery.QueryExpression) + ")";
            }
            throw new NotSupportedException(b.GetType().Name);
        }
        #endregion

        #region 数据语句
        /// <summary>
        /// 写进日期列的值先规整成 yyyy-MM-dd HH:mm:ss.fff
        /// </summary>
        private string ToColumn(List<StandInColumn> all, string column, ScalarExpression value)
        {
            StandInColumn c = all.FirstOrDefault(a => string.Equals(a.Name, column, StringComparison.OrdinalIgnoreCase));
            return c != null && c.IsDate ? "tsql_convert('datetime', " + Expr(value) + ")" : Expr(value);
        }

        public string Insert(InsertSpecification ins)
        {
            string table = TableName(((NamedTableReference)ins.Target).SchemaObject);
            List<StandInColumn> all = _columns(table);
            // 不列列名时是除自增列外的全部列
            List<string> cols = ins.Columns.Count > 0 ? ins.Columns.Select(Last).ToList() : all.Where(a => !a.IsIdentity).Select(a => a.Name).ToList();
            ValuesInsertSource values = ins.InsertSource as ValuesInsertSource;
            return "INSERT INTO " + Quote(table) + " (" + string.Join(", ", cols.Select(Quote)) + ") " + (values == null ? Query(((SelectInsertSource)ins.InsertSource).Select)
                : "VALUES " + string.Join(", ", values.RowValues.Select(r => "(" + string.Join(", ", r.ColumnValues.Select((v, i) => ToColumn(all, cols[i], v))) + ")")));
        }

        /// <summary>
        /// UPDATE x SET ... FROM ...:x 从 FROM 里取出作更新目标,内连接的条件并入 WHERE
        /// </summary>
        public string Update(UpdateSpecification u)
        {
            string name = TableName(((NamedTableReference)u.Target).SchemaObject), table = name, alias = null, from = "";
            List<string> where = new List<string>();
            if (u.FromClause != null)
            {
                List<TableReference> rest = new List<TableReference>();
                foreach (TableReference t in u.FromClause.TableReferences)
                {
                    Flatten(t, rest, where);
                }
                NamedTableReference hit = Target(rest, name);
                rest.Remove(hit);
                table = TableName(hit.SchemaObject);
                alias = hit.Alias == null ? null : hit.Alias.Value;
                from = rest.Count == 0 ? "" : " FROM " + From(rest);
            }
            List<StandInColumn> all = _columns(table);
            string sets = string.Join(", ", u.SetClauses.Cast<AssignmentSetClause>().Select(s => Quote(Last(s.Column)) + " = " + ToColumn(all, Last(s.Column), s.NewValue)));
            if (u.WhereClause != null)
            {
                where.Add(Bool(u.WhereClause.SearchCondition));
            }
            return "UPDATE " + Quote(table) + (alias == null ? "" : " AS " + Quote(alias)) + " SET " + sets + from + (where.Count == 0 ? "" : " WHERE " + string.Join(" AND ", where));
        }

        private static NamedTableReference Target(List<TableReference> tables, string name)
        {
            return tables.OfType<NamedTableReference>().FirstOrDefault(n => string.Equals(n.Alias != null ? n.Alias.Value : TableName(n.SchemaObject), name, StringComparison.OrdinalIgnoreCase));
        }

        private void Flatten(TableReference t, List<TableReference> list, List<string> conditions)
        {
            QualifiedJoin q = t as QualifiedJoin;
            if (q != null && q.QualifiedJoinType == QualifiedJoinType.Inner)
            {
                Flatten(q.FirstTableReference, list, conditions);
                Flatten(q.SecondTableReference, list, conditions);
                conditions.Add(Bool(q.SearchCondition));
            }
            else
            {
                list.Add(t);
            }
        }

        /// <summary>
        /// DELETE x FROM ... JOIN ...:按 rowid 删
        /// </summary>
        public string Delete(DeleteSpecification d)
        {
            string name = TableName(((NamedTableReference)d.Target).SchemaObject);
            if (d.FromClause == null)
            {
                return "DELETE FROM " + Quote(name) + Where(d.WhereClause);
            }
            List<TableReference> tables = new List<TableReference>();
            foreach (TableReference t in d.FromClause.TableReferences)
            {
                Flatten(t, tables, new List<string>());
            }
            NamedTableReference hit = Target(tables, name);
            return "DELETE FROM " + Quote(hit == null ? name : TableName(hit.SchemaObject)) + " WHERE rowid IN (SELECT " + Quote(name) + ".rowid FROM " + From(d.FromClause.TableReferences) + Where(d.WhereClause) + ")";
        }
        #endregion
    }
}
