// Заглушка: замена библиотек платформы Resto (настройки, подключение, фоновая задача).
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using Resto.Transfer;

namespace Resto.Transfer
{
    /// <summary>
    /// Настройки, хранимые в XML-файле в папке данных приложения
    /// </summary>
    [Serializable]
    public abstract class BaseSettings<T> where T : BaseSettings<T>, new()
    {
        private const string ServerCategory = "1. Сервер RMS";

        private static string fileName;

        public static T Instance { get; private set; }

        protected static void Initialize(string settingsFileName, string folderName)
        {
            fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), folderName, settingsFileName);
            LoadInstance();
        }

        public static void LoadInstance()
        {
            if (!File.Exists(fileName))
            {
                Instance = new T();
                return;
            }

            using (var stream = File.OpenRead(fileName))
            {
                Instance = (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }

        public static void Save(T settings)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            using (var stream = File.Create(fileName))
            {
                new XmlSerializer(typeof(T)).Serialize(stream, settings);
            }
        }

        public bool Exist()
        {
            return File.Exists(fileName);
        }

        public T GetCopy()
        {
            return (T)MemberwiseClone();
        }

        [Category(ServerCategory)]
        [DisplayName("Адрес сервера")]
        public string ServerRmsUrl { get; set; }

        [Category(ServerCategory)]
        [DisplayName("Логин")]
        public string ServerRmsLogin { get; set; }

        [Category(ServerCategory)]
        [DisplayName("Пароль")]
        public string ServerRmsPassword { get; set; }
    }
}

namespace Resto.Integration
{
    /// <summary>
    /// Журнал и подключение к серверу RMS
    /// </summary>
    public static class BaseIntegrationTool
    {
        public static void Initialize(string logFileName)
        {
            if (LogManager.GetRepository().Configured)
            {
                return;
            }

            var layout = new PatternLayout("%date %-5level %logger - %message%newline");
            var appender = new FileAppender
            {
                File = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, logFileName),
                Encoding = Encoding.UTF8,
                Layout = layout
            };
            appender.ActivateOptions();
            BasicConfigurator.Configure(appender);
        }

        public static void InitConnection<T>(BaseSettings<T> settings, Action initCache) where T : BaseSettings<T>, new()
        {
            TransferServiceClientFactory.ServerUrl = settings.ServerRmsUrl;
            TransferServiceClientFactory.Login = settings.ServerRmsLogin;
            initCache();
        }
    }
}

namespace Resto.UI.Common.BackgroundTask
{
    /// <summary>
    /// Выполнение действия вне потока интерфейса
    /// </summary>
    public static class BackgroundTaskRunner
    {
        /// <summary>
        /// Выполнить work в пуле потоков, затем completed (с исключением или null) в потоке owner
        /// </summary>
        public static void Run(Control owner, Action work, Action<Exception> completed)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                Exception error = null;
                try
                {
                    work();
                }
                catch (Exception e)
                {
                    error = e;
                }

                owner.BeginInvoke(completed, error);
            });
        }
    }
}
