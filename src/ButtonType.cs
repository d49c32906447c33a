/// <summary>
/// Values 0 to 3 index CircuitController's paths in its left, right, fire, jump order.
/// </summary>
public enum ButtonType
{
    NONE = -1,
    LEFT = 0,
    RIGHT = 1,
    FIRE = 2,
    JUMP = 3
}
