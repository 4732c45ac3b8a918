using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;

namespace MsiHelper
{
	/// <summary>
	/// Provides wrappers for the Windows Installer system library (msi.dll).
	/// </summary>
	/// <remarks>These are available on Windows 95 and greater. Most other languages call these methods via the {@link http://msdn2.microsoft.com/en-us/library/aa370568.aspx Windows Installer Automation Interface} {@link http://msdn.microsoft.com/library/en-us/msi/setup/installer_interface.asp com interfaces}.</remarks>
	public static class MsiDll
	{
		private const uint ERROR_NO_MORE_ITEMS = 259;

		private enum MSIDBOPEN
		{
			MSIDBOPEN_READONLY = 0,
			MSIDBOPEN_TRANSACT = 1,
			MSIDBOPEN_DIRECT = 2,
			MSIDBOPEN_CREATE = 3,
			MSIDBOPEN_CREATEDIRECT = 4
		}

		/// <summary>
		/// The file <i>SUMMARY_INFORMATION_PROPERTIES</i> enumeration whose values specify the properties contained in the Windows Installer file property stream. This stream, which contains attributes of the .MSI file itself, is distinct from the "Property" table stream, which has detailed properties of the data set that the .MSI file installs.
		/// </summary>
		private enum SummaryInformationStreamPropertySet
		{
			/// <summary>
			/// Required. Codepage used for any string in the summary information. The codepage is set only when the database is generated; it can never be changed.
			/// </summary>
			PID_CODEPAGE = 1,
			/// <summary>
			/// The type of file that was used to create the database. This is used to call the correct installation tool.
			/// </summary>
			PID_TITLE = 2,
			/// <summary>
			/// Name for a specific installation or set of transforms used during installation. Used for the summary information display. Can be the same as in PID_TITLE or specific for this database.
			/// </summary>
			PID_SUBJECT = 3,
			/// <summary>
			/// Manufacturer of the installer database.
			/// </summary>
			PID_AUTHOR = 4,
			/// <summary>
			/// Customized to the provider of the installer. This value is not required, but is recommended.
			/// </summary>
			PID_KEYWORDS = 5,
			/// <summary>
			/// Comments about the installer database.
			/// </summary>
			PID_COMMENTS = 6,
			/// <summary>
			/// Required. Platform and language codes, separated by semicolons, used for the installation. This property must be set when the installer database is created.
			/// </summary>
			PID_TEMPLATE = 7,
			/// <summary>
			/// Name as it appears in the Last Modified By column of the installer database. The name can be an individual user or a project group. The installer uses this property to keep track of what changes have been made. This property is set automatically when a file of type .MSI is updated into the project vault using Microsoft Visual SourceSafe.
			/// </summary>
			PID_LASTAUTHOR = 8,
			/// <summary>
			/// 38 character package code (GUID) of the installer database.
			/// </summary>
			PID_REVNUMBER = 9,
			PID_LASTPRINTED = 11,
			/// <summary>
			/// The timestamp of when the installer database was created.
			/// </summary>
			PID_CREATE_DTM = 12,
			/// <summary>
			/// The timestamp of when the installer database was last updated.
			/// </summary>
			PID_LASTSAVE_DTM = 13,
			PID_PAGECOUNT = 14,
			PID_WORDCOUNT = 15,
			PID_CHARCOUNT = 16,
			/// <summary>
			/// The name of the application that created the installer database, which can be a project name.
			/// </summary>
			PID_APPNAME = 18,
			/// <summary>
			/// Default security settings for the installer database.
			/// </summary>
			PID_SECURITY = 19
		}

