/*
 * Wraps marked methods with Redis caching through AspectInjector. A method tagged
 * CacheableAttribute or CacheEvictAttribute gets HandleCache woven around it. AspectInjector
 * obtains the global CachingAspect from ApplicationServices, whose static constructor reads
 * appsettings.json and registers a Redis connection that resolves to null when unconfigured or
 * unreachable. HandleCache then either runs the method untouched, deletes a key before running it,
 * or returns a stored JSON value, storing the method's result with an expiry on a miss. Keys are
 * the given cache name or a string built from declaring type, method name and arguments.
 */
using System;
using System.Linq;
using System.Reflection;
using AspectInjector.Broker;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using StackExchange.Redis;

namespace Utilities.Caching
{
    /// <summary>
    /// Marks a method whose result is stored in Redis as JSON and reused until DurationMinutes
    /// pass; the default of 60 gives a one-hour expiry.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    [Injection(typeof(CachingAspect))]
    public class CacheableAttribute : Attribute
    {
        public string CacheName { get; set; }
        public Type Type { get; set; }
        public int DurationMinutes { get; set; } = 60;

        /// <summary>
        /// A null cacheName makes the key come from the method and its arguments; a null type makes
        /// a cache hit come back as the method's return type.
        /// </summary>
        public CacheableAttribute(string cacheName = null, Type type = null, int durationMinutes = 60)
        {
            CacheName = cacheName;
            Type = type;
            DurationMinutes = durationMinutes;
        }
    }

    /// <summary>
    /// Marks a method whose call first deletes a key; without CacheName the key comes from this
    /// method's own name and arguments, so clearing another method's entry requires both attributes
    /// to share a CacheName.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    [Injection(typeof(CachingAspect))]
    public class CacheEvictAttribute : Attribute
    {
        public string CacheName { get; set; }

        public CacheEvictAttribute(string cacheName = null)
        {
            CacheName = cacheName;
        }
    }

    public static class ApplicationServices
    {
        public static readonly ServiceProvider ServiceProvider;

        /// <summary>
        /// Runs once, on first use of the class; the Redis factory below runs later, when the
        /// multiplexer is first resolved.
        /// </summary>
        static ApplicationServices()
        {
            var builder = new ConfigurationBuilder().AddJsonFile("appsettings.json");
            var configuration = builder.Build();
            var serviceCollection = new ServiceCollection();
            serviceCollection.AddTransient<CachingAspect>();

            serviceCollection.AddSingleton<IConnectionMultiplexer>(sp =>
            {
                try
                {
                    string connectionString = configuration.GetSection("RedisSettings:ConnectionString").Value;
                    if (string.IsNullOrEmpty(connectionString))
                    {
                        Console.WriteLine("Redis server is not configured. Check section RedisSettings:ConnectionString in appsettings.json");
                        // Null instead of an exception, so CachingAspect can still be built and
                        // methods run uncached.
                        return null;
                    }

                    return ConnectionMultiplexer.Connect(connectionString);
                }
                catch (Exception)
                {
                    Console.WriteLine("Unable to connect redis server. Check section RedisSettings:ConnectionString in appsettings.json");
                    return null;
                }
            });

            ServiceProvider = serviceCollection.BuildServiceProvider();
        }

        /// <summary>
        /// AspectInjector calls this as the Factory to create the aspect; GetRequiredService throws
        /// if the type is not registered.
        /// </summary>
        public static object GetInstance(Type type)
        {
            return ServiceProvider.GetRequiredService(type);
        }
    }

    [Aspect(Scope.Global, Factory = typeof(ApplicationServices))]
    public class CachingAspect
    {
        /// <summary>
        /// Stays null when no Redis connection was resolved; HandleCache checks this first.
        /// </summary>
        private readonly IDatabase _redisCache;

        public CachingAspect(IConnectionMultiplexer redis)
        {
            if (redis != null)
                _redisCache = redis.GetDatabase();
        }

        [Advice(Kind.Around, Targets = Target.Method)]
        public object HandleCache(
            [Argument(Source.Arguments)] object[] args,
            [Argument(Source.Target)] Func<object[], object> method,
            [Argument(Source.Metadata)] MethodBase methodInfo
        )
        {
            if (_redisCache == null)
            {
                Console.WriteLine("Redis server is not available. Check section RedisSettings:ConnectionString in appsettings.json and restart application.");
                return method(args);
            }

            // Eviction is checked before caching, so a method carrying both attributes only evicts
            // and never reads or writes the cache.
            var cacheEvictAttr = methodInfo.GetCustomAttribute<CacheEvictAttribute>();
            if (cacheEvictAttr != null)
            {
                // if it's a cache eviction, remove the cached value based on cachename got the method
                var key = GenerateCacheKey(methodInfo, args, cacheEvictAttr.CacheName);
                _redisCache.KeyDelete(key);
                Console.WriteLine($"[Cache] Invalidated cache for {methodInfo.Name} with key: {key}");
                return method(args);
            }

            var cacheableAttr = methodInfo.GetCustomAttribute<CacheableAttribute>();
            if (cacheableAttr != null)
            {
                var duration = TimeSpan.FromMinutes(cacheableAttr.DurationMinutes);
                var key = GenerateCacheKey(methodInfo, args, cacheableAttr.CacheName);
                var cacheValue = _redisCache.StringGet(key);
                if (cacheValue.HasValue)
                {
                    Console.WriteLine($"[Cache] Returning cached value for {methodInfo.Name} with key: {key}");
                    // Without a Type, the method's return type is read back.
                    return Deserialize(cacheValue, cacheableAttr.Type ?? ((MethodInfo)methodInfo).ReturnType);
                }

                // Only a miss runs the method; its result, even null, is serialized and stored
                // under the same key.
                var result = method(args);
                _redisCache.StringSet(key, Serialize(result), duration);
                Console.WriteLine($"[Cache] Caching result for {methodInfo.Name} with expiration of {duration.TotalMinutes} minutes and key: {key}");
                return result;
            }

            return method(args);
        }

        private string GenerateCacheKey(MethodBase methodInfo, object[] args, string cacheName = null)
        {
            if (!string.IsNullOrEmpty(cacheName))
                return cacheName;

            // Each argument's ToString joins the key, null as <null>; e.g. Get(5, null) on type
            // Shop.Repo gives "Shop.Repo.Get(5,<null>)".
            var arguments = string.Join(",", args.Select(arg => arg?.ToString() ?? "<null>"));
            return $"{methodInfo.DeclaringType.FullName}.{methodInfo.Name}({arguments})";
        }

        private string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        /// <summary>
        /// With a type the JSON is read into that type; without one Json.NET returns its generic
        /// token objects.
        /// </summary>
        private object Deserialize(string json, Type type = null)
        {
            if (type != null)
                return JsonConvert.DeserializeObject(json, type);
            return JsonConvert.DeserializeObject(json);
        }
    }
}
