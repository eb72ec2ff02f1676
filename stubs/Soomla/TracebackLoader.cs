// Stand-in for the Soomla Traceback SDK's integration loader (outside code, not available here): as the
// SDK does, it finds every NativeTracebackIntegration subclass in the loaded code through its private
// static Instance and reads its metadata.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Soomla.Traceback;

namespace Stubs
{
    public static class TracebackLoader
    {
        public static List<NativeTracebackIntegration> LoadIntegrations()
        {
            List<NativeTracebackIntegration> found = new List<NativeTracebackIntegration>();
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                foreach (Type type in assembly.GetTypes().Where(t => !t.IsAbstract && typeof(NativeTracebackIntegration).IsAssignableFrom(t)))
                {
                    PropertyInfo instance = type.GetProperty("Instance", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
                    if (instance != null && instance.GetValue(null) is NativeTracebackIntegration integration)
                        found.Add(integration);
                }
            foreach (NativeTracebackIntegration i in found)
                UnityEngine.Debug.Log(string.Format("SoomlaTraceback integration {0} ({1}) {2}: {3}", i.GetIntegrationDisplayName(),
                    i.GetIntegrationName(), i.GetIntegrationVersion(), string.Join(", ", i.GetDependencies())));
            return found;
        }
    }
}
