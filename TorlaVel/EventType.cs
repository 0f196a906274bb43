namespace TorlaVel
{
    /// <summary>
    /// What a ZKUserLogin row records (its EventTypeId).
    /// </summary>
    public enum EventType
    {
        Login = 1
    }
}
