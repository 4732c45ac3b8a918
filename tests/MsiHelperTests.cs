/*
 * Exercises MsiHelper's MsiExec and MsiDll calls and its command-line program against packages
 * built by tests/make-msi. Each test builds a package with new codes, drives installs, repairs or
 * uninstalls through MsiExec, and checks the result through MsiDll or the program's exit code and
 * output.
 */
using MsiHelper;

// Run through stubs/run, which puts the Windows Installer stand-in in reach. The tests share its
// installed-products file, so each makes packages with fresh codes; they run one after another.
public class MsiHelperTests
{
	/// <summary>
	/// The program under test is looked for beside the test assembly.
	/// </summary>
	static readonly string Program = Path.Combine(AppContext.BaseDirectory, "MsiHelper");

	/// <summary>
	/// Passing an existing product code builds a second package of that product with only a new
	/// package code.
	/// </summary>
	static (string Path, Guid Product, Guid Package) NewPackage(Guid? product = null)
	{
		Guid productCode = product ?? Guid.NewGuid(), packageCode = Guid.NewGuid();
		// Naming the file by its package code gives every package its own file.
		var path = Path.Combine(Path.GetTempPath(), packageCode + ".msi");
		// make-msi takes the path and both codes in braced form; a nonzero exit fails the test
		// here.
		Assert.Equal(0, Helpers.Run(Helpers.InRepo("tests/make-msi"), path, productCode.ToString("B"), packageCode.ToString("B")).ExitCode);
		return (path, productCode, packageCode);
	}

	static string Installed()
	{
		var msi = NewPackage().Path;
		MsiExec.InstallPassive(msi);
		return msi;
	}

	[Fact]
	public void ProgramPrintsUsageForWrongArguments()
	{
		// One call has no arguments and one has a product code that is not a GUID; both must get
		// the usage text.
		foreach (var args in new[] { new string[0], new[] { "/assertPackageInstalled", "not-a-guid" } })
		{
			var (exitCode, output) = Helpers.Run(Program, args);
			Assert.Equal(1, exitCode);
			Assert.StartsWith("Error; arguments incorrect. Correct usage:", output);
		}
	}

	[Fact]
	public void ProgramAssertsMsiFileInstalled()
	{
		var missing = Path.Combine(Path.GetTempPath(), "missing.msi");
		// Tuple equality checks the exit code and the exact message, trailing newline included, in
		// one assert.
		Assert.Equal((1, $"File {missing} does not exist.\n"), Helpers.Run(Program, "/assertMsiFileInstalled", missing));
		var msi = NewPackage().Path;
		Assert.Equal(1, Helpers.Run(Program, "/assertMsiFileInstalled", msi).ExitCode);
		MsiExec.InstallPassive(msi);
		Assert.Equal(0, Helpers.Run(Program, "/assertMsiFileInstalled", msi).ExitCode);
	}

	[Fact]
	public void ProgramAssertsPackageInstalled()
	{
		var package = NewPackage();
		Assert.Equal(1, Helpers.Run(Program, "/assertPackageInstalled", package.Product.ToString("B")).ExitCode);
		MsiExec.InstallPassive(package.Path);
		Assert.Equal(0, Helpers.Run(Program, "/assertPackageInstalled", package.Product.ToString("B")).ExitCode);
	}

	[Fact]
	public void MsiFileCodesAreReadFromThePackage()
	{
		var package = NewPackage();
		Assert.Equal(package.Package, MsiDll.MsiFilePackageCode(package.Path));
		Assert.Equal(package.Product, MsiDll.MsiFileProductCode(package.Path));
		Assert.False(MsiDll.MsiFileIsInstalled(package.Path));
		Assert.False(MsiDll.ProductIsInstalled(package.Product));

		MsiExec.InstallPassive(package.Path);
		Assert.True(MsiDll.ProductIsInstalled(package.Product));
		// The second package shares the installed product code, and reading its product code is
		// expected to throw.
		var otherVersion = NewPackage(package.Product).Path;
		Assert.Throws<ArgumentException>(() => MsiDll.MsiFileProductCode(otherVersion));
	}

