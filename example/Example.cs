/*
 * Drives the MSI helpers on a package path and the NSIS helpers on an installer path from the
 * command line. The package is installed passively, its codes and installed state are printed, and
 * then it is repaired and uninstalled. The installer is then run to install and uninstall, and
 * finally started asynchronously.
 */
using System;
using System.Diagnostics;
using MsiHelper;
using static NsisHelper.NsisHelper;

namespace Example
{
	/// <summary>
	/// The helpers as a library user calls them: Example PACKAGE.msi NSIS-INSTALLER
	/// </summary>
	class Example
	{
		static void Main(string[] args)
		{
			// With fewer than two arguments, this indexing throws before anything runs.
			string msiPath = args[0], installerPath = args[1];

			MsiExec.InstallPassive(msiPath);
			Console.Out.WriteLine("Package code: {0}", MsiDll.MsiFilePackageCode(msiPath));
			Console.Out.WriteLine("Product code: {0}", MsiDll.MsiFileProductCode(msiPath));
			Console.Out.WriteLine("Installed: {0}", MsiDll.MsiFileIsInstalled(msiPath));
			MsiExec.RepairPassive(msiPath);
			MsiExec.UninstallPassive(msiPath);
			Console.Out.WriteLine("Installed after uninstalling: {0}", MsiDll.MsiFileIsInstalled(msiPath));

			Console.Out.WriteLine("Install: {0}", Install(installerPath, true));
			Console.Out.WriteLine("Uninstall: {0}", Uninstall(installerPath, true));
			Process installation = InstallAsync(installerPath, true, new[] { "/NCRC" });
			// The redirected output is read to its end before waiting, so a child that fills the
			// pipe cannot block the exit.
			Console.Out.Write(installation.StandardOutput.ReadToEnd());
			installation.WaitForExit();
			Console.Out.WriteLine("InstallAsync exit code: {0}", installation.ExitCode);
		}
	}
}
