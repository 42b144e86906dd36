/*
 * Holds one ripple's progress across the grid: the seats still queued, the seats already reached,
 * its lifetime and karma change, and the character and sound that started it.
 */
using System.Collections.Generic;
using UnityEngine;

public class AutomataState
{
	public CharBase instigator;
	public AudioClip instigatorSound;
	public int ttl              = 1;
	public int karmaDelta       = -1;
	public Queue<Seat>  pending = new Queue<Seat>();
	public HashSet<Seat> visited = new HashSet<Seat>();

	/// <summary>
	/// Builds a new queue and set from the current ones, so a relay can clear its own collections
	/// without emptying the source ripple's.
	/// </summary>
	public AutomataState Clone()
	{
		return new AutomataState()
		{
			ttl = ttl,
			karmaDelta = karmaDelta,
			pending = new Queue<Seat>(pending),
			visited = new HashSet<Seat>(visited),
			instigator = instigator,
			instigatorSound = instigatorSound,
		};
	}
}

[System.Serializable]
public class AutomataConfig
{
	public int karmaDeltaDelta;
	public int ttl        = 1;
	public int karmaDelta = -1;
}
