using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;
using System.Xml.Serialization;

namespace Melvimex.ExtensionMethods
{

    public static class StringExtenders
    {
        private const string initVector = ";3V#r!1C5^0$&2lu";
        private const string hashAlg = "SHA1";
        private const int passwordIterations = 3;
        private const int keySize = 256;

        #region Encryption & Decryption
        /// <summary>
        /// Encrypts the string; for learning and testing only for now
        /// </summary>
        /// <remarks>http://www.obviex.com/samples/Encryption.aspx</remarks>
        public static string Encrypt(this string source, string password, string salt)
        {
            return CryptoHelpers.Encrypt(source, password, salt, hashAlg, passwordIterations, initVector, keySize);
        }

        public static string Decrypt(this string source, string password, string salt)
        {
            return CryptoHelpers.Decrypt(source, password, salt, hashAlg, passwordIterations, initVector, keySize);
        }
        #endregion

        /// <summary>
        /// Case insensitive search
        /// </summary>
        public static bool ContainsInsensitive(this string source, string toCheck)
        {
            return Contains(source, toCheck, StringComparison.OrdinalIgnoreCase);
        }

      

        public static bool Contains(this string source, string toCheck, StringComparison comp)
        {
            return source.IndexOf(toCheck, comp) >= 0;
        }

        #region Not Sure....

        /// <summary>    
        /// Reverses a string.     
        /// </summary>   
        public static string Reverse(this string @string)
        {
            char[] chars = @string.ToCharArray();
            Array.Reverse(chars);
            return new string(chars);
        }

        /// <summary>   
        /// Provides a static syntax for the static method string.Format().  
        ///    hopefully saves keystrokes because it not only uses the string itself as the format, but assumes that the settings for CurrentCulture are acceptable.
        /// </summary>
        public static string FormatWith(this string @string, params object[] args)
        {
            return String.Format(@string, args);
        }
        #endregion
        /// <summary>
        /// Get summary from html,  maxLength (how long shall the summary be),  ellipses (ending, default is ...) 
        /// </summary>
        public static string GetSummary(this string source, int maxLength)
        {
            return GetSummary(source, maxLength, "...");
        }

        public static string GetSummary(this string source, int maxLength, string ellipses)
        {
            if (string.IsNullOrEmpty(source))
                return string.Empty;

            if (maxLength <= 0)
                return string.Empty;

            string text = source.StripHtml().Trim();

            if (text.Length > maxLength)
                return text.Substring(0, maxLength) + ellipses;
            else
                return text;
        }

        /// <summary>
        ///Uses the TextInfo.ToTitleCase method to convert 
        ///    string to title case (except for words that are entirely in uppercase, 
        ///    which are considered to be acronyms).
        ///</summary>
        public static string ToTitleCase(this string s)
        {
            if (string.IsNullOrEmpty(s))
                return s;

            return ExtensionMethodsSettings.DefaultCulture.TextInfo.ToTitleCase(s);
        }

       // gets the left most x charcters of a string
        public static string Left(this string s, int length)
        {
            s = s.TrimToNull();

            if (string.IsNullOrEmpty(s) || s.Length <= length)
                return s;

            return s.Substring(0, length);
        }

        /// <summary>
        /// Converts the string to proper case. 
        /// </summary>
        public static string ToProperCase(this string s)
        {
            return ToProperCase(s, false);

        }

        /// <summary>
        /// Converts the string to proper case. 
        /// </summary>
        public static string ToProperCase(this string s, bool preserveAcronyms)
        {
            if (string.IsNullOrEmpty(s))
                return s;

            return TitleCasePhrase(s, preserveAcronyms);

        }

