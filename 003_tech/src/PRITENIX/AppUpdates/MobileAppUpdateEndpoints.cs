/*
 * Holds the two mobile version manifest URLs; Current resolves to Live while IsTestEnvironment
 * returns false.
 */
namespace PRITENIX.AppUpdates;

public static class MobileAppUpdateEndpoints
{
	public const string Live = "https://updates.example/mobile-version.json";
	public const string Test = "https://updates-test.example/mobile-version.json";

	public static bool IsTestEnvironment => false;

	public static string Current => IsTestEnvironment ? Test : Live;
}
