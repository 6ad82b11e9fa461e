namespace Cynora.ProjectZ
{
    /// <summary>
    /// The header of the refill-energy screen: opened by the player (GetMoreStamina) or because a
    /// mission needs more stamina than is left (NotEnoughStamina).
    /// </summary>
    public enum RefillEnergyHeaderType
    {
        GetMoreStamina,
        NotEnoughStamina
    }
}
