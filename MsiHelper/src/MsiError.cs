using System;
using System.ComponentModel;

namespace MsiHelper
{
	/// <summary>
	/// Return codes from Windows Installer functions.
	/// </summary>
	/// <remarks>This is a modified version of the standard windows msierr.h, mapped to a C# enum.</remarks>
	public enum MsiError : uint
	{
		/// <summary>Action completed successfully.</summary>
		[Description("Action completed successfully.")]
		ERROR_SUCCESS = 0,
		/// <summary>The data is invalid.</summary>
		[Description("The data is invalid.")]
		ERROR_INVALID_DATA = 13,
		/// <summary>One of the parameters was invalid.</summary>
		[Description("One of the parameters was invalid.")]
		ERROR_INVALID_PARAMETER = 87,
		/// <summary>This function is not available for this platform. It is only available on Windows 2000 and Windows XP with Window Installer version 2.0.</summary>
		[Description("This function is not available for this platform. It is only available on Windows 2000 and Windows XP with Window Installer version 2.0.")]
		ERROR_CALL_NOT_IMPLEMENTED = 120,
		/// <summary>This error code only occurs when using Windows Installer version 2.0 and Windows XP or later. If Windows Installer determines a product may be incompatible with the current operating system, it displays a dialog informing the user and asking whether to try to install anyway. This error code is returned if the user chooses not to try the installation.</summary>
		[Description("This error code only occurs when using Windows Installer version 2.0 and Windows XP or later. If Windows Installer determines a product may be incompatible with the current operating system, it displays a dialog informing the user and asking whether to try to install anyway. This error code is returned if the user chooses not to try the installation.")]
		ERROR_APPHELP_BLOCK = 1259,
		/// <summary>The Windows Installer service could not be accessed. Contact your support personnel to verify that the Windows Installer service is properly registered.</summary>
		[Description("The Windows Installer service could not be accessed. Contact your support personnel to verify that the Windows Installer service is properly registered.")]
		ERROR_INSTALL_SERVICE_FAILURE = 1601,
		/// <summary>User cancel installation.</summary>
		[Description("User cancel installation.")]
		ERROR_INSTALL_USEREXIT = 1602,
		/// <summary>Fatal error during installation.</summary>
		[Description("Fatal error during installation.")]
		ERROR_INSTALL_FAILURE = 1603,
		/// <summary>Installation suspended, incomplete.</summary>
		[Description("Installation suspended, incomplete.")]
		ERROR_INSTALL_SUSPEND = 1604,
		/// <summary>This action is only valid for products that are currently installed.</summary>
		[Description("This action is only valid for products that are currently installed.")]
		ERROR_UNKNOWN_PRODUCT = 1605,
		/// <summary>Feature ID not registered.</summary>
		[Description("Feature ID not registered.")]
		ERROR_UNKNOWN_FEATURE = 1606,
		/// <summary>Component ID not registered.</summary>
		[Description("Component ID not registered.")]
		ERROR_UNKNOWN_COMPONENT = 1607,
		/// <summary>Unknown property.</summary>
		[Description("Unknown property.")]
		ERROR_UNKNOWN_PROPERTY = 1608,
		/// <summary>Handle is in an invalid state.</summary>
		[Description("Handle is in an invalid state.")]
		ERROR_INVALID_HANDLE_STATE = 1609,
		/// <summary>The configuration data for this product is corrupt. Contact your support personnel.</summary>
		[Description("The configuration data for this product is corrupt. Contact your support personnel.")]
		ERROR_BAD_CONFIGURATION = 1610,
		/// <summary>Component qualifier not present.</summary>
		[Description("Component qualifier not present.")]
		ERROR_INDEX_ABSENT = 1611,
		/// <summary>The installation source for this product is not available. Verify that the source exists and that you can access it.</summary>
		[Description("The installation source for this product is not available. Verify that the source exists and that you can access it.")]
		ERROR_INSTALL_SOURCE_ABSENT = 1612,
		/// <summary>This installation package cannot be installed by the Windows Installer service. You must install a Windows service pack that contains a newer version of the Windows Installer service.</summary>
		[Description("This installation package cannot be installed by the Windows Installer service. You must install a Windows service pack that contains a newer version of the Windows Installer service.")]
		ERROR_INSTALL_PACKAGE_VERSION = 1613,
		/// <summary>Product is uninstalled.</summary>
		[Description("Product is uninstalled.")]
		ERROR_PRODUCT_UNINSTALLED = 1614,
		/// <summary>SQL query syntax invalid or unsupported.</summary>
		[Description("SQL query syntax invalid or unsupported.")]
		ERROR_BAD_QUERY_SYNTAX = 1615,
		/// <summary>Record field does not exist.</summary>
		[Description("Record field does not exist.")]
		ERROR_INVALID_FIELD = 1616,
		/// <summary>Another installation is already in progress. Complete that installation before proceeding with this install.</summary>
		[Description("Another installation is already in progress. Complete that installation before proceeding with this install.")]
		ERROR_INSTALL_ALREADY_RUNNING = 1618,
		/// <summary>This installation package could not be opened. Verify that the package exists and that you can access it, or contact the application vendor to verify that this is a valid Windows Installer package.</summary>
		[Description("This installation package could not be opened. Verify that the package exists and that you can access it, or contact the application vendor to verify that this is a valid Windows Installer package.")]
		ERROR_INSTALL_PACKAGE_OPEN_FAILED = 1619,
		/// <summary>This installation package could not be opened. Contact the application vendor to verify that this is a valid Windows Installer package.</summary>
		[Description("This installation package could not be opened. Contact the application vendor to verify that this is a valid Windows Installer package.")]
		ERROR_INSTALL_PACKAGE_INVALID = 1620,
		/// <summary>There was an error starting the Windows Installer service user interface. Contact your support personnel.</summary>
		[Description("There was an error starting the Windows Installer service user interface. Contact your support personnel.")]
		ERROR_INSTALL_UI_FAILURE = 1621,
		/// <summary>Error opening installation log file. Verify that the specified log file location exists and is writable.</summary>
		[Description("Error opening installation log file. Verify that the specified log file location exists and is writable.")]
		ERROR_INSTALL_LOG_FAILURE = 1622,
		/// <summary>This language of this installation package is not supported by your system.</summary>
		[Description("This language of this installation package is not supported by your system.")]
		ERROR_INSTALL_LANGUAGE_UNSUPPORTED = 1623,
		/// <summary>Error applying transforms. Verify that the specified transform paths are valid.</summary>
		[Description("Error applying transforms. Verify that the specified transform paths are valid.")]
		ERROR_INSTALL_TRANSFORM_FAILURE = 1624,
		/// <summary>This installation is forbidden by system policy. Contact your system administrator.</summary>
		[Description("This installation is forbidden by system policy. Contact your system administrator.")]
		ERROR_INSTALL_PACKAGE_REJECTED = 1625,
		/// <summary>Function could not be executed.</summary>
		[Description("Function could not be executed.")]
		ERROR_FUNCTION_NOT_CALLED = 1626,
		/// <summary>Function failed during execution.</summary>
		[Description("Function failed during execution.")]
		ERROR_FUNCTION_FAILED = 1627,
		/// <summary>Invalid or unknown table specified.</summary>
		[Description("Invalid or unknown table specified.")]
		ERROR_INVALID_TABLE = 1628,
		/// <summary>Data supplied is of wrong type.</summary>
		[Description("Data supplied is of wrong type.")]
		ERROR_DATATYPE_MISMATCH = 1629,
		/// <summary>Data of this type is not supported.</summary>
		[Description("Data of this type is not supported.")]
		ERROR_UNSUPPORTED_TYPE = 1630,
		/// <summary>The Windows Installer service failed to start. Contact your support personnel.</summary>
		[Description("The Windows Installer service failed to start. Contact your support personnel.")]
		ERROR_CREATE_FAILED = 1631,
		/// <summary>The temp folder is either full or inaccessible. Verify that the temp folder exists and that you can write to it.</summary>
		[Description("The temp folder is either full or inaccessible. Verify that the temp folder exists and that you can write to it.")]
		ERROR_INSTALL_TEMP_UNWRITABLE = 1632,
		/// <summary>This installation package is not supported on this platform. Contact your application vendor.</summary>
		[Description("This installation package is not supported on this platform. Contact your application vendor.")]
		ERROR_INSTALL_PLATFORM_UNSUPPORTED = 1633,
		/// <summary>Component not used on this machine</summary>
		[Description("Component not used on this machine")]
		ERROR_INSTALL_NOTUSED = 1634,
		/// <summary>This patch package could not be opened. Verify that the patch package exists and that you can access it, or contact the application vendor to verify that this is a valid Windows Installer patch package.</summary>
		[Description("This patch package could not be opened. Verify that the patch package exists and that you can access it, or contact the application vendor to verify that this is a valid Windows Installer patch package.")]
		ERROR_PATCH_PACKAGE_OPEN_FAILED = 1635,
		/// <summary>This patch package could not be opened. Contact the application vendor to verify that this is a valid Windows Installer patch package.</summary>
		[Description("This patch package could not be opened. Contact the application vendor to verify that this is a valid Windows Installer patch package.")]
		ERROR_PATCH_PACKAGE_INVALID = 1636,
		/// <summary>This patch package cannot be processed by the Windows Installer service. You must install a Windows service pack that contains a newer version of the Windows Installer service.</summary>
		[Description("This patch package cannot be processed by the Windows Installer service. You must install a Windows service pack that contains a newer version of the Windows Installer service.")]
		ERROR_PATCH_PACKAGE_UNSUPPORTED = 1637,
		/// <summary>Another version of this product is already installed. Installation of this version cannot continue. To configure or remove the existing version of this product, use Add/Remove Programs on the Control Panel.</summary>
		[Description("Another version of this product is already installed. Installation of this version cannot continue. To configure or remove the existing version of this product, use Add/Remove Programs on the Control Panel.")]
		ERROR_PRODUCT_VERSION = 1638,
		/// <summary>Invalid command line argument. Consult the Windows Installer SDK for detailed command line help.</summary>
		[Description("Invalid command line argument. Consult the Windows Installer SDK for detailed command line help.")]
		ERROR_INVALID_COMMAND_LINE = 1639,
		/// <summary>Installation from a Terminal Server client session not permitted for current user.</summary>
		[Description("Installation from a Terminal Server client session not permitted for current user.")]
		ERROR_INSTALL_REMOTE_DISALLOWED = 1640,
		/// <summary>The installer has started a reboot. This error code not available on Windows Installer version 1.0.</summary>
		[Description("The installer has started a reboot. This error code not available on Windows Installer version 1.0.")]
		ERROR_SUCCESS_REBOOT_INITIATED = 1641,
		/// <summary>This error code is not available on Windows Installer version 1.0.</summary>
		[Description("This error code is not available on Windows Installer version 1.0.")]
		ERROR_PATCH_TARGET_NOT_FOUND = 1642,
		/// <summary>The patch package is not permitted by system policy. This error code is available with Windows Installer versions 2.0 or later.</summary>
		[Description("The patch package is not permitted by system policy. This error code is available with Windows Installer versions 2.0 or later.")]
		ERROR_PATCH_PACKAGE_REJECTED = 1643,
		/// <summary>One or more customizations are not permitted by system policy. This error code is available with Windows Installer versions 2.0 or later.</summary>
		[Description("One or more customizations are not permitted by system policy. This error code is available with Windows Installer versions 2.0 or later.")]
		ERROR_INSTALL_TRANSFORM_REJECTED = 1644,
		/// <summary>A reboot is required to complete the install. This does not include installs where the ForceReboot action is run. This error code not available on Windows Installer version 1.0.</summary>
		[Description("A reboot is required to complete the install. This does not include installs where the ForceReboot action is run. This error code not available on Windows Installer version 1.0.")]
		ERROR_SUCCESS_REBOOT_REQUIRED = 3010
	}
}
