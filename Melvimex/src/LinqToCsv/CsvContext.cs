namespace Melvimex.LinqToCsv 
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;

	/// <summary>
	/// A CsvContext object has methods to read CSV data into IEnumerable<T> objects
	/// 	and write IEnumerable<T> objects to CSV files.  This is the heart of the
	/// 	LINQ to CSV library.
	/// </summary>
	/// <example>
	/// 	This sample opens a CSV file containing product information, 
	/// 	converts the product data into an enumerable set of c# objects,
	/// 	and then selects the most expensive products.
	/// <code>
	/// 		CsvContext cc = new CsvContext();
	///
	/// 		CsvFileDescription inputFileDescription = new CsvFileDescription
	/// 		{
	/// 		    SeparatorChar = ',', // can be any character, even a multi-character string
	/// 		    FirstLineHasColumnNames = true, // if false, match names by position
	/// 		    FileCultureName = "nl-NL" // use any valid culture name
	/// 		};
	///
	/// 		// Read in the Product data, and sort it by product name.
	/// 		IEnumerable<Product> products =
	/// 		    from prod in cc.Read<Product>(@"..\..\Products.txt", inputFileDescription)
	/// 		    orderby prod.ProductName
	/// 		    select prod;
	///
	/// 		Call .ToList() or .ToArray() can only occur after last LINQ expression has been created
	/// 		products = products.Take(2);
	/// 		List<Product> productList = products.ToList();
	///
	/// 		Produce a new file containing products with a high price.
	///
	/// 		CsvFileDescription outputFileDescription = new CsvFileDescription
	/// 		{
	/// 		    FirstLineHasColumnNames = true, // if false, match by position
	/// 		    FileCultureName = "nl-NL", // use any valid culture name
	/// 		    NumberDecimalDigits = 3 // override culture
	/// 		};
	///
	/// 		cc.Write(from prod in products
	///         		 where prod.UnitPrice > 50M
	/// 		         orderby prod.UnitPrice descending
	/// 		         select prod, "Expensive Products.txt", outputFileDescription);
	/// </code>
	/// </example>
	public class CsvContext
	{
      /// <summary>
		/// Reads in data from a CSV file and returns an enumerated 
		/// set of T objects.  Note that the actual reading of lines from
		/// the file or ReadCsvStream occurs in the typed IEnumerator GetEnumerator
		/// as a consumer of Read<T>, hence this data function is located after
		/// the IEnumerate data type interface for readability of the code reader.
		/// </summary>
		///    
		/// <returns>
		///    A generated set of T objects, one per line in the CSV file.
		/// </returns>
		/// 
		/// <exception cref="Melvimex.LinqToCsv.LINQtoCSVException">Base of all exceptions from this library</exception>
		/// <exception cref="UnauthorizedAccessException">Thrown by File.OpenText</exception>
		/// <exception cref="FileNotFoundException">Could not find specified input file.</exception>
		/// <exception cref="DirectoryNotFoundException">File.OpenText: The specified path is invalid (for example, it is on an unmapped drive).</exception>
		/// <exception cref="IOException">File.OpenText: An I/O error occurred while opening the file (such as PathTooLongException).</exception>
		public IEnumerable<T> Read<T>(string fileName, CsvFileDescription fileDescription) where T : new()
		{
			// Nothing is opened or read here: ReadData is an iterator, so the file is opened when
			// the result is first enumerated, and opened again on each new enumeration.
			return ReadData<T>(fileName: fileName, stream: null, fileDescription: fileDescription);
		}

		/// <summary>
		/// Reads data from supplied stream, to provide names per column, parsing them into typed constructor and properties,
		/// if not available, StreamReader will ignore as it is the same class.
		/// </summary>
		/// <returns>
		///    A generated set of T objects, one per line in the CSV file.
		/// </returns>
		/// 
		/// <exception cref="Melvimex.LinqToCsv.LINQtoCSVException">Base of all exceptions from this library</exception>
		/// <exception cref="UnauthorizedAccessException">Thrown by File.OpenText</exception>
		/// <exception cref="FileNotFoundException">Could not find specified input file.</exception>
		/// <exception cref="DirectoryNotFoundException">File.OpenText: The specified path is invalid (for example, it is on an unmapped drive).</exception>
		public IEnumerable<T> Read<T>(StreamReader stream) where T : new()
		{
			// Uses a default CsvFileDescription.
			return Read<T>(stream, new CsvFileDescription());
		}

		/// <summary>
		/// Returns an enumerated set of T objects based on the data in the input CSV file.
		/// </summary>
		/// <param name="fileName">
		/// Name of input CSV file
		/// </param>
		/// <returns>
		///    A generated set of T objects, one per line in the CSV file.
		/// </returns>
		/// 
		/// <exception cref="Melvimex.LinqToCsv.LINQtoCSVException">Base of all exceptions from this library</exception>
		/// <exception cref="UnauthorizedAccessException">Thrown by File.OpenText</exception>
		/// <exception cref="FileNotFoundException">Could not find specified input file.</exception>
		/// <exception cref="DirectoryNotFoundException">File.OpenText: The specified path is invalid (for example, it is on an unmapped drive).</exception>
		public IEnumerable<T> Read<T>(string fileName) where T : new()
		{
			// Uses a default CsvFileDescription.
			return Read<T>(fileName, new CsvFileDescription());
		}

		/// <summary>
		/// Reads data from supplied stream, to provide names per column, parsing them into typed constructor and properties,
		/// if not available, StreamReader will ignore as it is the same class.
		/// </summary>
		/// <returns>
		///    A generated set of T objects, one per line in the CSV file.
		/// </returns>
		/// 
		/// <exception cref="Melvimex.LinqToCsv.LINQtoCSVException">Base of all exceptions from this library</exception>
		/// <exception cref="UnauthorizedAccessException">Thrown by File.OpenText</exception>
		/// <exception cref="FileNotFoundException">Could not find specified input file.</exception>
		/// <exception cref="DirectoryNotFoundException">File.OpenText: The specified path is invalid (for example, it is on an unmapped drive).</exception>
		public IEnumerable<T> Read<T>(StreamReader stream, CsvFileDescription fileDescription) where T : new()
		{
			// A null description falls back to the defaults. As with the file overload, reading
			// only starts when the result is enumerated.
			return ReadData<T>(fileName: null, stream: stream, fileDescription: fileDescription ?? new CsvFileDescription());
		}

		/// <summary>
		/// Reads in data from a CSV file and returns an enumerated 
		/// set of T objects.  Note that the actual reading of lines from
		/// the file or ReadCsvStream occurs in the typed IEnumerator GetEnumerator
		/// as a consumer of Read<T>, hence this data function is located after
		/// the IEnumerate data type interface for readability of the code reader.
		/// </summary>
		///    
		/// <returns>
		///    A generated set of T objects, one per line in the CSV file.
		/// </returns>
		/// 
		/// <exception cref="Melvimex.LinqToCsv.LINQtoCSVException">Base of all exceptions from this library</exception>
		/// <exception cref="UnauthorizedAccessException">Thrown by File.OpenText</exception>
		/// <exception cref="FileNotFoundException">Could not find specified input file.</exception>
		/// <exception cref="DirectoryNotFoundException">File.OpenText: The specified path is invalid (for example, it is on an unmapped drive).</exception>
		IEnumerable<T> ReadData<T>(string fileName, StreamReader stream, CsvFileDescription fileDescription) where T : new()
		{
			// Because this method uses yield, all of its body runs on the first MoveNext and not
			// when Read is called. That includes the stream check and the file open, so
			// BadStreamException surfaces during enumeration.
			FieldMapper_Reading<T> fieldMapper = new FieldMapper_Reading<T>(fileDescription, fileName, false);
			// A null or empty file name means the caller's stream is read instead.
			bool isFileStream = !string.IsNullOrEmpty(fileName);
			if (isFileStream)
			{
				// A fresh reader is opened for every enumeration and closed in the finally block
				// below.
				stream = new StreamReader(fileName, fileDescription.TextEncoding, fileDescription.DetectEncodingFromByteOrderMarks);
				// StreamReader opened here is closed after enumeration is done
			}
			else
			{
				// if CanSeek==false, the stream cannot be read again from its beginning
				if (stream == null || !stream.BaseStream.CanSeek) throw new BadStreamException();

				//return to beginning of stream if user wishes to scroll over enumerated set repeatedly
				stream.BaseStream.Seek(0, SeekOrigin.Begin);
				stream.DiscardBufferedData();
			}

			// Reader-only CsvStream; the writer side is null.
			CsvStream csvStream = new CsvStream(stream, null, fileDescription.SeparatorChar);
			List<DataRowItem> row = new List<DataRowItem>();

			// Collects per-row failures so one bad row does not stop the rest. The limit comes
			// from MaximumNbrExceptions.
			AggregatedException callLater = new AggregatedException(typeof(T).ToString(), fileName, fileDescription.MaximumNbrExceptions);

			// Stays true until the first non-blank row is consumed. With FirstLineHasColumnNames,
			// that row is taken as the header. Blank rows before it are skipped first, so they
			// never count as the header.
			bool alreadyRead = true;
			try
			{
				// ReadRow refills the same list on each call, so a row must not be kept past one
				// iteration.
				while (csvStream.ReadRow(ref row))
				{
					// parser accepted just one word blank and saw it as a new line full of nothing; 
					// in this case made more relaxed to simply skip these kind of records
					if (row.Count == 1 && (row[0].Value == null || string.IsNullOrEmpty(row[0].Value.Trim())))
						continue;

					// even if not one desires columnNames in _input_ file, may still need to provide field_index column and properties as template for object
					if (alreadyRead && fileDescription.FirstLineHasColumnNames) { fieldMapper.ReadNames(row); alreadyRead = false; continue; }

					// If ReadObject throws anything other than AggregatedException, current keeps
					// this default and is still yielded. For a reference type T the sequence then
					// contains null for that row.
					T current = default(T);
					try
					{
						// ReadObject is also handed callLater, so field-level errors can be stored
						// without an exception reaching this point.
						current = fieldMapper.ReadObject(row, callLater);
					}
					catch (AggregatedException exFromItems)
					{
						// rethrow exceptions raised from above
						throw exFromItems;
					}
					catch (Exception ex)
					{
						// Stored rather than thrown, so the remaining rows are still read and all
						// errors are reported together.
						callLater.AddException(ex);
						// for logging purposes, must aggregate each exception thrown, never just throw one as it could kill the whole batch
					}

					// Any data row also turns off header detection.
					alreadyRead = false;
					yield return current;
				}
			}
			finally
			{
				// close a stream opened here, then throw the aggregated exceptions stored by ReadObject<T>, if something happened
				if (isFileStream) stream.Close();
				// The finally block also runs when a consumer stops early, e.g. Take(2) disposes
				// the enumerator. Stored errors are raised from here in that case too. A
				// caller-supplied stream is left open; only a stream opened here is closed.
				callLater.ThrowIfExceptionsStored();
			}
		}

		/// <summary>
		///    Write a set of records to a standard file format (tab-delimited or CSV).  Each record
		/// 	is a member of the IEnumerable{T} collection passed   This method requires specifying the name
		/// 	of the output file, and the encoding to use
		/// </summary>
		/// <param name="values">
		///    The collection of records (T objects) to write to the file
		/// </param>
		/// <param name="fileName">
		///    The name of the output file
		/// </param>
		/// 
		/// <exception cref="Melvimex.LinqToCsv.LINQtoCSVException">Base of all exceptions from this library</exception>
		/// <exception cref="UnauthorizedAccessException">Thrown by File.OpenText</exception>
		/// <exception cref="FileNotFoundException">Could not find specified input file.</exception>
		/// <exception cref="DirectoryNotFoundException">File.OpenText: The specified path is invalid (for example, it is on an unmapped drive).</exception>
		/// <exception cref="IOException">Could not open file for writing</exception>
		public void Write<T>(IEnumerable<T> values, string fileName, CsvFileDescription fileDescription)
		{
			// false overwrites an existing file. The writer is disposed when WriteData returns or
			// throws. A lazy query in values is evaluated while the file is open.
			using (StreamWriter stream = new StreamWriter(fileName, false, fileDescription.TextEncoding))
				WriteData<T>(values, fileName, stream, fileDescription);
		}

		/// <summary>
		/// Directs typed enumerated objects into an opened, writable text writer
		/// </summary>
		/// <exception cref="Melvimex.LinqToCsv.LINQtoCSVException">Base of all exceptions from this library</exception>
		public void Write<T>(IEnumerable<T> values, TextWriter stream)
		{
			// Uses a default CsvFileDescription.
			Write<T>(values, stream, new CsvFileDescription());
		}

		/// <summary>
		/// Writes objects to a file by name, with default file encoding description (US)
		/// </summary>
		/// <exception cref="Melvimex.LinqToCsv.LINQtoCSVException">Base of all exceptions from this library</exception>
		/// <exception cref="UnauthorizedAccessException">Thrown by File.OpenText</exception>
		/// <exception cref="FileNotFoundException">Could not find specified input file.</exception>
		/// <exception cref="DirectoryNotFoundException">File.OpenText: The specified path is invalid (for example, it is on an unmapped drive).</exception>
		/// <exception cref="IOException">Could not open file for writing</exception>
		/// <param name="values"></param>
		/// <param name="fileName"></param>
		public void Write<T>(IEnumerable<T> values, string fileName)
		{
			// Uses a default CsvFileDescription.
			Write<T>(values, fileName, new CsvFileDescription());
		}

		/// <summary>
		/// Directs typed enumerated objects into an opened, writable text writer
		/// </summary>
		/// <exception cref="Melvimex.LinqToCsv.LINQtoCSVException">Base of all exceptions from this library</exception>
		public void Write<T>(IEnumerable<T> values, TextWriter stream, CsvFileDescription fileDescription)
		{
			// No file name is passed and the writer is not disposed here; the caller owns it.
			WriteData<T>(values, null, stream, fileDescription);
		}

		/// <summary>
		///    Write a set of records to a standard CSV file format.  Each record
		/// 	is a member of the IEnumerable{T} collection passed   This method is a
		/// 	useful helper to avoid explicit opening and closing of an output file.
		/// </summary>
		///   
		/// <param name="values">
		///    The collection of records (T objects) to write to the file
		/// </param>
		/// <exception cref="Melvimex.LinqToCsv.LINQtoCSVException">Base of all exceptions from this library</exception>
		/// <exception cref="IOException">Could not open file for writing</exception>
		/// 
		void WriteData<T>(IEnumerable<T> values, string fileName, TextWriter stream, CsvFileDescription fileDescription)
		{
			FieldMapper<T> fieldMapper = new FieldMapper<T>(fileDescription, fileName, true);
			CsvStream csvStream = new CsvStream(null, stream, fileDescription.SeparatorChar);

			// One list is reused for every row; WriteNames and WriteObject refill it through ref.
			List<string> row = new List<string>();

			// The header row is written even when values is empty.
			if (fileDescription.FirstLineHasColumnNames)
			{
				fieldMapper.WriteNames(ref row);
				csvStream.WriteRow(row, fileDescription.QuoteAllFields);
			}

			// values is enumerated exactly once.
			foreach (T obj in values)
			{
				fieldMapper.WriteObject(obj, ref row);
				csvStream.WriteRow(row, fileDescription.QuoteAllFields);
			}
		}
	}
}
