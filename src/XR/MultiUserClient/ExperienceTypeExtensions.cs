/*
 * Maps between the session server's ExperienceType and the program's EMainExperienceType by
 * matching member names. Anything without a counterpart maps to None in both directions, so None
 * round-trips.
 */
using XR.External;
using XRServer;

namespace XR.MultiUserClient
{
    /// <summary>
    /// The session server's experience types and the program's, one for the other.
    /// </summary>
    public static class ExperienceTypeExtensions
    {
        public static ExperienceType ToXRServerType(EMainExperienceType type)
        {
            switch (type)
            {
                case EMainExperienceType.Visualization:
                    return ExperienceType.Visualization;
                case EMainExperienceType.Snapshots:
                    return ExperienceType.Snapshots;
                case EMainExperienceType.Layout:
                    return ExperienceType.Layout;
                // Any value other than the three listed, None included, becomes None. A new
                // experience type needs a case in both switches, or it turns into None here.
                default:
                    return ExperienceType.None;
            }
        }

        public static EMainExperienceType FromXRServerType(this ExperienceType type)
        {
            switch (type)
            {
                case ExperienceType.Visualization:
                    return EMainExperienceType.Visualization;
                case ExperienceType.Snapshots:
                    return EMainExperienceType.Snapshots;
                case ExperienceType.Layout:
                    return EMainExperienceType.Layout;
                default:
                    return EMainExperienceType.None;
            }
        }
    }
}
