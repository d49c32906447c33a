public enum CircuitState
{
    IDLE,
    CONNECTED,
    ACTIVE,
    DAMAGED,
    REPAIRING
}
