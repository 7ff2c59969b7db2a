/*
 * Stand-in for the licence setting of EPPlus 5 and newer (ExcelPackage.LicenseContext), which the
 * served EPPlus 4.5.3.3 has no need of: it only stores the value set, and EPPlus never reads it.
 */
namespace OfficeOpenXml;

internal enum LicenseContext
{
    Commercial
}

internal static class ExcelPackageLicense
{
    private static LicenseContext licenseContext;

    extension(ExcelPackage)
    {
        public static LicenseContext LicenseContext
        {
            get => licenseContext;
            set => licenseContext = value;
        }
    }
}
