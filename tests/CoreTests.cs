/*
 * Runs the CSV reader and writer, the bindable undo/redo object and the sortable binding list
 * through xUnit facts. Each fact builds its input in memory or in a temp file and passes it
 * through a fresh CsvContext or object. It then checks the values that come back, the Data entries
 * attached to read errors, or event counts. Product carries the column mapping for the CSV facts,
 * and Person serves both the undo fact and the list fact.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Melvimex.DataBinding;
using Melvimex.LinqToCsv;
using Xunit;

namespace Melvimex.Tests
{
	public class CoreTests
	{
		/// <summary>
		/// FieldIndex sets the column order on output and when a file has no header. Code is a
		/// public field rather than a property, so fields are mapped too.
		/// </summary>
		public class Product
		{
			[CsvColumn(Name = "Name", FieldIndex = 1, CanBeNull = false)]
			public string ProductName { get; set; }

			[CsvColumn(FieldIndex = 2, OutputFormat = "N")]
			public decimal Price { get; set; }

			/// <summary>
			/// Read and written as hex: "1F" reads as 31, "A" as 10, and 255 is written as FF.
			/// </summary>
			[CsvColumn(FieldIndex = 3, NumberStyle = NumberStyles.HexNumber, OutputFormat = "X")]
			public int Code;

			/// <summary>
			/// Nullable, so an empty cell reads as null and a null value writes an empty field.
			/// </summary>
			[CsvColumn(FieldIndex = 4, OutputFormat = "yyyy-MM-dd")]
			public DateTime? Added { get; set; }

			/// <summary>
			/// Has no attribute, yet the first fact reads it by its header name and the write fact
			/// writes it as True or False.
			/// </summary>
			public bool InStock { get; set; }
		}

		/// <summary>
		/// Each setter stores the value, then calls OnPropertyChanged with the property's own name.
		/// </summary>
		public class Person : BindableObjectBase
		{
			private string name;
			private int age;

			public string Name
			{
				get { return name; }
				set { name = value; OnPropertyChanged("Name"); }
			}

			public int Age
			{
				get { return age; }
				set { age = value; OnPropertyChanged("Age"); }
			}
		}

		/// <summary>
		/// Wraps the text as UTF-8 bytes in a MemoryStream, so Read gets a seekable stream it can
		/// start over for each enumeration.
		/// </summary>
		private static StreamReader Reader(string text)
		{
			return new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(text)));
		}

		[Fact]
		public void ReadCsvFileIntoTypedObjects()
		{
			string path = Path.GetTempFileName();
			// The quoted first name keeps its semicolon, and each doubled quote becomes one. The
			// empty line between rows is skipped, so only two products come back.
			File.WriteAllText(path, "Name;Price;Code;Added;InStock\n\"Cheese; aged \"\"extra\"\"\";1.234,50;1F;2024-03-01;true\n\nBread;2,5;a;;false\n");
			// Under nl-NL the dot groups thousands and the comma marks decimals: "1.234,50" reads
			// as 1234.50 and "2,5" as 2.5.
			CsvFileDescription description = new CsvFileDescription { SeparatorChar = ';', FileCultureName = "nl-NL" };
			List<Product> products = new CsvContext().Read<Product>(path, description).ToList();

			Assert.Equal(2, products.Count);
			Assert.Equal("Cheese; aged \"extra\"", products[0].ProductName);
			Assert.Equal(1234.50m, products[0].Price);
			Assert.Equal(31, products[0].Code);
			Assert.Equal(new DateTime(2024, 3, 1), products[0].Added);
			Assert.True(products[0].InStock);
			Assert.Equal(2.5m, products[1].Price);
			Assert.Null(products[1].Added);
		}

		[Fact]
		public void ReadErrorsAreAggregatedWithFileLineAndField()
		{
			string path = Path.GetTempFileName();
			File.WriteAllText(path, "Name,Price,Code\nTea,abc,1\n,2,2\nMilk,3,zz\n");
			AggregatedException ex = Assert.Throws<AggregatedException>(() => new CsvContext().Read<Product>(path, new CsvFileDescription()).ToList());
			// The single errors are kept in file order, each carrying its own LineNbr, FieldName
			// and FileName.
			List<Exception> errors = (List<Exception>)ex.Data["InnerExceptionsList"];
			Assert.Equal(3, errors.Count);
			WrongDataFormatException price = Assert.IsType<WrongDataFormatException>(errors[0]);
			Assert.Equal(2, price.Data["LineNbr"]);
			Assert.Equal("Price", price.Data["FieldName"]);
			Assert.Equal(path, price.Data["FileName"]);
			Assert.IsType<MissingRequiredFieldException>(errors[1]);
			Assert.Equal(4, errors[2].Data["LineNbr"]);
			Assert.Contains(path, ex.Message);
			Assert.Contains("\"abc\" in line 2", ex.Message);

			// The limit throws at once, before the rest is read.
			AggregatedException limited = Assert.Throws<AggregatedException>(() => new CsvContext().Read<Product>(path, new CsvFileDescription { MaximumNbrExceptions = 1 }).ToList());
			Assert.Single((List<Exception>)limited.Data["InnerExceptionsList"]);
		}

		[Fact]
		public void ReadRulesForNamesPositionsAndStreams()
		{
			CsvContext cc = new CsvContext();
			// An unknown header column fails on its own exception type, not inside an
			// AggregatedException.
			Assert.Throws<NameNotInTypeException>(() => cc.Read<Product>(Reader("Name,Colour\nx,red\n")).ToList());
			// A row with more fields than the header has columns is a row error, so it arrives
			// aggregated.
			Assert.Throws<AggregatedException>(() => cc.Read<Product>(Reader("Name\nx,1,2,3,4,5\n")).ToList());

			// Without a header the FieldIndex order maps the columns.
			CsvFileDescription noHeader = new CsvFileDescription { FirstLineHasColumnNames = false, EnforceCsvColumnAttribute = true };
			// Fields map in FieldIndex order: Soap to Name, 3 to Price, and hex A to Code, giving
			// 10.
			Product p = cc.Read<Product>(Reader("Soap,3,A\n"), noHeader).Single();
			Assert.Equal("Soap", p.ProductName);
			Assert.Equal(10, p.Code);

			// A caller's stream is read again from its start on each enumeration.
			StreamReader reader = Reader("Name\r\nOne\r\n\"Two\r\nlines\"\r\n");
			IEnumerable<Product> read = cc.Read<Product>(reader);
			Assert.Equal("One", read.First().ProductName);
			// The quoted value keeps its embedded CRLF, so three text lines hold two records.
			Assert.Equal(new[] { "One", "Two\r\nlines" }, read.Select(x => x.ProductName));
			Assert.Equal(2, read.Count());
			// A null reader fails with BadStreamException once it is enumerated, here by ToList.
			Assert.Throws<BadStreamException>(() => cc.Read<Product>((StreamReader)null, null).ToList());
		}

		[Fact]
		public void WriteObjectsToCsvAndReadThemBack()
		{
			Product[] products =
			{
				new Product { ProductName = "Jam, \"home made\"", Price = 1234.5m, Code = 255, Added = new DateTime(2024, 1, 2), InStock = true },
				new Product { ProductName = " Salt", Price = 0.25m, Code = 1 },
			};
			// Under en-US with three decimal digits, the N format gives 1,234.500, quoted because
			// of its comma, and 0.250.
			CsvFileDescription description = new CsvFileDescription { FileCultureName = "en-US", NumberDecimalDigits = 3 };
			StringWriter writer = new StringWriter();
			new CsvContext().Write(products, writer, description);
			// Quotes are added for the embedded comma and quotes and for the leading space of "
			// Salt". NewLine is mapped to CRLF so the expected text matches on any platform.
			Assert.Equal("Name,Price,Code,Added,InStock\r\n\"Jam, \"\"home made\"\"\",\"1,234.500\",FF,2024-01-02,True\r\n\" Salt\",0.250,1,,False\r\n", writer.ToString().Replace(Environment.NewLine, "\r\n"));

			string path = Path.GetTempFileName();
			new CsvContext().Write(products, path, new CsvFileDescription { FileCultureName = "en-US", QuoteAllFields = true });
			Assert.StartsWith("\"Name\",\"Price\"", File.ReadAllText(path));
			List<Product> back = new CsvContext().Read<Product>(path, new CsvFileDescription { FileCultureName = "en-US" }).ToList();
			Assert.Equal(products.Select(x => x.ProductName), back.Select(x => x.ProductName));
			Assert.Equal(1234.5m, back[0].Price);
			Assert.Equal(255, back[0].Code);
			Assert.Equal(new DateTime(2024, 1, 2), back[0].Added);
			Assert.Null(back[1].Added);
		}

		[Fact]
		public void UndoAndRedoPropertyEdits()
		{
			// These values are set before any BeginEdit, so there is nothing to undo yet.
			Person p = new Person { Name = "Ann", Age = 1 };
			int notifications = 0;
			p.CanUndoRedoChanged += (s, e) => notifications++;
			Assert.False(p.CanUndo);

			// BeginEdit is called twice, yet CancelEdit below still returns to the values from
			// before the first call.
			p.BeginEdit();
			p.BeginEdit();
			p.Name = "Bea";
			p.Age = 2;
			// CanUndoRedoChanged fires once per edit, undo or redo here. Two edits give 2, and the
			// two undos and one redo bring it to 5.
			Assert.Equal(2, notifications);
			Assert.True(p.CanUndo);
			Assert.False(p.CanRedo);

			// The latest edit is taken back first, so Age reverts while Name stays Bea.
			p.Undo();
			Assert.Equal(1, p.Age);
			Assert.Equal("Bea", p.Name);
			Assert.True(p.CanRedo);
			p.Undo();
			Assert.Equal("Ann", p.Name);
			Assert.False(p.CanUndo);
			p.Redo();
			Assert.Equal("Bea", p.Name);
			Assert.Equal(5, notifications);

			// A new change after an undo drops the redo steps.
			p.Age = 5;
			Assert.False(p.CanRedo);

			p.CancelEdit();
			Assert.Equal("Ann", p.Name);
			Assert.Equal(1, p.Age);
			Assert.False(p.CanUndo);

			p.BeginEdit();
			p.Name = "Cy";
			p.EndEdit();
			int before = notifications;
			// After EndEdit, Undo changes nothing and raises no notification. Neither Di nor the
			// committed Cy edit is taken back.
			p.Name = "Di";
			p.Undo();
			Assert.Equal("Di", p.Name);
			Assert.Equal(before, notifications);
		}

		[Fact]
		public void SortAndFilterSortableBindingList()
		{
			SortableBindingList<Person> list = SortableBindingList<Person>.FromArray(new[] { new Person { Name = "b", Age = 2 }, new Person { Name = "c", Age = 1 }, new Person { Name = "a", Age = 3 } });
			int resets = 0;
			list.ListChanged += (s, e) => { if (e.ListChangedType == ListChangedType.Reset) resets++; };

			// The property name is matched regardless of case: "name" sorts by Name, and
			// SortProperty reports Name.
			list.Sort("name", ListSortDirection.Ascending);
			Assert.Equal(new[] { "a", "b", "c" }, list.Select(x => x.Name));
			Assert.True(((IBindingList)list).IsSorted);
			Assert.Equal("Name", ((IBindingList)list).SortProperty.Name);

			list.Sort("Age", ListSortDirection.Descending);
			Assert.Equal(new[] { 3, 2, 1 }, list.Select(x => x.Age));
			// Filter keeps the current sorted order, so after sorting by Age descending it yields
			// b, then c.
			Assert.Equal(new[] { "b", "c" }, list.Filter(x => x.Age < 3).Select(x => x.Name));

			// An unknown property clears the sort instead of throwing. The three Sort calls and
			// the Filter together raise three Reset events.
			list.Sort("Missing", ListSortDirection.Ascending);
			Assert.False(((IBindingList)list).IsSorted);
			Assert.Equal(3, resets);
		}
	}
}