		/// <summary>
		/// Determines whether a product is installed.
		/// </summary>
		/// <param name="productCode">The 38-character string GUID of the product code, including the opening and closing braces, but without the surrounding quotation marks.</param>
		/// <returns><c>true</c> if the specified productCode is installed; otherwise, <c>false</c>.</returns>
		public static bool ProductIsInstalled(Guid productCode)
		{
			// http://msdn2.microsoft.com/en-us/library/aa369311.aspx
			// http://support.microsoft.com/kb/324322
			// http://msdn2.microsoft.com/en-us/library/aa372048.aspx
			// http://msdn2.microsoft.com/en-us/library/aa369777.aspx

			return new List<Guid>(AllInstalledProducts).Contains(productCode);
		}
		/// <summary>
		/// Gets the GUIDs of all the products.
		/// </summary>
		/// <value>A collection that contains the GUIDs in 38-character format.</value>
		private static Guid[] AllInstalledProducts
		{
			// Each read enumerates every registered product again, so callers that check several
			// codes pay the full enumeration each time.
			get
			{
				List<Guid> AllProductGuids = new List<Guid>();

				MsiError err = MsiError.ERROR_SUCCESS;

				// Enumeration stops on ERROR_NO_MORE_ITEMS; any other failure code throws before the
				// buffer is parsed.
				for (uint i = 0; err != (MsiError)ERROR_NO_MORE_ITEMS; i++)
				{
					// A fresh 38-character buffer is made each pass because the native call writes
					// the product code straight into the string's memory; reusing one literal
					// would overwrite a shared value.
					string ProductCode = new string('\0', 38);

					err = (MsiError)MsiEnumProducts(i, ProductCode);

					// The last call writes nothing useful, so its buffer must not be parsed as a
					// GUID.
					if (err != (MsiError)ERROR_NO_MORE_ITEMS)
					{
						AssertSuccessCode((uint)err);
						AllProductGuids.Add(new Guid(ProductCode));
					}
				}

				return AllProductGuids.ToArray();
			}
		}


		/// <summary>
		/// The string is passed as a writable buffer and the native side fills it in place; this
		/// works only because the managed string is pinned and already sized to 38 characters.
		/// </summary>
		[DllImport("msi.dll", EntryPoint = "MsiEnumProductsW", SetLastError = false, ExactSpelling = true, CharSet = CharSet.Unicode)]
		private static extern uint MsiEnumProducts(uint iProductIndex, string lpProductBuf);

		[DllImport("msi.dll", EntryPoint = "MsiOpenDatabaseW", SetLastError = false, ExactSpelling = true, CharSet = CharSet.Unicode)]
		private static extern uint MsiOpenDatabase(string szDatabasePath, IntPtr szPersist, out IntPtr phDatabase);

		[DllImport("msi.dll", EntryPoint = "MsiGetSummaryInformationW", SetLastError = false, ExactSpelling = true, CharSet = CharSet.Unicode)]
		private static extern uint MsiGetSummaryInformation(IntPtr hDatabase, string szDatabasePath, uint uiUpdateCount, out IntPtr phSummaryInfo);

		[DllImport("msi.dll", EntryPoint = "MsiGetProductPropertyW", SetLastError = false, ExactSpelling = true, CharSet = CharSet.Unicode)]
		private static extern uint MsiGetProductProperty(IntPtr hProduct, string szProperty, StringBuilder lpValueBuf, ref int pcchValueBuf);

		[DllImport("msi.dll", EntryPoint = "MsiOpenPackageW", SetLastError = false, ExactSpelling = true, CharSet = CharSet.Unicode)]
		private static extern uint MsiOpenPackage(string szPackagePath, out IntPtr hProduct);

		[DllImport("msi.dll", EntryPoint = "MsiOpenProductW", SetLastError = false, ExactSpelling = true, CharSet = CharSet.Unicode)]
		public static extern uint MsiOpenProduct(string szProduct, out IntPtr hProduct);

		[DllImport("msi.dll", SetLastError = false, ExactSpelling = true, CharSet = CharSet.Unicode)]
		public static extern uint MsiCloseHandle(IntPtr hAny);

		[DllImport("msi.dll", EntryPoint = "MsiSummaryInfoGetPropertyW", SetLastError = false, ExactSpelling = true, CharSet = CharSet.Unicode)]
		private static extern uint MsiSummaryInfoGetProperty(IntPtr hSummaryInfo, uint uiProperty, out UIntPtr puiDataType, out IntPtr piValue, out int pftValue, StringBuilder szValueBuf, ref int pcchValueBuf);

		/// <summary>
		/// Any non-success code becomes a plain Exception without the code itself, so callers
		/// cannot tell which failure occurred.
		/// </summary>
		private static void AssertSuccessCode(uint value)
		{
			if (value != (uint)MsiError.ERROR_SUCCESS)
				throw new Exception("Value not MsiError.ERROR_SUCCESS.");
		}

