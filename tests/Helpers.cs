using System.Diagnostics;
using System.Runtime.CompilerServices;

static class Helpers
{
	/// <summary>A file of the repository, found from this source file's place.</summary>
	public static string InRepo(string path, [CallerFilePath] string source = "")
	{
		return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(source), "..", path));
	}

	public static (int ExitCode, string Output) Run(string file, params string[] args)
	{
		var start = new ProcessStartInfo(file) { RedirectStandardOutput = true };
		foreach (var arg in args)
			start.ArgumentList.Add(arg);
		using var process = Process.Start(start);
		var output = process.StandardOutput.ReadToEnd();
		process.WaitForExit();
		return (process.ExitCode, output);
	}

	/// <summary>A script of the test's own, for an exit code that no stand-in gives.</summary>
	public static string Script(string name, string body)
	{
		var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, name);
		File.WriteAllText(path, "#!/bin/sh\n" + body + "\n");
		Run("chmod", "+x", path);
		return path;
	}
}
