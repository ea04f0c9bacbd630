/*
 * Finds embeddable Blazor components by scanning the loaded assemblies plus
 * Startup.SilverEssenceAssembly for concrete classes that implement a marker interface and derive
 * from ComponentBase. For each match it builds a CustomComponentInfo with the type names, a
 * display name and description read from a throwaway instance, and the [Parameter] properties
 * mapped to editor type names. Each marker type is scanned once under a lock. Later calls return
 * the cached list.
 */
using Silver.Blazor.Models;
using Microsoft.AspNetCore.Components;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.ComponentModel.DataAnnotations;
using Silver.BusinessEntities;
using System.Collections.Concurrent;

namespace Silver.Blazor.ExtendedServices
{
    public class ComponentLoaderService : IComponentLoaderService
    {
        private readonly object _initLock = new();
        /// <summary>
        /// Keyed by marker interface type. The lists are handed out as they are, so every caller
        /// shares the same list.
        /// </summary>
        private readonly Dictionary<Type, List<CustomComponentInfo>> _cache = new();
        /// <summary>
        /// Matching component types per marker, filled together with _cache.
        /// </summary>
        private readonly Dictionary<Type, List<Type>> _componentTypes = new();

        public List<CustomComponentInfo> AvailableComponents { get; private set; } = new();
        public Assembly[] Assemblies { get; private set; } = Array.Empty<Assembly>();
        public List<Type> EmbbedableComponentsType { get; private set; } = new();

        public ComponentLoaderService()
        {
            Assemblies = Startup.SilverEssenceAssembly;
        }

        
        public List<CustomComponentInfo> GetBusinessEntityEmbeddableComponents()
        {

            // Copies the cached list so AddRange leaves the cached IEmbbedableComponent entries
            // unchanged. A type that implements both markers appears twice in the result.
            var components = new List<CustomComponentInfo>(GetEmbeddableComponents());

            components.AddRange(GetEmbeddableComponentsInternal<IBusinessEntityEmbbedableComponents>());

            return components;
        }

        public List<CustomComponentInfo> GetEmbeddableComponents() => GetEmbeddableComponentsInternal<IEmbbedableComponent>();

        private List<CustomComponentInfo> GetEmbeddableComponentsInternal<TMarker>()
        {
            var typeKey = typeof(TMarker);

            // Fast lock-free read
            if (_cache.TryGetValue(key: typeKey, out var cached))
                return cached;

            // Double-checked locking for thread-safety and to avoid recompute
            lock (_initLock)
            {
                // Checked again because another thread may have filled this key while this one
                // waited for the lock.
                if (_cache.TryGetValue(key: typeKey, out cached))
                    return cached;

                var result = new List<CustomComponentInfo>();
                var typesList = new List<Type>();

                // The loaded assemblies and the configured ones can overlap; Distinct keeps each
                // assembly once, so its types are not listed twice.
                var asssembliesToScan = AppDomain.CurrentDomain
                    .GetAssemblies()
                    .Concat(Assemblies)
                    .Distinct() // reduces duplicates
                    .Where(a => !a.IsDynamic) // skip dynamic assemblies
                    .ToArray();


                foreach (var assembly in asssembliesToScan)
                {
                    foreach (var t in SafeGetTypes(assembly))
                    {
                        try
                        {
                            // Quick filters first
                            if (t is null || !t.IsClass || t.IsAbstract)
                                continue;

                            //Check if marker is assigneble on t
                            if (!typeKey.IsAssignableFrom(t))
                                continue;

                            // must be a Blazor component-ish type
                            if (!typeof(ComponentBase).IsAssignableFrom(t))
                                continue;

                            typesList.Add(t);
                            var info = CreateComponentInfo(t);
                            result.Add(info);
                        }
                        catch (Exception ex)
                        {
                            // Log and continue with the next type
                            Console.WriteLine($"Error processing type {t?.FullName}: {ex.Message}");
                        }
                    }
                }

                // Stored even when empty, so a marker with no matches is not scanned again.
                _cache[typeKey] = result;
                _componentTypes[typeKey] = typesList;

                return result;
            }
        }