        private static string TitleCasePhrase(string phrase, bool preserveAcronyms)
        {
            if (string.IsNullOrEmpty(phrase))
                return phrase;

            string[] words = phrase.Split(' ');
            StringBuilder sb = new StringBuilder();

            foreach (var word in words)
            {
                var w = word.Trim();

                if (string.IsNullOrEmpty(w))
                    continue;

                if (preserveAcronyms && word.Length < 5 && word.ToUpperInvariant() == word)
                {
                    sb.Append(word);
                    sb.Append(" ");
                    continue;
                }

                var temp = CapitaliseFirstLetter(w);
                temp = ProperSuffix(temp, "-"); // Irish, maybe others
                temp = ProperSuffix(temp, "'");	// Irish, maybe others
                temp = ProperSuffix(temp, ".");	// abbreviations
                temp = ProperSuffix(temp, "Mc");
                temp = ProperSuffix(temp, "Mac");

                sb.Append(temp);
                sb.Append(" ");
            }

            return sb.ToString().Trim();

        }

        private static string ProperSuffix(string word, string prefix)
        {
            if (string.IsNullOrEmpty(word))
                return word;

            var wordLower = word.ToLower();
            var prefixLower = prefix.ToLower();

            var prefixIndex = wordLower.IndexOf(prefixLower);

            // A name prefix such as Mc acts only at the start of the word; a mark such as - acts anywhere
            if (prefixIndex < 0 || (prefixIndex > 0 && char.IsLetter(prefix[0])))
                return word;

            if (prefixIndex + prefix.Length == word.Length)
                return word;

            return word.Substring(0, prefixIndex) + prefix + CapitaliseFirstLetter(word.Substring(prefixIndex + prefix.Length));
        }

        private static string CapitaliseFirstLetter(string word)
        {
            return char.ToUpper(word[0]) + word.Substring(1).ToLower();
        }

        /// <summary>
        /// Uses the TextInfo.ToTitleCase method to convert 
        /// string to title case (except for words that are entirely in uppercase, 
        /// which are considered to be acronyms).
        /// </summary>
        /// <param name="culture">Culture to use</param>
        /// <returns>The title case version of the user-supplied value, 
        /// according to the user-supplied CultureInfo.</returns>
        public static string ToTitleCase(this string s, CultureInfo culture)
        {
            if (string.IsNullOrEmpty(s))
                return s;
            return culture.TextInfo.ToTitleCase(s);
        }

        /// <summary>
        /// Removes all non-numeric characters. 
        /// Very useful for normalizing phone numbers.
        /// </summary>
        /// <returns>The numeric string</returns>
        public static string RemoveNonNumeric(this string s)
        {
            if (!string.IsNullOrEmpty(s))
            {
                char[] theNumbers = new char[s.Length];
                int i = 0;

                foreach (char c in s)
                {
                    if (char.IsNumber(c)) theNumbers[i++] = c;
                }

                if (0 == i)
                    s = string.Empty;
                else if (theNumbers.Length != i)
                    s = new string(theNumbers, 0, i);
            }
            return s;
        }

