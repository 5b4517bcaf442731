/*
 * Checks that an object survives an XML round trip by serializing it with the framework Serializer
 * and deserializing the string back into the same type. On an XmlException it logs the error,
 * tries to log 100 characters around the reported position, writes the whole XML to Menu.xml
 * beside the assembly and rethrows. Other failures are only logged. The deserialized object is
 * discarded by Test.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using log4net;
using Resto.Framework.Common;
using Resto.Framework.Common.XmlSerialization;
using Resto.Framework.Common.XmlSerialization.DeserializationContexts;

namespace Append32Win
{
    /// <summary>
    /// Тестер сериализации XML
    /// </summary>
    internal static class SerializeTest
    {
        private static readonly LogWrapper logWrapper = new LogWrapper(typeof(SerializeTest));

        /// <summary>
        /// Логгер
        /// </summary>
        private static ILog Log
        {
            get { return logWrapper.Log; }
        }

        public static void Test(object obj)
        {
            // The round-trip result is ignored, so the only visible effects are log entries, the
            // Menu.xml dump or a rethrown XmlException.
            TestDeserialize(obj.GetType(), SerializeObject(obj));
        }

        /// <summary>
        /// Проверка обратной десериализации
        /// </summary>
        /// <param name="type">тип</param>
        /// <param name="str">строка</param>
        private static object TestDeserialize(Type type, string str)
        {
            try
            {
                using (var reader = new StringReader(str))
                using (var xml = XmlReader.Create(reader))
                {
                    return Serializer.Deserialize(type, xml, new DeserializationContext(), true);
                }
            }
            catch (XmlException e)
            {
                Log.Error("Failed TestDeserialize", e);
                TryLogErrorString(str, e);
                var directory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                File.WriteAllText(Path.Combine(directory, "Menu.xml"), str);
                // The rethrow keeps the original stack trace after the dump file has been written.
                throw;
            }
            catch (Exception e)
            {
                Log.Error("Failed TestDeserialize", e);
                // A non-XML failure is swallowed and yields null, which Test ignores.
                return null;
            }
        }

        private static string SerializeObject(object instance)
        {
            StringBuilder xmlBuilder = new StringBuilder();
            // With CheckCharacters off, the writer passes characters that are invalid in XML. A
            // reader with default settings checks them, so they surface in TestDeserialize as an
            // XmlException. Without indentation the whole document is one line, so a reported
            // position is close to a string index.
            XmlWriterSettings xmlSettings = new XmlWriterSettings()
            {
                Indent = false,
                CheckCharacters = false,
                OmitXmlDeclaration = true,
            };
            using (XmlWriter xmlWriter = XmlWriter.Create(xmlBuilder, xmlSettings))
            {
                // The root element is named after the runtime type's short name.
                Serializer.SerializeToDocument(instance, xmlWriter, instance.GetType().Name);
            }
            return xmlBuilder.ToString();
        }

        /// <summary>
        /// Попытка залогировать строку с ошибкой
        /// </summary>
        /// <param name="str">Строка</param>
        /// <param name="e">Ошибка</param>
        private static void TryLogErrorString(string str, XmlException e)
        {
            try
            {
                // Treats the last word of the message as a number. For example, a message ending
                // in "position 120." gives "120.", then 120, and the logged slice covers indexes
                // 70 to 169. A position below 50, one near the end, or a last word that is not a
                // number makes Substring or Parse throw, which is caught and logged below.
                int m = e.Message.LastIndexOf(" ") + 1;
                string linepos = e.Message.Substring(m);
                if (linepos.EndsWith("."))
                {
                    linepos = linepos.Substring(0, linepos.Length - 1);
                }
                int pos = Int32.Parse(linepos);
                string sub = str.Substring(pos - 50, 100);

                Log.ErrorFormat("Error in string: {0}", sub);
            }
            catch (Exception ex)
            {
                Log.Error("Failed TryLogErrorString", ex);
            }
        }
    }
}
