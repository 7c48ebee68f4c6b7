// Name of the healthy atom state as the unit scripts compare it.
public static class HealthState
{
    public const Atom.Health Healthy = Atom.Health.Alive;
}