	[Fact]
	public void InstallPassiveInstallsOnce()
	{
		Assert.Throws<FileNotFoundException>(() => MsiExec.InstallPassive(Path.Combine(Path.GetTempPath(), "missing.msi")));
		var msi = Installed();
		Assert.True(MsiDll.MsiFileIsInstalled(msi));
		// Installing the same package a second time throws instead of passing silently.
		Assert.Throws<InvalidOperationException>(() => MsiExec.InstallPassive(msi));
	}

	[Fact]
	public void InstallAsyncInstalls()
	{
		var msi = NewPackage().Path;
		MsiExec.InstallAsync(msi);
		// InstallAsync can return before the install ends, so this polls up to 100 times at 100
		// ms, about ten seconds.
		for (int i = 0; i < 100 && !MsiDll.MsiFileIsInstalled(msi); i++)
			Thread.Sleep(100);
		Assert.True(MsiDll.MsiFileIsInstalled(msi));
		Assert.Throws<InvalidOperationException>(() => MsiExec.InstallAsync(msi));
	}

	[Fact]
	public void UninstallPassiveRemovesAnInstalledProduct()
	{
		var msi = Installed();
		MsiExec.UninstallPassive(msi);
		Assert.False(MsiDll.MsiFileIsInstalled(msi));
		Assert.Throws<InvalidOperationException>(() => MsiExec.UninstallPassive(msi));
	}

	[Fact]
	public void RepairPassiveNeedsAnInstalledProduct()
	{
		MsiExec.RepairPassive(Installed());
		// ERROR_UNKNOWN_PRODUCT (1605) arrives cut to its low 8 bits, a code MsiError lacks.
		var e = Assert.Throws<FailedExitCodeException>(() => MsiExec.RepairPassive(NewPackage().Path));
		// 1605 is 6 × 256 + 69, so the low 8 bits leave 69.
		Assert.Equal(1605 & 255, e.ExitCode);
		Assert.Contains("unrecognized error code of 69.", e.Message);
	}

	[Fact]
	public void InvokeNamesAFailingCodeThatMsiErrorHolds()
	{
		var msiexec = Helpers.Script("msiexec.exe", "exit 87");
		var path = Environment.GetEnvironmentVariable("PATH");
		// The script's directory goes first on the ':'-separated PATH, so Invoke finds this
		// msiexec.exe before any other.
		Environment.SetEnvironmentVariable("PATH", Path.GetDirectoryName(msiexec) + ":" + path);
		try
		{
			var e = Assert.Throws<FailedExitCodeException>(() => MsiExec.Invoke(new[] { "/passive" }));
			Assert.Equal(87, e.ExitCode);
			Assert.Contains("error code of 87 (ERROR_INVALID_PARAMETER - One of the parameters was invalid.)", e.Message);
		}
		finally
		{
			// PATH is restored even when an assert fails, so later tests do not run the exit-87
			// script.
			Environment.SetEnvironmentVariable("PATH", path);
		}
	}

	[Fact]
	public void MsiOpenProductOpensAnInstalledProduct()
	{
		var product = NewPackage();
		// Before installation, MsiOpenProduct returns the unknown-product code. After
		// installation, it returns 0 with a nonzero handle, which must be closed.
		Assert.Equal((uint)MsiError.ERROR_UNKNOWN_PRODUCT, MsiDll.MsiOpenProduct(product.Product.ToString("B"), out IntPtr handle));
		MsiExec.InstallPassive(product.Path);
		Assert.Equal(0u, MsiDll.MsiOpenProduct(product.Product.ToString("B"), out handle));
		Assert.NotEqual(IntPtr.Zero, handle);
		Assert.Equal(0u, MsiDll.MsiCloseHandle(handle));
	}
}
