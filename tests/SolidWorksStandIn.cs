using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

// Tests that need the SLDWORKS stand-in running and those that need it absent must not overlap.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SWMemReleaseDW.Tests
{
    /// <summary>
    /// Starts the SLDWORKS stand-in, waits until it is found by name, and ends it when disposed.
    /// </summary>
    public sealed class SolidWorksStandIn : IDisposable
    {
        private readonly Process process;

        public SolidWorksStandIn()
        {
            // Off Windows the stand-in's build bundles it as the native program SLDWORKS.
            var file = Type.GetType("Mono.Runtime") != null ? "SLDWORKS" : "SLDWORKS.exe";
            this.process = Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "stubs", "SLDWORKS", "bin", "Debug", "net48", file));
            for (var i = 0; i < 100 && Process.GetProcessesByName("SLDWORKS").Length == 0; i++)
            {
                Thread.Sleep(100);
            }
        }

        public void Dispose()
        {
            this.process.Kill();
            this.process.WaitForExit();
        }
    }
}
