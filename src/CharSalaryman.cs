/*
 * Relays other characters' ripples. Each touch queues a copy restarted from this seat with ttl 1
 * and nothing visited. Each beat releases at most one queued relay to the grid and plays the
 * original instigator's sound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharSalaryman : CharBase
{
	Queue<AutomataState>  relays = new Queue<AutomataState>();

	public override void OnRippleTouch(AutomataState state)
	{
		if (state.instigator == this)
			return;

		var relay = state.Clone();
		relay.instigator = this;
		relay.pending.Clear();
		relay.pending.Enqueue(ent.seat);
		relay.visited.Clear();
		relay.ttl = 1;

		relays.Enqueue(relay);
	}

	protected override void OnBeatAction(int absBeat, Entity ent)
	{
		if (relays.Count > 0)
		{
			var state = relays.Dequeue();
			ent.seat.grid.automata.Add(state);
			ent.HeadBump();
			
			Game.instance.ui.Play(state.instigatorSound);
		}
	}
}
