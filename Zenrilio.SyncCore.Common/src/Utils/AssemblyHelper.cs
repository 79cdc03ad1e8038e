/*
 * Writes diagnostic logs about the assemblies loaded in the current AppDomain. Each method sorts
 * the loaded assemblies by full name, logs their count, and then logs each one. Two variants also
 * list, for each assembly, the other loaded assemblies that reference it, found through
 * GetDependentAssemblies, and end with a de-duplicated list. Each reference lookup rescans every
 * loaded assembly, so those variants cost roughly the square of the assembly count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
namespace Zenrilio.SyncCore.Common.Utils
{
    public class AssemblyHelper
    {
        public static void LogDomainAssemblies(ILog log, string text = "dllka: ")
        {
            List<Assembly> assemblies = AppDomain.CurrentDomain.GetAssemblies().OrderBy(x => x.FullName).ToList();
            log.Info("Liczba assembly: " + assemblies.Count);
            assemblies.ForEach(x => log.Info(text + x.FullName));
        }

        public static void LogDomainAssembliesAndDependencies(ILog log, string text = "dllka: ")
        {
            List<string> zależne = new List<string>();
            List<Assembly> assemblies = AppDomain.CurrentDomain.GetAssemblies().OrderBy(x => x.FullName).ToList();
            log.Info("Liczba assembly: " + assemblies.Count);
            foreach (var assembly in assemblies)
            {
                log.Info(text + assembly.FullName);
                var list = GetDependentAssemblies(assembly);
                var nowe = list.Select(x => x.FullName);
                // Except compares full-name strings and also drops duplicates within the new
                // batch, so each referencing assembly enters the accumulated list once, in
                // first-seen order.
                var różnice = nowe.Except(zależne).ToList();
                zależne.AddRange(różnice);
                list.ForEach(x => log.Info("    Zależne assembly: " + x.FullName));
            }
            zależne.ForEach(x => log.Info(" Unikalne zależności: " + x));
        }

        public static void LogDomainAssembliesFiles(ILog log, string text = "dllka: ")
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies().OrderBy(x => x.FullName).ToList();
            List<string> dllUniqueList = new List<string>();
            log.Info("Liczba assembly: " + assemblies.Count);
            foreach (var assembly in assemblies)
            {
                // The simple name is the text before the first comma of the display name, so "Foo,
                // Version=..., Culture=..." becomes "Foo.dll"; the result is only a label, not a
                // path read from disk.
                var dllFile = assembly.FullName.Split(',')[0] + ".dll";

                log.Info(text + dllFile);
                if (!dllUniqueList.Contains(dllFile))
                {
                    dllUniqueList.Add(dllFile);
                }

                var depList = GetDependentAssemblies(assembly);
                var depDllNames = depList.Select(x => x.FullName.Split(',')[0] + ".dll").ToList();
                foreach (var d in depDllNames)
                {
                    log.Info("    Zależne assembly: " + d);
                    if (!dllUniqueList.Contains(d))
                    {
                        dllUniqueList.Add(d);
                    }
                }
            }
            // The unique names are logged sorted, after all the per-assembly entries.
            foreach (var d in dllUniqueList.OrderBy(x => x))
            {
                log.Info(text+"unikalna: "+d);
            }
        }


        /// <summary>
        /// Returns the loaded assemblies whose reference tables contain analyzedAssembly's exact
        /// full name, so a reference to another version or culture does not count. The assembly
        /// itself is excluded, and the result is sorted by full name.
        /// </summary>
        public static List<Assembly> GetDependentAssemblies(Assembly analyzedAssembly)
        {
            var domainAssemblies = AppDomain.CurrentDomain.GetAssemblies();
            var referencingAssemblies = (from a in domainAssemblies
                                         where GetNamesOfAssembliesReferencedBy(a).Contains(analyzedAssembly.FullName)
                                         where a.FullName != analyzedAssembly.FullName
                                         select a).ToList().OrderBy(x => x.FullName).ToList();
            return referencingAssemblies;
        }

        public static IEnumerable<string> GetNamesOfAssembliesReferencedBy(Assembly assembly)
        {
            // Returns a lazy sequence of the full names in the assembly's reference table.
            return assembly.GetReferencedAssemblies().Select(assemblyName => assemblyName.FullName);
        }
    }
}
