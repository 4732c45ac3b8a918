using static NsisHelper.NsisHelper;

public class NsisHelperTests
{
	static readonly string Installer = Helpers.InRepo("stubs/nsis-installer");

	[Fact]
	public void InstallReadsTheExitCode()
	{
		Assert.Equal(NsisExitCode.Success, Install(Installer, true));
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
	public void InstallAsyncPassesSilentPathAndQuotedExtraArguments()
	{
		using var process = InstallAsync(Installer, true, new[] { "/D=C:\\My Apps", "/NCRC" });
		Assert.Equal($"\"/S _?={Installer}\" \"/D=C:\\My Apps\" /NCRC", process.StartInfo.Arguments);
		var output = process.StandardOutput.ReadToEnd();
		process.WaitForExit();
		Assert.Contains("Option: /S\n", output);
		Assert.Contains($"Option: _?={Installer}\n", output);
		Assert.Equal(0, process.ExitCode);
	}
}
