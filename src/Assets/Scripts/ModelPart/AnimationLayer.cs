// The layer an atom animation plays on: the looping body animations (idle, walk, aim) on layer 0,
// the one-shot actions and the idle varieties on layer 1.
public enum AnimationLayer
{
    Body,
    Action
}
