/*
 * Base for seated characters. On Start it subscribes to the game's pre-beat and pre-pulse events
 * and fetches its Entity. Each tick is then forwarded to the overridable action methods, but only
 * while that entity holds a seat. OnDestroy unsubscribes from both events.
 */
using UnityEngine;

public class CharBase : MonoBehaviour
{
	protected Entity ent;
	
	public virtual void OnRippleTouch(AutomataState state)
	{
	}

	protected virtual void OnBeatAction(int absBeat, Entity ent)
	{
	}

	protected virtual void OnPulseAction(int absPulse, int relPulse, Entity ent)
	{
	}

	void OnPreBeat(int absBeat)
	{
		if (!ent.seat)
			return;
		
		OnBeatAction(absBeat, ent);
	}

	void OnPrePulse(int absPulse, int relPulse)
	{
		if (!ent.seat)
			return;

		OnPulseAction(absPulse, relPulse, ent);
	}
	
	protected virtual void OnDestroy()
	{
		Game.instance.OnPreBeat  -= OnPreBeat;
		Game.instance.OnPrePulse -= OnPrePulse;
	}

	protected virtual void Start()
	{
		Game.instance.OnPreBeat  += OnPreBeat;
		Game.instance.OnPrePulse += OnPrePulse;
		ent = GetComponent<Entity>();
	}
}
