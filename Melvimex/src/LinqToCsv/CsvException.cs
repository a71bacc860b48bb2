/*
 * Defines the library's exceptions for mismatches between CSV data and the target type: column
 * names with no matching member, members lacking the CsvColumn attribute, rows with more fields
 * than the type can take, and required values that are absent. Each builds its message with
 * string.Format, appends FileNameMessage(fileName), and copies its arguments into Exception.Data
 * under fixed keys such as TypeName and LineNbr, so handlers can read them without parsing the
 * text.
 */
namespace Melvimex.LinqToCsv 
{
	public class NameNotInTypeException : LINQtoCSVException
	{
		/// <summary>
		/// fieldName fills {0} and typeName {1}: fieldName "Cost" with typeName "Product" names
		/// column "Cost" and type "Product".
		/// </summary>
		public NameNotInTypeException(string typeName, string fieldName, string fileName)
			: base(string.Format(
				"The input file has column name \"{0}\" in the first record, "
					+ "but there is no field or property with that name in type \"{1}\"." + FileNameMessage(fileName),
				fieldName, typeName))
		{
			this.Data["TypeName"] = typeName;
			this.Data["FieldName"] = fieldName;
			this.Data["FileName"] = fileName;
		}
	}

	public class MissingCsvColumnAttributeException : LINQtoCSVException
	{
		public MissingCsvColumnAttributeException(string typeName, string fieldName, string fileName)
			: base(string.Format("Field \"{0}\" in type \"{1}\" does not have the CsvColumn attribute." + FileNameMessage(fileName), fieldName, typeName))
		{
			this.Data["TypeName"] = typeName;
			this.Data["FieldName"] = fieldName;
			this.Data["FileName"] = fileName;
		}
	}

	public class TooManyDataFieldsException : LINQtoCSVException
	{
		public TooManyDataFieldsException(string typeName, int lineNbr, string fileName)
			: base(string.Format("Line {0} has more fields then are available in type \"{1}\"." + FileNameMessage(fileName),
				lineNbr, typeName))
		{
			this.Data["TypeName"] = typeName;
			// The line number is stored as a boxed int, not as text.
			this.Data["LineNbr"] = lineNbr;
			this.Data["FileName"] = fileName;
		}
	}

	public class TooManyNonCsvColumnDataFieldsException : LINQtoCSVException
	{
		public TooManyNonCsvColumnDataFieldsException(string typeName, int lineNbr, string fileName)
			: base(string.Format(
				"Line {0} has more fields then there are fields or properties in type \"{1}\" "
					+ "with the CsvColumn attribute set." + FileNameMessage(fileName), lineNbr, typeName))
		{
			this.Data["TypeName"] = typeName;
			this.Data["LineNbr"] = lineNbr;
			this.Data["FileName"] = fileName;
		}
	}

	public class MissingFieldIndexException : LINQtoCSVException
	{
		public MissingFieldIndexException(string typeName, int lineNbr, string fileName)
			: base(string.Format(
				"Line {0} has more fields then there are fields or properties in type \"{1}\" "
					+ "with a FieldIndex." + FileNameMessage(fileName), lineNbr, typeName))
		{
			this.Data["TypeName"] = typeName;
			this.Data["LineNbr"] = lineNbr;
			this.Data["FileName"] = fileName;
		}
	}

	public class MissingRequiredFieldException : LINQtoCSVException
	{
		public MissingRequiredFieldException(string typeName, string fieldName, int lineNbr, string fileName)
			: base(string.Format(
				"In line {0}, no value provided for required field or property \"{1}\" in type \"{2}\"."
					+ FileNameMessage(fileName), lineNbr, fieldName, typeName))
		{
			this.Data["TypeName"] = typeName;
			this.Data["LineNbr"] = lineNbr;
			this.Data["FileName"] = fileName;
			// Unlike the field-count exceptions, this one also records FieldName.
			this.Data["FieldName"] = fieldName;
		}
	}
}
