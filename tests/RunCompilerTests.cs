/*
 * Runs the built compiler-runner program as a separate process on small C# sources and checks its
 * printed report and the files it leaves. Each run gets its own temporary folder as working
 * directory, so the tests share no files.
 */
using System.Diagnostics;
using System.Reflection;
using Xunit;

public class RunCompilerTests
{
    /// <summary>
    /// Reads a value stored in this test assembly as AssemblyMetadata by key; First throws if the
    /// key is absent.
    /// </summary>
    static string Metadata(string key) =>
        typeof(RunCompilerTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == key).Value!;

    // Runs the built RunCompiler.exe under mono, as a user does, with csc's folder first on PATH.
    static (string output, string dir) Run(string source, params string[] args)
    {
        string dir = Directory.CreateTempSubdirectory("runcompiler").FullName;
        if (source != null)
            File.WriteAllText(Path.Combine(dir, "hello.cs"), source);
        var start = new ProcessStartInfo("mono") { WorkingDirectory = dir, RedirectStandardOutput = true };
        start.ArgumentList.Add(Metadata("RunCompilerExe"));
        foreach (string a in args)
            start.ArgumentList.Add(a);
        // The csc folder goes before the existing PATH, joined with a colon as on Unix-like
        // systems.
        start.Environment["PATH"] = Metadata("CscFolder") + ":" + Environment.GetEnvironmentVariable("PATH");
        using var process = Process.Start(start)!;
        // Standard output is read to the end before waiting, so a full pipe cannot stall the
        // child.
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return (output, dir);
    }

    [Fact]
    public void CompilesAGoodFileAndTimesIt()
    {
        var (output, dir) = Run("class P { static void Main() { System.Console.WriteLine(\"hi\"); } }", "hello.cs", "/out:hello.exe");
        Assert.Contains("Compiler arguments: hello.cs /out:hello.exe", output);
        Assert.Contains("Exit code = 0", output);
        Assert.Matches(@"Run time = \d+ microsecs", output);
        Assert.True(File.Exists(Path.Combine(dir, "hello.exe")));
    }

    [Fact]
    public void ShowsCscErrorAndItsExitCodeForBrokenCode()
    {
        var (output, dir) = Run("class P { static void Main() { int x = \"no\"; } }", "hello.cs", "/out:hello.exe");
        Assert.Contains("error CS0029", output);
        Assert.Matches(@"Exit code = [1-9]", output);
        Assert.False(File.Exists(Path.Combine(dir, "hello.exe")));
    }

    [Fact]
    public void SingleArgumentPrintsUsageAndCompilesNothing()
    {
        // Given only the source name, the program prints its usage text and never compiles or
        // reports an exit code.
        var (output, dir) = Run("class P { static void Main() { } }", "hello.cs");
        Assert.Contains("Please enter name of file to build", output);
        Assert.DoesNotContain("Exit code", output);
        Assert.Empty(Directory.GetFiles(dir, "*.exe"));
    }
}
