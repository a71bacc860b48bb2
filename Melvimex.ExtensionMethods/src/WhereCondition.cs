/*
 * Builds typed filter predicates over T from a property path, an operator and a constant, keeping
 * both an expression tree and a compiled delegate. A constructor walks the dotted path to a member
 * access, joins it to the constant through CombineExpression, wraps that in a one-parameter lambda
 * and compiles it once; Matches then only invokes the delegate. Combine joins two conditions'
 * lambda bodies and, separately, their delegates, and the params overload folds a list left to
 * right. WhereCondition<T, S> fixes the constant's type to S.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Melvimex.ExtensionMethods
{
	public class WhereCondition<T> : WhereCondition
	{
		/// <summary>
		/// Set by the property-path constructors and by Combine; the parameterless constructor
		/// leaves it null, so Matches needs one of those first.
		/// </summary>
		public Func<T, bool> del;

		public WhereCondition() { }

		public WhereCondition(string propName, ConditionalOperatorTypes condType, object value, Type valueType)
		{
			// "Address.City" splits into two names: the first is looked up on T, each later one on
			// the previous property's type; GetUpperBound(0) is Length - 1, so every name after
			// the first is visited. An unknown name gives a null property, which MakeMemberAccess
			// rejects.
			string[] chainedPropertyNames = propName.Split('.');
			PropertyInfo property = typeof(T).GetProperty(chainedPropertyNames[0]);
			ParameterExpression param = GetParamInstance(typeof(T));
			MemberExpression prop = Expression.MakeMemberAccess(param, property);
			for (int i = 1; i <= chainedPropertyNames.GetUpperBound(0); i++)
			{
				property = property.PropertyType.GetProperty(chainedPropertyNames[i]);
				prop = Expression.MakeMemberAccess(prop, property);
			}
			// Typed with valueType, so the value must be assignable to that type or
			// Expression.Constant throws.
			ConstantExpression con = Expression.Constant(value, valueType);
			Expression e = CombineExpression(prop, condType, con);
			LambdaExpr = Expression.Lambda<Func<T, bool>>(e, param);
			del = (Func<T, bool>)LambdaExpr.Compile();
		}

		public WhereCondition(string propName, ComparisonOperatorTypes condType, object value, Type valueType)
		{
			string[] chainedPropertyNames = propName.Split('.');
			PropertyInfo property = typeof(T).GetProperty(chainedPropertyNames[0]);
			ParameterExpression param = GetParamInstance(typeof(T));
			MemberExpression prop = Expression.MakeMemberAccess(param, property);
			for (int i = 1; i <= chainedPropertyNames.GetUpperBound(0); i++)
			{
				property = property.PropertyType.GetProperty(chainedPropertyNames[i]);
				prop = Expression.MakeMemberAccess(prop, property);
			}
			ConstantExpression con = Expression.Constant(value, valueType);
			Expression e = CombineExpression(prop, condType, con);
			LambdaExpr = Expression.Lambda<Func<T, bool>>(e, param);
			del = (Func<T, bool>)LambdaExpr.Compile();
		}

		public WhereCondition(string propName, StringOperatorTypes condType, object value, Type valueType)
		{
			string[] chainedPropertyNames = propName.Split('.');
			PropertyInfo property = typeof(T).GetProperty(chainedPropertyNames[0]);
			ParameterExpression param = GetParamInstance(typeof(T));
			MemberExpression prop = Expression.MakeMemberAccess(param, property);
			for (int i = 1; i <= chainedPropertyNames.GetUpperBound(0); i++)
			{
				property = property.PropertyType.GetProperty(chainedPropertyNames[i]);
				prop = Expression.MakeMemberAccess(prop, property);
			}
			ConstantExpression con = Expression.Constant(value, valueType);
			Expression e = CombineExpression(prop, condType, con);
			LambdaExpr = Expression.Lambda<Func<T, bool>>(e, param);
			del = (Func<T, bool>)LambdaExpr.Compile();
		}

		public static WhereCondition<T> Combine(WhereCondition<T> cond1, ConditionalOperatorTypes condType, WhereCondition<T> cond2)
		{
			WhereCondition<T> c = new WhereCondition<T>();
			Expression e = CombineExpression(cond1.LambdaExpr.Body, condType, cond2.LambdaExpr.Body);
			ParameterExpression[] parms = new ParameterExpression[] { GetParamInstance(typeof(T)) };
			c.LambdaExpr = Expression.Lambda<Func<T, bool>>(e, parms);
			// The delegate is combined from the two already compiled delegates rather than by
			// compiling the merged lambda.
			c.del = CombineFunc<T>(cond1.del, condType, cond2.del);
			return c;
		}

		public static WhereCondition<T> Combine(WhereCondition<T> cond1, ConditionalOperatorTypes condType, params WhereCondition<T>[] conditions)
		{
			// Left fold: for conditions c2 and c3 the result is (cond1 op c2) op c3; an empty
			// array returns cond1 itself.
			WhereCondition<T> c = cond1;
			foreach (WhereCondition<T> cond in conditions)
			{
				c = WhereCondition.Combine<T>(c, condType, cond);
			}
			return c;
		}

		public bool Matches(T row)
		{
			return del.Invoke(row);
		}
	}

	public class WhereCondition<T, S> : WhereCondition<T>
	{
		public WhereCondition(string propName, ConditionalOperatorTypes condType, S value)
			: base(propName, condType, value, typeof(S))
		{
		}

		public WhereCondition(string propName, ComparisonOperatorTypes condType, S value)
			: base(propName, condType, value, typeof(S))
		{
		}

		public WhereCondition(string propName, StringOperatorTypes condType, S value)
			: base(propName, condType, value, typeof(S))
		{
		}
	}
}
