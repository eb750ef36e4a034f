// Stand-in for the TurboActivate licensing SDK (client of a licence server that cannot be had here).
// Compiled into DorvoTec by DorvoTec.csproj. It holds only the members frmTimeSeriesAnalysis calls,
// and it always refuses: the product is never genuine, never activated, and deactivation throws.
// No setting, file, date or argument makes it say yes.
using System;

namespace DorvoTec
{
    public enum IsGenuineResult { Genuine, GenuineFeaturesChanged, NotGenuine, InternetError, NotGenuineInVM }

    public class TurboActivateException : Exception
    {
        public TurboActivateException(string message) : base(message)
        {
        }
    }

    public static class TurboActivate
    {
        public enum TA_DateCheckFlags { TA_HAS_NOT_EXPIRED = 1 }

        public static string VersionGUID;

        public static IsGenuineResult IsGenuine(uint daysBetweenChecks, uint graceDaysOnInetErr, bool skipOffline, bool offlineShowInetErr)
        {
            return IsGenuineResult.NotGenuine;
        }

        public static IsGenuineResult IsGenuine()
        {
            return IsGenuineResult.NotGenuine;
        }

        public static string GetFeatureValue(string featureName)
        {
            throw new TurboActivateException("The product is not activated.");
        }

        public static bool IsDateValid(string date_time, TA_DateCheckFlags flags)
        {
            return false;
        }

        public static bool IsActivated()
        {
            return false;
        }

        public static void Deactivate(bool eraseProductKey)
        {
            throw new TurboActivateException("The product is not activated.");
        }
    }
}
