namespace PRITENIX.HUB
{
    /// Enum pro typy akcí na hub
    public enum HUB_ActionType
	{
        /// <summary>
        /// Explicit value starting at 1, so the default 0 is not a valid action.
        /// </summary>
        EMAIL_InviteUser= 1,
	}
}
