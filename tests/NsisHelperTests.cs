/*
 * Tests NsisHelper's Install and Uninstall exit-code handling and the command line that
 * InstallAsync builds. The tests run the stubs/nsis-installer script or one-line shell scripts
 * that exit with a chosen code.
 */
using static NsisHelper.NsisHelper;

public class NsisHelperTests
{
	static readonly string Installer = Helpers.InRepo("stubs/nsis-installer");

	[Fact]
	public void InstallReadsTheExitCode()
	{
		Assert.Equal(NsisExitCode.Success, Install(Installer, true));
		// Exit 2 maps to UserCanceled, while exit 1 here and exit 3 below throw a plain Exception.
		Assert.Equal(NsisExitCode.UserCanceled, Install(Helpers.Script("installer", "exit 2"), false));
		Assert.Throws<Exception>(() => Install(Helpers.Script("installer", "exit 1"), true));
	}

	[Fact]
	public void UninstallReadsTheExitCode()
	{
		Assert.Equal(NsisExitCode.Success, Uninstall(Installer, true));
		Assert.Throws<Exception>(() => Uninstall(Helpers.Script("uninstaller", "exit 3"), true));
	}

	[Fact]
	public void InstallAsyncPassesSilentFlagQuotedExtraArgumentsAndPathLast()
	{
		// A path with a space, which _?= must take unquoted at the end of the command line.
		var installer = Path.Combine(Directory.CreateTempSubdirectory("nsis ").FullName, "installer");
		// A link in a directory whose name has a space runs the same script under a spaced path.
		File.CreateSymbolicLink(installer, Installer);
		using var process = InstallAsync(installer, true, new[] { "/NCRC", "/NAME=My App" });
		// True adds /S first, the extra arguments follow with spaced ones quoted, and _?= ends the
		// line.
		Assert.Equal($"/S /NCRC \"/NAME=My App\" _?={installer}", process.StartInfo.Arguments);
		var output = process.StandardOutput.ReadToEnd();
		process.WaitForExit();
		Assert.Equal($"Option: /S\nOption: /NCRC\nQuoted: /NAME=My App\nDirectory: {installer}\nFinished silently.\n", output);
		Assert.Equal(0, process.ExitCode);
	}
}