		/// <summary>
		/// Extracts the package code from an .MSI file.
		/// </summary>
		/// <param name="msiPath">The path of the .MSI file.</param>
		/// <returns>The package code GUID.</returns>
		public static Guid MsiFilePackageCode(string msiPath)
		{
			// http://msdn2.microsoft.com/en-us/library/aa372539.aspx

			if (!File.Exists(msiPath))
				throw new FileNotFoundException(msiPath);

			IntPtr hDatabase = IntPtr.Zero;
			IntPtr hSummaryInfo = IntPtr.Zero;

			// The capacity is generous, but BufferSize below limits what the native call may
			// write.
			StringBuilder RevisionNumber = new StringBuilder(1000);

			try
			{
				AssertSuccessCode(MsiOpenDatabase(msiPath, IntPtr.Zero, out hDatabase));

				try
				{
					AssertSuccessCode(MsiGetSummaryInformation(hDatabase, null, 0, out hSummaryInfo));

					// 39 leaves room for the 38-character GUID plus its terminating null; on
					// return BufferSize holds the character count without the null.
					int BufferSize = 39;
					UIntPtr DataType;
					IntPtr pValue;
					int ftValue;

					MsiError err = (MsiError)MsiSummaryInfoGetProperty(hSummaryInfo, (uint)SummaryInformationStreamPropertySet.PID_REVNUMBER, out DataType, out pValue, out ftValue, RevisionNumber, ref BufferSize);

					// Only the length is checked; a 38-character value is then trusted to parse as
					// a GUID after the handles are closed.
					if (BufferSize != 38)
						throw new Exception("Unexpected return value from MsiSummaryInfoGetProperty.");
				}

				finally
				{
					// Closing in a finally means a failed close throws and can replace an
					// exception already in flight from the read.
					AssertSuccessCode(MsiCloseHandle(hSummaryInfo));
                }

            }
			finally
			{
				// The database handle is closed last, after the summary handle that was opened
				// from it.
				AssertSuccessCode(MsiCloseHandle(hDatabase));
			}


			return new Guid(RevisionNumber.ToString());
		}

		/// <summary>
		/// Extracts the product code from an .MSI file. (If you know the product code, use <see cref="ProductIsInstalled(Guid)"/>.
		/// </summary>
		/// <param name="msiPath">The path of the .MSI file.</param>
		/// <returns>The product code GUID.</returns>
		public static Guid MsiFileProductCode(string msiPath)
		{
			// http://msdn2.microsoft.com/en-us/library/aa369098.aspx

			if (!File.Exists(msiPath))
				throw new FileNotFoundException(msiPath);

			IntPtr hProduct = IntPtr.Zero;
			string StrGuid = null;

			try
			{
				// MsiOpenPackage reports ERROR_PRODUCT_VERSION when another version of the product
				// is installed, so that case gets its own message.
				MsiError err = (MsiError)(MsiOpenPackage(msiPath, out hProduct));

				if (err == MsiError.ERROR_PRODUCT_VERSION)
					throw new ArgumentException("This method may not be called on an installed MSI.");
				else
					AssertSuccessCode((uint)err);

				StringBuilder ProductCode = new StringBuilder(64);
				// Passed by reference: 64 in, the written length out, which for a braced GUID is
				// 38.
				int BufferSize = 64;

				AssertSuccessCode(MsiGetProductProperty(hProduct, "ProductCode", ProductCode, ref BufferSize));

				if (BufferSize != 38)
					throw new Exception("Unexpected return value from MsiGetProductProperty.");

				StrGuid = ProductCode.ToString();
			}
			finally
			{
				// Runs even when opening failed, closing whatever hProduct holds at that point,
				// which is IntPtr.Zero unless the open set it.
				AssertSuccessCode(MsiCloseHandle(hProduct));
			}

			return new Guid(StrGuid);
		}
		/// <summary>
		/// Determines whether an .MSI file is installed.
		/// </summary>
		/// <param name="msiPath">The path of the .MSI file.</param>
		/// <returns><c>true</c> if the file is installed; otherwise, <c>false</c>.</returns>
		public static bool MsiFileIsInstalled(string msiPath)
		{
			// Throws for a missing file or a package that cannot be opened rather than returning
			// false.
			return ProductIsInstalled(MsiDll.MsiFileProductCode(msiPath));
		}
	}
}
