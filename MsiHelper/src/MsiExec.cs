using System;
using System.Diagnostics;
using System.IO;
using System.ComponentModel;
using System.Reflection;

namespace MsiHelper
{
	/// <summary>
	/// Provides a managed-code interface for the <a href="http://msdn.microsoft.com/library/en-us/msi/setup/windows_installer_command_line_options.asp">Windows Installer msiexec.exe command-line utility</a>.
	/// </summary>
	public static class MsiExec
	{
		/// <summary>
		/// Installs the MSI with an external UI.
		/// </summary>
		/// <param name="msiPath">Path to the MSI</param>
		/// <exception cref="FileNotFoundException">The input file doesn't exist.</exception>
		/// <exception cref="FailedExitCodeException">The exit code wasn't 0.</exception>
		public static void InstallPassive(string msiPath)
		{
			if (!File.Exists(msiPath))
				throw new FileNotFoundException("The named MSI doesn't exist.", msiPath);

			// Installing an already installed product is refused here, before msiexec is started.
			if (MsiDll.MsiFileIsInstalled(msiPath))
				throw new System.InvalidOperationException("MSI is already installed.");

			// The switch and path share one element because Invoke joins all elements with spaces;
			// the path is quoted so spaces in it survive.
			MsiExec.Invoke(new string[] { "/passive /i", "\"" + msiPath + "\"" });
		}
		/// <summary>
		/// Installs the MSI asynchronously.
		/// </summary>
		/// <param name="msiPath">Path to the MSI</param>
		/// <exception cref="FileNotFoundException">The input file doesn't exist.</exception>
		public static void InstallAsync(string msiPath)
		{
			if (!File.Exists(msiPath))
				throw new FileNotFoundException("The named MSI doesn't exist.", msiPath);

			if (MsiDll.MsiFileIsInstalled(msiPath))
				throw new System.InvalidOperationException("MSI is already installed.");

			MsiExec.InvokeAsync(new string[] { "/i", "\"" + msiPath + "\"" });
		}
		/// <summary>
		/// Uninstalls the MSI with an external UI.
		/// </summary>
		/// <param name="msiPath">Path to the MSI</param>
		/// <exception cref="FileNotFoundException">The input file doesn't exist.</exception>
		/// <exception cref="FailedExitCodeException">The exit code wasn't 0.</exception>
		public static void UninstallPassive(string msiPath)
		{
			if (!File.Exists(msiPath))
				throw new FileNotFoundException("The named MSI doesn't exist.", msiPath);

			// Uninstall is refused unless the package's product code is currently installed.
			if (!MsiDll.MsiFileIsInstalled(msiPath))
				throw new System.InvalidOperationException("File is not an installed MSI.");

			MsiExec.Invoke(new string[] { "/passive /uninstall", "\"" + msiPath + "\"" });
		}
		/// <summary>
		/// Attempts to repair the MSI with an external UI.
		/// </summary>
		/// <param name="msiPath">Path to MSI</param>
		public static void RepairPassive(string msiPath)
		{
			if (!File.Exists(msiPath))
				throw new FileNotFoundException("The named MSI doesn't exist.", msiPath);

			// Unlike install and uninstall, no installed-state check is made before repairing.
			MsiExec.Invoke(new string[] { "/passive /f", "\"" + msiPath + "\"" });
		}
		/// <summary>
		/// Invokes the Windows Installer, using the specified arguments. Waits for the process to end before returning.
		/// </summary>
		/// <param name="args">Arguments for the Windows Installer.</param>
		/// <exception cref="FailedExitCodeException">The process ended with an exit code other than 0. "A defined exit code of zero typically indicates a success, while a non-zero exit code indicates some failure." {@link http://msdn.microsoft.com/library/en-us/csref/html/vclrfsystemdiagnosticsprocessclassexitcodetopic.asp}</exception>
		public static void Invoke(string[] args)
		{
			using Process p = InvokeAsync(args);
			// Output is read to its end before waiting, so a process that fills the redirected
			// output pipe cannot block before exiting.
			Console.Out.Write(p.StandardOutput.ReadToEnd());
			p.WaitForExit();

			if (p.ExitCode != 0)
			{
				DescriptionAttribute Description = null;
				FieldInfo Code = null;

				foreach (FieldInfo field in typeof(MsiError).GetFields())
				{
					// Enum types also expose a non-literal instance field, which has no constant
					// value and must be skipped.
					if (!field.IsLiteral)
						continue;

					// Enum constants are uint; casting through int lets a code above int.MaxValue
					// compare with the signed ExitCode.
					if ((int)(uint)field.GetRawConstantValue() == p.ExitCode)
					{
						// Assumes every MsiError member carries a Description; indexing [0] throws
						// if one does not.
						Description = (DescriptionAttribute)field.GetCustomAttributes(typeof(DescriptionAttribute), false)[0];
						Code = field;
						break;
					}
				}

				if (Code != null)
				{
					throw new FailedExitCodeException(p.ExitCode, String.Format("msiexec failed, returning an error code of {0} ({1} - {2}). Another version of the MSI may already be installed. Or, if msiexec was called in interactive mode, the user may have canceled the operation.", p.ExitCode, Code.Name, Description.Description));
				}
				else
				{
					throw new FailedExitCodeException(p.ExitCode, String.Format("msiexec failed, returning an unrecognized error code of {0}. Another version of the MSI may already be installed. Or, if msiexec was called in interactive mode, the user may have canceled the operation.", p.ExitCode));
				}
			}
		}
		/// <summary>
		/// Invokes the Windows Installer, using the specified arguments. Returns immedately.
		/// </summary>
		/// <param name="args">Arguments for the Windows Installer.</param>
		/// <returns>The Process object that wraps the msiexec.exe process.</returns>
		public static Process InvokeAsync(string[] args)
		{
			Process p = new Process();
			ProcessStartInfo StartInfo = new ProcessStartInfo(Path.Combine(Environment.SystemDirectory, "msiexec.exe"));
			StartInfo.Arguments = String.Join(" ", args);
			// Output is redirected, which requires UseShellExecute to be false.
			StartInfo.RedirectStandardOutput = true;
			StartInfo.UseShellExecute = false;
			p.StartInfo = StartInfo;
			Console.Out.WriteLine(String.Format("Executing {0}", StartInfo.FileName + " " + StartInfo.Arguments));
			p.Start();
			return p;
		}
	}
}
