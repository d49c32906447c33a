public enum PlayerMode
{
    SOLO,
    COOP
}
