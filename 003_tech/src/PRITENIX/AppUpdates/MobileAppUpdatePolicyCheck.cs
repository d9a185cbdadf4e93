namespace PRITENIX.AppUpdates;

public static class MobileAppUpdatePolicyCheck
{
    /// <summary>
    /// A compile-time constant, so referencing assemblies embed this value.
    /// </summary>
    public const int CurrentSchemaVersion = 1;
}
