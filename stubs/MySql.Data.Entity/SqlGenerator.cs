// Stand-in for the MySql.Data.Entity package (the EF6 MySQL provider), which is not served.
// Turns Entity Framework's query command trees into MySQL/MariaDB SELECT statements.
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Globalization;
using System.Linq;

namespace MySql.Data.Entity
{
    internal class SqlGenerator
    {
        private class Select
        {
            public string Columns;
            public string From;
            public List<string> Where = new List<string>();
            public string OrderBy;
            public string Limit;
            public bool IsJoin;

            public bool IsPlain
            {
                get { return Columns == null && OrderBy == null && Limit == null; }
            }

            public override string ToString()
            {
                return "SELECT " + (Columns ?? "*") + " FROM " + From
                    + (Where.Count > 0 ? " WHERE " + string.Join(" AND ", Where) : "")
                    + (OrderBy != null ? " ORDER BY " + OrderBy : "")
                    + (Limit != null ? " LIMIT " + Limit : "");
            }
        }

        /// <summary>
        /// Only these four canonical functions translate here. The real provider maps many more,
        /// such as ToUpper, Length and Substring.
        /// </summary>
        private static readonly Dictionary<string, string> Functions = new Dictionary<string, string>
        {
            { "IndexOf", "LOCATE" }, { "Concat", "CONCAT" }, { "Year", "YEAR" }, { "Month", "MONTH" }
        };

        private readonly Dictionary<string, string> aliases = new Dictionary<string, string>();
        private readonly HashSet<string> joinRows = new HashSet<string>();

        public static string Generate(DbQueryCommandTree tree)
        {
            return new SqlGenerator().Relation(tree.Query, "t").ToString();
        }

        private Select Relation(DbExpression expression, string alias)
        {
            switch (expression.ExpressionKind)
            {
                case DbExpressionKind.Scan:
                    EntitySetBase set = ((DbScanExpression)expression).Target;
                    return new Select { From = Quote((set as EntitySet)?.Table ?? set.Name) + " AS " + Quote(alias) };
                case DbExpressionKind.Filter:
                    DbFilterExpression filter = (DbFilterExpression)expression;
                    Select filtered = Bound(filter.Input, alias, s => s.IsPlain);
                    filtered.Where.Add(Sql(filter.Predicate));
                    return filtered;
                case DbExpressionKind.Sort:
                    DbSortExpression sort = (DbSortExpression)expression;
                    Select sorted = Bound(sort.Input, alias, s => s.IsPlain);
                    sorted.OrderBy = string.Join(", ", sort.SortOrder.Select(k => Sql(k.Expression) + (k.Ascending ? " ASC" : " DESC")));
                    return sorted;
                case DbExpressionKind.Limit:
                    DbLimitExpression limit = (DbLimitExpression)expression;
                    Select limited = Relation(limit.Argument, alias);
                    if (limited.Limit != null)
                    {
                        limited = Wrap(limited, alias);
                    }
                    limited.Limit = Sql(limit.Limit);
                    return limited;
                case DbExpressionKind.Project:
                    DbProjectExpression project = (DbProjectExpression)expression;
                    Select projected = Bound(project.Input, alias, s => s.Columns == null);
                    DbNewInstanceExpression row = (DbNewInstanceExpression)project.Projection;
                    RowType rowType = (RowType)row.ResultType.EdmType;
                    projected.Columns = string.Join(", ", row.Arguments.Select((a, i) => Sql(a) + " AS " + Quote(rowType.Properties[i].Name)));
                    projected.IsJoin = false;
                    return projected;
                case DbExpressionKind.InnerJoin:
                case DbExpressionKind.LeftOuterJoin:
                    return Join((DbJoinExpression)expression);
                default:
                    // Kinds such as GroupBy, Skip, Distinct and UnionAll throw here, while the
                    // real provider translates them.
                    throw new NotSupportedException("Not supported in a query: " + expression.ExpressionKind);
            }
        }

        // The relation of a binding, made a derived table where it cannot take another clause; its variable names it.
        private Select Bound(DbExpressionBinding binding, string alias, Func<Select, bool> canExtend)
        {
            Select select = Relation(binding.Expression, alias);
            if (!canExtend(select))
            {
                select = Wrap(select, alias);
            }
            if (select.IsJoin)
            {
                joinRows.Add(binding.VariableName);
            }
            else
            {
                aliases[binding.VariableName] = alias;
            }
            return select;
        }

        private Select Wrap(Select select, string alias)
        {
            if (select.IsJoin && select.Columns == null)
            {
                throw new NotSupportedException("A join cannot be a derived table without a projection.");
            }
            return new Select { From = "(" + select + ") AS " + Quote(alias) };
        }

