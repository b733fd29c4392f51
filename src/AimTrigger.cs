/// <summary>
/// Adds no members of its own, so it acts exactly like Trigger but under a distinct type.
/// </summary>
public class AimTrigger : Trigger
{
}
