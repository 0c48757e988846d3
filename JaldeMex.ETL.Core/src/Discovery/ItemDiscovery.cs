/*
 * Finds types related to a given type by loading plug-ins from a folder through PluginManager,
 * using the application base folder by default. The instantiating overload builds the first
 * non-null type found with Activator.CreateInstance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JaldeMex.ETL.Core.Discovery
{
    public static class ItemDiscovery
    {
        public static IEnumerable<Type> DiscoverItemsByType(Type typeToDiscover, out bool discoveredAtLeastOneItem)
        {
            return DiscoverItemsByType(typeToDiscover, AppDomain.CurrentDomain.BaseDirectory, out discoveredAtLeastOneItem);
        }

        public static IEnumerable<Type> DiscoverItemsByType(Type typeToDiscover, string searchPath, out bool discoveredAtLeastOneItem)
        {
            discoveredAtLeastOneItem = false;
            IEnumerable<Type> typesDiscovered = null;

            try
            {
                var plugInManager = new PluginManager(typeToDiscover);
                plugInManager.Load(searchPath);
                typesDiscovered = plugInManager.GetTypes();
                // The flag is true only when at least one non-null type came back.
                discoveredAtLeastOneItem = typesDiscovered != null && typesDiscovered.Any(t => (t != null));
            }
            catch
            {
                // IMPORTANT: do not fail execution if discovery fails
            }

            // Any exception during loading is swallowed, so the result may be null with the flag
            // false.
            return typesDiscovered;
        }

        public static object DiscoverItemsByTypeAndInstantiateFirst(Type typeToDiscover, string searchPath)
        {
            object instance = null;

            bool discoveredAtLeastOneItem;
            IEnumerable<Type> typesDiscovered = DiscoverItemsByType(typeToDiscover, searchPath, out discoveredAtLeastOneItem);

            if(discoveredAtLeastOneItem && typesDiscovered != null && typesDiscovered.Any(t => (t != null)))
            {
                var typeDiscovered = typesDiscovered.First(t => (t != null));
                // Uses the public parameterless constructor; if the type has none,
                // Activator.CreateInstance throws, and that is not caught here. Returns null when
                // nothing was found.
                instance = Activator.CreateInstance(typeDiscovered);
            }

            return instance;
        }
    }
}
