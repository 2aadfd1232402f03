/*
 * Tests the wrapper against temporary zip packages, each holding one empty entry named by the
 * given string, and checks that disposing unloads the native library.
 */
using System;
using System.IO;
using System.IO.Compression;
using XeTResouceReader;
using Xunit;

public class ResopXeTWrapperTests
{
    static string Package(string template)
    {
        string path = Path.GetTempFileName();
        using (var zip = new ZipArchive(File.Create(path), ZipArchiveMode.Create))
            zip.CreateEntry(template);
        return path;
    }

    [Fact]
    public void MessageBoxShowReadsLocalThenNeutral()
    {
        using (var wrapper = new ResopXeTWrapper(Package("1"), Package("2"), "libresop.so"))
            foreach (uint n in new uint[] { 1, 2, 65537, 3 })
                Assert.Equal(n == 3 ? 0 : 1, wrapper.MessageBoxShow(IntPtr.Zero, n));
    }

    [Fact]
    public void DisposeFreesTheLibrary()
    {
        var wrapper = new ResopXeTWrapper("", "", "libresop.so");
        // Reading /proc/self/maps lists the files mapped into this process, so this check runs
        // only on Linux.
        Assert.Contains("libresop.so", File.ReadAllText("/proc/self/maps"));
        wrapper.Dispose();
        Assert.DoesNotContain("libresop.so", File.ReadAllText("/proc/self/maps"));
        // A library that cannot be loaded must still construct and dispose without throwing.
        new ResopXeTWrapper("", "", "missing.so").Dispose();
    }
}
