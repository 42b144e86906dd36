/*
 * Counts pulses down and, at zero, shouts a ttl 3 ripple carrying karma -2, then reloads the count
 * to 20. A ripple from another bro drops the count to 1, so this one answers on the next pulse.
 */
using UnityEngine;

public class CharBro : CharBase
{
	public AudioClip sndBro;
	public int wait = 8;

	void Shout()
	{
		if (ent.seat)
		{
			ent.HeadBump();
			AutomataState ripple = ent.seat.grid.AddRipple(ent.seat.x, ent.seat.z, 3, this);
			ripple.karmaDelta = -2;
			ripple.instigatorSound = sndBro;
			
			Game.instance.ui.Play(sndBro);
		}
	}

	public override void OnRippleTouch(AutomataState state)
	{
		if (state.instigator is CharBro && state.instigator != this)
		{
			wait = 1;
		}
	}

	protected override void OnPulseAction(int absPulse, int relPulse, Entity ent)
	{
		wait--;
		if (wait <= 0)
		{
			wait = 20;
			Shout();
		}
	}
}
