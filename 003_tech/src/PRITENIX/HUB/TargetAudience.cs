namespace PRITENIX.HUB
{
    /// <summary>
    /// Určuje komu je aktualita z cloudu určena. (u Adminu nevadí, nebudou na cloudu)
    /// </summary>
    public enum TargetAudience
    {
        /// <summary>
        /// Explicit numbers, so a stored or sent value keeps its meaning if members are reordered.
        /// </summary>
        all = 0,
        only_public = 1,
        basic_admin_or_power_user = 2,
        power_user_or_admin = 3,
        power_user_or_admin_or_user_with_more_companies = 4,
        only_admin = 5,
        only_basic_user = 6
    }
}