        // Iterates safely through loaded types (handles ReflectionTypeLoadException)
        private static IEnumerable<Type> SafeGetTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                // Keeps the types that did load and drops the null slots left by types that
                // failed.
                return ex.Types.Where(t => t != null)!;
            }
            catch
            {
                // Any other failure yields no types, so one unreadable assembly does not stop the
                // scan.
                return Array.Empty<Type>();
            }
        }

        // Create CustomComponentInfo from a Type
        private static CustomComponentInfo CreateComponentInfo(Type type)
        {
            // Defaults
            var componentName = type.Name;
            var componentDescription = string.Empty;

            // Creation needs a public parameterless constructor; if it throws, the type name and
            // an empty description are kept. A type that does not implement IEmbbedableComponent
            // gives null here and also keeps the defaults, as do blank values.
            try
            {
                // create an instance to read its metadata
                var instance = Activator.CreateInstance(type) as IEmbbedableComponent;
                if (instance is not null)
                {
                    if (!string.IsNullOrWhiteSpace(instance.ComponentName))
                        componentName = instance.ComponentName;
                    if (!string.IsNullOrWhiteSpace(instance.ComponentDescription))
                        componentDescription = instance.ComponentDescription;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Could not create instance of {type.FullName} to read metadata: {ex.Message}");
            }

            // Name is always the CLR type name, while ComponentName may differ. E.g. a class
            // ChartWidget whose instance reports ComponentName "Chart" gets Name ChartWidget and
            // ComponentName Chart.
            return new CustomComponentInfo(type)
            {
                Name = type.Name,
                FullName = type.FullName!,
                ComponentName = componentName,
                ComponentDescription = componentDescription,
                Properties = GetTypeProperties(type)
            };
        }

        // Returns info about the parameter properties of a specific type
        private static List<CustomComponentPropertyInfo> GetTypeProperties(Type type)
        {
            var result = new List<CustomComponentPropertyInfo>();

            var properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance);

            foreach (var property in properties)
            {
                // Only public instance properties marked [Parameter] are listed; all other
                // properties are skipped.
                bool isParameter = property.IsDefined(typeof(ParameterAttribute), inherit: true);
                if (!isParameter)
                    continue;

                // Required comes from the data-annotations RequiredAttribute, not from Blazor's
                // EditorRequired attribute.
                bool isRequired = property.IsDefined(typeof(RequiredAttribute), inherit: true);

                string componentTypeName = GetTypeOfProperty(property.PropertyType);

                var propInfo = new CustomComponentPropertyInfo(property.Name, componentTypeName, isRequired, property.PropertyType);

                if (componentTypeName == "SilverBusinessEntity" || componentTypeName == "SilverBusinessEntityList")
                {
                    // Entity-typed parameters take the entity name from the first
                    // BusinessEntityType attribute; without one, BusinessEntityType is not
                    // assigned here.
                    var beType = property.GetCustomAttributes(typeof(BusinessEntityType), inherit: true)
                                         .FirstOrDefault() as BusinessEntityType;

                    if (beType != null)
                        propInfo.BusinessEntityType = beType.BusinessEntityName;
                }

                result.Add(propInfo);
            }

            return result;
        }

        // Maps a property type to its component type name
        private static string GetTypeOfProperty(Type t)
        {
            // The IBusinessEntity check runs first, so any type implementing it maps to
            // SilverBusinessEntity. The later checks are exact matches: List<int> gives
            // NumberArray, while int[] or int? match none of them.
            if (t == typeof(SilverBusinessEntity) || t == typeof(BusinessEntity) || typeof(IBusinessEntity).IsAssignableFrom(t))
                return "SilverBusinessEntity";
            else if (t == typeof(SilverBusinessEntityList))
                return "SilverBusinessEntityList";
            else if (t == typeof(DataTable))
                return "DataTable";
            else if (t == typeof(List<string>))
                return "TextArray";
            else if (t == typeof(List<int>) || t == typeof(List<double>) || t == typeof(List<decimal>) || t == typeof(List<float>) || t == typeof(List<long>))
                return "NumberArray";
            else if (t == typeof(int) || t == typeof(double) || t == typeof(decimal) || t == typeof(float) || t == typeof(long))
                return "Number";
            else if (t == typeof(DateTime))
                return "DateTime";
            else if (t == typeof(bool))
                return "Bool";
            else if (t == typeof(byte[]))
                return "Data";
            else if (t == typeof(Guid))
                return "Guid";
            else if (t == typeof(string))
                return "Text";
            // An unrecognised type gets an empty string, and the property is still listed.
            return "";
        }
    }

}
