using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharSalaryman : CharBase
{
	Queue<AutomataState>  q = new Queue<AutomataState>();

	public override void OnRippleTouch(AutomataState state)
	{
		if (state.instigator == this)
			return;

		// Relays the sound as a fresh ripple from this seat: a new instigator, a cleared visited
		// set and ttl 1.
		var curr = state.Clone();
		curr.instigator = this;
		curr.pending.Clear();
		curr.pending.Enqueue(ent.seat);
		curr.visited.Clear();
		curr.ttl = 1;

		q.Enqueue(curr);
	}

	protected override void OnBeatAction(int absBeat, Entity ent)
	{
		// Sends at most one queued relay per beat, so several touches are spread over later beats.
		if (q.Count > 0)
		{
			var state = q.Dequeue();
			ent.seat.grid.automata.Add(state);
			ent.HeadBump();
			
			Game.instance.ui.Play(state.instigatorSound);
		}
	}
}
