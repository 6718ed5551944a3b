// Licence stand-in for TurboActivate (its activation servers can't be had): it always refuses.
// Never genuine, never activated, the trial refused with no days left.
using System;

namespace wyDay.TurboActivate
{
    [Flags]
    public enum TA_Flags : uint
    {
        TA_SYSTEM = 1,
        TA_VERIFIED_TRIAL = 16
    }

    public enum IsGenuineResult
    {
        Genuine,
        GenuineFeaturesChanged,
        NotGenuine,
        InternetError
    }

    public class TrialExpiredException : TurboActivateException
    {
        public TrialExpiredException() : base("The trial has expired.") { }
    }

    public class TurboActivate
    {
        public TurboActivate(string versionGuid, string pdetsFilename) { }

        public IsGenuineResult IsGenuine(uint daysBetweenChecks, uint graceDaysOnInetErr) => IsGenuineResult.NotGenuine;

        public bool IsActivated() => false;

        public void UseTrial(TA_Flags flags) => throw new TrialExpiredException();

        public uint TrialDaysRemaining(TA_Flags flags) => 0;
    }
}
