namespace TorlaVel.Security
{
    /// <summary>
    /// The third-party sync screens import its members; none of them is called yet.
    /// </summary>
    public static class SecurityList
    {
    }
}