        private Select Join(DbJoinExpression join)
        {
            Select left = Bound(join.Left, join.Left.VariableName, s => s.IsPlain);
            Select right = Bound(join.Right, join.Right.VariableName, s => s.IsPlain);
            bool inner = join.ExpressionKind == DbExpressionKind.InnerJoin;
            string on = Sql(join.JoinCondition);
            Select joined = new Select { IsJoin = true };
            joined.Where.AddRange(left.Where);
            if (inner)
            {
                joined.Where.AddRange(right.Where);
            }
            else
            {
                on = string.Join(" AND ", new[] { on }.Concat(right.Where));
            }
            joined.From = left.From + (inner ? " INNER JOIN " : " LEFT OUTER JOIN ")
                + (right.IsJoin ? "(" + right.From + ")" : right.From) + " ON " + on;
            return joined;
        }

        private string Sql(DbExpression expression)
        {
            switch (expression.ExpressionKind)
            {
                case DbExpressionKind.Constant:
                    return Literal(((DbConstantExpression)expression).Value);
                case DbExpressionKind.Null:
                    return "NULL";
                case DbExpressionKind.ParameterReference:
                    return "@" + ((DbParameterReferenceExpression)expression).ParameterName;
                case DbExpressionKind.Property:
                    return Column((DbPropertyExpression)expression);
                case DbExpressionKind.Equals:
                    return Binary(expression, " = ");
                case DbExpressionKind.NotEquals:
                    return Binary(expression, " <> ");
                case DbExpressionKind.LessThan:
                    return Binary(expression, " < ");
                case DbExpressionKind.LessThanOrEquals:
                    return Binary(expression, " <= ");
                case DbExpressionKind.GreaterThan:
                    return Binary(expression, " > ");
                case DbExpressionKind.GreaterThanOrEquals:
                    return Binary(expression, " >= ");
                case DbExpressionKind.And:
                    return Binary(expression, " AND ");
                case DbExpressionKind.Or:
                    return Binary(expression, " OR ");
                case DbExpressionKind.Not:
                    return "(NOT " + Sql(((DbNotExpression)expression).Argument) + ")";
                case DbExpressionKind.IsNull:
                    return "(" + Sql(((DbIsNullExpression)expression).Argument) + " IS NULL)";
                case DbExpressionKind.Case:
                    DbCaseExpression caseExpression = (DbCaseExpression)expression;
                    return "(CASE" + string.Concat(caseExpression.When.Select((w, i) => " WHEN " + Sql(w) + " THEN " + Sql(caseExpression.Then[i])))
                        + " ELSE " + Sql(caseExpression.Else) + " END)";
                case DbExpressionKind.Function:
                    DbFunctionExpression function = (DbFunctionExpression)expression;
                    string name;
                    if (function.Function.NamespaceName != "Edm" || !Functions.TryGetValue(function.Function.Name, out name))
                    {
                        throw new NotSupportedException("Function not supported: " + function.Function.FullName);
                    }
                    return name + "(" + string.Join(", ", function.Arguments.Select(Sql)) + ")";
                default:
                    // Arithmetic, Like, In and cast expressions throw here, unlike in the real
                    // provider.
                    throw new NotSupportedException("Not supported in an expression: " + expression.ExpressionKind);
            }
        }

        private string Binary(DbExpression expression, string op)
        {
            DbBinaryExpression binary = (DbBinaryExpression)expression;
            return "(" + Sql(binary.Left) + op + Sql(binary.Right) + ")";
        }

        // A property path from a variable: through the rows of joins down to a column of a table alias.
        private string Column(DbPropertyExpression property)
        {
            List<string> path = new List<string>();
            DbExpression instance = property;
            while (instance.ExpressionKind == DbExpressionKind.Property)
            {
                path.Insert(0, ((DbPropertyExpression)instance).Property.Name);
                instance = ((DbPropertyExpression)instance).Instance;
            }
            if (instance.ExpressionKind != DbExpressionKind.VariableReference)
            {
                throw new NotSupportedException("Property of " + instance.ExpressionKind);
            }
            string variable = ((DbVariableReferenceExpression)instance).VariableName;
            int step = 0;
            while (joinRows.Contains(variable))
            {
                variable = path[step++];
            }
            return Quote(aliases[variable]) + "." + Quote(path[step]);
        }

        private static string Literal(object value)
        {
            if (value is string)
            {
                return "'" + ((string)value).Replace("\\", "\\\\").Replace("'", "''") + "'";
            }
            if (value is bool)
            {
                return (bool)value ? "1" : "0";
            }
            if (value is DateTime)
            {
                return "'" + ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static string Quote(string name)
        {
            return "`" + name.Replace("`", "``") + "`";
        }
    }
}
