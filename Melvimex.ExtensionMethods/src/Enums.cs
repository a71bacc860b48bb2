/*
 * Defines enums naming comparison, logical and string operators, sort order, mime lookup source
 * and transfer direction. ComparisonOperatorTypes and ConditionalOperatorTypes take their numbers
 * from System.Linq.Expressions.ExpressionType, so a member can be cast straight to the matching
 * expression node type. The older enums below use default numbering from zero.
 */
using System;
using System.Web;

namespace Melvimex.ExtensionMethods
{
    public enum ComparisonOperatorTypes
    {
        Equals = (int)System.Linq.Expressions.ExpressionType.Equal,
        NotEquals = (int)System.Linq.Expressions.ExpressionType.NotEqual,
        LessThan = (int)System.Linq.Expressions.ExpressionType.LessThan,
        LessThanOrEqual = (int)System.Linq.Expressions.ExpressionType.LessThanOrEqual,
        GreaterThan = (int)System.Linq.Expressions.ExpressionType.GreaterThan,
        GreaterThanOrEqual = (int)System.Linq.Expressions.ExpressionType.GreaterThanOrEqual,
    }
    /// <summary>
    /// And and Or map to the bitwise node types, which evaluate both sides; AndAlso and OrElse map
    /// to the short-circuit ones.
    /// </summary>
    public enum ConditionalOperatorTypes
    {
        And = (int)System.Linq.Expressions.ExpressionType.And,
        AndAlso = (int)System.Linq.Expressions.ExpressionType.AndAlso,
        Or = (int)System.Linq.Expressions.ExpressionType.Or,
        OrElse = (int)System.Linq.Expressions.ExpressionType.OrElse,
        ExclusiveOr = (int)System.Linq.Expressions.ExpressionType.ExclusiveOr,
    }

    public enum StringOperatorTypes
    {
        Equals = (int)System.Linq.Expressions.ExpressionType.Equal,
        NotEquals = (int)System.Linq.Expressions.ExpressionType.NotEqual,
        StartsWith = (int)System.Linq.Expressions.ExpressionType.Or,
        EndsWith = (int)System.Linq.Expressions.ExpressionType.OrElse,
        Contains = 38,
    }

    // Consider using built-in Linq.Expression Equality types
    public enum EqualityOperatorType
    {
        /// <summary>
        /// Numbered 0 and 1 by default, so these do not line up with the ExpressionType values
        /// above.
        /// </summary>
        EqualTo,
        NotEqualTo,
    }
    // Consider using built-in Linq.Expression Relational types

    /// <summary>
    /// This is the old model, consider using the 
    /// Linq.Expression.ExpressionType.* for the
    /// Comparison, Conditional, and String operator types
    /// </summary>
    public enum ConditionalOperatorType
    {
        And,
        Or,
    }

    /// <summary>
    /// Members run from 0 to 5 in declared order; converting to ComparisonOperatorTypes must go by
    /// name, not by number.
    /// </summary>
    public enum RelationalOperatorType
    {
        EqualTo,
        NotEqualTo,
        LargerThan,
        LargerThanOrEqualTo,
        LessThan,
        LessThanOrEqualTo,
    }


    public enum SortOrderType
    {
        Ascending,
        Descending,
    }

    public enum MimeHelperType
    {
        List,
        Registry,
        FileData
    }

    public enum FileTransferType
    {
        Download,
        Upload
    }
}
