using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Xunit;

// The localisation tables are static, so tests run one after the other.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PreProcessorAddon.Tests
{
    internal static class TestData
    {
        /// <summary>
        /// Copies Samples/vendor/kind to a new folder whose path holds no dot, as the interpreters
        /// cut file names at '.', parses numbers under the invariant culture and starts the
        /// add-on's texts as the panel does.
        /// </summary>
        internal static string Folder(string vendor, string kind)
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Localizing.InitializeLocalizing();
            var source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Samples", vendor, kind);
            var target = Path.Combine(Path.GetTempPath(), "ppa" + Guid.NewGuid().ToString("N"), vendor + kind);
            Directory.CreateDirectory(target);
            foreach (var file in Directory.GetFiles(source))
            {
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)));
            }
            return target;
        }
    }
}
