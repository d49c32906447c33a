public enum Facing
{
    Left,
    Right
}
