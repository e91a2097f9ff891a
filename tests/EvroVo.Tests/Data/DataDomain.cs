using System;
using System.IO;
using System.Reflection;
using System.Threading;

namespace EvroVo.Tests.Data
{
    /// <summary>
    /// Runs code in an application domain of its own whose base directory is a new temporary
    /// folder, so the program's DB\ files land there. The test assembly is that domain's entry
    /// assembly, as the Shell is in the program: it embeds the schema model
    /// EvroVo.Shell.Template.Pro360Data.xml that DbMetaData reads from the entry assembly.
    /// </summary>
    public sealed class DataDomain : IDisposable
    {
        private readonly AppDomain _domain;

        public string BaseDirectory { get; }

        public DataDomain()
        {
            BaseDirectory = Path.Combine(Path.GetTempPath(), "evrovo-data-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(BaseDirectory);
            _domain = AppDomain.CreateDomain("EvroVo data " + Guid.NewGuid(), null, new AppDomainSetup { ApplicationBase = BaseDirectory });
            _domain.ExecuteAssembly(typeof(DataDomain).Assembly.Location);
        }

        /// <summary>
        /// Runs the body in the domain and returns its (serializable) result.
        /// </summary>
        public object Run(Func<object> body)
        {
            _domain.DoCallBack(new Call { Body = body }.Invoke);
            return _domain.GetData(nameof(Call));
        }

        public void Dispose()
        {
            // Mono 6.8 crashes when a later domain loads these assemblies after one was unloaded,
            // so there the domain stays loaded (its open files do not block the delete on Linux).
            if (Type.GetType("Mono.Runtime") == null)
            {
                AppDomain.Unload(_domain);
            }
            Directory.Delete(BaseDirectory, true);
        }

        [Serializable]
        private sealed class Call
        {
            public Func<object> Body;

            public void Invoke()
            {
                // Global's static constructor takes the current SynchronizationContext.
                if (SynchronizationContext.Current == null)
                {
                    SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
                }
                AppDomain.CurrentDomain.SetData(nameof(Call), Body());
            }
        }
    }

    /// <summary>
    /// Entry point of a DataDomain: its assemblies come from the test output folder.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var directory = Path.GetDirectoryName(typeof(Program).Assembly.Location);
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
            {
                var path = Path.Combine(directory, new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(path) ? Assembly.LoadFrom(path) : null;
            };
        }
    }
}
