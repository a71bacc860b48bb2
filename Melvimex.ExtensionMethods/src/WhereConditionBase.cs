/*
 * Builds pieces of LINQ expression trees and delegates for typed where-conditions.
 * GetParamInstance hands out one shared parameter per type, the CombineExpression overloads join
 * two bodies with an operator, and CombineFunc does the same for compiled predicates. The
 * parameter cache is the only shared state, and each lookup locks it.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Melvimex.ExtensionMethods
{
	/// <summary>
	/// Shared parts of the typed WhereCondition classes: one parameter per type, so that bodies
	/// built apart can be combined in one lambda, and the operator mapping.
	/// </summary>
	public class WhereCondition
	{
		/// <summary>
		/// Expression trees match parameters by reference, so bodies built against the one cached
		/// parameter for a type can sit under a single lambda.
		/// </summary>
		private static readonly Dictionary<Type, ParameterExpression> paramInstances = new Dictionary<Type, ParameterExpression>();

		public LambdaExpression LambdaExpr;

		public static ParameterExpression GetParamInstance(Type type)
		{
			lock (paramInstances)
			{
				ParameterExpression param;
				if (!paramInstances.TryGetValue(type, out param))
				{
					param = Expression.Parameter(type, "x");
					paramInstances.Add(type, param);
				}
				return param;
			}
		}

		public static Expression CombineExpression(Expression left, ConditionalOperatorTypes condType, Expression right)
		{
			// The enum value is cast straight to ExpressionType, so each member's number has to
			// equal the binary node type it stands for.
			return Expression.MakeBinary((ExpressionType)condType, left, right);
		}

		public static Expression CombineExpression(Expression left, ComparisonOperatorTypes condType, Expression right)
		{
			return Expression.MakeBinary((ExpressionType)condType, left, right);
		}

		public static Expression CombineExpression(Expression left, StringOperatorTypes condType, Expression right)
		{
			switch (condType)
			{
				case StringOperatorTypes.Equals:
				case StringOperatorTypes.NotEquals:
					return Expression.MakeBinary((ExpressionType)condType, left, right);
				default:
					// Every other member name is looked up as a string instance method taking one
					// string, and that method is called on left with right as its argument.
					return Expression.Call(left, typeof(string).GetMethod(condType.ToString(), new Type[] { typeof(string) }), right);
			}
		}

		public static Func<T, bool> CombineFunc<T>(Func<T, bool> func1, ConditionalOperatorTypes condType, Func<T, bool> func2)
		{
			switch (condType)
			{
				case ConditionalOperatorTypes.And:
					return x => func1(x) & func2(x);
				case ConditionalOperatorTypes.AndAlso:
					return x => func1(x) && func2(x);
				case ConditionalOperatorTypes.Or:
					return x => func1(x) | func2(x);
				case ConditionalOperatorTypes.OrElse:
					return x => func1(x) || func2(x);
				default:
					// Any value other than the four named ones, including an undefined one, is
					// combined with exclusive or.
					return x => func1(x) ^ func2(x);
			}
		}

		public static WhereCondition<T> Combine<T>(WhereCondition<T> cond1, ConditionalOperatorTypes condType, WhereCondition<T> cond2)
		{
			return WhereCondition<T>.Combine(cond1, condType, cond2);
		}
	}
}
