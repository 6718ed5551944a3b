/*
 * Decides whether the application may run by trying three checks in order: TurboActivate genuine
 * status, then stored "Premium" licenses from ElmeDor.Additional with a 180-minute cache, then the
 * trial. One TurboActivate instance, created in the constructor, is shared by every check. The
 * first check that passes returns true. Every false result is preceded by a message box.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using wyDay.TurboActivate;
namespace BELDAVIO

{
  public class LimeLM
  {
    private readonly TurboActivate ta;
    private bool isGenuine;
    private const uint DaysBetweenChecks = 0;
    private const uint GracePeriodLength = 0;
    private readonly TA_Flags trialFlags = TA_Flags.TA_SYSTEM | TA_Flags.TA_VERIFIED_TRIAL;

    public LimeLM() => ta = new TurboActivate("YOUR_TURBOACTIVATE_VERSION_GUID", null);

    /// <summary>
    /// Returns true with an empty message when show is false or trial days remain. A
    /// TrialExpiredException is swallowed, so the day count stays 0 and the method returns false.
    /// </summary>
    private bool ShowTrial(bool show, out string message)
    {
      if (show)
      {
        var trialDaysRemaining = 0u;
        try
        {
          ta.UseTrial(trialFlags);
          trialDaysRemaining = ta.TrialDaysRemaining(trialFlags);
        }
        catch (TrialExpiredException) { }
        catch (TurboActivateException ex)
        {
          message = "Failed to start the trial: " + ex.Message;
          return false;
        }
        if (trialDaysRemaining == 0)
        {
          message = "Your trial expires in " + trialDaysRemaining + " days.";
          return false;
        }
      }
      message = "";
      return true;
    }

    public bool SoftwareCanBeUsed(out List<string> messages)
    {
            messages = new List<string>();

            try
            {
                // Both limits are the zero constants above, passed straight to IsGenuine.
                var isGenuineResult = ta.IsGenuine(DaysBetweenChecks, GracePeriodLength); 
                // InternetError counts as passing, so an unreachable activation server does not
                // block use.
                if (isGenuineResult == IsGenuineResult.Genuine ||
                      isGenuineResult == IsGenuineResult.GenuineFeaturesChanged ||
                      isGenuineResult == IsGenuineResult.InternetError ||
                      ta.IsActivated())
                  return true;
            }
            catch (TurboActivateException)
            {
                // No changes; continue to check non-TurboActivate licenses.
            }
            try
            {
                // Any exception while loading, reading the cache or checking online is swallowed
                // below, and control falls through to the activation and trial branch.
                var licenses = ElmeDor.Additional.LicenseCheck.LoadStoredLicenses();

                foreach (var lic in licenses)
                {
                    if (lic.Product == "Premium")
                    {
                        var cached = ElmeDor.Additional.LicenseCache.Load(ElmeDor.Additional.LicenseCache.NormalizeFileName(lic.FilePath));

                        // For example, an entry saved 120 minutes ago gives 120 < 180, so the
                        // online check is skipped; at 200 minutes the check runs again.
                        if (cached != null && (DateTime.Now - cached.LastCheck).TotalMinutes < 180)
                            return true;

                        // The async check is blocked on synchronously, so the caller waits for the
                        // network call.
                        bool isValid = ElmeDor.Additional.LicenseCheck.CheckLicenseAsync(lic.Key)
                                           .GetAwaiter().GetResult();

                        if (isValid)
                        {
                            // Only LastCheck is stored, keyed by the same normalized file path
                            // that the lookup above uses.
                            ElmeDor.Additional.LicenseCache.Save(new ElmeDor.Additional.CachedLicenseInfo
                            {
                                LastCheck = DateTime.Now
                            }, ElmeDor.Additional.LicenseCache.NormalizeFileName(lic.FilePath));

                            return true;
                        }
                    }
                }
            }
            catch (Exception) { }

            if (ta.IsActivated())
            {
                MessageBox.Show("You are not activated. Please, use license manager to activate or contact us. support@softwarevendor.example");
                return false;
            }
            else
            {
                var message = string.Empty;
                // The message produced by ShowTrial is discarded; the fixed text below is shown
                // instead.
                var result = ShowTrial(true, out message);
                if (result)
                    return true;
                else
                    MessageBox.Show("You are not activated. Please, use license manager to activate or contact us. support@softwarevendor.example");
                return false;
            }
    }
  }
}
