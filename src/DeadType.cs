/// <summary>
/// Three options: sinking, particle, or sinking and particle combined.
/// </summary>
public enum DeadType
{
	SINKING,
	PARTICLE,
	SINKING_AND_PARTICLE
}
