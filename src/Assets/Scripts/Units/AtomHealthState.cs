// Names of the atom health states as the unit scripts compare them.
public static class AtomHealthState
{
    public const Atom.Health Alive = Atom.Health.Alive;
    public const Atom.Health Active = Atom.Health.Alive;
}
