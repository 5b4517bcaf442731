// Заглушка: замена библиотек платформы Resto (журнал, XML-сериализация, кэш клиента, вызов сервиса).
using System;
using System.Xml;
using System.Xml.Serialization;
using log4net;
using Resto.Framework.Common.XmlSerialization.DeserializationContexts;
using Resto.Framework.Data;

namespace Resto.Framework.Common
{
    /// <summary>
    /// Журнал log4net для типа
    /// </summary>
    public class LogWrapper
    {
        public LogWrapper(Type type)
        {
            Log = LogManager.GetLogger(type);
        }

        public ILog Log { get; private set; }
    }
}

namespace Resto.Framework.Common.XmlSerialization.DeserializationContexts
{
    /// <summary>
    /// Контекст десериализации
    /// </summary>
    public class DeserializationContext
    {
    }
}

namespace Resto.Framework.Common.XmlSerialization
{
    /// <summary>
    /// XML-сериализатор с заданным корневым элементом
    /// </summary>
    public static class Serializer
    {
        public static void SerializeToDocument(object instance, XmlWriter writer, string rootName)
        {
            new XmlSerializer(instance.GetType(), new XmlRootAttribute(rootName)).Serialize(writer, instance);
        }

        public static object Deserialize(Type type, XmlReader reader, DeserializationContext context, bool strict)
        {
            return new XmlSerializer(type, new XmlRootAttribute(type.Name)).Deserialize(reader);
        }
    }
}

namespace Resto.Framework.Data
{
    /// <summary>
    /// Фабрика поставщиков сущностей без кэша
    /// </summary>
    public class NonCacheEntitiesProviderFactory
    {
        public NonCacheEntitiesProviderFactory(bool useTemporaryCache)
        {
            UseTemporaryCache = useTemporaryCache;
        }

        public bool UseTemporaryCache { get; private set; }
    }

    /// <summary>
    /// Менеджер сущностей без кэша
    /// </summary>
    public static class NonCacheEntityManager
    {
        public static bool UseTemporaryCache { get; set; }
    }
}

namespace Resto.Data
{
    /// <summary>
    /// Менеджер сущностей клиента
    /// </summary>
    public static class EntityManager
    {
        public static NonCacheEntitiesProviderFactory EntitiesProviderFactory { get; set; }

        /// <summary>
        /// Сбросить экземпляр: у заглушки нет кэша
        /// </summary>
        public static void ResetInstance()
        {
        }
    }
}

namespace Resto.Common
{
    /// <summary>
    /// Вызов сервиса
    /// </summary>
    public class ServiceCall<T>
    {
        private readonly Func<T> call;

        public ServiceCall(Func<T> call)
        {
            this.call = call;
        }

        public T CallSync()
        {
            return call();
        }
    }
}

namespace Resto.Common.Extensions
{
    /// <summary>
    /// Расширения Nullable
    /// </summary>
    public static class NullableExtensions
    {
        public static T GetValueOrFakeDefault<T>(this T? value) where T : struct
        {
            return value ?? default(T);
        }
    }
}
