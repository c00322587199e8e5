// Stand-in for the iikoFront host's plug-in loader: loads the plug-in assembly, finds its IFrontPlugin class and asks
// the licence stand-in about the class's module; the stand-in always refuses, so the plug-in is not created.
using System;
using System.Linq;
using System.Reflection;
using Resto.Front.Api.Attributes;

namespace Resto.Front.Api
{
    internal static class Runner
    {
        private static int Main(string[] args)
        {
            Type[] types;
            try
            {
                types = Assembly.LoadFrom(args[0]).GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types;
            }

            var plugin = types.First(type => type != null && typeof(IFrontPlugin).IsAssignableFrom(type));
            var moduleId = plugin.GetCustomAttribute<PluginLicenseModuleIdAttribute>().ModuleId;
            if (!Licensing.IsLicensed(moduleId))
            {
                Console.WriteLine($"{plugin.FullName}: no licence for module {moduleId}; the plug-in is not started.");
                return 1;
            }

            return 0;
        }
    }

    /// <summary>Stand-in for iiko's licence server: it always refuses.</summary>
    internal static class Licensing
    {
        public static bool IsLicensed(int moduleId) => false;
    }
}
