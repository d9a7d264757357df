/*
 * Runs the C# compiler csc.exe on the given command-line arguments and reports its output, exit
 * code and run time. Main extends LIB and PATH with Visual Studio, SDK and .NET Framework folders
 * and passes them to the child process. CompileArgs joins the arguments into a single command
 * line. A high-resolution timer spans the whole compiler run.
 */
using System;
using System.Text;
using System.Diagnostics;

using HRTimer;

namespace RunCompiler
{
  class Builder
  {
    /// <summary>
    /// Each argument is followed by one space, so {"a.cs", "/r:x.dll"} yields "a.cs /r:x.dll " with
    /// a trailing space.
    /// </summary>
    public static string CompileArgs(string[] args)
    {
      StringBuilder sb = new StringBuilder();
      for(int i = 0; i < args.Length; ++i)
      {
        sb.Append(args[i]);
        sb.Append(" ");
      }
      return sb.ToString();
    }

    [STAThread]
    static void Main(string[] args)
    {
      // A single argument, such as just a file name, is rejected here before any process starts.
      if(args.Length < 2)
      {
        Console.Write("\n  Please enter name of file to build and options, e.g., /r:refName, ...\n\n");
        return;
      }
      Process P = new Process();

      // Prepare command line PATH and LIB settings ...

      StringBuilder PPath   = new StringBuilder(Environment.GetEnvironmentVariable("PATH"));
      StringBuilder PLib    = new StringBuilder(Environment.GetEnvironmentVariable("LIB"));

      // A LIB that lacks a closing semicolon gets one, so the first added entry stays apart.
      // Entries end with a semicolon; PATH entries below lead with one instead.
      if(PLib.Length > 0 && PLib[PLib.Length - 1] != ';')
      {
        PLib.Append(";");
      }
      PLib.Append("C:\\Program Files (x86)\\Microsoft Visual Studio 12.0\\Common7\\IDE;");
      PLib.Append("C:\\Program Files (x86)\\Microsoft SDKs\\windows\\v7.1A\\LIB;");

      // Remove comes before Add because Add throws if the key already exists.
      P.StartInfo.EnvironmentVariables.Remove("LIB");
      P.StartInfo.EnvironmentVariables.Add("LIB", PLib.ToString());

      PPath.Append(";C:\\Program Files (x86)\\Microsoft Visual Studio 12.0\\Common7\\IDE");
      PPath.Append(";C:\\windows\\Microsoft.Net\\Framework64\\v4.0.30319");

      Environment.SetEnvironmentVariable("PATH", PPath.ToString());

      P.StartInfo.EnvironmentVariables.Remove("PATH");
      P.StartInfo.EnvironmentVariables.Add("PATH", PPath.ToString());

      Console.Write("\nCompiler arguments: {0}", CompileArgs(args));
      Console.Write("\n\n");

      // Timing covers starting csc, reading all its output and waiting for it to exit.
      HiResTimer H = new HiResTimer();

      H.Start();

      P.StartInfo.FileName = "csc.exe" ;
      P.StartInfo.Arguments = CompileArgs(args);
      // Shell execution must be off for output redirection and the custom environment variables to
      // take effect.
      P.StartInfo.UseShellExecute = false;
      P.StartInfo.RedirectStandardOutput = true;
      
      P.Start();

      // Reading all output before WaitForExit keeps the compiler from blocking on a full output
      // pipe.
      Console.WriteLine(P.StandardOutput.ReadToEnd());

      P.WaitForExit();

      H.Stop();

      Console.Write("\nExit code = {0}", P.ExitCode);
      Console.Write("\nRun time = {0} microsecs\n\n", H.ElapsedMicroseconds);
    }
  }
}
