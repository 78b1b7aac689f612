/*
 * Collects every assembly reachable from the running code. It starts from the executing assembly
 * and everything already loaded in the current domain, then follows referenced assemblies
 * breadth-first. Each assembly is visited once and returned in visiting order.
 */
namespace quarefen.tools.scripting
{
    using System.Collections.Generic;
    using System.Reflection;
    using UnityEngine;

    public static class Reflection
    {
        public static List<Assembly> getAllAssemblies()
        {
            List<Assembly> possibles = new List<Assembly>();
            List<Assembly> checkedAssemblies = new List<Assembly>();
            possibles.Add(Assembly.GetExecutingAssembly());
            possibles.AddRange(System.AppDomain.CurrentDomain.GetAssemblies());
            // Queue walk: if only A is loaded, A references B, and B references C, then the result
            // is A, B, C.
            while (possibles.Count > 0)
            {
                Assembly ass = possibles[0];
                possibles.RemoveAt(0);

                if (!checkedAssemblies.Contains(ass))
                {
                    checkedAssemblies.Add(ass);
                    try
                    {
                        foreach (AssemblyName item in ass.GetReferencedAssemblies())
                        {
                            try
                            {
                                // Assembly.Load can load assemblies the domain did not yet hold,
                                // so the call may change the domain's contents.
                                Assembly a = Assembly.Load(item);
                                if (!possibles.Contains(a) && !checkedAssemblies.Contains(a))
                                {
                                    possibles.Add(a);
                                }
                            }
                            catch (System.Exception e)
                            {
                                // A reference that fails to load is logged and skipped, and the
                                // walk goes on.
                                Debug.Log(e.Message);
                            }
                        }
                    }
                    catch (System.Exception e)
                    {
                        // If an assembly's reference list cannot be read, it stays in the result
                        // but none of its references are followed.
                        Debug.Log(e.Message);
                    }
                }
            }

            return checkedAssemblies;
        }
    }
}
