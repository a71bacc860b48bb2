using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Melvimex.ExtensionMethods
{
	public static class ObjectExtenders
	{
		/// <summary>
		/// Copies the value of every readable public property of source to the writable public
		/// property of the same name and a compatible type on target, except the names excluded.
		/// </summary>
		public static void CopyPropertiesFrom(this object target, object source, params string[] excluded)
		{
			foreach (PropertyInfo sourceProp in source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (!sourceProp.CanRead || sourceProp.GetIndexParameters().Length > 0 || excluded.Contains(sourceProp.Name))
					continue;

				PropertyInfo targetProp = target.GetType().GetProperty(sourceProp.Name, BindingFlags.Public | BindingFlags.Instance);
				if (targetProp == null || targetProp.GetSetMethod() == null || targetProp.GetIndexParameters().Length > 0
					|| !targetProp.PropertyType.IsAssignableFrom(sourceProp.PropertyType))
					continue;

				targetProp.SetValue(target, sourceProp.GetValue(source, null), null);
			}
		}

		/// <summary>
		/// Serializes the object to XML in the default encoding, in the form ToObjectFromXml reads.
		/// </summary>
		public static string ToXml(this object source)
		{
			XmlSerializer serializer = new XmlSerializer(source.GetType());
			Encoding encoding = ExtensionMethodsSettings.DefaultEncoding;
			using (MemoryStream stream = new MemoryStream())
			{
				XmlWriterSettings settings = new XmlWriterSettings() { Encoding = encoding };
				using (XmlWriter writer = XmlWriter.Create(stream, settings))
				{
					serializer.Serialize(writer, source);
				}
				stream.Position = 0;
				using (StreamReader reader = new StreamReader(stream, encoding))
				{
					return reader.ReadToEnd();
				}
			}
		}

		/// <summary>
		/// Lists the public properties and their values, for logging.
		/// </summary>
		public static string ToPropertiesString(this object source)
		{
			if (source == null) return "null";

			StringBuilder sb = new StringBuilder(source.GetType().Name);
			foreach (PropertyInfo prop in source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (!prop.CanRead || prop.GetIndexParameters().Length > 0)
					continue;

				object value;
				try { value = prop.GetValue(source, null); }
				catch (TargetInvocationException ex) { value = ex.InnerException.Message; }
				sb.AppendFormat(" {0}={1};", prop.Name, value ?? "null");
			}
			return sb.ToString();
		}
	}
}
