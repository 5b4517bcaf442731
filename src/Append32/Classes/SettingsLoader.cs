/*
 * Reads IntegrationServerSettings.xml from the folder of the executing assembly and turns each
 * usable plugin entry into a Settings object. It walks the plugin elements by 1-based XPath index.
 * A plugin is kept only if it has a server node, a salesWatcher node and a serverAddress
 * attribute. The first index without a server node ends the scan. The helper methods map absent
 * attributes to null or to a chosen boolean default. Any exception while loading is logged, and
 * the entries built so far are returned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using Resto.Framework.Common;

namespace Append32Win
{
    /// <summary>
    /// Загрузчик настроек
    /// </summary>
    internal static class SettingsLoader
    {
        private static readonly LogWrapper logWrapper = new LogWrapper(typeof(SettingsLoader));
        /// <summary>
        /// Загрузить настройки
        /// </summary>
        public static List<Settings> Load()
        {
            // Takes the file path of the assembly's first module and keeps only its directory, so
            // the settings file is looked for beside the binary.
            var directory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
            var fileName = Path.Combine(directory, "IntegrationServerSettings.xml");
            var list = new List<Settings>();
            // A missing file gives an empty list, never null.
            if (!File.Exists(fileName))
            {
                return list;
            }

            try
            {
                var doc = new XmlDocument();
                // With no resolver, external resources referenced by the document, such as a DTD,
                // are not fetched during Load.
                doc.XmlResolver = null;
                doc.Load(fileName);

                // XPath positions start at 1, so n both selects plugin[n] and becomes
                // PluginNumber.
                int n = 1;
                while (true)
                {
                    // The plugin[n] predicate picks the n-th plugin element among its siblings,
                    // and the // steps allow any nesting below each level.
                    string serverPath = "//httpServerSettings//plugins//plugin[" + n + "]//settings";
                    var serverAttrs = doc.SelectSingleNode(serverPath + "//server");
                    // This is the only normal exit. A gap in numbering, such as plugin 3 lacking a
                    // server node, hides plugins 4 and later.
                    if (serverAttrs == null)
                    {
                        break;
                    }
                    var watcherAttrs = doc.SelectSingleNode(serverPath + "//salesWatcher");
                    // A plugin without a salesWatcher is skipped, but n still advances, so the
                    // PluginNumber of later plugins keeps matching their position.
                    if (watcherAttrs == null)
                    {
                        n++;
                        continue;
                    }

                    var settings = new Settings()
                    {
                        ServerRmsUrl = GetStringAttribute(serverAttrs.Attributes["serverAddress"]),
                        PluginNumber = n
                    };

                    // Only a missing serverAddress attribute skips the plugin; an empty one yields
                    // an empty string and is accepted.
                    if (settings.ServerRmsUrl == null)
                    {
                        n++;
                        continue;
                    }

                    settings.ServerRmsLogin = GetStringAttribute(serverAttrs.Attributes["serverLogin"]);
                    settings.ServerRmsPassword = GetStringAttribute(serverAttrs.Attributes["serverPassword"]);
                    settings.SalesPath = GetStringAttribute(watcherAttrs.Attributes["ordersPath"]);
                    settings.SalesMask = GetStringAttribute(watcherAttrs.Attributes["salesMask"]);
                    settings.FolderToDepartment = GetStringAttribute(watcherAttrs.Attributes["folderToDepartmentId"]);
                    settings.FolderToConception = GetStringAttribute(watcherAttrs.Attributes["folderToConceptionId"]);
                    // Each missing or empty boolean attribute becomes false here, overriding the
                    // true defaults set by the Settings constructor.
                    settings.Reserve = GetBoolAttribute(watcherAttrs.Attributes["reserve"]);
                    settings.MenuPath = GetStringAttribute(watcherAttrs.Attributes["menuPath"]);
                    settings.LoadCookingPlaceFromMenu = GetBoolAttribute(watcherAttrs.Attributes["loadCookingPlaceFromMenu"]);
                    settings.DefaultCookingPlaceName = GetStringAttribute(watcherAttrs.Attributes["defaultCookingPlaceName"]);
                    settings.LoadOnlyInSales = GetBoolAttribute(watcherAttrs.Attributes["loadMenuOnlyInSales"]);
                    settings.LoadDeleted = GetBoolAttribute(watcherAttrs.Attributes["importDeletedMenu"]);
                    // Deleted sales are imported unless the attribute explicitly holds something
                    // other than true.
                    settings.ImportDeletedSales = GetBoolAttribute(watcherAttrs.Attributes["importDeletedSales"], true);

                    list.Add(settings);
                    n++;
                }
            }
            catch (Exception e)
            {
                // An exception partway through leaves the plugins already added in the list.
                logWrapper.Log.Error("Failed load", e);
            }

            return list;
        }

        /// <summary>
        /// Получить стринговый атрибут
        /// </summary>
        /// <param name="attr">атрибут</param>
        /// <returns>значение</returns>
        private static string GetStringAttribute(XmlNode attr)
        {
            // Returns null only for an absent attribute; an empty value comes back as an empty
            // string.
            if (attr == null)
            {
                return null;
            }

            return attr.Value;
        }

        /// <summary>
        /// Получить булевый атрибут
        /// </summary>
        /// <param name="attr">атрибут</param>
        /// <returns>значение</returns>
        private static bool GetBoolAttribute(XmlNode attr)
        {
            return GetBoolAttribute(attr, false);
        }

        /// <summary>
        /// Получить булевый атрибут
        /// </summary>
        /// <param name="attr">атрибут</param>
        /// <param name="defaultValue">значение по умолчанию</param>
        /// <returns>значение</returns>
        private static bool GetBoolAttribute(XmlNode attr, bool defaultValue)
        {
            // An empty attribute counts as absent and gives the default. Any non-empty text other
            // than true in any letter case, such as "1" or "yes", gives false rather than the
            // default.
            if (attr == null || string.IsNullOrEmpty(attr.InnerXml))
            {
                return defaultValue;
            }

            return attr.InnerXml.ToLower() == "true";
        }
    }
}