        /// <summary>
        /// Limits the characters in a string to only those passed in
        /// </summary>
        public static string LimitCharacters(this string str, string allowableCharacters, bool ignoreCase)
        {
            if (string.IsNullOrEmpty(str) || string.IsNullOrEmpty(allowableCharacters))
            {
                return str;
            }
            else
            {
                if (ignoreCase)
                {
                    allowableCharacters = allowableCharacters.ToLower(ExtensionMethodsSettings.DefaultCulture);
                }

                StringBuilder sb = new StringBuilder();

                foreach (char c in str)
                {
                    if (allowableCharacters.Contains(c) || ignoreCase && allowableCharacters.Contains(c.ToString().ToLower(ExtensionMethodsSettings.DefaultCulture)))
                    {
                        sb.Append(c);
                    }
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// HTML-encodes a string and returns the encoded string.
        /// </summary>
        public static string HtmlEncode(this string str)
        {
            return HttpUtility.HtmlEncode(str);
        }

        /// <summary>
        /// HTML-decodes a string and returns the decoded string.
        /// </summary>
        public static string HtmlDecode(this string str)
        {
            return HttpUtility.HtmlDecode(str);
        }

        /// <summary>
        /// Parses a query string into a System.Collections.Specialized.NameValueCollection using the default encoding.
        /// </summary>
        public static NameValueCollection ParseQueryString(this string str)
        {
            return HttpUtility.ParseQueryString(str, ExtensionMethodsSettings.DefaultEncoding);
        }

        /// <summary>
        /// Parses a query string into a System.Collections.Specialized.NameValueCollection using the specified encoding.
        /// </summary>
        public static NameValueCollection ParseQueryString(this string str, Encoding encoding)
        {
            return HttpUtility.ParseQueryString(str, encoding);
        }

        /// <summary>
        /// URL-encodes a string using the default encoding.
        /// </summary>
        public static string UrlEncode(this string str)
        {
            return HttpUtility.UrlEncode(str, ExtensionMethodsSettings.DefaultEncoding);
        }

        /// <summary>
        /// URL-encodes a string using the specified encoding.
        /// </summary>
        public static string UrlEncode(this string str, Encoding encoding)
        {
            return HttpUtility.UrlEncode(str, encoding);
        }

        /// <summary>
        /// URL-decodes a string using the default encoding.
        /// </summary>
        public static string UrlDecode(this string str)
        {
            return HttpUtility.UrlDecode(str, ExtensionMethodsSettings.DefaultEncoding);
        }

        /// <summary>
        /// URL-decodes a string using the specified encoding.
        /// </summary>
        public static string UrlDecode(this string str, Encoding encoding)
        {
            return HttpUtility.UrlDecode(str, encoding);
        }

        /// <summary>
		/// Strips a string of HTML.
		/// </summary>
		public static string StripHtml(this string str)
		{
            if (string.IsNullOrEmpty(str))
                return str;

            str = Regex.Replace(str, "<(.|\n)*?>", string.Empty);
			str = str.Replace("&nbsp;", " ");
			str = str.Replace("&#160;", " ");
			str = str.Replace("&gt;", ">");
			str = str.Replace("&lt;", "<");
			str = str.Replace("&quot;", "\"");
			str = str.Replace("&apos;", "'");
			str = str.Replace("&amp;", "&");
			return str;
		}

		/// <summary>
		/// Splits a string by newlines.
		/// </summary>
		public static List<string> ToLines(this string str, bool trimLines)
		{
			List<string> lines = new List<string>();
			string[] splitter = new string[] { "\r\n", "\n\r", "\n", "\r", "<br>", "<br />", "<BR>", "<BR />" };
			string[] split = str.Split(splitter, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < split.Length; i++)
			{
				if (trimLines)
				{
					lines.Add(split[i].Trim());
				}
				else
				{
					lines.Add(split[i]);
				}
			}
			
			return lines;
		}

		/// <summary>
		/// Deserializes an XML-serialized object from the string using the default encoding.
		/// </summary>
		public static T ToObjectFromXml<T>(this string str)
		{
			return ToObjectFromXml<T>(str, ExtensionMethodsSettings.DefaultEncoding);
		}

		/// <summary>
		/// Deserializes an XML-serialized object from the string using the specified encoding.
		/// </summary>
		public static T ToObjectFromXml<T>(this string str, Encoding encoding)
		{
			if (String.IsNullOrEmpty(str))
			{
				throw new ArgumentException("The source string cannot be null or empty");
			}
			if (encoding == null)
			{
				throw new ArgumentException("An encoding scheme must be specified");
			}

			using (Stream stream = str.ToStream(encoding))
			{
				XmlSerializer serializer = new XmlSerializer(typeof(T));
				return (T)serializer.Deserialize(stream);
			}
		}

		/// <summary>
		/// Deserializes an XML-serialized object from the string using the specified type and the default encoding.
		/// </summary>
		public static object ToObjectFromXml(this string str, Type sourceType)
		{
			return ToObjectFromXml(str, sourceType, ExtensionMethodsSettings.DefaultEncoding);
		}

		/// <summary>
		/// Deserializes an XML-serialized object from the string using the specified type and encoding.
		/// </summary>
		public static object ToObjectFromXml(this string str, Type sourceType, Encoding encoding)
		{
			if (String.IsNullOrEmpty(str))
			{
				throw new ArgumentException("The source string cannot be null or empty");
			}
			if (encoding == null)
			{
				throw new ArgumentException("An encoding scheme must be specified");
			}

			using (Stream stream = str.ToStream(encoding))
			{
				XmlTextReader textReader = new XmlTextReader(stream);
				textReader.XmlResolver = null;
				XmlSerializer serializer = new XmlSerializer(sourceType);
				return serializer.Deserialize(textReader);
			}
		}

		/// <summary>
		/// Deserializes the binary-serialized object from the string.
		/// </summary>
		public static T ToObjectFromBase64<T>(this string str)
		{
			return (T)str.ToObjectFromBase64(typeof(T));
		}

		/// <summary>
		/// Deserializes the binary-serialized object from the string using the specified type. Only
		/// the type and the types its fields hold are read; data naming any other type throws a
		/// SerializationException.
		/// </summary>
		public static object ToObjectFromBase64(this string str, Type sourceType)
		{
			if (String.IsNullOrEmpty(str))
			{
				throw new ArgumentException("The source string cannot be null or empty");
			}

			byte[] memoryData = Convert.FromBase64String(str);

			using (MemoryStream ms = new MemoryStream(memoryData))
			{
				BinaryFormatter b = new BinaryFormatter();
				b.Binder = new SourceTypeBinder(sourceType);
				return b.Deserialize(ms);
			}
		}

		/// <summary>
		/// Binds the types named in binary-serialized data to the source type and the types held by
		/// its fields, and refuses every other type.
		/// </summary>
		private sealed class SourceTypeBinder : SerializationBinder
		{
			private readonly HashSet<Type> types = new HashSet<Type>();

			public SourceTypeBinder(Type sourceType)
			{
				Add(sourceType);
			}

			private void Add(Type type)
			{
				if (type == null || !types.Add(type))
					return;
				Add(type.GetElementType());
				if (type.IsGenericType)
					foreach (Type argument in type.GetGenericArguments())
						Add(argument);
				for (Type t = type; t != null; t = t.BaseType)
					foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						Add(field.FieldType);
			}

			public override Type BindToType(string assemblyName, string typeName)
			{
				string assembly = new AssemblyName(assemblyName).Name;
				Type type = types.FirstOrDefault(t => t.FullName == typeName && t.Assembly.GetName().Name == assembly);
				if (type == null)
					throw new SerializationException("The data holds the type " + typeName + ", which is not the expected type");
				return type;
			}
		}

		/// <summary>
		/// Converts a string to a System.IO.Stream object using the default encoding.
		/// </summary>
		public static Stream ToStream(this string str)
		{
			return ToStream(str, ExtensionMethodsSettings.DefaultEncoding);
		}

		/// <summary>
		/// Converts a string to a System.IO.Stream object using the specified encoding.
		/// </summary>
		public static Stream ToStream(this string str, Encoding encoding)
		{
			if (String.IsNullOrEmpty(str))
			{
				throw new ArgumentException("The source string cannot be null or empty");
			}
			if (encoding == null)
			{
				throw new ArgumentException("An encoding scheme must be specified");
			}

			return new MemoryStream(str.ToByteArray(encoding));
		}

		/// <summary>
		/// Converts a string to a byte array using the default encoding.
		/// </summary>
		public static byte[] ToByteArray(this string str)
		{
			return ToByteArray(str, ExtensionMethodsSettings.DefaultEncoding);
		}

		/// <summary>
		/// Converts a string to a byte array using the specified encoding.
		/// </summary>
		public static byte[] ToByteArray(this string str, Encoding encoding)
		{
			if (String.IsNullOrEmpty(str))
			{
				return null;
			}
			if (encoding == null)
			{
				throw new ArgumentException("An encoding scheme must be specified");
			}

			return encoding.GetBytes(str);
		}

		/// <summary>
		/// Converts a string to a bool. Currently uses the built-in bool.Parse method.
		/// Use the .TryParse extension method if the element is of an uncertain value.
		/// </summary>
		public static bool ToBool(this string str)
		{
			return bool.Parse(str);
		}

		/// <summary>
		/// Converts a string to a short. Currently uses the built-in short.Parse method.
		/// Use the .TryParse extension method if the element is of an uncertain value.
		/// </summary>
		public static short ToShort(this string str)
		{
			return short.Parse(str);
		}

		/// <summary>
		/// Converts a string to an int. Currently uses the built-in int.Parse method.
		/// Use the .TryParse extension method if the element is of an uncertain value.
		/// </summary>
		public static int ToInt(this string str)
		{
			return int.Parse(str);
		}

		/// <summary>
		/// Converts a string to a long. Currently uses the built-in long.Parse method.
		/// Use the .TryParse extension method if the element is of an uncertain value.
		/// </summary>
		public static long ToLong(this string str)
		{
			return long.Parse(str);
		}

		/// <summary>
		/// Converts a string to a decimal. Currently uses the built-in decimal.Parse method.
		/// Use the .TryParse extension method if the element is of an uncertain value.
		/// </summary>
		public static decimal ToDecimal(this string str)
		{
			return decimal.Parse(str);
		}

		/// <summary>
		/// Converts a string to a float. Currently uses the built-in float.Parse method.
		/// Use the .TryParse extension method if the element is of an uncertain value.
		/// </summary>
		public static float ToFloat(this string str)
		{
			return float.Parse(str);
		}

		/// <summary>
		/// Converts a string to a DateTime given the specified format.
		/// </summary>
		public static DateTime ToDateTime(this string str, string format)
		{
			return XmlConvert.ToDateTime(str, format);
		}

		/// <summary>
		/// Converts a string to a DateTime using the specified formats.
		/// </summary>
		public static DateTime ToDateTime(this string str, params string[] formats)
		{
            return XmlConvert.ToDateTime(str, formats);
		}

        /// <summary>
        /// Removes diacritics (accents) from a string
        /// </summary>
        public static string RemoveDiacritics(this string s)
        {
            string normalizedString = s.Normalize(NormalizationForm.FormD);
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < normalizedString.Length; i++)
            {
                UnicodeCategory uc = CharUnicodeInfo.GetUnicodeCategory(normalizedString[i]);
                if (uc != UnicodeCategory.NonSpacingMark)
                    sb.Append(normalizedString[i]);
            }
            return sb.ToString().Normalize(NormalizationForm.FormC);
        }

        /// <summary>
        /// Returns a MD5 string
        /// </summary>
        public static string MD5(this string s)
        {
            using (MD5CryptoServiceProvider csp = new MD5CryptoServiceProvider())
            {
                byte[] vals = System.Text.Encoding.UTF8.GetBytes(s);
                StringBuilder sb = new StringBuilder();
                vals = csp.ComputeHash(vals);
                foreach (byte b in vals) sb.Append(b.ToString("x2").ToLower());

                return sb.ToString();
            }
        }

        /// <summary>
        /// Returns an alternate value if the string is <c>null</c>, empty string (""), or only whitespace
        /// </summary>
        public static string IfNullOrEmpty(this string str, string alternateValue)
        {
            if (str == null || str.Length == 0 || str.Trim().Length == 0)
            {
                return alternateValue;
            }
            else
                return str;
        }

        /// <summary>
        /// Returns a null value if the string is null, empty or only whitespace; otherwise the trimmed string
        /// </summary>
        public static string TrimToNull(this string str)
        {
            if (str == null || str.Length == 0 || str.Trim().Length == 0)
            {
                return null;
            }
            else
                return str.Trim();
            
        }

        /// <summary>
        /// True when the string is null, empty or only whitespace
        /// </summary>
        public static bool IsEmpty(this string str)
        {
            return str.TrimToNull() == null;
        }

        public static bool IsNotEmpty(this string str)
        {
            return !str.IsEmpty();
        }

        public static string ToHtmlNumberedString(this string str)
        {
            return ToHtmlNumberedString(str, true);
        }

        /// <summary>
        /// Returns a string where each character is represented with its HTML-encoding numeric representation. 
        /// </summary>
        public static string ToHtmlNumberedString(this string str, bool includeAscii)
        {
            int start = includeAscii ? 32 : 127;
            return string.Join("", str.ToCharArray().Select(c => (c > start) ? "&#" + (int)c + ";" : c.ToString()).ToArray());
        }

      
    }
}
